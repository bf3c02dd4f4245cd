/*
 * Runs a full-screen settings form driven by a scanning button panel. The constructor loads the
 * system and application XML settings into ALMEVIKUtils, waits for SystemAP, wires the button panel to
 * the external-app control, and registers the form with that control. Panel commands swap the
 * preview or one of the basic, sound or extension controls into the upper split panel, and then
 * forward the command to whichever control is current. Closing checks the shared ConfigInfo
 * singleton for changes and offers to save and restart, just exit, or cancel. The sound control's
 * PostProcessing runs on every path where the form actually closes.
 */
using System;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using AlneTia.DenUtil;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// 設定設定アプリケーション本体
    /// </summary>
    public partial class SettingAPForm : Form
    {
        /// <summary>
        /// 基本設定
        /// </summary>
        private BasicSettingUserCtrl _ucBasicSetting = new BasicSettingUserCtrl();
        /// <summary>
        /// サウンド設定
        /// </summary>
        private SoundSettingUserCtrl _ucSound = new SoundSettingUserCtrl();
        /// <summary>
        /// 拡張設定
        /// </summary>
        private ExtensionSettingUserCtrl _ucExt = new ExtensionSettingUserCtrl();
        /// <summary>
        /// Public and false by default; when true, closing skips every confirmation dialog and only
        /// runs the sound control's PostProcessing.
        /// </summary>
        public bool flag_supportset = false;

        /// <summary>
        /// 設定設定
        /// </summary>
        private BaseUserCtrl _ucCurrent = null;

        /// <summary>
        /// 設定設定項目
        /// </summary>
        private ConfigInfo _config = ConfigInfo.Instance;

        /// <summary>
        /// 設定画面メニュー画面
        /// </summary>
        private PreviewUserCtrl _ucPreview = null;

        /// <summary>
        /// 設定画面
        /// </summary>
        public SettingAPForm()
        {
            Cmn.In("SettingAPForm:SettingAPForm()");

            // システムの設定ファイル読み込み処理
            try
            {
                // One XmlDocument is reused, and the second Load replaces the first content, so
                // the system element must reach ALMEVIKUtils before the application file is loaded.
                XmlDocument systemDoc = new XmlDocument();
                systemDoc.Load(this._config.SystemConfigFilePath);
                ALMEVIKUtils.SetSystemSetting(systemDoc.DocumentElement);
                // アプリケーション設定ファイル読み込み
                systemDoc.Load(this._config.ConfigFilePath);
                ALMEVIKUtils.SetApplicationSetting(systemDoc.DocumentElement);
            }
            catch (Exception e)
            {
                string s = "設定ファイルの読み込みと初期化でエラーが発生しました。 : ";
                s += e.Message;
                Cmn.Out("SettingAPForm:SettingAPForm():END");
                // Only the message text is carried into the new exception, so a failed settings
                // load stops construction before any control exists.
                throw new Exception(s);
            }

            // The designer controls used below, such as kedapControlMain and almevikButtonPanelMain,
            // are created here, so nothing above may touch them.
            this.InitializeComponent();

            try
            {
                // SystemAPが起動するまで待つ
                if (!ALMEVIKUtils.CheckAndInvokeSystemAP(20000))
                {
                    // A failed wait only shows an alert, and construction continues.
                    ALMEVIKUtils.AlertMessageBox(this, "Error", "SystemAPが見つかりません。", 0, "");
                }

                // Thread.Sleep(500) blocks the constructing thread for half a second before the
                // external-app control is handed to ALMEVIKUtils.
                System.Threading.Thread.Sleep(500);
                // 外部APとデータをやり取りするコントロールの初期化
                ALMEVIKUtils.setApControl(this.kedapControlMain);

                // 設定を適用するボタンパネルの初期化
                try
                {
                    // Settings are looked up by the names "SettingAPForm" and
                    // "almevikButtonPanelMain", which the designer assigns, so renaming either changes
                    // which XML element is found.
                    XmlElement frmConfig = ALMEVIKUtils.GetControlSetting(this.Name, this.almevikButtonPanelMain.Name);
                    List<XmlElement> xeHelps = ALMEVIKUtils.GetDefaultsForControl(this.Name, "ButtonPanel");
                    this.almevikButtonPanelMain.Setup(this,
                                this.kedapControlMain,
                                ALMEVIKUtils.GetButtonSetting(),
                                ALMEVIKUtils.GetApplicationSetting(),
                                frmConfig,
                                xeHelps);
                }
                catch (Exception e)
                {
                    // This message is rethrown, then logged by the outer catch, which throws a
                    // further Exception with the same text.
                    string s = "SettingAPForm:SettingAPForm()END:ボタンパネルの初期化 : ";
                    s += e.Message;
                    throw new Exception(s);
                }

                // The preview receives this form but is not shown until Load adds it to the upper
                // panel.
                this._ucPreview = new PreviewUserCtrl(this);

                //外部APのコントロールに本フォームを登録する。
                this.kedapControlMain.RegisterControl(this, this.almevikButtonPanelMain);
                // Scanning restarts only after the form and panel are registered, and the form is
                // then selected as the active one.
                this.almevikButtonPanelMain.ResetScan();

                this.kedapControlMain.SetHelpWindow(this.toolStripStatusLabel1);

                this.kedapControlMain.SelectForm(this);
            }
            catch (Exception e)
            {
                Cmn.ExceptionHandler(e, "SettingAPForm:SettingAPForm()");
                throw new Exception(e.Message);
            }

            // This runs outside the try, so it is reached only when all of the setup above
            // succeeded.
            this.kedapControlMain.SetIconImageWindow(this.toolStripStatusLabel2);

            Cmn.Out("SettingAPForm:SettingAPForm():END");
        }

        #region イベント処理

        /// <summary>
        /// メニュー実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlmevikButtonPanelMain_Command(object sender, EventArgs e)
        {
            Cmn.In("SettingAPForm:almevikButtonPanelMain_Command()");

            try
            {
                // An EventArgs of any other type throws here, and the catch at the end logs it.
                ButtonPanelEventArgs de = (ButtonPanelEventArgs)e;

                // 終了コマンド
                if (StrCompare(de.Command, "Close"))
                {
                    // Close raises FormClosing, which may still cancel the close.
                    this.Close();
                }
                // 呼出コマンド
                else if (StrCompare(de.Command, "Call"))
                {
                    // The alert runs for as long as the modal call box stays open, and stops once
                    // the box returns.
                    this.kedapControlMain.StartAlert(0);
                    ALMEVIKUtils.CallMessageBox(this, 0);
                    this.kedapControlMain.StopAlert();
                }
                // 再読み込みコマンド
                else if (StrCompare(de.Command, "Reload"))
                {
                    if (ALMEVIKUtils.YesNoMessageBox(this,
                        "設定　再読込確認",
                        "現在の設定値を破棄して、再度設定を読み込みます。よろしいですか？",
                        0,
                        "設定　再読込確認") == DialogResult.Yes)
                    {
                        // Settings in the singleton are reloaded, and then the preview and the
                        // basic and sound controls redraw from them.
                        this._config.ResetSettings();

                        this._ucPreview.LoadCurrentData();
                        this._ucBasicSetting.StatusUpdatePub();
                        this._ucSound.StatusUpdatePub();
                    }
                    // The panel's decided state is cleared whether the user answered yes or no.
                    this.almevikButtonPanelMain.Decide = false;
                }
                // メニューに移動
                else if (de.Command.StartsWith("MoveMenu"))
                {
                    // For "MoveMenu:BasicSettingMenu", menus[1] is "BasicSettingMenu". A command
                    // with no colon yields one element, and the index throws into the catch below.
                    string[] menus = de.Command.Split(':');
                    if (StrCompare(menus[1], "MainMenu"))
                    {
                        this.splitContainer1.Panel1.Controls.Clear();
                        this.splitContainer1.Panel1.Controls.Add(this._ucPreview);
                        this._ucPreview.Dock = DockStyle.Fill;
                        this._ucPreview.LoadCurrentData();

                        // With no current control, later commands and repeats reach no settings
                        // control while the preview is shown.
                        this._ucCurrent = null;
                    }
                    // 基本設定メニューに移動
                    else if (StrCompare(menus[1], "BasicSettingMenu"))
                    {
                        this.splitContainer1.Panel1.Controls.Clear();
                        this.splitContainer1.Panel1.Controls.Add(this._ucBasicSetting);
                        this._ucBasicSetting.Dock = DockStyle.Fill;

                        this._ucCurrent = this._ucBasicSetting;
                    }
                    // 読み上げ音声設定メニューに移動
                    else if (StrCompare(menus[1], "ReadVoiceSettingMenu"))
                    {
                        this.splitContainer1.Panel1.Controls.Clear();
                        this.splitContainer1.Panel1.Controls.Add(this._ucSound);
                        this._ucSound.Dock = DockStyle.Fill;

                        this._ucCurrent = this._ucSound;
                    }
                    // 拡張設定メニューに移動
                    else if (StrCompare(menus[1], "ExtensionSettingMenu"))
                    {
                        this.splitContainer1.Panel1.Controls.Clear();
                        this.splitContainer1.Panel1.Controls.Add(_ucExt);
                        _ucExt.Dock = DockStyle.Fill;

                        this._ucCurrent = this._ucExt;
                    }

                    // This runs for every MoveMenu command. An unmatched menu name leaves Panel1
                    // and _ucCurrent unchanged.
                    this.almevikButtonPanelMain.Decide = false;
                }
                // 機能選択項目
                else if (de.Command.StartsWith("FunctionalItem"))
                {
                    // 確定状態を解除する。
                    this.almevikButtonPanelMain.Decide = false;
                }

                if (_ucCurrent != null)
                {
                    // This also runs after a menu switch, so "MoveMenu:ReadVoiceSettingMenu" is
                    // passed to _ucSound right after it becomes current.
                    this._ucCurrent.Command(de.Command);
                }
            }
            catch (Exception ec)
            {
                Cmn.ExceptionHandler(ec, "[almevikButtonPanelMain_Command]");
            }

            Cmn.Out("SettingAPForm:almevikButtonPanelMain_Command():END");
        }

        /// <summary>
        /// リピート実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlmevikButtonPanelMain_Repeat(object sender, RepeatEventArgs e)
        {
            Cmn.In("SettingAPForm:almevikButtonPanelMain_Repeat()");

            if (this._ucCurrent != null)
            {
                // Repeat events go only to the current settings control; on the preview they are
                // ignored.
                this._ucCurrent.RepeatCommand(e);
            }

            Cmn.Out("SettingAPForm:almevikButtonPanelMain_Repeat():END");
        }

        /// <summary>
        /// フォームロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingAPForm_Load(object sender, EventArgs e)
        {
            Cmn.In("SettingAPForm:SettingAPForm_Load()");

            try
            {
                //フォームを画面サイズに設定
                Rectangle screenBounds = Screen.GetBounds(new Point(0, 0));
                // The form takes the bounds of the screen containing (0,0). On a 1920x1080 screen
                // that gives a 1920x1080 form, overriding the designer's 1018x736 client size.
                this.Size = new Size(screenBounds.Width, screenBounds.Height);

                // フォームの表示位置設定
                this.Left = 0;
                this.Top = 0;

                // 外部APコントロールのセットアップ
                this.kedapControlMain.Setup();
                // Setup of the external-app control happens at Load, after the constructor
                // registered the form with it.
                this.kedapControlMain.CheckGazeInputDevice();

                // メニューのセットアップ
                this.splitContainer1.Panel1.Controls.Add(this._ucPreview);
                this._ucPreview.Dock = DockStyle.Fill;
                // The preview is the initial content of the upper panel, and it is loaded with
                // current data before the form activates.
                this._ucPreview.LoadCurrentData();

                //フォームをアクティブ化
                this.Activate();
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "[SettingAPForm_Load]");
            }

            Cmn.Out("SettingAPForm:SettingAPForm_Load():END");
        }

        /// <summary>
        /// フォー表示後
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingAPForm_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// フォームクローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingAPForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Cmn.In("SettingAPForm:SettingAPForm_FormClosing()");

            // The flag short-circuits all change checks, so nothing is saved on this path.
            if (flag_supportset) {
                this._ucSound.PostProcessing();
            }
            else {
                // The prompts below depend on whether any setting in the singleton is marked as
                // modified.
                if (this._config.CheckAllModifyFlag())
                {
                    if (ALMEVIKUtils.YesNoMessageBox(this,
                            "設定　変更確認",
                            "設定された内容を反映しますか？\n「はい」を選択すると、設定を反映して伝の心を再起動します。",
                            0,
                            "設定　変更確認") == DialogResult.Yes)
                    {
                        // PostProcessing runs before SaveSettings; the reverse order would save
                        // without the sound control's final step.
                        this._ucSound.PostProcessing();
                        this._config.SaveSettings();
                        try
                        {
                            // If DenComeBack or RequestFinishSystem throws, an error box is shown,
                            // and the form still closes because e.Cancel stays false.
                            ShutdownCtrl.DenComeBack();
                            kedapControlMain.RequestFinishSystem();
                        }
                        catch
                        {
                            // The same resource text serves as both the message and the help text
                            // of the box.
                            StringBuilder message = new StringBuilder();
                            message.Append(DENCFGEU.Properties.Resources.strRebootErr);
                            ALMEVIKUtils.ConfirmMessageBox(this, DENCFGEU.Properties.Resources.strCaption, message.ToString(), 0, (message.ToString()));
                        }
                    }
                    else if (ALMEVIKUtils.YesNoMessageBox(this,
                            Properties.Resources.strExitConfirmTitle,
                            Properties.Resources.strExitConfirm,
                            0,
                            Properties.Resources.strExitConfirmHelp) != DialogResult.Yes)
                    {
                        // Answering anything but Yes to the exit prompt keeps the form open with
                        // the changes still pending.
                        e.Cancel = true;
                    }
                    else {
                        // The form closes without calling SaveSettings, so the modified values are
                        // not written.
                        this._ucSound.PostProcessing();
                    }
                }
                else if (ALMEVIKUtils.YesNoMessageBox(this,
                        Properties.Resources.strExitConfirmTitle,
                        Properties.Resources.strExitConfirm,
                        0,
                        Properties.Resources.strExitConfirmHelp) != DialogResult.Yes)
                {
                    // With nothing modified, this exit prompt is the only question asked before
                    // closing.
                    e.Cancel = true;
                }
                else
                {
                    this._ucSound.PostProcessing();
                }
            }
            Cmn.Out("SettingAPForm:SettingAPForm_FormClosing():END");
        }

        /// <summary>
        /// フォームアクティブ化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingAPForm_Activated(object sender, EventArgs e)
        {
            // Keeps the external-app control pointed at this form whenever it regains focus;
            // Deactivate releases it.
            this.kedapControlMain.SelectForm(this);
        }

        /// <summary>
        /// フォーム非アクティブ化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingAPForm_Deactivate(object sender, EventArgs e)
        {
            this.kedapControlMain.UnselectForm(this);
        }

        /// <summary>
        /// フォーム上置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingAPForm_Move(object sender, EventArgs e)
        {
            // Any move snaps the form back to the top-left corner, so it stays where Load placed
            // it.
            this.Top = 0;
            this.Left = 0;
        }

        #endregion

        /// <summary>
        /// 文字列比較
        /// </summary>
        /// <returns>同じならTrue、違うならFalse</returns>
        public static bool StrCompare(String s1, String s2)
        {
            if ((s1 == null) || (s2 == null))
            {
                return false;
            }
            else if (String.Compare(s1, s2, true) == 0)
            {
                // String.Compare with ignoreCase true, so "close" matches "Close".
                return true;
            }
            return false;
        }

        /// <summary>
        /// These wrappers give code holding a reference to the form access to the private designer
        /// control and the settings singleton.
        /// </summary>
        public void kedapControlMain_RequestFinishSystem()
        {
            kedapControlMain.RequestFinishSystem();
        }

        public bool config_CheckAllModifyFlag()
        {
            return (this._config.CheckAllModifyFlag());
        }

        public void config_SaveSettings()
        {
            this._config.SaveSettings();
        }

        public void kedapControlMain_StopControlScan()
        {
            this.kedapControlMain.StopControlScan();
        }

        public void kedapControlMain_StartControlScan()
        {
            this.kedapControlMain.StartControlScan();
        }
    }
}
