/*
 * Stores ReferTag objects under string keys by wrapping NameObjectCollectionBase, which by default
 * compares keys case-insensitively and accepts duplicate keys; values can be read by key, which
 * returns the first match, or by position.
 */
using System.Collections.Specialized;

namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// 外部参照アイテムコレクション
    /// </summary>
    /// <remarks>外部参照アイテムを設定定義キーで管理</remarks>
    internal class NameReferTagCollection : NameObjectCollectionBase
 
    {
        /// <summary>
        /// BaseAdd does not reject an existing key, so calling this twice with the same ID keeps
        /// both entries.
        /// </summary>
        public void Add(string referID, ReferTag referTag)
        {
            BaseAdd(referID, referTag);
        }

        public  ReferTag this[string key]
        {
            get { return (ReferTag)BaseGet(key); }
            // If the key is absent, BaseSet adds a new entry; otherwise it replaces the first
            // entry with that key.
            set { BaseSet(key, value); }
        }
        public  ReferTag this[int index]
        {
            get { return (ReferTag)BaseGet(index); }
            set { BaseSet(index, value); }
        }

        public string[] AllKeys {
            get { return BaseGetAllKeys(); }
        }
        public System.Array AllValues {
            get { return BaseGetAllValues(); }
        }
    }
}
