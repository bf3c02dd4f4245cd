/*
 * Turns a configuration setting's stored value into display text, builds replacement font values,
 * and reads and writes item entries as XML. GetCurrentData takes the setting's current data as a
 * Hashtable keyed by reference id strings such as "1". It first asks the item list for text
 * matching that data. If none matches, it uses the list's default text, and only when that is also
 * empty does it call a helper chosen by a case-insensitive match on the setting name. Font data is
 * a comma-separated string whose second part is the size; NewFontSize rebuilds it for
 * CheckCurrentData and GetFont. ItemTag holds one item's text and its reference-id-to-value map,
 * parsed from and written back to an Item element.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Drawing;

namespace AlneTia.DorbeRex.DENCFGEU {
    /// <summary>
    /// Stateless static helpers; every member works only on the tags and tables passed in, apart
    /// from GetFont, which reads the ConfigInfo singleton.
    /// </summary>
    internal class Inspector
    {
        #region Public --------------------------------------------------

        //
        // 現状値を取得する
        //
        public static bool GetCurrentData(ref SettingTag setting, out string result)
        {
            Cmn.In("Inspector:CurrentData()");
            // Stays false when an item matches the current data directly; it becomes true only
            // through the default-text branch or a helper that returns true.
            bool ret = false;
            result = String.Empty;

            try {
                // The exception is caught below, so a null setting gives false with an empty
                // result rather than a throw to the caller.
                if (setting == null)
                {
                    throw new Exception("SettingTag のインスタンスがありません");
                }
                string sname = setting.NameAttribute;
                RefersTag refers = setting.RefersTag;
                ItemListTag items = setting.ItemListTag;

                // Keys are reference id strings; a single-valued setting keeps its value under
                // "1", and the same table is later handed by ref to the helpers, which may
                // overwrite it.
                Hashtable cur = refers.GetCurrentSettingData();

                // Font data is held as "face,size", so only the size part is matched. For example,
                // "A,12" is looked up as {"1":"12"}, and if no item carries that value the raw
                // "12" is shown. A value without a comma throws on fontParts[1] and ends in the
                // catch with ret false.
                if (String.Compare(sname, "FontSize", true) == 0)
                {
                    string line = (string)cur["1"];
                    string[] fontParts = line.Split(',');

                    Hashtable sizeValue = new Hashtable();
                    sizeValue.Add("1", fontParts[1]);

                    result = items.GetItemTextByValue(ref sizeValue);
                    if (String.IsNullOrEmpty(result))
                    {
                        result = fontParts[1];
                    }
                }
                else
                {
                    result = items.GetItemTextByValue(ref cur);
                }

                // The fallbacks below run only when no item text matched the stored data.
                if (String.IsNullOrEmpty(result))
                {
                    // A default item in the list takes priority over every per-setting helper, so
                    // the helpers are reached only for lists without a default.
                    string def = items.GetDefaultItemText();
                    if (String.IsNullOrEmpty(def))
                    {
                        string value = String.Empty;
                        // Names are compared ignoring case. A name not listed here leaves value
                        // empty, so result stays empty and ret stays false.
                        if (String.Compare(sname, "FontSize", true) == 0) // フォントサイズ
                        {
                            ret = FontSize(ref cur, out value);
                        }

                        else if (String.Compare(sname, "ScanSpeed", true) == 0) // 文字スキャンスピード
                        {
                            ret = ScanSpeed(ref items, ref cur, out value);
                        }

                        else if (String.Compare(sname, "MojiPanelSize", true) == 0) // 文字パネルサイズ
                        {
                            ret = MojiPanelSize(ref items, out value);
                        }

                        else if (String.Compare(sname, "SoundFunction", true) == 0) // サウンド機能
                        {
                            ret = SoundFunction(ref items, out value);
                        }

                        // 読み上げタイプ
                        else if (String.Compare(sname, "ReadType", true) == 0)
                        {
                            ret = ReadType(ref items, out value);
                        }
                        // 読み上げ声質
                        else if (String.Compare(sname, "ReadVoiceType", true) == 0)
                        {
                            ret = ReadVoiceType(ref items, out value);
                        }
                        // 読み上げ速度
                        else if (String.Compare(sname, "ReadSpeedType", true) == 0)
                        {
                            ret = ReadSpeedType(ref items, ref cur, out value);
                        }
                        // 読み上げ声高
                        else if (String.Compare(sname, "ReadVoicePitch", true) == 0)
                        {
                            ret = ReadVoicePitch(ref items, ref cur, out value);
                        }
                        // 読み上げ音量
                        else if (String.Compare(sname, "ReadVolume", true) == 0)
                        {
                            ret = ReadVolume(ref items, ref cur, out value);
                        }

                        // ブラウザパネルサイズ
                        else if (String.Compare(sname, "BrowserPanelSize", true) == 0)
                        {
                            ret = BrowserPanelSize(ref items, out value);
                        }
                        else if (String.Compare(sname, "BrowserSearchEngine", true) == 0)
                        {
                            ret = BrowserSearchEngine(ref items, out value);
                        }
                        else if (String.Compare(sname, "WinCtrlPanel", true) == 0)
                        {
                            ret = WinCtrlPanel(ref items, out value);
                        }
                        else if (String.Compare(sname, "MojiPanelScale", true) == 0)
                        {
                            ret = MojiPanelScale(ref items, ref cur, out value);
                        }

                        // An empty helper value, such as from an unparsable number, keeps result
                        // empty, though ret may already be true.
                        if (!String.IsNullOrEmpty(value))
                        {
                            result = value;
                        }
                    }
                    else
                    {
                        result = def;
                        ret = true;
                    }
                }
            }
            catch (Exception ex) {
                // Errors are logged and swallowed; result keeps whatever was assigned before the
                // throw.
                Cmn.ExceptionHandler(ex, "Inspector:CurrentData()");
            }
            Cmn.Out("Inspector:CurrentData():Ret=" + result);
            return ret;
        }

        //
        // 設定データの値をチェックする
        // 
        public static Hashtable CheckCurrentData(String name, ref RefersTag refers, String value)
        {
            // Only FontSize is handled; every other name returns null, as does any exception.
            Cmn.In("Inspector:CheckCurrentData()");

            try
            {
                // フォントサイズ
                if (String.Compare(name, "FontSize", true) == 0)
                {
                    // The current "face,size" entry is rewritten with the new size. For example,
                    // "A,12" with value "14" gives "A,14" under key "1". The whole table is
                    // returned for the caller to store.
                    Hashtable hs = refers.GetCurrentSettingData();
                    hs["1"] = NewFontSize(ref hs, value);
                    return hs;
                }
                return null;

            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "Inspector:CheckCurrentData()");
                return null;
            }
            finally
            {
                Cmn.Out("Inspector:CheckCurrentData():END");
            }
        }


        /// <summary>
        /// フォントを取得する
        /// </summary>
        /// <param name="newVal">フォントの大きさ</param>
        /// <returns>取得したフォント</returns>
        public static Font GetFont(string newVal)
        {
            Cmn.In("Inspector:GetFont()");

            try
            {
                // Every link of the chain is checked before use; a missing one throws into the
                // catch, so callers get null rather than an exception.
                ConfigInfo conf = ConfigInfo.Instance;
                if ((conf != null) &&
                    (conf.FontSize != null) &&
                    (conf.FontSize.SettingTag != null) &&
                    (conf.FontSize.SettingTag.RefersTag != null))
                {
                    // 現在の設定値を取得
                    Hashtable cur = conf.FontSize.SettingTag.RefersTag.GetCurrentSettingData();

                    // 新しい設定を取得
                    string rtn = NewFontSize(ref cur, newVal);
                    // NewFontSize would throw rather than return empty on bad input, and that
                    // exception is also caught below, yielding null.
                    if (!String.IsNullOrEmpty(rtn))
                    {
                        // The rebuilt "face,size" string is passed on together with the fixed 1.0
                        // argument.
                        return ALMEVIKControl.ALMEVIKUtils.getFont(rtn, 1.0, null);
                    }
                    else
                    {
                        throw new Exception("フォントの設定値が作成できません。");
                    }
                }
                else
                {
                    throw new Exception("設定情報がありません。");
                }

            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "Inspector:GetFont()");
                return null;
            }
            finally
            {
                Cmn.Out("Inspector:GetFont():END");
            }
        }

        #endregion

        #region Private --------------------------------------------------

        //
        // フォントサイズを編集する
        //
        public static string NewFontSize(ref Hashtable hs, String val)
        {
            Cmn.In("Inspector:NewFontSize()");
            // Has no catch of its own, so a missing "1" entry or a value without a comma throws to
            // the calling method's handler.
            String fontSetting = (String)hs["1"];
            String[] fontParts = fontSetting.Split(',');
            StringBuilder sb = new StringBuilder();
            // Only the face part is kept: "A,12,X" with val "14" becomes "A,14", so any parts
            // after the size are dropped.
            sb.Append(fontParts[0]);
            sb.Append(",");
            sb.Append(val);

            Cmn.Out("Inspector:NewFontSize():Ret=" + sb.ToString());
            return sb.ToString();
        }

        // (1)フォントサイズ
        private static bool FontSize(ref Hashtable hs, out string value)
        {
            Cmn.In("Inspector:FontSize()");
            String fontSetting = (String)hs["1"];
            String[] fontParts = fontSetting.Split(',');
            // Returns the size part unchanged, with no range check or item lookup.
            value = fontParts[1];

            Cmn.Out("Inspector:FontSize():Ret=" + fontParts[1]);

            return false;// 入力値チェックで、ない場合があるので
        }

        // (2)スキャンスピード
        private static bool ScanSpeed(ref ItemListTag items, ref Hashtable hs, out string value)
        {
            bool ret = false;
            Cmn.In("Inspector:ScanSpeed()");
            int spd = 0;
            // Clamps the speed to 400..8000, and ret is true only when clamping happened. The
            // clamped value is written back into hs, which is the caller's current-data table,
            // before the item lookup.
            if (Int32.TryParse((string)hs["1"], out spd))
            {
                if (spd < 400)
                {
                    spd = 400;
                    ret = true;
                }
                else if (spd > 8000)
                {
                    spd = 8000;
                    ret = true;
                }
                hs["1"] = spd.ToString();

                string val = items.GetItemTextByValue(ref hs);
                if (String.IsNullOrEmpty(val))
                {
                    // Without a matching item the value is shown divided by 1000. For example, 250
                    // is clamped to 400 and shown as "0.4", 9000 becomes 8000 and shows "8", and
                    // 1500 shows "1.5". double.ToString uses the current culture's decimal
                    // separator.
                    double dval = spd / 1000.0;
                    value = dval.ToString();
                }
                else
                {
                    value = val;
                }
            }
            else
            {
                // Unparsable text gives an empty value and false, so the caller leaves its result
                // empty.
                value = "";
            }
            Cmn.Out("Inspector:ScanSpeed():Ret=" + value);

            return ret;
        }
        
        // (3)文字パネルサイズ
        private static bool MojiPanelSize(ref ItemListTag items, out string value)
        {
            Cmn.In("Inspector:MojiPanelSize()");

            // Ignores the stored value and returns the text of the item whose value under "1" is
            // "Big", or whatever the lookup gives if none exists.
            Hashtable hs = new Hashtable();
            hs.Add("1", "Big");
            value = items.GetItemTextByValue(ref hs);

            Cmn.Out("Inspector:MojiPanelSize():END");
            return true;
        }

        // (13)文字パネルSCALE
        private static bool MojiPanelScale(ref ItemListTag items, ref Hashtable hs, out string value)
        {
            Cmn.In("Inspector:MojiPanelScale()");

            bool ret = false;
            double dbl = 0;
            Hashtable set = new Hashtable();

            // Any value up to 1 maps to "1.0" and anything above maps to "2.0". For example, "1.5"
            // gives "2.0". Unparsable text also falls back to "1.0".
            if (Double.TryParse((string)hs["1"], out dbl))
            {
                if (dbl <= 1) // 等倍
                {
                    set.Add("1", "1.0");
                    ret = true;
                }
                else if (dbl > 1) // 2倍
                {
                    set.Add("1", "2.0");
                    ret = true;
                }
                // A new table is used here, so unlike the numeric helpers this one leaves the
                // caller's hs unchanged.
                value = items.GetItemTextByValue(ref set);
            }
            else
            {
                set.Add("1", "1.0");
                ret = true;
                value = items.GetItemTextByValue(ref set);
            }


            Cmn.Out("Inspector:MojiPanelScale():END");
            return ret;
        }

        // (4)サウンド機能, (5)転記文字
        private static bool SoundFunction(ref ItemListTag items, out string value)
        {
            Cmn.In("Inspector:SoundFunction()");

            // The lookup table carries values for both reference ids "1" and "2", so the match is
            // made against this two-entry combination.
            Hashtable hs = new Hashtable();
            hs.Add("1", "false");
            hs.Add("2", "true");
            value = items.GetItemTextByValue(ref hs);

            Cmn.Out("Inspector:SoundFunction():END");
            return true;
        }
        // (6)読み上げタイプ
        private static bool ReadType(ref ItemListTag items, out string value)
        {
            Cmn.In("Inspector:ReadType()");

            // Fixed lookup of the item whose "1" value is "false", regardless of the stored data.
            Hashtable hs = new Hashtable();
            hs.Add("1", "false");
            value = items.GetItemTextByValue(ref hs);

            Cmn.Out("Inspector:ReadType():END");
            return true;
        }
        // (7)読み上げ声質
        private static bool ReadVoiceType(ref ItemListTag items, out string value)
        {
            Cmn.In("Inspector:ReadVoiceType()");

            // Fixed lookup of the item whose "1" value is "1", regardless of the stored data.
            Hashtable hs = new Hashtable();
            hs.Add("1", "1");
            value = items.GetItemTextByValue(ref hs);

            Cmn.Out("Inspector:ReadVoiceType():END");
            return true;
        }
        // (8)読み上げ速度  
        private static bool ReadSpeedType(ref ItemListTag items, ref Hashtable hs, out string value)
        {
            Cmn.In("Inspector:ReadSpeedType()");
            bool ret = false;
            int typ = 5;
            // Valid range is 0..9. Negatives become 2 and values above 9 become 8, so 12 is shown
            // as "8" when no item matches. Only these substitutions set ret.
            if (Int32.TryParse((string)hs["1"], out typ))
            {
                if (typ < 0)
                {
                    typ = 2;
                    ret = true;
                }
                else if (typ > 9)
                {
                    typ = 8;
                    ret = true;
                }
                // Writes the clamped value back into the caller's current-data table before
                // looking up its item text.
                hs["1"] = typ.ToString();
                string val = items.GetItemTextByValue(ref hs);
                if (String.IsNullOrEmpty(val))
                {
                    value = typ.ToString();
                }
                else
                {
                    value = val;
                }
            }
            else
            {
                value = "";
            }
            Cmn.Out("Inspector:ReadSpeedType():Ret=" + value);
            return ret;

        }
        // (9)読み上げ声高
        private static bool ReadVoicePitch(ref ItemListTag items, ref Hashtable hs, out string value)
        {
            Cmn.In("Inspector:ReadVoicePitch()");
            bool ret = false;
            int typ = 5;
            // Same rules as the speed helper: 0..9 is kept, negatives become 2, and values above 9
            // become 8, written back into hs.
            if (Int32.TryParse((string)hs["1"], out typ))
            {
                if (typ < 0)
                {
                    typ = 2;
                    ret = true;
                }
                else if (typ > 9)
                {
                    typ = 8;
                    ret = true;
                }
                hs["1"] = typ.ToString();
                string val = items.GetItemTextByValue(ref hs);
                if (String.IsNullOrEmpty(val))
                {
                    value = typ.ToString();
                }
                else
                {
                    value = val;
                }
            }
            else
            {
                value = "";
            }
            Cmn.Out("Inspector:ReadVoicePitch():Ret=" + value);
            return ret;
        }
        // (10)読み上げ音量
        private static bool ReadVolume(ref ItemListTag items, ref Hashtable hs, out string value)
        {
            Cmn.In("Inspector:ReadVolume()");
            bool ret = false;
            int typ = 7;
            // Volume differs from speed and pitch in its upper clamp: values above 9 become 9, and
            // negatives still become 2.
            if (Int32.TryParse((string)hs["1"], out typ))
            {
                if (typ < 0)
                {
                    typ = 2;
                    ret = true;
                }
                else if (typ > 9)
                {
                    typ = 9;
                    ret = true;
                }
                // The clamped volume replaces the stored entry, so the caller's table reflects the
                // corrected value.
                hs["1"] = typ.ToString();
                string val = items.GetItemTextByValue(ref hs);
                if (String.IsNullOrEmpty(val))
                {
                    value = typ.ToString();
                }
                else
                {
                    value = val;
                }
            }
            else
            {
                value = "";
            }
            Cmn.Out("Inspector:ReadVolume():Ret=" + value);
            return ret;
        }
        

        // (11)ブラウザパネルサイズ
        private static bool BrowserPanelSize(ref ItemListTag items, out string value)
        {
            Cmn.In("Inspector:BrowserPanelSize()");

            // Ignores the stored value and looks up the item whose "1" value is "0".
            Hashtable hs = new Hashtable();
            hs.Add("1", "0"); // ALL OFF
            value = items.GetItemTextByValue(ref hs);

            Cmn.Out("Inspector:BrowserPanelSize():END");
            return true;
        }

        // (14)検索エンジンパネルURL
        private static bool BrowserSearchEngine(ref ItemListTag items, out string value)
        {
            Cmn.In("Inspector:BrowserSearchEngine()");

            // Looks up the item whose "1" value is this fixed address; an empty value comes back
            // if no item carries it.
            Hashtable hs = new Hashtable();
            hs.Add("1", "http://www.google.co.jp/");
            value = items.GetItemTextByValue(ref hs);

            Cmn.Out("Inspector:BrowserSearchEngine():END");
            return true;
        }
        
        // (12)ウィンド操作パネル
        private static bool WinCtrlPanel(ref ItemListTag items, out string value)
        {
            Cmn.In("Inspector:WinCtrlPanel()");

            // Uses the same "0" lookup as the browser panel helper and likewise always returns
            // true.
            Hashtable hs = new Hashtable();
            hs.Add("1", "0"); // ALL OFF
            value = items.GetItemTextByValue(ref hs);

            Cmn.Out("Inspector:WinCtrlPanel():END");
            return true;
        }

        #endregion
    }



    //    
    // アイテムタグクラス
    //
    internal class ItemTag {

        #region Private --------------------------------------------------
        /// <summary>
        /// Display text of the item; it is null until parsed or set, and a null value suppresses
        /// the Text element on output.
        /// </summary>
        private String _text;
        #endregion

        #region Public -------------------------------------------------
        public String Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        /// <summary>
        /// Maps ReferID attribute strings to the values an item stands for; it is the table that
        /// ItemListTag matches settings against.
        /// </summary>
        public Hashtable Values
        {
            get { return this._values; }
            set { this._values = value; }
        }

        /// <summary>
        /// Builds an ItemTag from an Item element: the Text child's inner text becomes Text, and
        /// each Value child becomes an entry keyed by its ReferID.
        /// </summary>
        public static ItemTag XmlParser(XmlElement element)
        {
            Cmn.In("ItemTag:XmlParser()");
            ItemTag itemTag = new ItemTag();
            try
            {
                // Item:Text
                XmlNode node = element.SelectSingleNode("Text");
                // A missing Text child leaves Text null instead of failing.
                if (node != null)
                {
                    itemTag.Text = node.InnerText;
                }
                // Item:Value
                XmlNodeList values = element.SelectNodes("Value");
                foreach (XmlElement el in values)
                {
                    // A Value without ReferID is stored under an empty-string key. A repeated
                    // ReferID makes Hashtable.Add throw, which the catch logs, so the remaining
                    // Value elements are skipped and a partial item is returned.
                    itemTag._values.Add(el.GetAttribute("ReferID"), el.InnerText);
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "ItemTag:XmlParser()");
            }
            Cmn.Out("ItemTag:XmlParser():END");
            return itemTag;
        }

        //
        // XML Data 取得
        //
        public XmlElement ToXmlData(XmlDocument doc)
        {
            Cmn.In("ItemTag:ToXmlData()");
            // The element is created but not attached to doc; the caller must append it where it
            // belongs.
            XmlElement item = doc.CreateElement("Item");
            try
            {
                {
                    if (Text != null)
                    {
                        XmlElement element = doc.CreateElement("Text");
                        XmlText textNode = doc.CreateTextNode(Text);
                        element.AppendChild(textNode);
                        item.AppendChild(element);
                    }
                    // Value elements follow Hashtable enumeration order, not the order in which
                    // they were parsed.
                    if (_values.Count > 0)
                    {
                        foreach (string id in _values.Keys)
                        {
                            string value = (string)_values[id];
                            // Entries with null values are dropped, so a parse-then-write round
                            // trip keeps only non-null values.
                            if (value != null)
                            {
                                XmlElement element = doc.CreateElement("Value");
                                XmlText textNode = doc.CreateTextNode(value);
                                element.AppendChild(textNode);
                                element.SetAttribute("ReferID", id);
                                item.AppendChild(element);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "ItemTag:ToXmlData()");
            }
            Cmn.Out("ItemTag:ToXmlData():END");
            return item;
        }
        #endregion

        /// <summary>
        /// Initialised on construction so XmlParser and ToXmlData can use it directly; it becomes
        /// null only if the Values setter assigns null.
        /// </summary>
        private Hashtable _values = new Hashtable();
    }
}
