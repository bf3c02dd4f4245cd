/*
 * Represents one setting element from the configuration XML: its Name attribute, an optional
 * Refers child that reads and writes the stored value, and an optional ItemList child that maps an
 * item text to a Hashtable. SetCurrentData first lets Inspector.CheckCurrentData produce the data
 * to write and falls back to the item list's mapping for the given text.
 */
using System;
using System.Collections;
using System.Xml;

namespace AlneTia.DorbeRex.DENCFGEU
{
    class SettingTag
    {
        /// <summary>
        /// Empty when the XML element has no Name attribute, since GetAttribute returns an empty
        /// string then.
        /// </summary>
        private string _nameAttribute;
        private RefersTag _refersTag;
        private ItemListTag _itemListTag;

        public string NameAttribute 
        { 
            get 
            {
                return _nameAttribute;
            }
            set
            {
                _nameAttribute = value;
            }
        }
        internal RefersTag RefersTag 
        { 
            get
            {
                return _refersTag;
            }
            set
            {
                _refersTag = value;
            }
        }
        internal ItemListTag ItemListTag
        {
            get
            {
                return _itemListTag;
            }
            set
            {
                _itemListTag = value;
            }
        }

        //XML
        public static SettingTag XmlParser(XmlNode node)
        {
            // Reads the Name attribute and the first direct child elements named Refers and
            // ItemList; a missing child leaves that property null. A node that is not an
            // XmlElement fails the cast, which is logged and yields null.
            Cmn.In("SettingTag:XmlParser()");
            SettingTag settingTag = new SettingTag();
            try
            {
                XmlElement element = (XmlElement)node;

                //属性の取得
                settingTag.NameAttribute = element.GetAttribute("Name");

                //Refers
                XmlNode nodeRef = element.SelectSingleNode("Refers");
                if (nodeRef != null)
                {
                    settingTag.RefersTag = RefersTag.XmlParser((XmlElement)nodeRef);
                }
                //ListItem
                nodeRef = element.SelectSingleNode("ItemList");
                if (nodeRef != null)
                {
                    settingTag.ItemListTag = ItemListTag.XmlParser((XmlElement)nodeRef);
                }

                return settingTag;
            }
            catch (Exception e)
            {
                Cmn.ExceptionHandler(e,"SettingTag:XmlParser()");
                return null;
            }
            finally
            {
                Cmn.Out("SettingTag:XmlParser():END");
            }
        }

        /// <summary>
        /// Delegates to the Refers child, so it requires a setting that had a Refers element.
        /// </summary>
        public Hashtable GetCurrentData()
        {
            Cmn.In("SettingTag:GetCurrentData()");
            try
            {
                return (this._refersTag.GetCurrentSettingData());
            }
            finally
            {
                Cmn.Out("SettingTag:GetCurrentData():END");
            }
        }

        /// <summary>
        /// Returns false when neither Inspector.CheckCurrentData nor the item list yields data for
        /// val; otherwise returns the Refers child's result of writing that Hashtable.
        /// </summary>
        public bool SetCurrentData(string val)
        {
            Cmn.In("SettingTag:SetCurrentData()");
            try
            {
                Hashtable dbData = Inspector.CheckCurrentData(
                                this._nameAttribute,
                                ref this._refersTag,
                                val);
                if (dbData != null)
                {
                    return this._refersTag.SetCurrentSettingData(ref dbData);
                }
                else
                {
                    dbData = this._itemListTag.GetValueByItemText(val);
                    if (dbData != null)
                    {
                        return this._refersTag.SetCurrentSettingData(ref dbData);
                    }
                    else
                    {
                        return (false);
                    }

                }
            }
            finally
            {
                Cmn.Out("SettingTag:SetCurrentData():END");
            }
        }

        /// <summary>
        /// Returns null when the setting has no ItemList; SettingItem turns that into an empty
        /// choice list.
        /// </summary>
        public string[] GetSettingData()
        {
            Cmn.In("SettingTag:GetSettingData()");
            try
            {
                if (this._itemListTag != null)
                {
                    return this._itemListTag.GetAllItemText();
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                Cmn.Out("SettingTag:GetSettingData():END");
            }
        }
    }
}
