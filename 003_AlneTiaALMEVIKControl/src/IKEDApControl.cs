/*
 * Contract through which controls reach the host application that owns them. Controls register and
 * unregister themselves per parent form, ask the host to advance or demand scan focus, request
 * text readout and system commands, play sounds and alerts, and hand over a status-bar label for
 * help text. The host in turn exposes its active form and control, a gaze-input flag, and events
 * for close requests, scans, setting changes, suspend and resume, input-panel changes and switch
 * presses.
 */
using System;
using System.Windows.Forms;

namespace AlneTia.ALMEVIKControl
{
	/// <summary>
	/// この定義は、まっとうなモジュール分割がされていないために、
	/// やむをえずKEDControlをKEDAP（本体）にリンクして呼び出している部分で使用する暫定定義
	/// 
	/// ALMEVIKControlはKEDAPに依存しないこと、KEDAPの中身を知らないこと。
	/// ALMEVIKControlは上流からは切り離されてあるのがあるべき姿。
	/// ⇒現状は、GUIは操作対象の下にあるので、リンクして呼び出さざるを得なくなっています。
	/// 
	///（KEDAPは）GUIも内在して、分けられない。
	/// →GUIはタスクベースになっているので、告るたびにタスクが増えてしまう。
	/// →それも地味に、適用タスクが負荷と言うか動作を限定する結果に。
	/// </summary>
	public interface IKEDAPControl
	{
		void RegisterControl(Form parent, IKEDControl control);
    void UnregisterControl(Form parent, IKEDControl control);

    void AdvanceControlFocus(Form parent, IKEDControl src);

    void Readout(String message);
    void ReadoutAsynchronous(String message);
    void SystemCommand(String message);
    void DoReadoutExtra();

    void SelectForm(Form form);
    void UnselectForm(Form form);

    void UnregisterForm(Form form);

   ToolStripStatusLabel SetHelpWindow(ToolStripStatusLabel helpWindow);

	 void RequestUpdateHelpWindow();

    /// <summary>
    /// needGetFocus travels with the demand; what it changes is decided by the implementing host.
    /// </summary>
    void DemandScanFocus(Form parent, IKEDControl control, bool needGetFocus);

    IKEDControl GetActiveControl();

	 bool UseGazeInputDevice
    {
      get;
    }

  void PlaySound(String name);
  void StartSoundFile(String name);
  void StopSoundFile();

  void StartAlert(int type);
  void StopAlert();

  void RequestNotifyLineDecide();

  Form ActiveForm
  {
	  get;
  }

  event EventHandler CloseRequest;
  event EventHandler ScanPerformed;
  event EventHandler SystemSettingChanged;

  event EventHandler EnterSuspend;
  event EventHandler PowerResume;

  event EventHandler ChangeInputPanel;

  event EventHandler NotifyPressingSwEvent;
  }
}
