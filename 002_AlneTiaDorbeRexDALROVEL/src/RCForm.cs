/*
 * Runs the full-screen remote-control form. It builds two scan button panels and routes their
 * command strings to menu navigation, a hand-off to the host system app, or infrared sends, and it
 * resends a command while its button is held. The constructor chooses which panel and menu to show
 * from the saved last menu. Shown initialises the remote-control manager and loads its function
 * table, which SendRemoteCommand searches. MenuChanger and the _listMenuName history keep
 * _currentButtonPanel, _currentMenuName and _config.InitLastMenu in step, and FormClosed writes
 * the last menu back to the config file. Held-button repeat is a three-state machine shared by the
 * UI thread and a one-shot threading timer, guarded by a lock on the timer object; device errors
 * from the static callback stop it at the next tick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using AlneTia.DSyscon.RemoteControl;
using AlneTia.ALMEVIKControl;
using AlneTia.DenUtil;

namespace AlneTia.DorbeRex.DALROVEL
{
    /// <summary>
    /// リモコンフォームクラス
    /// </summary>
    public partial class RCForm : BaseForm
    {
        /// <summary>
        /// リモコン制御クラス
        /// </summary>
        private RemoteControlManager RcCon = new RemoteControlManager();
        /// <summary>
        /// ドライバーID
        /// </summary>
        private uint[] RcDriverid = new uint[100];
        /// <summary>
        /// デバイスID
        /// </summary>
        private uint[] RcDeviceID = new uint[100];
        /// <summary>
        /// リモコンコマンド情報保持
        /// </summary>
        private IDataInformation[] Rcinformation = new DataInformation[1000];
        /// <summary>
        /// 結果（エラーメッセージ）
        /// </summary>
        private ErrorCode err;
        /// <summary>
        /// トレースクラス
        /// </summary>
        private CustomTrace m_Trace = new CustomTrace();

        /// <summary>
        /// 設定情報
        /// </summary>
        private ConfigInfo _config = null;
        /// <summary>
        /// ユーザーコントロール領域
        /// </summary>
        private readonly MenuManager _menuManager = null;
        /// <summary>
        /// メニュー履歴
        /// </summary>
        private List<string> _listMenuName = new List<string>();

        /// <summary>
        /// 現在のボタンパネル
        /// </summary>
        private ALMEVIKButtonPanel _currentButtonPanel;
        /// <summary>
        /// 現在のメニュー
        /// </summary>
        private string _currentMenuName = null;

        /// <summary>
        /// リモコン制御用コマンドを初期化したかどうか
        /// </summary>
        private bool isRemoteControllerInitialized = false;

        /// <summary>
        /// SystemAP起動時に終了命令がきたかどうか
        /// </summary>
        private bool hasSystemCloseRequest;

        /// <summary>
        /// リモコンコマンドの繰り返し状態
        /// </summary>
        private CommandRepeatStatus repeatStatus = CommandRepeatStatus.NotRepeat;
        /// <summary>
        /// リモコンコマンド
        /// </summary>
        private string repeatedCommand = string.Empty;
        /// <summary>
        /// 前回のリモコンコマンド
        /// </summary>
        private string preCommand = string.Empty;
        /// <summary>
        /// リモコンコマンドの繰り返しを実行するタイマー
        /// </summary>
        private System.Threading.Timer commandRepeatTimer;

        /// <summary>
        /// リモコンコマンドの繰り返し状態を表す
        /// </summary>
        private enum CommandRepeatStatus
        {
            /// <summary>
            /// No button is held; ChangeRepeatStatus(false) also disables the timer when entering
            /// this state.
            /// </summary>
            NotRepeat,
            /// <summary>
            /// A hold has started but nothing has been sent yet; the next successful
            /// SendRemoteCommand arms the timer and moves to Repeating.
            /// </summary>
            Ready,
            /// <summary>
            /// The timer is armed and each tick resends repeatedCommand; an RC: command reaching
            /// CommandParser in this state is ignored.
            /// </summary>
            Repeating,
        }

        /// <summary>
        /// リモコンコマンドをUIスレッドで送信するためのデリゲート
        /// </summary>
        /// <param name="command"></param>
        private delegate void SendRemoteCommandInvoker(string command);

        /// <summary>
        /// デバイスエラー情報を格納する
        /// バックグラウンドで実行するため、都度UIを作らせないフラグ管理に統一する
        /// </summary>
        private static bool _bIsDeviceError;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RCForm()
        {
            // Order matters here: the utility class and config must know this form before anything
            // logs or shows a message, and MenuManager needs the config before any menu lookup
            // below. The try wraps every step, so the first failing step skips all later ones.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:RCForm()";
            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                // ユーティリティクラスに自フォームを記憶させる
                RCUtilities.ParentForm = this;

                // 設定情報
                _config = RCUtilities.Config;
                _config.ParentForm = this;

                // メニュー情報
                _menuManager = MenuManager.Instance;
                // The singleton is checked here because every later step reads menus through it.
                if (_menuManager == null)
                {
                    throw new Exception("MenuManager クラスが作成できません。");
                }
                MenuManager.Config = RCUtilities.Config;

                // ユーザーコントロール領域
                _config.UserCtrlArea = panelUserCtrlArea.ClientRectangle;

                // InitializeComponent ( )
                InitializeComponent();

                // フォームタイトルを設定ファイルからセット
                Text = _config.FormTitle;

                // The menu-name label takes its bounds and font from the config; DispMenuName
                // later changes only its X position to re-centre it.
                almevikStaticMenuDisplay.Size = _config.MenuLabelSize.Size;
                almevikStaticMenuDisplay.Location = _config.MenuLabelSize.Location;
                almevikStaticMenuDisplay.Font = _config.FormFont1;
                almevikStaticMenuDisplay.TextAlign = ContentAlignment.MiddleCenter;

                // ------------------------------------------------------------
                // SystemAPの実行確認
                // ------------------------------------------------------------
                if (!ALMEVIKUtils.CheckAndInvokeSystemAP(20000))
                {
                        // A false result from the SystemAP check only shows a confirmation;
                        // startup continues either way.
                        RCUtilities.MsgBox(MsgType.Confirm, Properties.Resources.strErrSysAPNotStart);
                }

                // Pauses 500 ms, then hands kedapControlMain to ALMEVIKUtils before any panel is
                // registered with it below.
                System.Threading.Thread.Sleep(500);
                ALMEVIKUtils.setApControl(kedapControlMain);

                // ここからボタンパネルの設定と設置
                // ------------------------------------------------------------------

                // ボタンパネル
                // デフォルトの起動メニューが見つけられていなければエラー
                string DefMenuMain = _menuManager.GetInitMenuFromCtrlName(almevikButtonPanelMain.Name);
                // DefMenuMain is the last fallback for the start menu, so it must resolve to a
                // real menu item or startup stops here.
                if (_menuManager.GetMenuItem(DefMenuMain) == null)
                {
                    throw new Exception("メニューパネルの InitialMenu が見つかりません。");
                }

                // 静態画面ボタンの場合
                ALMEVIKButtonPanel buttonPanel1st;
                // The main panel supplies DefMenu1st only when its name equals the configured
                // StaticMenu; otherwise the RC panel's initial menu is used.
                if (almevikButtonPanelMain.Name == _config.StaticMenu)
                {
                    buttonPanel1st = almevikButtonPanelMain;
                }
                // リモートコントロール操作の場合
                else
                {
                    buttonPanel1st = almevikButtonPanelRC;
                }

                // 起動画面用のデフォルトメニューを整理する
                string DefMenu1st = _menuManager.GetInitMenuFromCtrlName(buttonPanel1st.Name);

                // 前回起動メニューを使用しない場合はデフォルトメニューを設定する
                if (_config.IsInitLastMenu)
                {
                    // With IsInitLastMenu on, a saved name is kept and only an empty one is
                    // replaced; with it off, the saved name is always replaced. Example: a saved
                    // "TV" survives when the flag is true and becomes DefMenu1st when it is false.
                    if (string.IsNullOrEmpty(_config.InitLastMenu))
                    {
                        _config.InitLastMenu = DefMenu1st;
                    }
                }
                else
                {
                    _config.InitLastMenu = DefMenu1st;
                }

                // 前回起動メニューの設定に不備がある場合は、デフォルトメニューを再設定する
                if (_menuManager.GetMenuItem(_config.InitLastMenu) == null)
                {
                    // A saved name that no longer resolves falls back to the main panel's initial
                    // menu, not to DefMenu1st.
                    _config.InitLastMenu = DefMenuMain;
                }

                // 前回起動メニューが何であっても参照があるため必ず両方セットアップする。
                // 次に、起動時アクティブな起動メニューを可視化する
                // メインメニューに最終起動メニューを格納
                if (DefMenuMain == _config.InitLastMenu)
                {
                    // Both panels are set up because MenuChanger may switch to either later; only
                    // the one owning the start menu is shown and becomes _currentButtonPanel.
                    // Example: InitLastMenu equal to DefMenuMain shows almevikButtonPanelMain, and any
                    // other valid name, such as a submenu saved at the last close, shows
                    // almevikButtonPanelRC.
                    SetupButtonPanel(almevikButtonPanelMain, true);
                    SetupButtonPanel(almevikButtonPanelRC, false);
                }
                // リモコン制御に最終起動メニューを格納
                else
                {
                    SetupButtonPanel(almevikButtonPanelMain, false);
                    SetupButtonPanel(almevikButtonPanelRC, true);
                }

                // ------------------------------------------------------------------
                // ボタンパネルの設定、設置ここまで

                // ヘルプウィンドウ表示エリア
                kedapControlMain.SetHelpWindow(toolStripStatus);

                // 本フォームがメインフォームとなることを登録
                kedapControlMain.SelectForm(this);

                // リモコンコマンド繰返しタイマー
                this.commandRepeatTimer = new System.Threading.Timer(this.CommandRepeatTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
            }
            catch (Exception ex)
            {
                // Errors are logged and reported rather than rethrown, so the constructor returns
                // normally even when a step fails.
                RCUtilities.ExceptionHandler( ex, THIS_METHOD_NAME );
            }
        }


        /// <summary>
        /// ボタンパネルセットアップ
        /// </summary>
        /// <param name="buttonPanel">対象ボタンパネル</param>
        /// <param name="IsDisplay">表示有無</param>
        private void SetupButtonPanel(ALMEVIKButtonPanel buttonPanel, bool IsDisplay)
        {
            // Applies the XML appearance first, then either makes the panel the active one or
            // hides it. Showing runs, in order: register with kedapControlMain, reset scanning,
            // set the current menu in MenuManager, load it, start the scan and display its name.
            // Hiding only unregisters the panel, so only the visible panel stays registered.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:SetupButtonPanel()";
            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                // ボタンパネルの設定
                // .UIファイル -> .Config
                SetupAppearance(this, buttonPanel);

                // ボタンパネルの表示
                if (IsDisplay)
                {
                    buttonPanel.Visible = true;
                    _currentButtonPanel = buttonPanel;
                    kedapControlMain.RegisterControl(this, buttonPanel);
                    buttonPanel.ResetScan();

                    // 最終表示メニューの取得
                    if (_config.InitLastMenu == null)
                    {
                        // With no saved name the panel's own initial menu is used; otherwise
                        // InitLastMenu is used. MenuChanger keeps InitLastMenu current, so a later
                        // re-setup reloads the menu the user was on.
                        _currentMenuName = _menuManager.GetInitMenuFromCtrlName(buttonPanel.Name);
                    }
                    else
                    {
                        _currentMenuName = _config.InitLastMenu;
                    }

                    // 現在のメニューを設定
                    if (!string.IsNullOrEmpty(_currentMenuName))
                    {
                        _menuManager.SetCurrentMenu(_currentMenuName);
                    }
                    else
                    {
                        // An empty name cannot be loaded, so it becomes an exception that the
                        // catch below reports together with the panel name.
                        throw new Exception("メニュー情報取得失敗");
                    }

                    // メニューのロード
                    buttonPanel.LoadMenu(_currentMenuName);
                    // ScanDecide runs after LoadMenu, on the buttons just loaded.
                    buttonPanel.ScanDecide();

                    // メニュー名表示
                    DispMenuName(_currentMenuName);
                }
                else
                {
                    buttonPanel.Visible = false;
                    kedapControlMain.UnregisterControl(this, buttonPanel);
                }

                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
            }
            catch (Exception ex)
            {
                string errinfo = THIS_METHOD_NAME + ">> PanelName = [" + buttonPanel.Name + "]";
                RCUtilities.ExceptionHandler(ex, errinfo);
            }
        }


        /// <summary>
        /// ボタンパネルの設定
        /// buttonPanel.setup()のラッパー
        /// </summary>
        /// <param name="form"></param>
        /// <param name="buttonPanel"></param>
        private void SetupAppearance(Form form, ALMEVIKButtonPanel buttonPanel)
        {
            // Reads this form's XML element for the given panel and the form's ButtonPanel
            // defaults, then passes them to the panel's Setup together with kedapControlMain and
            // the global button and application settings.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:SetupAppearance()";
            try
            {
                RCUtilities.OutStartFuncTrace( THIS_METHOD_NAME );

                XmlElement thisControlElement = ALMEVIKUtils.GetControlSetting(this.Name, buttonPanel.Name);
                List<XmlElement> defaultBtnAttr = ALMEVIKUtils.GetDefaultsForControl(this.Name, "ButtonPanel");

                buttonPanel.Setup(this, kedapControlMain, ALMEVIKUtils.GetButtonSetting(), ALMEVIKUtils.GetApplicationSetting(), thisControlElement, defaultBtnAttr);

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);
            }
            catch (Exception ex)
            {
                string errinfo = THIS_METHOD_NAME + ">> PanelName = [" + buttonPanel + "]";
                RCUtilities.ExceptionHandler(ex, errinfo);
            }
        }


        /// <summary>
        /// ボタンパネルのメニュー（Button定義追加等）再設定
        /// </summary>
        /// <param name="buttonPanel"></param>
        /// <param name="definitionName"></param>
        private void ReSetupButtonPanel(ALMEVIKButtonPanel buttonPanel, string definitionName)
        {
            // Pushes the config's ApplicationSetting root element to ALMEVIKUtils; when the config
            // holds no application settings nothing changes.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:ReSetupButtonPanel()";
            try
            {
                RCUtilities.OutStartFuncTrace( THIS_METHOD_NAME );

                // アプリケーション設定
                XmlDocument appSetting = _config.ApplicationSetting;

                // アプリケーション設定がnullでなければ設定を行う
                if (appSetting != null)
                {
                    ALMEVIKUtils.SetApplicationSetting(appSetting.DocumentElement);
                }

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }
        } // End ReSetupButtonPanel()



        // *****************************************
        // フォーム イベントハンドラ
        // *****************************************

        /// <summary>
        /// フォームのLoadイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RCForm_Load(object sender, EventArgs e)
        {
            // Sizes the form to the bounds of the screen containing point (0,0) and pins it to the
            // origin; RCForm_Move keeps it there afterwards. The gaze input connection is checked
            // once here at load, while SendRemoteCommand reads kedapControlMain.UseGazeInputDevice
            // on every send.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:RCForm_Load()";
            try
            {
                RCUtilities.OutStartFuncTrace( THIS_METHOD_NAME );

                // フォームの画面サイズ設定等
                Rectangle myScreenRect = Screen.GetBounds(new Point(0, 0));
                Size = new Size(myScreenRect.Width, myScreenRect.Height);

                Left = 0;
                Top = 0;

                m_Trace.TraceOut(Properties.Resources.strInfoFormLoad, CustomTraceCategory.Info);

                // SystemAPの設定
                kedapControlMain.Setup();
                
                // 視線デバイスの接続状況を事前に確認する
                kedapControlMain.CheckGazeInputDevice();

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);
            }
            catch (Exception ex)
            {
                // 障害情報出力
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            } // End try

        } // End RCForm_Load()


        /// <summary>
        /// フォームのFormClosedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RCForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stores the menu shown at close as InitLastMenu, which the constructor reads on the
            // next start; without application settings nothing is written to the config file.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:RCForm_FormClosed()";
            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                // 最終立ち上げメニュー名を保持
                // アプリケーション設定が存在している場合のみ
                if (_config.ApplicationSetting != null)
                {
                    _config.InitLastMenu = _currentMenuName;
                    _config.UpdateConfigFile();
                }

                m_Trace.TraceOut(Properties.Resources.strInfoFormClose, CustomTraceCategory.Info);

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);
            }
            catch (Exception ex)
            {
                // 障害情報出力
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            } // End try
        } // End RCForm_FormClosed()


        /// <summary>
        /// フォームのActivatedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RCForm_Activated(object sender, System.EventArgs e)
        {
            // Activated and Deactivate pair SelectForm with UnselectForm, so kedapControlMain
            // treats this form as selected only while it is the active window.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:RCForm_Activated()";
            try
            {
                kedapControlMain.SelectForm( this );
            }
            catch (Exception ex)
            {
                // 障害情報出力
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            } // End try
        } // End RCForm_Activated()


        /// <summary>
        /// フォームのDeactivateイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RCForm_Deactivate(object sender, System.EventArgs e)
        {
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:RCForm_Deactivate()";

            try
            {
                kedapControlMain.UnselectForm( this );
            }
            catch (Exception ex)
            {
                // 障害情報出力
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            } // End try
        } // End RCForm_Deactivate()


        /// <summary>
        /// リモコンフォーム表示後処理
        /// リモコン制御の初期化をここで行う
        /// 理由：リモコンフォーム表示時のFormsAPI.UtilDlg.pfShowMsgBox()を有効にしたいため
        /// </summary>
        private void RCForm_Shown(object sender, EventArgs e)
        {
            // The flag becomes true only when InitialRemote succeeds; on failure it stays false
            // and Rcinformation keeps its initial contents.
            if (!this.isRemoteControllerInitialized)
            {
                if (this.InitialRemote())
                {
                    this.isRemoteControllerInitialized = true;
                }
            }
        }


        /// <summary>
        /// メインメニューボタンパネル処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void almevikButtonPanelMain_Command(object sender, System.EventArgs e)
        {
            // Both panels' Command events end in CommandParser, so the main and RC panels accept
            // the same set of commands.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:almevikButtonPanelMain_Command()";

            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                CommandParser(sender, e);

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }
        } // End almevikButtonPanelMainCommand()


        /// <summary>
        /// リモコン操作メニューボタンパネル処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void almevikButtonPanelRC_Command(object sender, EventArgs e)
        {
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:almevikButtonPanelRC_Command()";

            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                CommandParser(sender, e);

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }

        } // End almevikButtonPanelRC_Command()


        /// <summary>
        /// ボタンパネル共通イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandParser(object sender, System.EventArgs e)
        {
            // Dispatches one command string from either panel. The built-in names Close,
            // FunctionTopMenu, FunctionPreMenu, SYS and Call must match in full but ignore case;
            // the RC: and MoveMenu: prefixes are matched case-sensitively by StartsWith. Strings
            // that match nothing are ignored, and the navigation branches clear Decide on both
            // panels afterwards.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:CommandParser()";
            try
            {
                RCUtilities.OutStartFuncTrace( THIS_METHOD_NAME );

                // These casts assume the sender is a ALMEVIKButtonPanel and the args a
                // ButtonPanelEventArgs; any other pair throws InvalidCastException, which the
                // catch below reports.
                var eventArg = (ButtonPanelEventArgs)e;
                var buttonPanel = (ALMEVIKButtonPanel)sender;

                // トレースログ出力
                m_Trace.TraceOut(string.Format(Properties.Resources.strInfoGetCommand, buttonPanel.Name, eventArg.Command), CustomTraceCategory.Info);

                // 前回のリモコンコマンドと異なる場合は繰り返しを停止する
                if (!eventArg.Command.Contains(this.preCommand))
                {
                    // Repeating stops unless the new command contains the last successfully sent
                    // one as a substring. preCommand starts empty, and every string contains the
                    // empty string, so the first command never stops anything. With preCommand
                    // "RC:A:B:Vol", "RC:A:B:Vol+" keeps the repeat state while "MoveMenu:TV"
                    // resets it to NotRepeat.
                    ChangeRepeatStatus(false);
                }

                // 共通メニュー処理
                // 本機能を終了する(TopMenuに戻る)
                if (StrCompare(eventArg.Command, "Close"))
                {
                    // Close goes through RCForm_FormClosing, which asks for confirmation unless
                    // the host system requested the close.
                    Close();
                }

                // TopMenuに戻る
                else if (StrCompare(eventArg.Command, "FunctionTopMenu"))
                {
                    // The main panel's initial menu, not the menu being left, is pushed onto the
                    // history, so the next FunctionPreMenu pops that same top menu and stays on
                    // the main panel.
                    _listMenuName.Add(almevikButtonPanelMain.InitMenu);
                    MenuChanger(almevikButtonPanelMain, almevikButtonPanelMain.InitMenu);
                    almevikButtonPanelRC.Decide = false;
                    almevikButtonPanelMain.Decide = false;
                }

                // 前の画面へ戻る
                else if (StrCompare(eventArg.Command, "FunctionPreMenu"))
                {
                    // The history works as a stack, and its last entry is removed only after the
                    // switch. An entry equal to the main panel's initial menu goes to
                    // almevikButtonPanelMain and any other entry goes to almevikButtonPanelRC. Example:
                    // with history [M, TV], where M is almevikButtonPanelMain.InitMenu,
                    // FunctionPreMenu shows TV on the RC panel and leaves [M].
                    if (_listMenuName.Count > 0)
                    {
                        string preMenu = _listMenuName[_listMenuName.Count - 1];
                        RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">> (FunctionPreMenu)Next Menu=" + preMenu);
                        // メニュー移動（1.前メニュー取得または2.前メニューがなければエラー）
                        if (preMenu == almevikButtonPanelMain.InitMenu)
                        {
                            MenuChanger(almevikButtonPanelMain, preMenu);
                        }
                        else
                        {
                            MenuChanger(almevikButtonPanelRC, preMenu);
                        }
                        _listMenuName.RemoveAt(_listMenuName.Count - 1);
                    }
                    else
                    {
                        // With an empty history only an alert is shown and no panel changes;
                        // Decide is still cleared below.
                        RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>Not PrePanel");
                        // 履歴情報がない場合はエラー
                        RCUtilities.MsgBox(MsgType.Alert, "これ以上前の画面はありません。");
                    }
                    almevikButtonPanelRC.Decide = false;
                    almevikButtonPanelMain.Decide = false;
                }

                // システム起動
                else if (StrCompare(eventArg.Command, "SYS"))
                {
                    // Starts the host system app and hides this form; WndProc shows the form again
                    // when the ProgramID message arrives.
                    ALMEVIKUtils.InvokeSystemAP();
                    almevikButtonPanelRC.Decide = false;
                    almevikButtonPanelMain.Decide = false;

                    Hide();
                }

                // システムメッセージ
                else if (StrCompare(eventArg.Command, "Call"))
                {
                    // トレースログ出力
                    m_Trace.TraceOut(Properties.Resources.strInfoCall, CustomTraceCategory.Info);

                    // The alert started here is stopped only once CallMessageBox returns.
                    kedapControlMain.StartAlert( 0 );
                    ALMEVIKUtils.CallMessageBox(this, 0);
                    kedapControlMain.StopAlert();
                }

                // リモコン制御命令
                else if (eventArg.Command.StartsWith("RC:"))
                {
                    // While Repeating, sends come from the repeat timer, so an RC: command
                    // arriving in that state is not sent again here.
                    if (CommandRepeatStatus.Repeating != this.repeatStatus)
                    {
                        SendRemoteCommand(eventArg.Command);
                    }
                }
                // 次の画面へ進む
                else if (eventArg.Command.StartsWith("MoveMenu:"))
                {
                    // メニュー名の取得
                    // Example: "MoveMenu:TV" splits into ["MoveMenu", "TV"]. The current menu is
                    // pushed onto the history so FunctionPreMenu can return to it, and then TV
                    // opens on the RC panel. Parts after the second are ignored.
                    string[] commandParts = eventArg.Command.Split(new char[] { ':' });
                    if (2 <= commandParts.Length)
                    {
                        RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">> (FunctionMoveMenu)Next Menu=" + commandParts[1]);

                        // 現在の画面名をパネル履歴情報に登録
                        _listMenuName.Add(_currentMenuName);

                        // メニュー名を使用して移動（上記までで条件チェック済み）
                        MenuChanger(almevikButtonPanelRC, commandParts[1]);
                    }
                    almevikButtonPanelRC.Decide = false;
                    almevikButtonPanelMain.Decide = false;
                }

                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler( ex, THIS_METHOD_NAME );
            }
        } // End CommandParser()


        /// <summary>
        /// ウィンドウメッセージ処理
        /// フォーム表示要求メッセージを受け取ったら表示する
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Program.ProgramID is the message that asks this form to come forward. The form is
            // shown again, since SYS may have hidden it, and kedapControlMain's ActiveForm is
            // activated instead of this window when one is set. Every message, this one included,
            // still reaches base.WndProc.
            if (m.Msg == Program.ProgramID)
            {
                // 非表示の場合は表示する
                base.Show();

                IntPtr targetHandle = this.Handle;

                if (kedapControlMain.ActiveForm != null)
                {
                    targetHandle = kedapControlMain.ActiveForm.Handle;
                }

                // 【目線入力システム】ではHandleを取得したWindowをアクティブにしていないため、それを行う
                ALMEVIKUtils.ForceActivateWindow(targetHandle, IntPtr.Zero);

                this.BringToFront();
            }

            base.WndProc(ref m);
        }


        /// <summary>
        /// メニュー切り替え処理
        /// </summary>
        /// <param name="pm_NewButtonPanel"></param>
        /// <param name="pm_strNewMenu"></param>
        private void MenuChanger(ALMEVIKButtonPanel pm_NewButtonPanel, string pm_strNewMenu)
        {
            // Swaps the visible panel and selects a menu. The current panel is hidden and
            // unregistered, then the new one is shown, registered and focused before the menu name
            // is resolved. A null name means the new panel's own initial menu and skips LoadMenu;
            // an explicit name is loaded. The same panel may be both old and new, as when one RC
            // menu opens another. InitLastMenu changes in memory on every switch and is written to
            // disk only at close.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:MenuChanger()";
            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                // 現在のボタンパネルを非表示にする
                _currentButtonPanel.Visible = false;
                kedapControlMain.UnregisterControl(this, _currentButtonPanel);

                // 新しいボタンパネルを表示
                pm_NewButtonPanel.Visible = true;
                kedapControlMain.RegisterControl(this, pm_NewButtonPanel);
                kedapControlMain.AdvanceControlFocus(this, pm_NewButtonPanel);
                _currentButtonPanel = pm_NewButtonPanel;

                // 新しいメニューを設定
                if (pm_strNewMenu == null)
                {
                    _currentMenuName = _menuManager.GetInitMenuFromCtrlName(pm_NewButtonPanel.Name);
                }
                else
                {
                    _currentMenuName = pm_strNewMenu;
                }
                if (!string.IsNullOrEmpty(_currentMenuName))
                {
                    _menuManager.SetCurrentMenu(_currentMenuName);
                }
                else
                {
                    throw new Exception("メニュー情報取得失敗");
                }

                // 次回起動用として使用する「現在選択されているメニュー名」の保存
                _config.InitLastMenu = _currentMenuName;

                // メニュー名の表示を更新
                DispMenuName(_currentMenuName);

                // 新しいメニュー表示
                pm_NewButtonPanel.ResetScan();
                if (pm_strNewMenu != null)
                {
                    pm_NewButtonPanel.LoadMenu(_currentMenuName);
                }
                pm_NewButtonPanel.ScanDecide();

                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
            }
            catch (Exception e)
            {
                string errinfo = THIS_METHOD_NAME + ">> PanelName=[" + pm_NewButtonPanel.Name + "]";
                RCUtilities.ExceptionHandler(e, errinfo);
            }
        } // End MenuChanger()


        /// <summary>
        /// メニュー名表示
        /// </summary>
        /// <param name="menuName"></param>
        private void DispMenuName(string menuName)
        {
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:DispMenuName()";
            try
            {
                RCUtilities.OutStartFuncTrace( THIS_METHOD_NAME );

                // A null name leaves the label unchanged.
                if (menuName != null)
                {
                    m_Trace.TraceOut(string.Format(Properties.Resources.strInfoMenuNameUpdate, menuName), CustomTraceCategory.Info);

                    almevikStaticMenuDisplay.StaticText = menuName;
                    Point p = almevikStaticMenuDisplay.Location;
                    Size s = almevikStaticMenuDisplay.Size;

                    // Centres the label horizontally using integer division and keeps its Y
                    // position. Example: a form Width of 1024 and a label width of 600 give X =
                    // 512 - 300 = 212.
                    p.X = Width / 2 - s.Width / 2;
                    almevikStaticMenuDisplay.Location = p;
                }

                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }
        }


        /// <summary>
        /// 文字列比較
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        private static bool StrCompare(string s1, string s2)
        {
            // Equality is tested with string.Compare with ignoreCase set to true, so "close"
            // matches "Close". Two nulls compare equal, and null never equals text.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:StrCompare()";
            try
            {
                if (string.Compare(s1, s2, true) == 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler( ex, THIS_METHOD_NAME );
                return false;
            }
        } // End StrCompare()

        /// <summary>
        /// システム設定情報変更イベントを処理します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void kedapControlMain_SystemSettingChanged(object sender, EventArgs e)
        {
            // Reloads the system settings, then rebuilds both panels and keeps the currently
            // visible one visible. SetupButtonPanel reads InitLastMenu, which MenuChanger updates
            // on every switch, so the menu in view is reloaded rather than the start menu. The
            // history list is left untouched.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:kedapControlMain_SystemSettingChanged()";

            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                m_Trace.TraceOut(Properties.Resources.strInfoUpdateSystemSetting, CustomTraceCategory.Info);

                // 設定情報更新
                ALMEVIKUtils.SetSystemSetting(ALMEVIKUtils.GetSystemSettingNode());

                // 起動メニュー再設定
                if (_currentButtonPanel == this.almevikButtonPanelMain)
                {
                    SetupButtonPanel(almevikButtonPanelMain, true);
                    SetupButtonPanel(almevikButtonPanelRC, false);
                }
                else
                {
                    SetupButtonPanel(almevikButtonPanelMain, false);
                    SetupButtonPanel(almevikButtonPanelRC, true);
                }

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }
        }


        // *****************************************
        // リモコンフォームメソッド
        // *****************************************

        /// <summary>
        /// リモコン初期化関数
        /// </summary>
        /// <returns></returns>
        public bool InitialRemote()
        {
            // Loads the remote-control manager from the configured settings file in the program
            // folder, then replaces Rcinformation with the function table returned by
            // EnumerateFunction. Returns true on success. Any failure, including a missing
            // settings file, goes to ExceptionHandler with false as its third argument and returns
            // false, so RCForm_Shown leaves its flag unset.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:InitialRemote()";
            try
            {
                RCUtilities.OutStartFuncTrace( THIS_METHOD_NAME );

                // リモコン制御ログレベル設定
                this.RcCon.LogLevel = System.Diagnostics.TraceLevel.Error;

                string managerSettingFile = System.IO.Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, this._config.RcManagerCnfName);
                if (!System.IO.File.Exists(managerSettingFile))
                {
                    System.Text.StringBuilder msg = new System.Text.StringBuilder();
                    msg.Append("リモコンマネージャー設定ファイル\r\n");
                    msg.AppendFormat("\"{0}\"が存在しません。", managerSettingFile);

                    throw new Exception(msg.ToString());
                }

                // 1.リモコン制御コマンド初期化
                this.err = this.RcCon.Initialize(managerSettingFile);

                // Codes saying the driver or device is already initialised count as success; any
                // other code is thrown, with the code stored in the exception's Data under
                // RCM_ERROR.
                switch (err)
                {
                    case ErrorCode.SUCCESS:
                    case ErrorCode.DRIVER_ALREADY_INITIALIZED:
                    case ErrorCode.DEVICE_ALREADY_INITIALIZED:
                        break;
                    default:
                        string msg = "リモコン制御イニシャルエラー";
                        Exception ex = new Exception(msg);
                        ex.Data.Add("RCM_ERROR", err);
                        throw ex;
                }

                //2.リモコン機能情報入手
                this.err = this.RcCon.EnumerateFunction(0, out Rcinformation);
                if (this.err != ErrorCode.SUCCESS)
                {
                    string msg = "リモコン制御イニシャルエラー";
                    Exception ex = new Exception(msg);
                    ex.Data.Add("RCM_ERROR", err);
                    throw ex;
                }

                RCUtilities.OutEndFuncTrace(THIS_METHOD_NAME);

                return true;
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME, false);
                return false;
            }
        } // End InitialRemote()


        /// <summary>
        /// リモコン指示関数
        /// </summary>
        /// <param name="rcCommand"></param>
        /// <returns></returns>
        public bool SendRemoteCommand(string rcCommand)
        {
            // Sends one stored infrared command and arms the repeat when a button is held. The
            // format is "RC:maker:model:button[:interval]", split on ':'. The device error flag is
            // cleared first, so the timer sees only a failure reported for this send. Every error
            // path returns false, and preCommand changes only after a successful send.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:SendRemoteCommand()";

            try
            {
                // リモコンエラー情報を初期化
                _bIsDeviceError = false;

                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);

                string makerName = "";
                string modelName = "";
                string buttonName = "";

                // コマンドを分割し、項目数が足りない場合はエラー
                string[] commandParts;
                commandParts = rcCommand.Split(new char[] { ':' });
                // Fewer than four parts means there is no button name; "RC:M:X" has only three.
                if (4 > commandParts.Length)
                {
                    RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>Invalid Command");
                    RCUtilities.MsgBox(MsgType.Alert, "リモコン登録が不正です。");

                    // 登録情報が異常のため終了する
                    return false;
                }

                // コマンド内容を取得
                makerName = commandParts[1];
                modelName = commandParts[2];
                buttonName = commandParts[3];

                // 繰り返し間隔
                int rptWait = this._config.DefaultRepeatInterval;

                // A fifth part overrides DefaultRepeatInterval and is clamped to 25..60000 ms.
                // Example: "RC:M:X:Power:10" gives 25 and ":90000" gives 60000. A non-number
                // raises FormatException and a value beyond Int32 raises OverflowException; both
                // are handled below.
                if (4 < commandParts.Length)
                {
                    rptWait = int.Parse(commandParts[4]);
                    if (RemoteControlCommand.MinimumRepeatInterval > rptWait)
                    {
                        rptWait = RemoteControlCommand.MinimumRepeatInterval;
                    }

                    if (RemoteControlCommand.MaximumRepeatInterval < rptWait)
                    {
                        rptWait = RemoteControlCommand.MaximumRepeatInterval;
                    }
                }

                RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>RemoCon Command    MakerName=[" + makerName + "]   ModelName=[" + modelName + "]   ButtonName=[" + buttonName + "]");

                // リモコンID取得
                int key = -1;
                // Scans the whole table without stopping, so when several entries share maker,
                // model and button the last index wins; key stays -1 when none match. The casts
                // assume every entry is a DataInformation.
                for (int i = 0; i < this.Rcinformation.GetLength(0); i++)
                {
                    if ((makerName == ((DataInformation)this.Rcinformation[i]).Maker)
                        && (modelName == ((DataInformation)this.Rcinformation[i]).Model)
                        && (buttonName == ((DataInformation)this.Rcinformation[i]).Button))
                    {
                        key = i;
                    }
                }

                // When no entry matches, an alert is shown and the repeat state is left as it was.
                if (key == -1)
                {
                    RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>Not Find RemoCon ID");
                    RCUtilities.MsgBox(MsgType.Alert, "選択されたリモコンは登録されていません。");
                    return false;
                }

                RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>RemoCon Device ID:" + ((DataInformation)this.Rcinformation[key]).ID.ToString());

                // コールバック関数登録
                var callback = new RemoteControlCallback(ErrorDelegateMethod);

                // ErrorDelegateMethod is the callback passed to RunCommand and only flags device
                // errors; the ErrorCode that RunCommand returns is checked directly below.
                RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>RemoCon Call ID:" + ((DataInformation)this.Rcinformation[key]).ID.ToString());

                // リモコン指示
                this.err = this.RcCon.RunCommand(((DataInformation)this.Rcinformation[key]).ID, null, callback);

                // A failed RunCommand returns before the repeat block, so the timer is not
                // re-armed and a running repeat ends after this tick.
                if (this.err != ErrorCode.SUCCESS)
                {
                    RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>RemoCon Run Error Code=" + this.err.ToString());
                    RCUtilities.MsgBox(MsgType.Alert, "リモコン機能実行エラーです。");
                    return false;
                }


                // 視線デバイスを使用する場合、リモコン繰り返しは動作させない
                if (this.kedapControlMain.UseGazeInputDevice)
                {
                    // With gaze input the RC panel's own repeat is cancelled and the timer is
                    // never armed, so each gaze selection sends once.
                    almevikButtonPanelRC.CancelRepeatCommand();
                }
                // 通常の入力デバイスなら、リモコンコマンドを繰り返すためのタイマーを動作させる
                else
                {
                    bool lockTaken = false;
                    try
                    {
                        // Locking the timer object orders this state change with
                        // ChangeRepeatStatus and the timer callback. Change(rptWait, 0) arms a
                        // single shot; the callback sends again through this method, which re-arms
                        // it, so a held button resends every rptWait ms until
                        // ChangeRepeatStatus(false) disables the timer. Example: a Repeat start
                        // sets Ready, the Command then sends and moves to Repeating, and with
                        // rptWait 500 further sends follow about every 500 ms.
                        System.Threading.Monitor.Enter(this.commandRepeatTimer, ref lockTaken);

                        // リモコンコマンドの準備ができている、または繰り返し中の場合は、
                        // リモコンコマンドのタイマーを動作させる

                        if ((CommandRepeatStatus.Ready == this.repeatStatus || CommandRepeatStatus.Repeating == this.repeatStatus))
                        {
                            m_Trace.TraceOut(THIS_METHOD_NAME + ":Start Repeat Command", CustomTraceCategory.Info);

                            this.repeatStatus = CommandRepeatStatus.Repeating;
                            this.repeatedCommand = rcCommand;
                            this.commandRepeatTimer.Change(rptWait, 0);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(this.commandRepeatTimer);
                        }
                    }
                }

                // preCommand feeds the substring test at the top of CommandParser.
                this.preCommand = rcCommand;

                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
                return true;
            }
            catch (OverflowException) // リモコンの繰り返し間隔がInt32で表現できる値を超えている場合
            {
                // These handlers set NotRepeat without touching the timer; a pending tick then
                // finds the state is not Repeating and sends nothing, which ends the chain.
                this.repeatStatus = CommandRepeatStatus.NotRepeat;
                string msg = string.Format("リモコン繰り返し間隔が範囲外です。{0}設定を確認してください。", Environment.NewLine);
                RCUtilities.MsgBox(MsgType.Confirm, msg, Properties.Resources.strAppTitle, Properties.Resources.strErrHelp);
                return false;
            }
            catch(FormatException )
            {
                this.repeatStatus = CommandRepeatStatus.NotRepeat;
                string msg = string.Format("リモコンデータの指定が不正です。{0}設定を確認してください。", Environment.NewLine);
                RCUtilities.MsgBox(MsgType.Confirm, msg, Properties.Resources.strAppTitle, Properties.Resources.strErrHelp);
                return false;
            }
            catch (Exception ex)
            {
                this.repeatStatus = CommandRepeatStatus.NotRepeat;
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME, false);
                return false;
            }
        } // End SendRemoteCommand()


        /// <summary>
        /// リモコンエラーメッセージ
        /// </summary>
        /// <param name="error"></param>
        private static void ErrorDelegateMethod(ErrorCode error)
        {
            // SUCCESS and DEVICE_IS_BUSY are only traced. Any other code shows a message and sets
            // _bIsDeviceError, which the next repeat tick reads to stop repeating instead of
            // sending. The flag is static, so all RCForm instances share it.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:ErrorDelegateMethod()";
            try
            {
                switch (error)
                {
                    case ErrorCode.SUCCESS:
                    case ErrorCode.DEVICE_IS_BUSY:
                        RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>No Message CODE=" + error.ToString());
                        break;
                    default:
                        RCUtilities.OutInfoTrace(THIS_METHOD_NAME + ">>リモコン制御エラー CODE=" + error.ToString());
                        RCUtilities.MsgBox(MsgType.Confirm, "リモコン制御エラーです。\r\n接続を確認してください。", "エラーが発生しました。");

                        // リモコンデバイスのエラーが出たので、リモコン繰り返しタイマーを行なわないよう設定
                        _bIsDeviceError = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }
        } // End ErrorDelegateMethod(ErrorCode error)


        /// <summary>
        /// フォーム移動イベント用関数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RCForm_Move(object sender, System.EventArgs e)
        {
            // Any move puts the form back at (0,0), keeping the full-screen placement set in
            // RCForm_Load.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:RCForm_Move()";
            try
            {
                RCUtilities.OutStartFuncTrace( THIS_METHOD_NAME );

                // フォームが移動した場合、先頭座標に設定しなおす
                // 念のため Top / Left の順番は逆にしない
                this.Top = 0;
                this.Left = 0;

                this.m_Trace.TraceOut("RCAP:RCForm:RCForm_Move():End", CustomTraceCategory.RetValue);
                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }
        }

        /// <summary>
        /// フォームクローズ（×ボタン）のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RCForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Confirms exit with a Yes/No box, and No sets Cancel so the form stays open. When the
            // host system requested the close, no box is shown and closing proceeds.
            const string THIS_METHOD_NAME = "RCUSRAP:RCForm:RCForm_FormClosing()";
            try
            {
                RCUtilities.OutStartFuncTrace(THIS_METHOD_NAME);
                
                // リモコンアプリケーションを終了しますか
                String title = Properties.Resources.strAppTitle + "　終了確認";

                if (!this.hasSystemCloseRequest)
                {
                    if (ALMEVIKUtils.YesNoMessageBox(this, title, Properties.Resources.strExitConfirm, 0, Properties.Resources.strExitConfirmHelp) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }

                RCUtilities.OutEndFuncTrace( THIS_METHOD_NAME );
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, THIS_METHOD_NAME);
            }
        }


        /// <summary>
        /// SystemAP起動中に終了命令が来た時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void kedapControlMain_CloseRequest(object sender, EventArgs e)
        {
            // リモコンアプリケーション終了フラグをtrue
            // これをやっておかないと、終了処理の確認ダイアログが表示されてタイムアウトする
            // 
            // なお、ダイアログを表示しない場合Cancel=trueにしてないので、そのまま終了する
            this.hasSystemCloseRequest = true;
        }


        /// <summary>
        /// メインメニューボタンパネルの繰り返しイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void almevikButtonPanelMain_Repeat(object sender, RepeatEventArgs e)
        {
            // Mouse-move calls are ignored, and only two transitions happen here: a start while
            // NotRepeat moves to Ready, and a stop while Repeating moves to NotRepeat. Other
            // combinations, such as a start while already Repeating or a stop while Ready, leave
            // the state as it is.
            m_Trace.TraceOut("RCForm:almevikButtonPanelMain_Repeat()", CustomTraceCategory.Function);

            if (e.CallType != RepeatEventArgs.RepeatCallType.MouseMove)
            {
                if ((CommandRepeatStatus.NotRepeat == this.repeatStatus && e.RepeatStart)
                    || (CommandRepeatStatus.Repeating == this.repeatStatus && !e.RepeatStart))
                {
                    this.ChangeRepeatStatus(e.RepeatStart);
                }
            }
            m_Trace.TraceOut("RCForm:almevikButtonPanelMain_Repeat():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// リモコン操作ボタンパネルの繰り返しイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void almevikButtonPanelRC_Repeat(object sender, RepeatEventArgs e)
        {
            // Applies the same transition rules as the main panel's handler, for events from the
            // RC panel.
            m_Trace.TraceOut("RCForm:almevikButtonPanelMain_Repeat()", CustomTraceCategory.Function);

            if (e.CallType != RepeatEventArgs.RepeatCallType.MouseMove)
            {
                if ((CommandRepeatStatus.NotRepeat == this.repeatStatus && e.RepeatStart)
                    || (CommandRepeatStatus.Repeating == this.repeatStatus && !e.RepeatStart))
                {
                    this.ChangeRepeatStatus(e.RepeatStart);
                }
            }
            m_Trace.TraceOut("RCForm:almevikButtonPanelMain_Repeat():End", CustomTraceCategory.RetValue);
        }


        /// <summary>
        /// リモコンコマンドの繰り返し状態を変更
        /// </summary>
        private void ChangeRepeatStatus(bool state)
        {
            // True only marks Ready; the timer starts on the next successful SendRemoteCommand.
            // False sets NotRepeat and disables the timer with Timeout.Infinite, so no further
            // tick fires. Both branches run under the same lock as the send and the callback.
            this.m_Trace.TraceOut("RCForm:ChangeRepeatStatus():State=" + state.ToString(), CustomTraceCategory.Function);

            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.commandRepeatTimer, ref lockTaken);

                if (state)
                {
                    this.repeatStatus = CommandRepeatStatus.Ready;
                }
                else
                {
                    this.repeatStatus = CommandRepeatStatus.NotRepeat;
                }

                // リモコン繰り返しタイマーの動作設定
                // 繰り返しをしないことになったら、タイマーをOffにする
                if (CommandRepeatStatus.NotRepeat == this.repeatStatus)
                {
                    this.commandRepeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.commandRepeatTimer);
                }
            }
            this.m_Trace.TraceOut("RCForm:ChangeRepeatStatus():End", CustomTraceCategory.RetValue);
        }


        /// <summary>
        /// リモコンコマンドを送信する
        /// </summary>
        /// <param name="state"></param>
        private void CommandRepeatTimerCallback(Object state)
        {
            // Runs on a thread-pool thread when the one-shot timer fires. The state is read under
            // the lock, and the lock is released before Invoke. Invoke waits for the UI thread,
            // whose SendRemoteCommand and ChangeRepeatStatus take the same lock, so holding it
            // across Invoke could leave both threads waiting on each other.
            var isRepeating = false;

            m_Trace.TraceOut("RCForm:CommandRepeatTimerCallback()", CustomTraceCategory.Function);

            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.commandRepeatTimer, ref lockTaken);

                // 繰り返し状態を確認する
                if (CommandRepeatStatus.Repeating == this.repeatStatus)
                {
                    isRepeating = true;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.commandRepeatTimer);
                }
            }

            if (isRepeating)
            {
                m_Trace.TraceOut("RCForm:CommandRepeatTimerCallback():Invoke SendRemoteCommand", CustomTraceCategory.Info);

                // The resend runs on the UI thread through Invoke because SendRemoteCommand shows
                // message boxes and calls the button panel. A device error flagged since the last
                // send stops repeating and clears the flag instead of sending; otherwise the
                // command is resent and the timer re-armed.
                var invoker = new SendRemoteCommandInvoker((command) =>
                {
                    if (_bIsDeviceError)
                    {
                        // リモコンデバイスでエラーが出た時、リモコンコマンドの繰り返しを行わないよう設定する。
                        ChangeRepeatStatus(false);
                        _bIsDeviceError = false;
                    }
                    else
                    {
                        SendRemoteCommand(command);
                    }
                });

                this.Invoke(invoker, this.repeatedCommand);
            }
            else
            {
                string msg = string.Format("RCForm:CommandRepeatTimerCallback(): isRepeating = {0}", isRepeating.ToString());
                m_Trace.TraceOut(msg, CustomTraceCategory.Info);
            }

            m_Trace.TraceOut("RCForm:CommandRepeatTimerCallback():End", CustomTraceCategory.RetValue);
        }
    } // End public class
} // End namespace AlneTia.DorbeRex.DALROVEL
