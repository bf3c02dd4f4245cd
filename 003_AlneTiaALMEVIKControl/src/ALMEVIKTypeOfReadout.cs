/*
 * Readout target kinds; Default and KeyboardMenu share value 1, so they compare equal.
 */
using System.Windows.Forms;
using System.Security.Permissions;

namespace AlneTia.ALMEVIKControl
{
  //読み上げ対象機能タイプ
  public enum ALMEVIKTypeOfReadout
	{
    Default	   = 1,	/*::< キーボードメニュー */
    KeyboardMenu = 1,	/*::< キーボードメニュー */
    Keyboard     = 2,	/*::< キーボード */
	}
}
