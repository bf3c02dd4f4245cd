/*
 * Interfaces a scannable on-screen control implements so the host can move a switch-driven scan
 * cursor through it: step, decide, release, gain and lose focus, and supply short, help and
 * readout texts. IKEDEditControl adds caret display and its inner window handle, and IKEDScanGroup
 * exposes the count and flag that set how far one switch press moves the cursor.
 */
using System;

namespace AlneTia.ALMEVIKControl
{
	public interface IKEDControl
	{
		bool ScanNext();

		void ScanDecide();
		void ScanReleaseButton();

		void ScanGetFocus();
		void ScanLoseFocus();

		String GetShortText();
		String GetHelpText();
		String GetReadoutText();

		IntPtr Handle
		{
			get;
		}

		bool CanFocus
		{
			get;
			// CanFocus is the only settable member here; Handle and Visible are read-only.
			set;
		}

		bool Visible
		{
			get;
		}
	}

	public interface IKEDEditControl : IKEDControl
	{
		// キャレットが（スキャン停止などで）見えなくなったとき、暫く見えるようにする指示を出す
		void EnsureCarret();

		IntPtr GetInnerControlHandle();
	}

	// スキャングループは次の２つの指標を持っています。
	// アクティブなアイテムの数（設定で与える）ScanoutCount
	// アクティブな状態フラグ　Scanout
  // フラグがtrueの時、指示されたスイッチ入力はアクティブな
  // サブアイテム数をインクリメントします。
  // たとえば、グループ内にボタンが２つあって、その数が２で、
	// 両方ともフラグがTrueならば、一回のスイッチ入力で、
  // この２つ分、カーソルは通過します。
  // 
  // 他の用法としてfalseにすると、無効な選択肢部分を動かすことなく、
  // そのままスイッチ入力でグループをスルーすることができます。
  // 
  // 例：キーボードの種類や大きさに依存して、意味のないボタンが
  // 含まれています。通常表示ではそれは空白になりますが、入力側
  // では特定入力が出来ないなどの理由で、そのキーを押していると
  // 無限ループのように感じることがあります。

	public interface IKEDScanGroup
	{
    int ScanoutCount
    {
      get;
      set;
    }

    bool Scanout
    {
      get;
      set;
    }
	}
}
