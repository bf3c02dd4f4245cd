/*
 * Parses a group of Refer XML elements into ReferTag objects and moves their setting strings in
 * and out as a Hashtable keyed by ID. XmlParser fills two structures: the keyed collection, which
 * holds every element, and _ids, which holds each ID once in first-seen order.
 * GetCurrentSettingData walks _ids, while SetCurrentSettingData walks the whole collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// 外部参照アイテム
    /// </summary>
    class RefersTag
    {
        #region [private field]
        /// <summary>
        /// IDs are unique ignoring case here, even though the collection may hold several entries
        /// per ID.
        /// </summary>
        List<string> _ids = new List<string>();
        NameReferTagCollection _referCollection = new NameReferTagCollection();
        #endregion

        #region [static function]
        /// <summary>
        /// XmlElementからオブジェクトを生成する。
        /// </summary>
        /// <param name="element">該当パラメータのXmlElement</param>
        /// <returns>外部参照アイテム一式オブジェクト</returns>
        public static RefersTag XmlParser(XmlElement element)
        {
            // If an element fails to parse, the error goes to Cmn.ExceptionHandler and the object
            // is returned with only the elements read before it.
            Cmn.In("RefersTag:XmlParser()");
            RefersTag ret = new RefersTag();
            try {
                XmlNodeList lst = element.SelectNodes("Refer");
                ReferTag rt;
                bool isNew;
                foreach (XmlElement e in lst)
                {
                    rt = ReferTag.XmlParser(e);
                    // Duplicates are added as well, so reading back with the same ID returns only
                    // the first of them.
                    ret._referCollection.Add(rt.ID, rt);
                    isNew = true;
                    foreach (string id in ret._ids)
                    {
                        if (String.Compare(id, rt.ID, true) == 0)
                        {
                            //N回目移行の登録の場合)
                            isNew = false;
                        }
                    }
                    if (isNew)
                    {
                        //１回目の登録の場合)
                        ret._ids.Add(rt.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "RefersTag:XmlParser()");
            }
            Cmn.Out("RefersTag:XmlParser():END");

            return ret;
        }
        #endregion

        #region [interface]
        /// <summary>
        /// 現在の外部参照アイテムの設定情報（コントロールの値設定置き換え文字列）を取得。
        /// </summary>
        /// <returns>外部参照アイテムのコントロールの値設定置き換え文字列一式</returns>
        public Hashtable GetCurrentSettingData()
        {
            Cmn.In("RefersTag:GetCurrentSettingData()");
            Hashtable hs = new Hashtable();
            try {
                ReferTag rt;
                // For IDs "A", "a" and "B", _ids holds "A" and "B", so this produces two entries,
                // each from the first matching ReferTag.
                foreach (string id in _ids)
                {
                    rt = _referCollection[id];
                    hs.Add(rt.ID, rt.ReadSettingData());
                }
            }
            catch (Exception ex)
            {
                // On failure, the partly filled table is still returned.
                Cmn.ExceptionHandler(ex, "RefersTag:GetCurrentSettingData()");
            }
            Cmn.Out("RefersTag:GetCurrentSettingData():END");
            return hs;
        }
        /// <summary>
        /// 外部参照アイテムのコントロールの値設定置き換え文字列一式の設定
        /// </summary>
        /// <param name="hs">外部参照アイテムのコントロールの値設定置き換え文字列一式</param>
        /// <returns>戻り値（True:成功 False:失敗）</returns>
        public bool SetCurrentSettingData(ref Hashtable hs)
        {
            Cmn.In("RefersTag:SetCurrentSettingData()");
            try {
                string data;
                int idx;
                ReferTag rt;
                foreach (string id in hs.Keys)
                {
                    // A non-string value throws here, and the method returns false with earlier
                    // writes already applied.
                    data = (string)hs[id];
                    idx = 0;
                    // Matches by position rather than by key, because a key lookup reaches only
                    // the first entry. For entries "A", "a" and "B" with hs {"A": x}, the entries
                    // at indexes 0 and 1 both receive x. Keys in hs with no match are ignored.
                    foreach (string key in _referCollection.AllKeys)
                    {
                        if (String.Compare(key, id, true) == 0)
                        {
                            rt = _referCollection[idx];
                            rt.WriteSettingData(data);
                        }
                        idx++;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "RefersTag:SetCurrentSettingData()");
                return false;
            }
            finally
            {
                Cmn.Out("RefersTag:SetCurrentSettingData():END");
            }
        }

        #endregion
   }
}
