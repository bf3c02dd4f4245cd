/*
 * Reads a list of choices from an XML element and answers lookups over it, each choice being an
 * ItemTag with a display Text and a Hashtable of Values. XmlParser must build the instance first,
 * since it fills both the ordered choice list and the optional default choice that every other
 * method reads. Label lookups scan the list in document order and return the first
 * case-insensitive match, while the default getters read only the separately parsed default.
 * Failures are passed to Cmn.ExceptionHandler, and the methods return partial or null results
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using AlneTia.DenUtil;

namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// データの入力値と表示用テキストを管理するクラス
    /// </summary>
    class ItemListTag
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="element">代表値Node</param>
        /// <returns>ItemListTagのインスタンス</returns>
        public static ItemListTag XmlParser(XmlElement element)
        {
            Cmn.In("ItemListTag:XmlParser()");
            // The instance is created before the try so that a parse failure part-way still
            // returns it, holding whichever items were added before the exception.
            ItemListTag instance = new ItemListTag();
            try
            {
                // 複数セットされるItemを格納
                XmlNodeList nodes = element.SelectNodes("Item");
                foreach (XmlElement eItemSet in nodes)
                {
                    instance._items.Add(ItemTag.XmlParser(eItemSet));
                }

                // 代表値(実行時に表中の値を代替するもの)
                XmlElement eDefault = (XmlElement)element.SelectSingleNode("Item[@Default='TRUE']");
                // With no default element, _default stays null and both default getters return
                // null.
                if (eDefault != null)
                {
                    instance._default = ItemTag.XmlParser(eDefault);
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "ItemListTag:XmlParser()");
            }
            Cmn.Out("ItemListTag:XmlParser():END");
            return instance;
        }

        /// <summary>
        /// 表示用テキスト一覧を取得する
        /// </summary>
        /// <returns>表示用テキスト一覧</returns>
        public string[] GetAllItemText()
        {
            Cmn.In("ItemListTag:GetAllItemText()");
            // Null items are skipped, so the label array may be shorter than _items but keeps its
            // order.
            List<string> results = new List<string>();
            try
            {
                foreach (ItemTag item in this._items)
                {
                    if (item != null) results.Add(item.Text);
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "ItemListTag:GetAllItemText()");
            }
            Cmn.Out("ItemListTag:GetAllItemText():END");
            return results.ToArray();
        }

        /// <summary>
        /// 値に対応する表示用テキストを取得する
        /// </summary>
        /// <param name="hs">値</param>
        /// <returns>値に対応する表示用テキスト</returns>
        public string GetItemTextByValue(ref Hashtable hs)
        {
            Cmn.In("ItemListTag:GetItemTextByValue()");
            try
            {
                foreach (ItemTag item in this._items)
                {
                    // A choice matches only if it has exactly as many values as hs and every key
                    // in hs compares equal ignoring case. For example, item Values {Mode:"on"}
                    // matches hs {Mode:"ON"}, but not {Mode:"ON", Level:"1"}.
                    if (item.Values.Count == hs.Count)
                    {
                        bool same = true;
                        foreach (string key in hs.Keys)
                        {
                            // A key that is absent from item.Values gives null, which does not
                            // equal a non-null string, so that choice fails to match.
                            if (string.Compare((string)item.Values[key], (string)hs[key], true) != 0)
                                same = false;
                        }
                        if (same) return item.Text;
                    }
                }
                Cmn.Trace("対応する表示用テキストが見つかりませんでした。", CustomTraceCategory.Variable);
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "ItemListTag:GetItemTextByValue()");
                // Null means an exception occurred, which lets callers tell it apart from the
                // empty string returned when nothing matched.
                return null;
            }
            finally
            {
                Cmn.Out("ItemListTag:GetItemTextByValue():END");
            }
            return string.Empty;
        }

        /// <summary>
        /// 表示用テキストに対応する値を取得する
        /// </summary>
        /// <param name="itemText">表示用テキスト</param>
        /// <returns>表示用テキストに対応する値</returns>
        public Hashtable GetValueByItemText(string itemText)
        {
            Cmn.In("ItemListTag:GetValueByItemText()");
            try
            {
                foreach (ItemTag item in this._items)
                {
                    // The first choice in list order whose label equals itemText ignoring case
                    // wins, and null is returned if none does.
                    if (item != null && string.Compare(item.Text, itemText, true) == 0)
                    {
                        return item.Values;
                    }
                }
                Cmn.Trace("対応する値が見つかりませんでした。", CustomTraceCategory.Variable);
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "ItemListTag:GetValueByItemText()");
                return null;
            }
            finally
            {
                Cmn.Out("ItemListTag:GetValueByItemText():END");
            }
            return null;
        }

        /// <summary>
        /// 代表値の表示用テキストを取得する
        /// </summary>
        /// <returns>代表値の表示用テキスト</returns>
        public string GetDefaultItemText()
        {
            Cmn.In("ItemListTag:GetDefaultItemText()");
            try
            {
                // The finally block still runs after this return.
                if (_default != null) return _default.Text;    // 実行時の代替値を返す
                return null;
            }
            finally
            {
                Cmn.Out("ItemListTag:GetDefaultItemText():END");
            }
        }

        /// <summary>
        /// 代表値の値を取得する
        /// </summary>
        /// <returns>代表値の値</returns>
        public Hashtable GetDefaultValue()
        {
            Cmn.In("ItemListTag:()");
            try
            {
                if (_default != null) return _default.Values;    // 実行時の代替値を返す
                return null;
            }
            finally
            {
                Cmn.Out("ItemListTag:():END");
            }
        }

        // 表示用テキストと値のペアを管理するリスト
        private List<ItemTag> _items = new List<ItemTag>();

        /// <summary>
        /// Holds the choice marked Default='TRUE', or null when there is none.
        /// </summary>
        private ItemTag _default;
    }
}
