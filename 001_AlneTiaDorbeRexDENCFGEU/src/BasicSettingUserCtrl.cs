/*
 * Basic settings screen: it hands BaseUserCtrl its title and four rows, with point and second
 * suffixes for font size and scan speed, and leaves all display and commands to the base.
 */
namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// 基本設定画面（文字の大きさ、スキャン速度、文字盤の大きさ、文字盤拡大表示）
    /// </summary>
    public class BasicSettingUserCtrl : BaseUserCtrl
    {
        public BasicSettingUserCtrl()
            : base("基本設定", new string[][] {
                new string[] { "FontSize", "文字の大きさ", " ポイント" },
                new string[] { "ScanSpeed", "スキャン速度", " 秒" },
                new string[] { "MojiPanelSize", "文字盤の大きさ", "" },
                new string[] { "MojiPanelScale", "文字盤拡大表示", "" } })
        {
        }
    }
}
