/*
 * Extension settings screen: it gives BaseUserCtrl its title and three rows, none with a unit
 * suffix; display and command handling are all in the base class.
 */
namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// 拡張設定画面（ブラウザの大きさ、検索エンジン、Windows操作パネル）
    /// </summary>
    public class ExtensionSettingUserCtrl : BaseUserCtrl
    {
        public ExtensionSettingUserCtrl()
            : base("拡張設定", new string[][] {
                new string[] { "BrowserPanelSize", "ブラウザの大きさ", "" },
                new string[] { "BrowserSearchEngine", "検索エンジン", "" },
                new string[] { "WinCtrlPanel", "Windows操作パネル", "" } })
        {
        }
    }
}
