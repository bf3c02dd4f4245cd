/*
 * Holds one configurable setting for the form: its parsed SettingTag, the current value, the list
 * of allowed values and a modified flag. XmlParser and Reset load the current value through
 * Inspector and the choices from the tag, then make sure the current value appears among the
 * choices. SetCurrentData accepts only values from that list. Save passes the current value to
 * SettingTag.SetCurrentData only when the item is flagged as modified.
 */
using System;
using System.Xml;

namespace AlneTia.DorbeRex.DENCFGEU
{
    class SettingItem
    {
        #region Property
        internal SettingTag SettingTag
        {
            get
            {
                return this._settingTag;
            }
        }
        public string CurrentData
        {
            get
            {
                return _currentData;
            }
            set
            {
                _currentData = value;
            }
        }
        public string[] SettingData
        {
            get
            {
                return this._settingData;
            }
        }
        /// <summary>
        /// True after a change to a different value, or after loading when Inspector.GetCurrentData
        /// returned true; Save uses it to decide whether to write.
        /// </summary>
        public bool IsModify
        {
            get
            {
                return this._modify;
            }
        }
        public string Name
        {
            get 
            { 
                return this._name; 
            }
        }
        #endregion //Property

        #region Public Method

        /// <summary>
        /// Builds an item from one setting XML node; any exception is logged and null is returned,
        /// so callers must check for null.
        /// </summary>
        public static SettingItem XmlParser(XmlNode node)
        {
            Cmn.In("SettingItem:XmlParser()");
            try
            {
                SettingItem settingItem = new SettingItem();
                SettingTag settingTag = SettingTag.XmlParser(node);
                settingItem._settingTag = settingTag;
                
                // 現在値の取得
                if (Inspector.GetCurrentData(ref settingTag, out settingItem._currentData))
                {
                    // 更新マーク
                    settingItem._modify = true;
                }

                settingItem._settingData = settingTag.GetSettingData();

                // 重複データチェック
                SettingDataDuplicationCheck(settingItem._currentData, ref settingItem._settingData);
                settingItem._name = settingTag.NameAttribute;

                return settingItem;
            }
            catch (Exception e)
            {
                Cmn.ExceptionHandler(e, "SettingItem:XmlParser()");
                return null;
            }
            finally
            {
                Cmn.Out("SettingItem:XmlParser():END");
            }
        }

        /// <summary>
        /// Accepts val only if it matches a choice ignoring case, and stores val with its own
        /// casing. Example: choices On and Off with current On; val off matches Off and differs
        /// from On, so the item is marked modified and current becomes off. A value not in the list
        /// returns false and changes nothing.
        /// </summary>
        public bool SetCurrentData(string val)
        {
            Cmn.In("SettingItem:SetCurrentData()");
            try
            {
                foreach (string s in this._settingData)
                {
                    if (string.Compare(s, val, true) == 0)
                    {
                        if (string.Compare(val, this._currentData, true) != 0)
                        {
                            this._modify = true;
                        }

                        this._currentData = val;
                        return (true);
                    }
                }

                return (false);
            }
            catch (Exception e)
            {
                Cmn.ExceptionHandler(e, "SettingItem:SetCurrentData()");
                return (false);
            }
            finally
            {
                Cmn.Out("SettingItem:SetCurrentData():END");
            }
        }

        /// <summary>
        /// Exceptions from the tag are not caught here and reach the caller; an unmodified item
        /// counts as saved and returns true.
        /// </summary>
        public bool Save()
        {
            Cmn.In("SettingItem:Save()");
            try
            {
                if (this._modify)
                {
                    return (this._settingTag.SetCurrentData(this._currentData));
                }
                else
                {
                    return (true);
                }
            }
            finally
            {
                Cmn.Out("SettingItem:Save():END");
            }
        }
        public void Reset()
        {
            Cmn.In("SettingItem:Reset()");
            try
            {
                // The flag is cleared first so that only Inspector.GetCurrentData can set it
                // again; any change made since loading is dropped.
                this._modify = false;
                // 現在値の取得
                if (Inspector.GetCurrentData(ref this._settingTag, out this._currentData))
                {
                    // 更新マーク
                    this._modify = true;
                }

                this._settingData = this._settingTag.GetSettingData();
                
                // 重複データチェック
                SettingDataDuplicationCheck(this._currentData, ref this._settingData);
            }
            finally
            {
                Cmn.Out("SettingItem:Reset():END");
            }
        }
        #endregion  //Public Method

        #region Private Method
        /// <summary>
        /// Ensures a non-empty current value is one of the choices, comparing without case and
        /// skipping null or empty entries. Example: choices A and B with current c gives A, B, c;
        /// current b leaves the array unchanged; an empty current value never adds an entry.
        /// </summary>
        private static void SettingDataDuplicationCheck(string current, ref string[] settingdata)
        {
            Cmn.In("SettingItem:SettingDataDuplicationCheck()");
            try
            {

                // A setting without an item list offers only its current value.
                if (settingdata == null)
                {
                    settingdata = new string[0];
                }

                //選択データの存在チェック
                bool existenceFlg = false;
                foreach (string s in settingdata)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        if (string.Compare(current, s, true) == 0)
                        {
                            existenceFlg = true;
                        }
                    }
                }

                //存在しない場合の処理
                if (!existenceFlg && !string.IsNullOrEmpty(current))
                {
                    // The receiver of CopyTo is evaluated before the argument, so the old array is
                    // copied into the new, one-longer array that the assignment has just stored in
                    // settingdata.
                    settingdata.CopyTo(settingdata = new string[settingdata.Length + 1], 0);
                    settingdata[settingdata.Length - 1] = current;
                }
            }
            finally
            {
                Cmn.Out("SettingItem:SettingDataDuplicationCheck():END");
            }

        }
        #endregion  //Private Method

        #region Private Variable

        private SettingTag _settingTag;
        private string[] _settingData;
        private string _currentData = string.Empty;
        private bool _modify;                   // Save時にDB更新を行うか
        private string _name = string.Empty;
        #endregion //Private Variable
    }
}
