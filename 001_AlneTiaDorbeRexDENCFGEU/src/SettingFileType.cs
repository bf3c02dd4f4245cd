namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// 設定ファイルの形式を定義します。
    /// </summary>
    public enum SettingFileType
    {
        /// <summary>不明</summary>
        Unknown = 0,
        /// <summary>XMLファイル</summary>
        XML = 1,
        /// <summary>INIファイル</summary>
        INI = 2,
    }
}
