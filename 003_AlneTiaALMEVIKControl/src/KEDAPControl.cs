/*
 * Connects the scanning controls of an application's forms to the system control process through
 * window messages. Controls register per form. The list of selected forms keeps the current form
 * last, and each form remembers which registered control holds the scan. Switch input arrives in
 * WndProc as the generic message: PerformScan moves the scan and PerformDecide decides or
 * releases, while other notices update state or raise events. Requests such as readout go out as
 * string or generic messages to SystemWindow. Setup registers the application with the system
 * control and Dispose unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlneTia.DenUtil;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// フォーム上に置く非表示のコントロール。フォームのスキャン対象コントロールをシステム制御につなぐ。
    /// スイッチ操作はシステム制御から汎用メッセージ（ALMEVIKUtils.almevikGenericMessage）で届き、
    /// 読み上げなどの依頼はシステム制御のウィンドウへ送る。
    /// </summary>
    public class KEDAPControl : UserControl, IKEDAPControl
    {
        /// <summary>
        /// This trace records each generic command received and the exceptions caught in UpdateIcon
        /// and WndProc.
        /// </summary>
        private CustomTrace m_Trace = new CustomTrace();

        /// <summary>フォームごとの登録コントロール</summary>
        private Dictionary<Form, List<IKEDControl>> formControls = new Dictionary<Form, List<IKEDControl>>();

        /// <summary>フォームごとのスキャン中のコントロール</summary>
        private Dictionary<Form, IKEDControl> activeControls = new Dictionary<Form, IKEDControl>();

        /// <summary>選択されたフォーム（最後が現在のフォーム）</summary>
        private List<Form> selectedForms = new List<Form>();

        private ToolStripStatusLabel helpWindow;
        private ToolStripStatusLabel iconWindow;
        /// <summary>
        /// Stays zero until NotifySystemControlHandle arrives. Until then, SystemWindow sends
        /// requests to the broadcast handle instead.
        /// </summary>
        private IntPtr systemControlHandle = IntPtr.Zero;
        private bool useGazeInputDevice;
        /// <summary>
        /// While set, PerformScan and PerformDecide do nothing. Registration and DemandScanFocus
        /// still work.
        /// </summary>
        private bool scanStopped;

        public event EventHandler CloseRequest;
        public event EventHandler ScanPerformed;
        public event EventHandler SystemSettingChanged;
        public event EventHandler EnterSuspend;
        public event EventHandler PowerResume;
        public event EventHandler ChangeInputPanel;
        public event EventHandler NotifyPressingSwEvent;

        /// <summary>スキャン音を使うか</summary>
        public bool ScanSoundEnable { get; set; }

        /// <summary>読み上げを優先するか</summary>
        public bool ReadoutPriority { get; set; }

        /// <summary>スキャン時に読み上げるか</summary>
        public bool PerformReadout { get; set; } = true;

        /// <summary>
        /// The flag is set by Setup from the application property, then by each gaze on/off notice.
        /// </summary>
        public bool UseGazeInputDevice
        {
            get { return useGazeInputDevice; }
        }

        public Form ActiveForm
        {
            // The most recently selected form is active; this returns null when no form is
            // selected.
            get { return selectedForms.Count > 0 ? selectedForms[selectedForms.Count - 1] : null; }
        }

        #region コントロールの登録とスキャン

        /// <summary>
        /// Registration order is the order AdvanceControlFocus walks. A control registered again
        /// keeps its first place, and null arguments are ignored.
        /// </summary>
        public void RegisterControl(Form parent, IKEDControl control)
        {
            if (parent == null || control == null)
            {
                return;
            }
            List<IKEDControl> list;
            if (!formControls.TryGetValue(parent, out list))
            {
                list = new List<IKEDControl>();
                formControls[parent] = list;
            }
            if (!list.Contains(control))
            {
                list.Add(control);
            }
        }

        /// <summary>
        /// If the removed control held the scan, the form has no scan holder afterwards. The next
        /// PerformScan then starts again from the first visible, focusable control.
        /// </summary>
        public void UnregisterControl(Form parent, IKEDControl control)
        {
            List<IKEDControl> list;
            if (parent == null || !formControls.TryGetValue(parent, out list))
            {
                return;
            }
            list.Remove(control);
            IKEDControl active;
            if (activeControls.TryGetValue(parent, out active) && active == control)
            {
                activeControls.Remove(parent);
            }
        }

        /// <summary>
        /// Drops every record of the form: its controls, its scan holder and its place in the
        /// selection list.
        /// </summary>
        public void UnregisterForm(Form form)
        {
            if (form == null)
            {
                return;
            }
            formControls.Remove(form);
            activeControls.Remove(form);
            selectedForms.Remove(form);
        }

        public void SelectForm(Form form)
        {
            if (form == null)
            {
                return;
            }
            // Removing before adding moves a reselected form to the end without duplicating it,
            // which makes it the active form.
            selectedForms.Remove(form);
            selectedForms.Add(form);
        }

        public void UnselectForm(Form form)
        {
            // The form selected before it becomes active again.
            selectedForms.Remove(form);
        }

        public IKEDControl GetActiveControl()
        {
            Form form = ActiveForm;
            IKEDControl control;
            if (form != null && activeControls.TryGetValue(form, out control))
            {
                return control;
            }
            return null;
        }

        /// <summary>
        /// src の次の、表示されていてフォーカスを取れるコントロールへスキャンを移す。
        /// 取れるものがなければ何もしない。
        /// </summary>
        public void AdvanceControlFocus(Form parent, IKEDControl src)
        {
            List<IKEDControl> list;
            if (parent == null || !formControls.TryGetValue(parent, out list) || list.Count == 0)
            {
                return;
            }
            // A null or unregistered src gives -1, so the walk starts at index 0. With 3 controls
            // and src at index 2, i = 1 gives (2+1+3)%3 = 0. The loop runs Count times, so src
            // itself is checked last and keeps the scan if it is the only candidate.
            int start = list.IndexOf(src);
            for (int i = 1; i <= list.Count; i++)
            {
                IKEDControl next = list[(start + i + list.Count) % list.Count];
                if (next.Visible && next.CanFocus)
                {
                    SetActiveControl(parent, next);
                    return;
                }
            }
        }

        public void DemandScanFocus(Form parent, IKEDControl control, bool needGetFocus)
        {
            if (parent == null || control == null)
            {
                return;
            }
            // A control unknown to the form is registered first, at the end of the scan order, so
            // it can be given the scan right away.
            RegisterControl(parent, control);
            SetActiveControl(parent, control);
            if (needGetFocus)
            {
                // Keyboard focus is separate from scan focus and is moved only when needGetFocus
                // is true and the control is a WinForms Control.
                Control c = control as Control;
                if (c != null)
                {
                    c.Focus();
                }
            }
        }

        private void SetActiveControl(Form parent, IKEDControl control)
        {
            IKEDControl old;
            activeControls.TryGetValue(parent, out old);
            // The map is updated before the callbacks run. Handing the scan to the current holder
            // calls ScanGetFocus again without ScanLoseFocus.
            activeControls[parent] = control;
            if (old != null && old != control)
            {
                old.ScanLoseFocus();
            }
            control.ScanGetFocus();
            // Only the active form's change reaches the help label; a change on a background form
            // leaves the label as it is.
            if (parent == ActiveForm)
            {
                UpdateHelpWindow(control);
            }
        }

        public void StopControlScan()
        {
            scanStopped = true;
        }

        public void StartControlScan()
        {
            scanStopped = false;
        }

        /// <summary>スイッチのスキャン入力：スキャン中のコントロールを一つ進める</summary>
        private void PerformScan()
        {
            Form form = ActiveForm;
            if (scanStopped || form == null)
            {
                return;
            }
            IKEDControl control = GetActiveControl();
            if (control == null)
            {
                // When no control holds the scan, the first visible, focusable one receives it.
                // ScanNext is then called on it in the same step, so the first scan input both
                // picks a control and advances it.
                AdvanceControlFocus(form, null);
                control = GetActiveControl();
                if (control == null)
                {
                    return;
                }
            }
            control.ScanNext();
            // ScanNext may have passed the scan on to another control.
            control = GetActiveControl();
            // Readout and help text follow whichever control holds the scan after ScanNext.
            if (control != null)
            {
                DoReadoutExtra();
                UpdateHelpWindow(control);
            }
            // The event fires after every scan step that reached ScanNext, whether or not any
            // control still holds the scan.
            if (ScanPerformed != null)
            {
                ScanPerformed(this, EventArgs.Empty);
            }
        }

        private void PerformDecide(bool release)
        {
            IKEDControl control = GetActiveControl();
            if (scanStopped || control == null)
            {
                return;
            }
            // NotifyButtonRelease passes true and NotifyDecide passes false.
            if (release)
            {
                control.ScanReleaseButton();
            }
            else
            {
                control.ScanDecide();
            }
        }

        #endregion

        #region ヘルプとアイコン

        /// <summary>
        /// Returns the label set before, which is null on the first call.
        /// </summary>
        public ToolStripStatusLabel SetHelpWindow(ToolStripStatusLabel newHelpWindow)
        {
            ToolStripStatusLabel old = helpWindow;
            helpWindow = newHelpWindow;
            return old;
        }

        public void RequestUpdateHelpWindow()
        {
            UpdateHelpWindow(GetActiveControl());
        }

        private void UpdateHelpWindow(IKEDControl control)
        {
            // With no label or no control, the previous help text stays on screen.
            if (helpWindow != null && control != null)
            {
                helpWindow.Text = control.GetHelpText();
            }
        }

        /// <summary>視線入力機の状態を示すアイコンの表示先を設定する</summary>
        public void SetIconImageWindow(ToolStripStatusLabel newIconWindow)
        {
            iconWindow = newIconWindow;
            UpdateIcon();
        }

        private void UpdateIcon()
        {
            if (iconWindow == null)
            {
                return;
            }
            string path = useGazeInputDevice ? ALMEVIKUtils.DenNoSinIconGazeOnBmpPath : ALMEVIKUtils.DenNoSinIconGazeOffBmpPath;
            // A missing bitmap leaves the current image, and a file that fails to load is only
            // traced.
            if (File.Exists(path))
            {
                try
                {
                    iconWindow.Image = Image.FromFile(path);
                }
                catch (Exception e)
                {
                    m_Trace.TraceOut("KEDAPControl:UpdateIcon:" + e.Message, CustomTraceCategory.Exception);
                }
            }
        }

        #endregion

        #region システム制御への依頼

        /// <summary>設定から視線入力機の使用を読み、システム制御へアプリケーションを登録する</summary>
        public void Setup()
        {
            // The property is compared to "true" ignoring case; any other text, or null, means the
            // device is off.
            useGazeInputDevice = string.Compare(ALMEVIKUtils.GetApplicationPropertyString("UseGazeInputDevice"), "true", true) == 0;
            UpdateIcon();
            // Reading Handle creates the window if needed, so the handle sent is the one whose
            // WndProc receives the replies.
            ALMEVIKUtils.PostMessageGeneric(SystemWindow, ALMEVIKUtils.ALMEVIKGenericCommand.RegisterApplication, this.Handle);
        }

        /// <summary>システム制御のウィンドウ。通知されるまでは全ウィンドウ宛て</summary>
        private IntPtr SystemWindow
        {
            // HWND_BROADCAST addresses every top-level window, so early requests reach the system
            // control before its handle is known.
            get { return systemControlHandle != IntPtr.Zero ? systemControlHandle : HWND_BROADCAST; }
        }

        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);

        private void SendString(ALMEVIKUtils.ALMEVIKStringCommand command, string text)
        {
            // A null text is sent as an empty string.
            ALMEVIKUtils.SendStringMessage(this.Handle, SystemWindow, command, text ?? "");
        }

        private void SendGeneric(ALMEVIKUtils.ALMEVIKGenericCommand command, IntPtr lParam)
        {
            ALMEVIKUtils.SendMessageGeneric(SystemWindow, command, lParam);
        }

        public void Readout(String message)
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestReadout, message);
        }

        public void ReadoutAsynchronous(String message)
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestReadoutAsynchronous, message);
        }

        public void ReadoutSynchronous(String message)
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestReadoutSynchronous, message);
        }

        public void SystemCommand(String message)
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestSystemCommand, message);
        }

        /// <summary>スキャン中のコントロールをもう一度読み上げる</summary>
        public void DoReadoutExtra()
        {
            IKEDControl control = GetActiveControl();
            string text = control == null ? null : control.GetReadoutText();
            // Nothing is read when readout is turned off, no control holds the scan, or the
            // control has no readout text.
            if (PerformReadout && !String.IsNullOrEmpty(text))
            {
                Readout(text);
            }
        }

        public void PlaySound(String name)
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestPlaySound, name);
        }

        public void StartSoundFile(String name)
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestStartSoundFile, name);
        }

        public void StopSoundFile()
        {
            SendGeneric(ALMEVIKUtils.ALMEVIKGenericCommand.RequestStopSoundFile, this.Handle);
        }

        public void StartAnnounceMsg2(String message)
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestStartAnnounceMsg2, message);
        }

        public void StopAnnounceMsg()
        {
            SendString(ALMEVIKUtils.ALMEVIKStringCommand.RequestStopAnnounceMsg, "");
        }

        public void StartAlert(int type)
        {
            // The alert type travels as the lParam value itself, not as a handle.
            SendGeneric(ALMEVIKUtils.ALMEVIKGenericCommand.RequestStartAlert, new IntPtr(type));
        }

        public void StopAlert()
        {
            SendGeneric(ALMEVIKUtils.ALMEVIKGenericCommand.RequestStopAlert, this.Handle);
        }

        public void RequestNotifyLineDecide()
        {
            SendGeneric(ALMEVIKUtils.ALMEVIKGenericCommand.RequestNotifyLineDecide, this.Handle);
        }

        /// <summary>視線入力機の稼働状況を問い合わせる（答えは NotifyGazeInputDeviceOn/Off で届く）</summary>
        public void CheckGazeInputDevice()
        {
            SendGeneric(ALMEVIKUtils.ALMEVIKGenericCommand.RequestCheckGazeInputDevice, this.Handle);
        }

        /// <summary>システム全体の終了を依頼する</summary>
        public void RequestFinishSystem()
        {
            SendGeneric(ALMEVIKUtils.ALMEVIKGenericCommand.RequestSystemEnd, this.Handle);
        }

        protected override void Dispose(bool disposing)
        {
            // IsHandleCreated keeps Dispose from creating a window only to send the unregister
            // notice.
            if (disposing && IsHandleCreated)
            {
                ALMEVIKUtils.PostMessageGeneric(SystemWindow, ALMEVIKUtils.ALMEVIKGenericCommand.UnregisterApplication, this.Handle);
            }
            base.Dispose(disposing);
        }

        #endregion

        #region システム制御からの通知

        protected override void WndProc(ref Message m)
        {
            // For the generic message, WParam carries the command and LParam its argument. It is
            // handled here and not passed on.
            if (m.Msg == ALMEVIKUtils.almevikGenericMessage)
            {
                OnGenericCommand((ALMEVIKUtils.ALMEVIKGenericCommand)m.WParam.ToInt32(), m.LParam);
                return;
            }
            // Copy-data messages carry string commands, and only SetStatusText is acted on. Parse
            // errors are traced, and the message still counts as handled.
            if (m.Msg == ALMEVIKUtils.WM_COPYDATA)
            {
                IntPtr sender = IntPtr.Zero;
                int command = 0;
                try
                {
                    string text = ALMEVIKUtils.ParseCDS(ref m, ref sender, ref command);
                    if (command == (int)ALMEVIKUtils.ALMEVIKStringCommand.SetStatusText && helpWindow != null)
                    {
                        helpWindow.Text = text;
                    }
                }
                catch (Exception e)
                {
                    m_Trace.TraceOut("KEDAPControl:WndProc:" + e.Message, CustomTraceCategory.Exception);
                }
                return;
            }
            // Every other message goes to the normal UserControl handling.
            base.WndProc(ref m);
        }

        private void OnGenericCommand(ALMEVIKUtils.ALMEVIKGenericCommand command, IntPtr lParam)
        {
            // Every generic command is traced before dispatch, including ones the switch ignores.
            m_Trace.TraceOut("KEDAPControl:OnGenericCommand:" + command, CustomTraceCategory.Variable);
            switch (command)
            {
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan:
                    PerformScan();
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide:
                    PerformDecide(false);
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyButtonRelease:
                    PerformDecide(true);
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifySystemControlHandle:
                    // From now on, SystemWindow addresses this handle directly instead of
                    // broadcasting.
                    systemControlHandle = lParam;
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifySystemSettingChanged:
                    Raise(SystemSettingChanged);
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.RequestApplicationClose:
                    // The event is raised before the containing form is closed, so handlers run
                    // while the form is still open.
                    Raise(CloseRequest);
                    Form form = FindForm();
                    if (form != null)
                    {
                        form.Close();
                    }
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyGazeInputDeviceOn:
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyGazeInputDeviceOff:
                    // One flag serves both notices: On sets it and Off clears it, and the icon is
                    // refreshed either way.
                    useGazeInputDevice = command == ALMEVIKUtils.ALMEVIKGenericCommand.NotifyGazeInputDeviceOn;
                    UpdateIcon();
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyEnterSuspend:
                    Raise(EnterSuspend);
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyPowerResume:
                    Raise(PowerResume);
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.NotifyPressingSw:
                    Raise(NotifyPressingSwEvent);
                    break;
                case ALMEVIKUtils.ALMEVIKGenericCommand.ChangeInputPanelSize:
                    if (ChangeInputPanel != null)
                    {
                        // The new panel size arrives in lParam and is passed on as an int.
                        ChangeInputPanel(this, new InputPanelEventArgs(lParam.ToInt32()));
                    }
                    break;
            }
        }

        /// <summary>
        /// Each event's current handler list is passed in by value, so a null list simply raises
        /// nothing.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
