/*
 * Shows a grid of ALMEVIKButton controls built from a named Menu element of the application XML,
 * and lets the user pick one either by clicking or by switch scanning. Setup reads settings
 * through SettingInfoManager, sizes the grid in CalcButtonSize and calls LoadMenu, which rebuilds
 * the buttons and lets Arrange place the visible columns. ScanNext moves the scan and ScanDecide
 * descends through levels kept in scanningBlock, scanningCol and scanningRow, where -1 marks an
 * inactive level. A chosen button's Commands element goes to parseCommands, which runs local and
 * system commands, menu moves and popups, and can store a command list to re-run on each ScanNext.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AlneTia.DenUtil;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// ボタンを表示するボタンパネル
    /// </summary>
    public class ALMEVIKButtonPanel : UserControl, IKEDControl, IKEDScanGroup
    {
        #region define(private)
        /// <summary>
        /// スキャンタイプ
        /// </summary>
        protected enum ScanType : int
        {
            /// <summary>
            /// 行→列
            /// </summary>
            SEQUENTIAL,
            /// <summary>
            /// 列→行(行→列のスキャン位置を残す)
            /// </summary>
            BIDIRECTIONAL,
            /// <summary>
            /// 前半後半
            /// </summary>
            BLOCK,
        }
        #endregion

        #region Field(private)
        private CustomTrace m_Trace = new CustomTrace();
        /// <summary>
        /// Kept in step with the sign of scanningOrder by ReverseScanOrder. LoadMenu and the
        /// PopupMenu overloads rebuild scanningOrder from this flag, so a reversed direction
        /// survives menu changes. It is also passed to every SetSelected call.
        /// </summary>
        private bool m_ScanDirectionForward = true;         //スキャン方向（true=正方向、false=逆方向）
        #endregion

        #region Field(protected)
        /// <summary>
        /// スキャンタイプ
        /// </summary>
        protected ScanType scanType;

        /// <summary>
        /// 現在のスキャン位置（列方向）
        /// </summary>
        protected int scanningCol;

        /// <summary>
        /// 現在のスキャン位置（行方向）
        /// </summary>
        protected int scanningRow;

        /// <summary>
        /// 現在のスキャン位置（ブロック）
        /// </summary>
        protected int scanningBlock;

        /// <summary>
        /// 現在のスキャン順（正方向＝1、逆方向＝-1）
        /// </summary>
        protected int scanningOrder = 1;

        /// <summary>
        /// スキャン範囲（列方向） from
        /// </summary>
        protected int scanningColFrom;

        /// <summary>
        /// スキャン範囲（列方向） to
        /// </summary>
        protected int scanningColTo;

        /// <summary>
        /// スキャン回数
        /// </summary>
        protected int scanningCount;

        /// <summary>
        /// スキャンが一周するとき再度スキャンするフラグ
        /// </summary>
        protected int scanningNoCount;

        /// <summary>
        /// 現在のスキャン位置退避（列方向）
        /// </summary>
        protected int oldScanningCol;

        /// <summary>
        /// 現在のスキャン位置退避（行方向）
        /// </summary>
        protected int oldScanningRow;

        /// <summary>
        /// 現在のスキャン位置退避（ブロック）
        /// </summary>
        protected int oldScanningBlock;

        /// <summary>
        /// 現在のスキャン順退避（正方向＝1、逆方向＝-1）
        /// </summary>
        protected int oldScanningOrder;

        /// <summary>
        /// 背景色
        /// </summary>
        protected Color backColor;

        /// <summary>
        /// コントロールタイプ
        /// </summary>
        protected string type;

        /// <summary>
        /// 初期メニュー名
        /// </summary>
        protected string initialMenu;

        /// <summary>
        /// メニュー上パネルの下端優先
        /// </summary>
        protected int scanbottomfirst;

        /// <summary>
        /// ボタンの配列サイズ
        /// </summary>
        protected Size arrangeSize;

        /// <summary>
        /// 表示ボタンのサイズ
        /// </summary>
        protected Size displaySize;

        /// <summary>
        /// ボタンエリア左上
        /// </summary>
        protected Point buttonsTopLeft;

        /// <summary>
        /// 各ボタンのサイズ
        /// </summary>
        protected Size unitButtonSize;

        /// <summary>
        /// 表示する先頭の列番号
        /// </summary>
        protected int startColumn;

        /// <summary>
        /// スクロールボタンを使用するか？
        /// </summary>
        protected bool scrollable;

        /// <summary>
        /// ボタンを拡大可能か？
        /// </summary>
        protected bool scalable;

        /// <summary>
        /// 現在拡大中か
        /// </summary>
        protected bool scaling;

        /// <summary>
        /// 拡大する場合のボタンのスケール
        /// </summary>
        protected double scale = 1;

        /// <summary> ボタンの２行表示の場合の下部のボタン比率 </summary>
        protected double bottomButtonHeightRatio = 1;

        /// <summary>
        /// 表示しているボタン
        /// </summary>
        protected ALMEVIKButton[][] buttons;

        /// <summary>
        /// ボタンとコマンドの対応
        /// </summary>
        protected Dictionary<ALMEVIKButton, XmlElement> buttonToMenu = new Dictionary<ALMEVIKButton, XmlElement>();

        /// <summary>
        /// ボタンとXY座標の対応
        /// </summary>
        protected Dictionary<ALMEVIKButton, Point> buttonToXY = new Dictionary<ALMEVIKButton, Point>();

        /// <summary>
        /// 選択しているボタン
        /// </summary>
        protected List<ALMEVIKButton> selectedButtons = new List<ALMEVIKButton>();

        /// <summary>
        /// アプリケーションの設定ファイル内のContrSys要素
        /// </summary>
        protected XmlElement applicationSetting;

        /// <summary>
        /// 呼び出し元の設定ファイル内のContrSys要素
        /// </summary>
        protected XmlElement controlSetting;

        /// <summary>
        /// デフォルト設定
        /// </summary>
        protected List<XmlElement> defaults;

        /// <summary>
        /// ボタン向けのデフォルト設定
        /// </summary>
        protected List<XmlElement> defaultsForButtons;

        /// <summary>
        /// 現在のメニュー名
        /// </summary>
        protected string menuName;

        /// <summary>
        /// 現在のメニュー
        /// </summary>
        protected XmlElement menuNode;

        /// <summary>
        /// 現在のメニューの表示名
        /// </summary>
        protected string menuDisplayName;

        /// <summary>
        /// 現在の親メニュー名
        /// </summary>
        protected string menuParentName;

        /// <summary>
        /// ポップアップメニュー表示中か
        /// </summary>
        protected bool poppingUp;

        /// <summary>
        /// ポップアップメニューのメニュー名
        /// </summary>
        protected string popupMenu;

        /// <summary>
        /// ポップアップメニュー
        /// </summary>
        protected XmlElement popupMenuNode;

        /// <summary>
        /// 自身のポップアップメニュー
        /// </summary>
        protected ALMEVIKPopupMenu popupMenuControl = new ALMEVIKPopupMenu();

        /// <summary>
        /// 親となっているフォーム
        /// </summary>
        protected Form form;

        /// <summary>
        /// 設定ファイルアクセス用インスタンス
        /// </summary>
        protected SettingInfoManager settingManager;

        /// <summary>
        /// アプリケーションコントロール
        /// </summary>
        protected IKEDAPControl apControl;

        /// <summary>
        /// 連続して実行するコマンド
        /// </summary>
        protected XmlElement repeatingCommand;

        /// <summary>
        /// 連続して実行するコマンドを発生した部品
        /// </summary>
        protected System.Windows.Forms.Control repeatingSender;

        /// <summary>
        /// 下のボタンから優先してスキャンするか
        /// </summary>
        protected bool bottomLineFirst;
        #endregion

        #region Field(protected)
        /// <summary>
        /// Number of counted passes at one scan level after which ScanNext leaves that level. With
        /// 2, the ScanNext call after the second wrap-around exits. It is changed through
        /// ScanoutCount, which accepts only 1 to 1000.
        /// </summary>
        protected int scanoutCount = 2;
        /// <summary>
        /// When false, a column scan outside Block mode, or a sequential button scan, that reaches
        /// ScanoutCount resets scanningCount and keeps cycling instead of leaving the panel.
        /// </summary>
        protected bool scanout = true;
        #endregion

        #region Field(private)
        private bool canFocus = true;
        #endregion


        #region Field
        /// <summary>
        /// Chosen per menu in LoadMenu and copied onto each new button in CreateButton. It is NONE
        /// when enlargement of the selected button is switched off.
        /// </summary>
        private ALMEVIKButton.BtnScaleType scaleType;
        /// <summary>
        /// Enlargement factor for the selected button. LoadMenu sets it from the SelectScale
        /// setting, and returns it to ALMEVIKButton.SelectScaleDefault when SelectScaleEnable is
        /// missing, empty or "false", or when gaze input is on.
        /// </summary>
        private double selectScale = ALMEVIKButton.SelectScaleDefault;
        /// <summary>
        /// Set by StopScan, ScanDecide and CancelRepeatCommand when they end an active repeat, and
        /// cleared by the next ScanNext that does not repeat. While it is set, GetReadoutText
        /// returns null.
        /// </summary>
        protected bool RepeatStop;  //最後のコマンドが繰り返し実行を許可するかを判定するフラグ
        /// <summary>
        /// Set when ScanDecide forwards a decide to the popup or clicks the selected button. It is
        /// cleared at each ScanNext and after a popup opens. While it is set, GetReadoutText
        /// returns null, so a choice is not read out a second time.
        /// </summary>
        private bool decide = false;  // スキャンキーの決定スイッチが押されたかを判定するフラグ
        /// <summary>
        /// Set by CancelResume. The next ResumeScan command then skips restoring the saved scan
        /// position and clears this flag.
        /// </summary>
        protected bool ResumeCancel;  //前回スキャンポイントへ戻るかを判定するフラグ
        /// <summary>
        /// When true, ScanNext and its scan-out branches stop scanning inside this panel instead of
        /// calling MoveToNextControl.
        /// </summary>
        private bool holdFocus = false; // Focusを常に持つ
        #endregion

        #region Event Definition
        public delegate void MoveMenuEventHandler(object sender, MoveMenuEventArgs e);
        /// <summary>
        /// Raised by ParseLocalCommand for any local command it does not handle itself. The event
        /// data is a ButtonPanelEventArgs carrying the sender and the command text.
        /// </summary>
        public event EventHandler Command;
        /// <summary>
        /// Raised after a MoveMenu command has loaded the new menu. It carries the menu's name,
        /// display name and parent name.
        /// </summary>
        public event MoveMenuEventHandler MoveMenu;
        public delegate void RepeatEventHandler(object sender, RepeatEventArgs e);
        /// <summary>
        /// Raised with true when a Repeat command first starts repeating. It is raised with false
        /// when StopScan, ScanDecide or CancelRepeatCommand ends the repetition.
        /// </summary>
        public event RepeatEventHandler Repeat;
        /// <summary>
        /// Raised at the start of every ScanNext call, before any repeat or popup handling.
        /// </summary>
        public event EventHandler GetScanNext;
        /// <summary>
        /// Raised at the start of every ScanDecide call, before any repeat or popup handling.
        /// </summary>
        public event EventHandler GetScanDecide;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds only the two scroll buttons. No menu buttons exist until Setup or LoadMenu runs.
        /// </summary>
        public ALMEVIKButtonPanel()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Property
        /// <summary>
        /// スキャン行位置
        /// </summary>
        public int ScanningRow
        {
            get { return this.scanningRow; }
            // Assigning the row reselects the button at scanningCol and this row. If either
            // coordinate is -1, SelectButton logs a warning and leaves every button unselected.
            set
            {
                this.scanningRow = value;
                this.SelectButton();
            }
        }

        /// <summary>
        /// SelectScaleの値
        /// </summary>
        public double SelectScale
        {
            get { return this.selectScale; }
            set { this.selectScale = value; }
        }

        /// <summary>
        /// 連続コマンドの停止指示
        /// True:次の連続コマンドを停止
        /// </summary>
        public bool REPEATSTOP
        {
            get { return this.RepeatStop; }
            set { this.RepeatStop = value; }
        }

        /// <summary>
        /// スキャンキーの決定スイッチが押されたかどうか
        /// True:決定スイッチが押された
        /// </summary>
        public bool Decide
        {
            // ScanNext clears this flag. ScanDecide sets it when it forwards to a popup or clicks
            // a button, and parseCommands clears it after a popup opens.
            get { return this.decide; }
            set { this.decide = value; }
        }
        /// <summary>
        /// ScanToFocusで選択するか
        /// </summary>
        public bool CanFocus
        {
            get { return this.canFocus; }
            set { this.canFocus = value; }
        }
        /// <summary>
        /// Focusを常に持つ
        /// </summary>
        public bool HoldFocus
        {
            get { return this.holdFocus; }
            set { this.holdFocus = value; }
        }

        #endregion

        #region Property(menu)
        /// <summary> 初期設定のメニュー </summary>
        public string InitMenu
        {
            // A value set before Setup keeps Setup from reading InitialMenu from the settings. The
            // ResetScan local command and ResetToInitialMenu load the menu with this name.
            get { return this.initialMenu; }
            set { this.initialMenu = value; }
        }

        /// <summary> 下のボタンから優先する機能が有効か </summary>
        public bool BottomLineFirst { get { return bottomLineFirst; } set { bottomLineFirst = value; } }
        /// <summary> 現在のメニュー名プロパティ </summary>
        public string CurrentMenuName => this.menuName;
        #endregion

        #region Methods(about Setup)
        /// <summary>
        /// Formで呼ぶ時のSetup
        /// </summary>
        /// <param name="newForm">親フォーム</param>
        /// <param name="newApControl">アプリケーションコントロール</param>
        /// <param name="newType">コントロールのタイプ</param>
        /// <param name="newApplicationSetting">アプリケーションの設定</param>
        /// <param name="newControlSetting">制御の設定(Parentの設定)</param>
        /// <param name="newDefaults">制御のデフォルト設定</param>
        public void Setup(Form newForm, IKEDAPControl newApControl, string newType, XmlElement newApplicationSetting, XmlElement newControlSetting, List<XmlElement> newDefaults)
        {
            // The form and the application control are kept only when a form is given. The popup's
            // ScanEnd is hooked in the same branch, so popup choices come back through
            // popupMenu_ScanStop.
            if (newForm != null)
            {
                this.form = newForm;
                this.apControl = newApControl;
                this.popupMenuControl.ScanEnd += new EventHandler(this.popupMenu_ScanStop);
            }
            this.Setup(newType, newApplicationSetting, newControlSetting, newDefaults);
            // Registration with the application control comes after the common Setup, so the panel
            // already has its settings and first menu when it is registered.
            if (newForm != null && this.apControl != null)
            {
                this.apControl.RegisterControl(this.form, this);
            }
        }

        /// <summary>
        /// UserControlで呼ぶ時のSetup
        /// </summary>
        /// <param name="newType">コントロールのタイプ</param>
        /// <param name="newApplicationSetting">アプリケーションの設定</param>
        /// <param name="newControlSetting">制御の設定(Parentの設定)</param>
        /// <param name="newDefaults">制御のデフォルト設定</param>
        public void Setup(string newType, XmlElement newApplicationSetting, XmlElement newControlSetting, List<XmlElement> newDefaults)
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:SetUp()", CustomTraceCategory.Function);
            // InitializeComponent docks the scroll buttons left and right. Undocking them lets
            // CalcButtonSize place them by coordinates beside the button area.
            this.rightScrollButton.Dock = DockStyle.None;
            this.leftScrollButton.Dock = DockStyle.None;
            // Any buttons from an earlier menu are removed and disposed before the settings they
            // were built from are replaced.
            this.ReleaseButtons();
            this.applicationSetting = newApplicationSetting;
            this.controlSetting = newControlSetting;
            this.defaults = newDefaults;
            this.type = newType;
            // On the UserControl path no form has been stored, so the form name passed here is
            // null.
            this.defaultsForButtons = ALMEVIKUtils.GetDefaultsForControl(this.form?.Name, "Button");
            if (this.controlSetting != null)
            {
                XmlElement buttonDefaults = (XmlElement)this.controlSetting.SelectSingleNode("AppearanceDefaults/Button");
                if (buttonDefaults != null)
                {
                    //Insert because settings of child control are in priority.
                    this.defaultsForButtons.Insert(0, buttonDefaults);
                }
            }
            List<XmlElement> defaultsForPopupMenu = ALMEVIKUtils.GetDefaultsForControl(this.form?.Name, "PopupMenu");
            if (this.controlSetting != null)
            {
                XmlElement popupMenuDefaults = (XmlElement)this.controlSetting.SelectSingleNode("AppearanceDefaults/PopupMenu");
                if (popupMenuDefaults != null)
                {
                    //Insert because settings of child control are in priority.
                    defaultsForPopupMenu.Insert(0, popupMenuDefaults);
                }
            }
            // The popup gets the same control type as this panel, together with its own defaults
            // list.
            this.popupMenuControl.Setup(this.type, null, defaultsForPopupMenu);
            string key;
            // A null type gives SettingInfoManager a null key. Otherwise the key selects the
            // Settings element whose Type attribute equals the type, for example
            // "Settings[@Type='Main']".
            if (type == null)
                key = null;
            else
                key = "Settings[@Type='" + type + "']";
            this.settingManager = new SettingInfoManager(key, this.controlSetting, this.defaults);

            // An InitMenu value set before Setup is kept. Only when it is null or empty is
            // InitialMenu read from the settings and made the current menu.
            if (this.initialMenu == null || this.initialMenu == string.Empty)
            {
                this.initialMenu = this.settingManager.QueryString("InitialMenu");
                this.menuName = this.initialMenu;
            }

            // Any non-zero ScanBottomFirst makes LoadMenu ignore the "_blf" part of menu names and
            // keep bottomLineFirst false.
            this.scanbottomfirst = this.settingManager.QueryInt("ScanBottomFirst", 0);       //'メニュー上部のスキャン位置を優先する
            //スキャンタイプの取得
            string scanType = this.settingManager.QueryString("ScanType");
            // "Block" and "Bidirectional" select those modes. Any other value, including a missing
            // one, gives sequential scanning. LoadMenu repeats this mapping for each menu it
            // loads.
            if ("Block" == scanType)
            {
                this.scanType = ScanType.BLOCK;
            }
            else if ("Bidirectional" == scanType)
            {
                this.scanType = ScanType.BIDIRECTIONAL;
            }
            else
            {
                this.scanType = ScanType.SEQUENTIAL;
            }
            this.scalable = this.settingManager.QueryBool("ExpandButton");
            this.scrollable = this.settingManager.QueryBool("ScrollButton");
            this.displaySize = this.settingManager.QuerySize("DisplaySize");      //        'ボタンパネルの表示サイズ
            this.arrangeSize = this.settingManager.QuerySize("ArrangeSize");      //       'ボタンパネルのメニューサイズ
            // An empty ArrangeSize makes the full arrangement the same size as the visible one, so
            // there is nothing to scroll.
            if (this.arrangeSize.IsEmpty)
            {
                this.arrangeSize = this.displaySize;
            }

            this.backColor = this.settingManager.QueryColor("BackColor");
            this.BackColor = this.backColor;
            // ScaleRatio and BottomButtonHeightRatio both default to 1.0. That means no
            // enlargement margin and a bottom row of normal height.
            this.scale = this.settingManager.QueryDouble("ScaleRatio", 1.0);
            this.bottomButtonHeightRatio = this.settingManager.QueryDouble("BottomButtonHeightRatio", 1.0);   //  '下部ボタンの高さ比率

            // Sizes must be known before LoadMenu runs, because CreateButton sizes each new button
            // through GetButtonSize, which reads unitButtonSize.
            this.CalcButtonSize();

            this.LoadMenu(this.menuName);
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:SetUp():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// 配置情報の更新
        /// </summary>
        /// <param name="newDisplaySize">表示サイズ</param>
        /// <param name="newArrangeSize">配置サイズ</param>
        public void SetArrangement(Size newDisplaySize, Size newArrangeSize)
        {
            // Replaces both sizes at run time. The panel is hidden and its buttons released, the
            // sizes are recomputed, the current menu's buttons are rebuilt and placed, and then
            // the panel is shown again.
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:SetArrangement()", CustomTraceCategory.Function);
            // 表示を消去する
            this.Hide();
            // ボタンを解放する
            this.ReleaseButtons();
            // サイズを更新する
            this.displaySize = newDisplaySize;
            this.arrangeSize = newArrangeSize;

            // The column scan range goes back to the whole new width, so it no longer refers to
            // the column count of the previous arrangement.
            this.scanningColFrom = 0;
            this.scanningColTo = this.arrangeSize.Width;
            this.CalcButtonSize();
            // ボタンを新しい配置で作り直す
            if (this.menuNode != null)
            {
                // Without a loaded menu there is nothing to rebuild, and the new sizes take effect
                // at the next LoadMenu.
                this.CreateButtons();
                this.Arrange();
            }

            // 表示を戻す
            this.Show();
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:SetArrangement():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// ボタンをすべて解放する
        /// </summary>
        protected void ReleaseButtons()
        {
            // Returns at once when no grid exists, so it can be called before any menu has been
            // loaded.
            if (this.buttons == null)
            {
                return;
            }
            // Each button is removed from Controls before it is disposed. Every slot and column
            // array is then set to null.
            for (int arrangementX = 0; arrangementX < this.buttons.Length; arrangementX++)
            {
                for (int arrangementY = 0; arrangementY < this.buttons[arrangementX].Length; arrangementY++)
                {
                    if (this.buttons[arrangementX][arrangementY] != null)
                    {
                        this.Controls.Remove(this.buttons[arrangementX][arrangementY]);
                        this.buttons[arrangementX][arrangementY].Dispose();
                        this.buttons[arrangementX][arrangementY] = null;
                    }
                }
                this.buttons[arrangementX] = null;
            }
            this.buttons = null;
            // The two maps and the selection list hold the same button objects as the grid, so
            // they are emptied together with it.
            this.buttonToMenu.Clear();
            this.buttonToXY.Clear();
            this.selectedButtons.Clear();
        }
        #endregion

        #region Methods(about Scan etc)
        /// <summary>
        /// 正方向にスキャンしているか
        /// </summary>
        /// <returns>正方向にスキャンしているか</returns>
        protected bool ForwardScan()
        {
            // scanningOrder is kept at 1 or -1. ReverseScanOrder flips it, and LoadMenu and
            // PopupMenu reset it from m_ScanDirectionForward.
            return (this.scanningOrder > 0) ? true : false;
        }

        /// <summary>
        /// 逆方向にスキャンしているか
        /// </summary>
        /// <returns>逆方向にスキャンしているか</returns>
        protected bool BackwardScan()
        {
            return (this.scanningOrder < 0) ? true : false;
        }

        /// <summary>
        /// スキャンが停止中か
        /// </summary>
        /// <returns>スキャンが停止中か</returns>
        protected bool ScanStopping()
        {
            // In Block mode the scan counts as stopped when no half is active. In the other modes
            // it is stopped when no column is active. StopScan sets all three positions to -1.
            if (this.scanType == ScanType.BLOCK)
            {
                return this.scanningBlock < 0;
            }
            return this.scanningCol < 0;
        }

        /// <summary>
        /// ブロックスキャン中か
        /// </summary>
        /// <returns>ブロックスキャン中か</returns>
        protected bool BlockScanning()
        {
            // Block level means a half is active but no column inside it has been chosen yet.
            return (this.scanType == ScanType.BLOCK && this.scanningBlock >= 0 && this.scanningCol < 0);
        }

        /// <summary>
        /// 列スキャン中か
        /// </summary>
        /// <returns>列スキャン中か</returns>
        protected bool ColScanning()
        {
            // Column level means a column is active but no row. It is the first level in
            // Bidirectional mode and the second in Block mode.
            return (this.scanningCol >= 0 && this.scanningRow < 0);
        }

        /// <summary>
        /// ボタンスキャン中か
        /// </summary>
        /// <returns>ボタンスキャン中か</returns>
        protected bool ButtonScanning()
        {
            // Button level means any row of 0 or more, however the column was reached.
            return (this.scanningRow >= 0);
        }

        /// <summary>
        /// スキャンストップ
        /// </summary>
        protected void StopScan()
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:StopScan()", CustomTraceCategory.Function);
            // An active repeat is ended first and reported with RepeatCallType.StopScan.
            // RepeatStop is set, which suppresses readout until the next plain ScanNext.
            if (this.repeatingCommand != null)
            {
                this.repeatingCommand = null;
                //連続実行の停止を通知
                if (this.Repeat != null)
                {
                    RepeatEventArgs repeatEvent = new RepeatEventArgs(this.repeatingSender, false, "", RepeatEventArgs.RepeatCallType.StopScan);
                    this.Repeat(this, repeatEvent);
                }
                this.RepeatStop = true;
            }
            // Setting all three positions to -1 makes ScanStopping true in every mode, so the next
            // ScanDecide starts from the top level.
            this.scanningBlock = this.scanningRow = this.scanningCol = -1;
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:StopScan():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// ボタンを作成する
        /// </summary>
        /// <param name="x">表示のｘ座標</param>
        /// <param name="y">表示のｙ座標</param>
        /// <param name="buttonSetting">ボタンの設定</param>
        /// <param name="menuItem">ボタンに対応する処理内容</param>
        protected void CreateButton(int x, int y, XmlElement buttonSetting, XmlElement menuItem)
        {
            // Registers the new button in the grid, in both lookup maps and in Controls before its
            // Setup. The button stays hidden until Arrange decides whether its column is visible.
            ALMEVIKButton button = new ALMEVIKButton();
            this.buttons[x][y] = button;
            this.buttonToMenu.Add(button, menuItem);
            this.buttonToXY.Add(button, new Point(x, y));
            this.Controls.Add(button);
            button.ScaleType = this.scaleType;
            button.SelectScale = this.SelectScale;
            // The bottom height ratio is passed to the button only when every arranged row is
            // displayed, the button is in the bottom row and a non-default SelectScale is in use.
            // GetButtonSize applies the ratio to the bottom row even without the SelectScale
            // condition.
            if (this.SelectScale != ALMEVIKButton.SelectScaleDefault && this.arrangeSize.Height == this.displaySize.Height &&
                y == this.arrangeSize.Height - 1)
            {
                button.BottomButtonHeightRatio = this.bottomButtonHeightRatio;
            }
            button.Setup(this.form, null, this.type, this.scale, buttonSetting, this.defaultsForButtons);
            button.Hide();
            // Only buttons with a Button setting get the click handler. Placeholder buttons are
            // disabled and have blank text, so IsValidButton skips them during scanning.
            if (buttonSetting != null)
            {
                button.Click += new EventHandler(this.button_Click);
            }
            else
            {
                button.Button.Enabled = false;
                button.Button.Text = "";
            }
            button.Parent = this;
            // The size comes from GetButtonSize, so a button in the bottom row can be taller or
            // shorter than the others.
            button.SetSize(this.GetButtonSize(x, y));
        }

        /// <summary>
        /// Size for each button.
        /// If the row of the button is the last and the arrangeSize and displaySize are the same, the height will be modified.
        /// </summary>
        /// <param name="x">col index</param>
        /// <param name="y">row index</param>
        /// <returns>Size instance</returns>
        protected Size GetButtonSize(int x, int y)
        {
            // Only the bottom row differs, and only when all arranged rows are displayed. With
            // unitButtonSize 150×66 and a ratio of 1.5, the bottom buttons are 150×99 and all
            // other buttons get unitButtonSize.
            if (this.arrangeSize.Height != this.displaySize.Height || y != this.arrangeSize.Height - 1)
            {
                return this.unitButtonSize;
            }
            
            Size sz = this.unitButtonSize; 
            sz.Height = (int)(sz.Height * this.bottomButtonHeightRatio);
            return sz;
        }

        /// <summary>
        /// ボタンを生成する
        /// </summary>
        protected void CreateButtons()
        {
            // Items fill the grid column by column. Slots beyond the item count stay null, and
            // items without a Button child become disabled placeholders.
            this.ReleaseButtons();
            XmlNodeList menuItems = this.menuNode.GetElementsByTagName("Item");
            this.buttons = new ALMEVIKButton[this.arrangeSize.Width][];
            for (int x = 0; x < this.arrangeSize.Width; x++)
            {
                this.buttons[x] = new ALMEVIKButton[this.arrangeSize.Height];
                for (int y = 0; y < this.arrangeSize.Height; y++)
                {
                    // Example: with arrangeSize 3×2, slot x=1, y=0 takes item 2, and slot x=2, y=1
                    // takes item 5.
                    int itemIndex = y + x * this.arrangeSize.Height;
                    if (itemIndex >= menuItems.Count)
                    {
                        this.buttons[x][y] = null;
                    }
                    else
                    {
                        // The whole Item element is stored as the button's menu entry, so
                        // button_Click can later find its Commands child.
                        XmlElement buttonSetting = (XmlElement)menuItems.Item(itemIndex).SelectSingleNode("Button");
                        if (buttonSetting != null)
                        {
                            this.CreateButton(x, y, buttonSetting, (XmlElement)menuItems.Item(itemIndex));
                        }
                        else
                        {
                            this.CreateButton(x, y, null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 個人用資料の２行表示エリアを作る
        /// </summary>
        protected void CreateKuDispArea()
        {
        }

        /// <summary>
        /// 個人用資料の２行表示エリアのリサイズ
        /// </summary>
        protected void ResizeKuDispArea()
        {
        }

        /// <summary>
        /// ボタンのリサイズ
        /// </summary>
        protected void ResizeButtons()
        {
            // Applies GetButtonSize again to every existing button after unitButtonSize has been
            // recomputed.
            for (int x = 0; x < this.arrangeSize.Width; x++)
            {
                for (int y = 0; y < this.arrangeSize.Height; y++)
                {
                    if (this.buttons[x][y] != null)
                    {
                        this.buttons[x][y].SetSize(this.GetButtonSize(x, y));
                    }
                }
            }
        }

        /// <summary>
        /// 各ボタンを適切に配置する
        /// </summary>
        protected void Arrange()
        {
            // startColumn is clamped to the range 0 to arrangeSize.Width - displaySize.Width. With
            // 8 arranged and 5 displayed columns the largest start is 3. When fewer columns are
            // arranged than displayed, the start is 0.
            if (this.startColumn < 0)
            {
                this.startColumn = 0;
            }
            if (this.startColumn > this.arrangeSize.Width - this.displaySize.Width)
            {
                this.startColumn = this.arrangeSize.Width - this.displaySize.Width;
                if (this.startColumn < 0)
                {
                    this.startColumn = 0;
                }
            }
            for (int col = 0; col < this.arrangeSize.Width; col++)
            {
                if (this.buttons != null && this.buttons[col] != null)
                {
                    for (int row = 0; row < this.arrangeSize.Height; row++)
                    {
                        ALMEVIKButton button = this.buttons[col][row];
                        if (button != null)
                        {
                            // A button is shown only if its row lies within the displayed rows and
                            // its column falls inside the window that begins at startColumn. Its
                            // position is computed relative to that window.
                            if (row >= this.displaySize.Height || col < this.startColumn || col - this.startColumn >= this.displaySize.Width)
                            {
                                button.Hide();
                            }
                            else
                            {
                                button.SetPosition(this.GetButtonTopLeft(col - this.startColumn, row));
                                button.Show();
                            }
                        }
                    }
                }
            }
            // Whether the scroll buttons are enabled depends on startColumn, so it is refreshed
            // after every rearrangement.
            this.EnableScrollButtons();
        }

        /// <summary>
        /// ポップアップメニュー用のスキャン終了時のハンドラ
        /// </summary>
        /// <param name="sender">イベントの発信元</param>
        /// <param name="e">イベント情報</param>
        private void popupMenu_ScanStop(object sender, EventArgs e)
        {
            // The event data is cast to PopupMenuEventArgs. A null Commands means the popup ended
            // without a choice, and in either case the panel leaves popup mode.
            PopupMenuEventArgs popupEvent = (PopupMenuEventArgs)e;
            if (popupEvent.Commands != null)
            {
                if (this.apControl != null)
                {
                    this.apControl.RequestNotifyLineDecide();
                }
                this.parseCommands((XmlElement)popupEvent.Commands, (System.Windows.Forms.Control)sender);
            }
            this.poppingUp = false;
        }

        /// <summary>
        /// ボタン押下処理
        /// </summary>
        /// <param name="sender">イベントの発信元</param>
        /// <param name="e">イベントデータ</param>
        private void button_Click(object sender, EventArgs e)
        {
            // Handles clicks on any button that has a Button setting. It resets the pass counter,
            // asks for scan focus if the panel was stopped, moves the scan position to the clicked
            // button and then runs that button's commands.
            if (this.apControl != null)
            {
                this.apControl.RequestNotifyLineDecide();
            }
            this.ResetScanCount();
            // A click while the panel is not scanning asks the application control to give this
            // panel scan focus.
            if (this.ScanStopping() && this.apControl != null)
            {
                this.apControl.DemandScanFocus(this.form, this, true);
            }
            // XYポイントを取得
            Point xy = this.buttonToXY[(ALMEVIKButton)sender];
            // The selection is moved only when it is not already on this button, so clicking the
            // scanned button keeps its current highlight.
            if (!this.ButtonScanning() || this.scanningCol != xy.X || this.scanningRow != xy.Y)
            {
                this.scanningCol = xy.X;
                this.scanningRow = xy.Y;
                this.SelectButton();
            }
            if (this.apControl != null && this.apControl.UseGazeInputDevice)
            {
                this.apControl.RequestUpdateHelpWindow();
            }
            // ボタンに対応する処理を取得
            XmlElement menuItem = this.buttonToMenu[(ALMEVIKButton)sender];
            // A null entry has no commands to run. This covers placeholder buttons and entries
            // replaced with null through ReplaceButtonElement.
            if (menuItem == null)
            {
                return;
            }
            // A missing Commands element reaches parseCommands as null. parseCommands then only
            // saves the scan position and returns.
            XmlElement commands = (XmlElement)menuItem.SelectSingleNode("Commands");
            this.parseCommands(commands,(System.Windows.Forms.Control)sender);
        }

        /// <summary>
        /// コマンドを解析し 実行する
        /// </summary>
        /// <param name="commandNode">コマンドの内容</param>
        /// <param name="sender">イベント発生元に割り当てられた部品</param>
        private void parseCommands(XmlElement commandNode, System.Windows.Forms.Control sender)
        {
            // The current positions are saved before anything runs, even for a null command list.
            // ResumeScan and UpperScan read these saved values.
            this.oldScanningBlock = this.scanningBlock;
            this.oldScanningCol = this.scanningCol;
            this.oldScanningOrder = this.scanningOrder;
            this.oldScanningRow = this.scanningRow;
            if (commandNode == null)
            {
                return;
            }
            // Children run in document order, so commands placed after a MoveMenu run against the
            // newly loaded menu.
            foreach (XmlNode item in commandNode.ChildNodes)
            {
                string name = item.Name;
                if (name == "LocalCommand")
                {
                    // A Repeat entry stores the whole Commands element and its sender, and each
                    // later ScanNext re-runs that list instead of advancing the scan. The start
                    // event is raised only when no repetition was already active.
                    if (item.InnerText == "Repeat")
                    {
                        //連続実行を未実行の場合は実行開始を通知する
                        if (this.repeatingCommand == null)
                        {
                            if (this.Repeat != null)
                            {
                                RepeatEventArgs repeatEvent = new RepeatEventArgs(sender, true, commandNode.InnerText, RepeatEventArgs.RepeatCallType.Default);
                                this.Repeat(this, repeatEvent);
                            }
                            m_Trace.TraceOut("DEBUG : Repeat Start : " + commandNode.InnerText, CustomTraceCategory.Variable);
                        }
                        this.repeatingCommand = commandNode;
                        this.repeatingSender = sender;
                    }
                    else
                    {
                        // Every other local command text goes to ParseLocalCommand, which a
                        // subclass may override.
                        this.ParseLocalCommand(sender, item.InnerText);
                    }
                }
                else if (name == "SystemCommand")
                {
                    // System commands are passed to the application control, and are dropped when
                    // there is none.
                    if (this.apControl != null)
                    {
                        this.apControl.SystemCommand(item.InnerText);
                    }
                }
                else if (name == "MoveMenu")
                {
                    // After the new menu is loaded and announced, StopScan and ScanDecide restart
                    // the scan at the top level of the new menu, and the parent form is activated.
                    this.LoadMenu(item.InnerText);
                    if (this.MoveMenu != null)
                    {
                        MoveMenuEventArgs moveMenuEvent = new MoveMenuEventArgs(sender, this.menuName, this.menuDisplayName, this.menuParentName);
                        this.MoveMenu(this, moveMenuEvent);
                    }
                    m_Trace.TraceOut("ALMEVIKButtonPanel:perseCommands:MoveMenu", CustomTraceCategory.Variable);
                    this.StopScan();
                    this.ScanDecide();
                    this.form?.Activate();
                }
                else if (name == "PopupMenu")
                {
                    //ポップアップスキャン時にコマンド連続実行を行わないように判定する
                    this.PopupMenu(item.InnerText, sender);
                    // poppingUp is true here only if PopupMenu found the named menu. In that case
                    // the extra readout is requested and decide is cleared, so GetReadoutText does
                    // not suppress the popup's text.
                    if (this.poppingUp)
                    {
                        this.apControl?.DoReadoutExtra();
                        this.decide = false;
                    }
                }
            }
        }

        /// <summary>
        /// ローカルコマンドを実行する
        /// </summary>
        /// <param name="sender">ローカルコマンドを実行しようとしたイベントの発信元</param>
        /// <param name="command">ローカルコマンド</param>
        protected virtual void ParseLocalCommand(object sender, string command)
        {
            // Reversing the direction goes back to column level: the row is cleared, the current
            // column is highlighted and the pass count starts again.
            if (command == "ReverseScan")
            {
                this.ReverseScanOrder();
                this.scanningRow = -1;
                this.SelectButtonsCol();
                this.ResetScanCount();
            }
            else if (command == "RestartScan")
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:RestartScan", CustomTraceCategory.Variable);
                // Stops the scan and immediately starts a new one from the top level of the
                // current menu.
                this.StopScan();
                this.ScanDecide();
            }
            else if (command == "ResetScan")
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:ResetScan", CustomTraceCategory.Variable);
                // Loads the menu named by initialMenu before restarting the scan.
                this.LoadMenu(this.initialMenu);
                this.StopScan();
                this.ScanDecide();
            }
            else if (command == "StopScan")
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:StopScan", CustomTraceCategory.Variable);
                // Stops scanning and brings the panel to the front without starting a new scan.
                this.StopScan();
                this.ScanGetFocus();
            }
            else if (command == "ResumeScan")
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:ResumeScan", CustomTraceCategory.Variable);

                //滞在戻りスキャンが終了する場合は復帰しない
                if (!this.ResumeCancel)
                {
                    //滞在時間から戻る場合は、スキャン記録を復元する
                    this.scanningBlock = this.oldScanningBlock;
                    // Restores the positions that parseCommands saved just before this command
                    // list ran.
                    this.scanningCol = this.oldScanningCol;
                    this.scanningOrder = this.oldScanningOrder;
                    this.scanningRow = this.oldScanningRow;
                }
                else
                {
                    // Each CancelResume call makes exactly one ResumeScan skip the restore.
                    this.ResumeCancel = false;  //滞在戻りのスキャンは対象とならないので復帰を取り消す
                }
                // Scrolls the current column into view and reselects the single button at the
                // current position.
                this.ScanGetButtonFocus();
            }
            else if (command == "UpperScan")
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:UpperScan", CustomTraceCategory.Variable);
                // In Bidirectional or Block mode at button level, one level up is the column. The
                // row is cleared and the column is highlighted again, with the row the user had
                // reached (oldScanningRow) given its own selected state.
                if (this.scanningRow != -1 && this.scanType != ScanType.SEQUENTIAL)
                {
                    this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:UpperScan.SEQ" + " sr=" + this.scanningRow.ToString() + ":st=" + this.scanType.ToString(), CustomTraceCategory.Variable);
                    this.scanningRow = -1;
                    this.SelectButtonsColRow(this.oldScanningRow, true);
                }
                else if (this.scanningCol != -1 && this.scanType == ScanType.BLOCK)
                {
                    this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:UpperScan.BLOCK" + " sc=" + this.scanningCol.ToString() + ":st=" + this.scanType.ToString(), CustomTraceCategory.Variable);
                    // In Block mode with a column active, one level up is the half that contains
                    // that column.
                    this.scanningCol = -1;
                    this.SelectButtonsBlock();
                }
                else
                {
                    // 呼出し元のButtonPanelにて起動
                    this.m_Trace.TraceOut("ALMEVIKButtonPanel:ParseLocalCommand:UpperScan.OTHER", CustomTraceCategory.Variable);
                    this.m_Trace.TraceOut("sr=" + this.scanningRow.ToString() + ":sc=" + this.scanningCol.ToString() + ":st=" + this.scanType.ToString(), CustomTraceCategory.Variable);
                    // In every other case, including sequential button scanning, the scan restarts
                    // from the top level.
                    this.StopScan();
                    this.ScanDecide();
                }
            }
            else
            {
                // Unhandled commands are passed to subscribers, and are ignored when there is
                // none.
                if (this.Command != null)
                {
                    ButtonPanelEventArgs scanEvent = new ButtonPanelEventArgs(sender, command);
                    this.Command(this, scanEvent);
                }
            }
        }

        /// <summary>
        /// 初期メニューに移行する
        /// </summary>
        public void ResetToInitialMenu()
        {
            // Only the menu is replaced; the scan position is left unchanged.
            this.LoadMenu(this.initialMenu);
        }

        /// <summary>
        /// スキャンを開始する
        /// </summary>
        public void ResetScan()
        {
            // Stops scanning and clears all highlights, so a following ScanDecide starts a fresh
            // scan.
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ResetScan()", CustomTraceCategory.Function);
            this.StopScan();
            this.UnselectButtons();
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ResetScan():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// スキャン位置のリセット
        /// </summary>
        public void ResetScanCount()
        {
            // Restarts the pass count, which delays scan-out by another ScanoutCount passes.
            this.scanningCount = 0;     //''スキャンしたかどうかのフラグ
        }

        /// <summary>
        /// スキャン順を逆転させる
        /// </summary>
        protected void ReverseScanOrder()
        {
            // Flips the flag and scanningOrder together. LoadMenu and PopupMenu rebuild
            // scanningOrder from the flag, so the reversed direction is kept after either of them
            // runs.
            if (this.m_ScanDirectionForward)
            {
                this.m_ScanDirectionForward = false;
            }
            else
            {
                this.m_ScanDirectionForward = true;
            }
            this.scanningOrder *= -1;

        }

        /// <summary>
        /// 配置位置で指定されたボタンの左上座標を求める
        /// </summary>
        /// <param name="displayX">配置位置 x座標</param>
        /// <param name="displayY">配置位置 y座標</param>
        /// <returns>ボタンの開始位置</returns>
        protected Point GetButtonTopLeft(int displayX, int displayY)
        {
            // The position is the unit size times the display index, plus the margin offset. With
            // buttonsTopLeft (22,0) and a unit of 111×100, display column 2, row 0 starts at
            // (244,0).
            return new Point(this.buttonsTopLeft.X + this.unitButtonSize.Width * displayX, this.buttonsTopLeft.Y + this.unitButtonSize.Height * displayY);
        }

        /// <summary>
        /// 選択を解除する
        /// </summary>
        protected void UnselectButtons()
        {
            // Only buttons recorded in selectedButtons are reset, which is why every selecting
            // method adds the buttons it highlights to that list.
            foreach (ALMEVIKButton button in this.selectedButtons)
            {
                button.SetSelected(false, false, false, false, this.Width, this.Height, this.m_ScanDirectionForward);
            }
            this.selectedButtons.Clear();
        }


        /// <summary>
        /// 配置位置で指定されたボタンを選択する
        /// </summary>
        protected void SelectButton()
        {
            // Clears every earlier highlight before selecting one button. With no column or no row
            // active, it selects nothing.
            this.UnselectButtons();
            if (scanningCol == -1 || scanningRow == -1)
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:SelectButton()" +
                                      " scanningCol=" + this.scanningCol.ToString() +
                                      " scanningRow=" + this.scanningRow.ToString(), CustomTraceCategory.Warning);
                return;
            }
            if (this.buttons == null || this.buttons[this.scanningCol] == null)
                return;
            ALMEVIKButton button = this.buttons[this.scanningCol][this.scanningRow];
            //2行ボタンパネルのときだけ拡大機能を有効にする
            bool DoScale = (this.displaySize.Height != 2) || (this.scanningRow == 0);
            // Enlargement is passed for scalable panels and for buttons with their own
            // SelectScale. In a two-row display, only row 0 gets DoScale true.
            button.SetSelected(true, this.scalable || (button.SelectScale != ALMEVIKButton.SelectScaleDefault), this.ForwardScan(), DoScale,
                               this.Width, this.Height, this.m_ScanDirectionForward);
            this.scaling = this.scalable;
            this.selectedButtons.Add(button);
        }

        /// <summary>
        /// 指定した列のすべてのボタンを選択する
        /// </summary>
        protected void SelectButtonsCol()
        {
            // Highlights the current column and replaces the previous selection. Because selectRow
            // is 0, the top button is selected with its own SelectScale and the other rows without
            // enlargement.
            this.SelectButtonsCol(this.scanningCol, true, 0, false);
        }

        /// <summary>
        /// 指定した列のすべてのボタンを選択する
        /// パターンボタンの選択スイッチを連打するとダイアログの選択肢がスキャンされてしまうため、
        /// 指定した行のみ選択状態を保持して、それ以外の行は削除するが、
        /// そのデメリットとして指定した行と指定した行以外とでは色が違う状態になる。
        /// </summary>
        /// <param name="selectRow">選択解除しない行</param>
        /// <param name="upperScan">上にスキャンするか？</param>
        protected void SelectButtonsColRow(int selectRow, bool upperScan)
        {
            // Used by UpperScan to go back from button level to column level while the given row
            // keeps its own selected state.
            this.SelectButtonsCol(this.scanningCol, true, selectRow, upperScan);
        }

        /// <summary>
        /// 指定した列のすべてのボタンを選択する
        /// </summary>
        /// <param name="col">指定する列</param>
        /// <param name="unselect">対象のボタンだけでなく、他のボタンの選択を解除する</param>
        /// <param name="selectRow">選択解除しない行</param>
        /// <param name="upperScan">上にスキャンするか？</param>
        protected void SelectButtonsCol(int col, bool unselect, int selectRow, bool upperScan)
        {
            // A normal call clears all earlier highlights. An upper-scan call only empties the
            // tracked list, because the column's buttons are selected again below.
            if (unselect && !upperScan)
            {
                //選択を解除
                this.UnselectButtons();
            }
            //強調表示だけを解除
            if (upperScan)
            {
                this.selectedButtons.Clear();
            }
            if (this.buttons == null || this.buttons[col] == null)
                return;
            // Rows are walked from bottom to top. Every row except selectRow is highlighted
            // without enlargement and tracked for later unselecting.
            for (int row = this.buttons[col].Length - 1; row >= 0; row--)
            {
                ALMEVIKButton button = this.buttons[col][row];

                if (button != null && (row != selectRow))
                {
                    //強調表示だけを解除　指定された行は超強調表示を維持する。
                    button.SetSelected(true, false, false, false,
                        this.Width, this.Height, this.m_ScanDirectionForward);  //スキャン状態の反転は行わないため、末尾でfalse
                    this.selectedButtons.Add(button);
                }
            }
            //行スキャンが選択された場合は、超強調表示を解除して再選択する
            if (selectRow >= 0 && this.buttons[col].Length > selectRow)
            {
                ALMEVIKButton button = this.buttons[col][selectRow];
                if (button != null)
                {
                    // On an upper scan, the kept row's Selected and Scaled flags are reset first.
                    // SetSelected then highlights it again, enlarged only if the button has its
                    // own SelectScale.
                    if (upperScan)
                    {
                        button.Selected = false;
                        button.Scaled = false;
                    }
                    button.SetSelected(true, button.SelectScale != ALMEVIKButton.SelectScaleDefault,
                        false, false,
                        this.Width, this.Height, this.m_ScanDirectionForward);  //スキャン状態の反転は行わないため、末尾でfalse
                    this.selectedButtons.Add(button);
                }
            }
        }


        /// <summary>
        /// ブロック単位でボタンを選択する
        /// </summary>
        protected void SelectButtonsBlock()
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:SelectButtonsBlock()", CustomTraceCategory.Function);
            this.UnselectButtons();
            // Block 0 covers columns 0 to Width/2-1 and block 1 covers the rest. With 5 columns,
            // block 0 is columns 0–1 and block 1 is columns 2–4. In Block mode, SetupForColScan
            // then scans only inside this range.
            this.scanningColFrom = (this.scanningBlock == 0) ? 0 : (this.arrangeSize.Width / 2);
            this.scanningColTo = (this.scanningBlock == 0) ? this.arrangeSize.Width / 2 : this.arrangeSize.Width;
            this.m_Trace.TraceOut("scanningColFrom = " + this.scanningColFrom.ToString() +
                                  ":scanningColTo = " + this.scanningColTo.ToString(), CustomTraceCategory.Variable);
            // Each column of the half is highlighted without clearing the other columns. A
            // selectRow of -1 gives no row the separate selected state.
            for (int col = this.scanningColFrom; col < this.scanningColTo; col++)
            {
                this.SelectButtonsCol(col, false, -1, false);
            }
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:SelectButtonsBlock():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// 指定したメニューを表示する
        /// </summary>
        /// <param name="newMenu">新メニュー名</param>
        public void LoadMenu(string newMenu)
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:LoadMenu()", CustomTraceCategory.Function);
            // The name is stored before the lookup, so CurrentMenuName changes even when the menu
            // is not found.
            this.menuName = newMenu;
            // Bottom-first scanning comes from a "_blf" part in the menu name, unless
            // ScanBottomFirst is non-zero, in which case it is off.
            if (this.scanbottomfirst == 0)
            {
                if (newMenu != null && newMenu.IndexOf("_blf") >= 0)
                {
                    this.bottomLineFirst = true;
                }
                else
                {
                    this.bottomLineFirst = false;
                }
            }
            else
            {
                this.bottomLineFirst = false;
            }

            //漢字と予測は特例
            if (this.menuName == "panel-kanji_blf" ||
                this.menuName == "panel-yosoku_blf")
            {
                // These two menus are always scanned sequentially from the top, with a bottom row
                // of normal height, whatever the settings say.
                this.bottomLineFirst = false;
                this.scanType = ALMEVIKButtonPanel.ScanType.SEQUENTIAL;
                this.bottomButtonHeightRatio = 1.0;   //  '下部ボタンの高さ比率
            }
            else
            {
                //スキャンタイプの取得
                string scanType = this.settingManager.QueryString("ScanType");
                // Other menus take the configured scan type and bottom height ratio again, which
                // undoes the special case left by a previous menu.
                if ("Block" == scanType)
                {
                    this.scanType = ScanType.BLOCK;
                }
                else if ("Bidirectional" == scanType)
                {
                    this.scanType = ScanType.BIDIRECTIONAL;
                }
                else
                {
                    this.scanType = ScanType.SEQUENTIAL;
                }
                this.bottomButtonHeightRatio = this.settingManager.QueryDouble("BottomButtonHeightRatio", 1.0);   //  '下部ボタンの高さ比率
            }
            this.poppingUp = false;
            this.popupMenuControl.Hide();
            // The scan order is rebuilt from the remembered direction.
            if (this.m_ScanDirectionForward)
            {
                this.scanningOrder = 1;
            }
            else
            {
                this.scanningOrder = -1;
            }
            // The menu is found by its Name attribute under Menus. When it is missing, the method
            // returns before the buttons are rebuilt.
            this.menuNode = (XmlElement)this.applicationSetting.SelectSingleNode("Menus/Menu[@Name='" + this.menuName + "']");
            if (this.menuNode == null)
            {
                m_Trace.TraceOut("Menu Not Found:menu name=" + this.menuName, CustomTraceCategory.Exception);
                return;
            }
            this.menuDisplayName = this.menuNode.GetAttribute("DisplayName");
            this.menuParentName = this.menuNode.GetAttribute("ParentName");
            // A non-default SelectScale selects right-bottom enlargement. SelectScaleType can
            // change this to BOTTOM or RIGHTBOTTOM, compared ignoring case, and any other value
            // leaves it as it is.
            this.SelectScale = this.settingManager.QueryDouble("SelectScale", ALMEVIKButton.SelectScaleDefault);     //  '拡大率
            if (this.SelectScale != ALMEVIKButton.SelectScaleDefault)
            {
                this.scaleType = ALMEVIKButton.BtnScaleType.RIGHTBOTTOM;
            }
            string selectScaleType = this.settingManager.QueryString("SelectScaleType");
            if (!string.IsNullOrEmpty(selectScaleType))
            {
                if (string.Compare(selectScaleType, "BOTTOM", true) == 0)
                {
                    this.scaleType = ALMEVIKButton.BtnScaleType.BOTTOM;
                }
                else if (string.Compare(selectScaleType, "RIGHTBOTTOM", true) == 0)
                {
                    this.scaleType = ALMEVIKButton.BtnScaleType.RIGHTBOTTOM;
                }
            }
            XmlElement node = (XmlElement)this.applicationSetting.SelectSingleNode("Menus/Menu[@Name='" + this.menuName + "']/SelectScaleEnable");
            // Enlargement needs a SelectScaleEnable child whose text is not empty and not "false"
            // in any letter case. For example, "FALSE" or an empty element turns it off.
            if (node == null || (node != null && string.IsNullOrEmpty(node.InnerText)) || (node != null && !string.IsNullOrEmpty(node.InnerText) && string.Compare(node.InnerText, "false", true) == 0))
            {
                this.SelectScale = ALMEVIKButton.SelectScaleDefault;
                this.scaleType = ALMEVIKButton.BtnScaleType.NONE;
            }

            // Gaze input turns enlargement off for every menu.
            string useGaze = ALMEVIKUtils.GetApplicationPropertyString("UseGazeInputDevice");
            if (!string.IsNullOrEmpty(useGaze) && string.Compare(useGaze, "true", true) == 0)
            {
                this.SelectScale = ALMEVIKButton.SelectScaleDefault;
                this.scaleType = ALMEVIKButton.BtnScaleType.NONE;
            }

            // The panel is hidden while the grid is rebuilt, and shown again after Arrange has
            // placed the first columns.
            this.Hide();
            this.ReleaseButtons();
            this.CreateButtons();
            // A newly loaded menu always starts at the leftmost column.
            this.startColumn = 0;
            this.Arrange();
            this.Show();
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:LoadMenu():End", CustomTraceCategory.RetValue);
        }


        /// <summary>
        /// 座標で指定した位置にメニューを表示する
        /// </summary>
        /// <param name="newMenu">新メニュー名</param>
        /// <param name="sender">イベント発生元に割り当てられた部品</param>
        public void PopupMenu(string newMenu, System.Windows.Forms.Control sender)
        {
            // Looks the menu up by name. When it is missing, poppingUp is cleared and nothing is
            // shown, and parseCommands checks this flag right after the call.
            this.popupMenu = newMenu;
            this.popupMenuNode = (XmlElement)this.applicationSetting.SelectSingleNode("Menus/Menu[@Name='" + this.popupMenu + "']");
            if (this.popupMenuNode == null)
            {
                this.poppingUp = false;
                return;
            }
            this.PopupMenu(this.popupMenuNode, sender);
        }

        /// <summary>
        /// ポップアップ的なメニューを座標で指定した位位置に表示する
        /// </summary>
        /// <param name="menuNode">メニュー</param>
        /// <param name="sender">イベント発生元に割り当てられた部品</param>
        public void PopupMenu(XmlElement menuNode, System.Windows.Forms.Control sender)
        {
            // Entering popup mode sends ScanNext, ScanDecide and the text getters to
            // popupMenuControl. This lasts until popupMenu_ScanStop, LoadMenu or ScanLoseFocus
            // clears the flag.
            this.poppingUp = true;
            if (m_ScanDirectionForward)
            {
                this.scanningOrder = 1;
            }
            else
            {
                this.scanningOrder = -1;
            }
            this.popupMenuNode = menuNode;
            // The popup is filled from the menu element, then laid out relative to the control
            // that triggered it.
            this.popupMenuControl.LoadMenu(this.popupMenuNode);
            this.popupMenuControl.ShowLayout(sender);
        }

        /// <summary>
        /// ポップアップ的なメニューを座標で指定した位位置に表示する
        /// </summary>
        /// <param name="menuInfo">メニュー ｎ個×2 文字列表示だけ、2次元配列 {{item, review of short-cut}}</param>
        /// <param name="sender">イベント発生元に割り当てられた部品</param>
        public void PopupMenu(string[][] menuInfo, System.Windows.Forms.Control sender)
        {
            // Works like the element overload, except that the popup is filled from a jagged array
            // of display strings.
            this.poppingUp = true;
            if (m_ScanDirectionForward)
            {
                this.scanningOrder = 1;
            }
            else
            {
                this.scanningOrder = -1;
            }
            popupMenuNode = menuNode;
            popupMenuControl.LoadMenu(menuInfo);
            popupMenuControl.ShowLayout(sender);
        }

        /// <summary>
        /// スクロールボタンのEnabled属性を有効にする
        /// </summary>
        protected void EnableScrollButtons()
        {
            // Only one-row scrollable panels use the scroll buttons. Left is enabled when the view
            // does not start at column 0, and right when columns remain past the view. With 8
            // arranged, 5 shown and startColumn 3, only left is enabled.
            if (this.displaySize.Height == 1 && this.scrollable)
            {
                this.leftScrollButton.Enabled = (this.startColumn != 0);              //           '左端から表示する場合がある
                this.rightScrollButton.Enabled = ((this.startColumn + this.displaySize.Width) < this.arrangeSize.Width); // 'この列で終わらない場合がある
            }
        }

        /// <summary>
        /// ボタンを列に並べたときのボタンサイズを計算する
        /// </summary>
        protected void CalcButtonSize()
        {
            // Computes unitButtonSize and the grid offset buttonsTopLeft from the panel's current
            // size. It leaves margins for enlarged buttons and, on one-row panels, for the scroll
            // buttons.
            Size viewSize = this.Size;                                              // 'ボタンパネルの表示サイズ
            // An empty arrangement falls back to 1×1, and an empty display size falls back to the
            // arrangement.
            if (this.arrangeSize.IsEmpty)
            {
                this.arrangeSize.Width = 1;
                this.arrangeSize.Height = 1;
            }
            if (this.displaySize.IsEmpty)
            {
                this.displaySize = this.arrangeSize;
            }
            // startColumn goes back to 0 because the grid layout is being recomputed.
            this.startColumn = 0;                                                   //   '表示開始の列番号は先頭
            this.m_Trace.TraceOut("ALMEVIKButtonPanel::CalcButtonSize():Stop", CustomTraceCategory.Variable);

            double drawWidth = this.displaySize.Width;          //  '同時に表示できるボタンの数、幅だけを考慮する。多少ボタンがずれることは許容する
            double drawHeight = this.displaySize.Height;          //  '同時に表示できるボタンの数、幅だけを考慮する
            // Multi-row panels never scroll. Example: a 600×200 panel showing 3×2, scalable, with
            // ScaleRatio 1.5, uses 3+1=4 width units and 2+1=3 height units. The buttons are then
            // 150×66 and the grid starts at (75,33).
            if (this.displaySize.Height > 1)
            {
                this.scrollable = false;
                this.leftScrollButton.Hide();
                this.rightScrollButton.Hide();
                if (this.scalable && this.scale > 1)
                {
                    drawWidth = drawWidth + (this.scale - 1) * 2;
                    drawHeight = drawHeight + (this.scale - 1) * 2;
                }
                else
                {
                    this.scale = 1;
                }
                if (this.arrangeSize.Height == this.displaySize.Height)
                {
                    // When all rows are shown, the bottom row's extra or missing height (ratio
                    // minus 1) is added to the height units. A ratio of 1.5 adds half a row.
                    drawHeight += this.bottomButtonHeightRatio - 1;
                }
                this.unitButtonSize.Width = (int)(viewSize.Width / drawWidth);
                this.unitButtonSize.Height = (int)(viewSize.Height / drawHeight);
                this.buttonsTopLeft.X = (int)(this.unitButtonSize.Width * (this.scale - 1));
                this.buttonsTopLeft.Y = (int)(this.unitButtonSize.Height * (this.scale - 1));
                return;
            }

            // On one-row panels, a panel that is not scalable, or a ratio below 1, works with
            // scale 1. Without scrolling, no margin is then reserved.
            int scrollButtonWidth = 0;
            if (!this.scalable || this.scale < 1)
            {
                this.scale = 1;
            }
            double widthScaleRate = this.scale - 1; //  '拡大時の幅について何倍取るか
            double xScale = widthScaleRate;       //  'ボタンの拡大可能総数（左右）
            double yScale = widthScaleRate;       //  'ボタンの拡大可能総数（上下）
            // Scroll buttons need a side margin of at least 0.2 units. Example: a 600×100 panel
            // showing 5 columns at scale 1 gives drawWidth 5.4, a unit width of 111, scroll
            // buttons 22 wide, and a grid starting at x 22, y 0.
            if (this.scrollable)
            {
                const double MINSCALE = 0.2;
                xScale = Math.Max(MINSCALE, xScale);//'ボタンの拡大が小さい → 拡大ボタンも両脇を取るので、小さくなりすぎることがある。
                drawWidth += xScale * 2;                                                         //            '拡大したボタンが存在できる余白
                drawHeight += yScale;
                scrollButtonWidth = (int)((viewSize.Width / drawWidth) * xScale); //''拡大時の左右に取れる最小幅をスクロールボタンの幅とする
            }
            else
            {
                drawWidth += xScale * 2;                                                         //            '拡大したボタンが存在できる余白
                drawHeight += yScale;
            }
            this.unitButtonSize.Width = (int)(viewSize.Width / drawWidth);                                   //´ボタンの基本的な幅
            this.unitButtonSize.Height = (int)(viewSize.Height / drawHeight);

            this.buttonsTopLeft.X = (int)(this.unitButtonSize.Width * xScale);             //'最も左のボタンの左上角の
            this.buttonsTopLeft.Y = (int)(this.unitButtonSize.Height * yScale);            //'オフセットサイズを求める
            // Integer truncation of the grid offset can fall below the scroll width. The offset is
            // then raised to scrollButtonWidth, so the grid starts to the right of the left scroll
            // button.
            if (this.scrollable && this.buttonsTopLeft.X < scrollButtonWidth) //''ボタンの大きさの計算でスクロールボタンの大きさを上書きしてしまうことがある
            {
                this.buttonsTopLeft.X = scrollButtonWidth;
            }
            if (this.scrollable)
            {
                //''スクロールボタン（左）の配置
                this.leftScrollButton.Left = this.buttonsTopLeft.X - scrollButtonWidth;
                // The left scroll button fills the gap to the left of the first displayed column,
                // at the height of one row.
                this.leftScrollButton.Width = scrollButtonWidth;
                this.leftScrollButton.Top = this.buttonsTopLeft.Y;
                this.leftScrollButton.Height = this.unitButtonSize.Height;
                //''スクロールボタン（右）の配置
                this.rightScrollButton.Left = this.buttonsTopLeft.X + this.unitButtonSize.Width * this.displaySize.Width;
                // The right scroll button starts right after the last displayed column. In the
                // example above it starts at 22 + 111×5 = 577.
                this.rightScrollButton.Width = scrollButtonWidth;
                this.rightScrollButton.Top = this.buttonsTopLeft.Y;
                this.rightScrollButton.Height = this.unitButtonSize.Height;

                this.EnableScrollButtons();
                this.leftScrollButton.Show();
                this.rightScrollButton.Show();
            }
            else
            {
                this.leftScrollButton.Hide();
                this.rightScrollButton.Hide();
            }
        }

        /// <summary>
        /// 次のボタンに移動する
        /// </summary>
        protected void MoveToNextControl()
        {
            // With an application control, scan focus moves to the next control. A panel without
            // one restarts its own scan and takes the first step instead.
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:MoveToNextControl()", CustomTraceCategory.Function);
            if (this.apControl != null)
            {
                this.apControl.AdvanceControlFocus(this.form, this);
            }
            else
            {
                // Without an application control, a stopped scan is started by ScanDecide and then
                // advanced once by ScanNext.
                this.scanningCount = 0;
                if (this.ScanStopping())
                {
                    this.ScanDecide();
                }
                this.ScanNext();
            }
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:MoveToNextControl():End", CustomTraceCategory.RetValue);
        }


        /// <summary>
        /// startColumnを適切な値に自動調整する
        /// </summary>
        protected void EnsureCol()
        {
            // Scrolls so the scanned column is visible with one column of margin where possible.
            // The first and last columns snap the window to the ends, a column on the window's
            // edge shifts the window by one, and a column outside the window moves the window to
            // it.
            if (this.scanningCol == 0)
            {
                if (this.startColumn != 0)
                {
                    this.startColumn = 0;
                    this.Arrange();
                }
            }
            else if (this.scanningCol == this.arrangeSize.Width - 1)
            {
                if (this.startColumn != this.arrangeSize.Width - this.displaySize.Width)
                {
                    this.startColumn = this.arrangeSize.Width - this.displaySize.Width;
                    this.Arrange();
                }
            }
            else if (this.scanningCol >= this.startColumn + 1 && this.scanningCol < this.startColumn + this.displaySize.Width - 1)
            {
            }
            else
            {
                // Example: 8 columns arranged, 5 shown, startColumn 0. Scanning column 4 is on the
                // right edge, so startColumn becomes 1 and columns 1–5 are shown.
                if (this.scanningCol == this.startColumn)
                {
                    if (this.startColumn > 0)
                    {
                        this.startColumn--;
                        this.Arrange();
                    }
                }
                else if (this.scanningCol == this.startColumn + this.displaySize.Width - 1)
                {
                    if (this.startColumn + this.displaySize.Width < this.arrangeSize.Width)
                    {
                        this.startColumn++;
                        this.Arrange();
                    }
                }
                else if (this.scanningCol < this.startColumn)
                {
                    // A column left of the window is placed second from the left where possible.
                    this.startColumn = this.scanningCol - 1;
                    if (this.startColumn < 0)
                    {
                        this.startColumn = 0;
                    }
                    this.Arrange();
                }
                else if (this.scanningCol >= this.startColumn + this.displaySize.Width)
                {
                    // A column right of the window becomes the last visible column, limited by the
                    // end of the arrangement.
                    this.startColumn = this.scanningCol - this.displaySize.Width + 1;
                    if (this.startColumn + this.displaySize.Width > this.arrangeSize.Width)
                    {
                        this.startColumn = this.arrangeSize.Width - this.displaySize.Width;
                        if (this.startColumn < 0)
                        {
                            this.startColumn = 0;
                        }
                    }
                    this.Arrange();
                }
            }
        }

        /// <summary>
        /// ブロックスキャン準備を行う
        /// </summary>
        protected void SetupForBlockScan()
        {
            // Starts at block 0 with no column or row, scrolls to the first column and highlights
            // the first half.
            this.scanningCount = 0;
            this.scanningBlock = 0;
            this.scanningCol = this.scanningRow = -1;
            this.startColumn = 0;
            this.Arrange();
            this.SelectButtonsBlock();
        }

        /// <summary>
        /// 列スキャン準備を行う
        /// </summary>
        protected void SetupForColScan()
        {
            // Outside Block mode the column range is the whole width. In Block mode it keeps the
            // half chosen by SelectButtonsBlock.
            this.scanningCount = 0;
            this.scanningRow = -1;
            if (scanType != ScanType.BLOCK)
            {
                this.scanningColFrom = 0;
                this.scanningColTo = this.arrangeSize.Width;
                this.startColumn = 0;
            }
            // The column scan starts at the first column of the range, in both directions.
            this.scanningCol = this.scanningColFrom;
            this.EnsureCol();
            this.Arrange();
            this.SelectButtonsCol();
        }

        /// <summary>
        /// ボタンスキャン準備を行う
        /// </summary>
        protected void SetupForButtonScan()
        {
            // Entered either after a column has been chosen or directly in Sequential mode. When
            // no column is chosen yet, the first or last column of the range is used, according to
            // the scan direction.
            this.scanningCount = 0;
            if (this.scanType != ScanType.BLOCK)
            {
                this.scanningColFrom = 0;
                this.scanningColTo = this.arrangeSize.Width;
            }
            if (this.scanningCol < 0)
            {
                this.scanningCol = (this.ForwardScan()) ? this.scanningColFrom : this.scanningColTo - 1;
                this.startColumn = 0;
                this.EnsureCol();
                this.Arrange();
            }

            //'指定列の下部ボタンからスキャンする場合は始点が下から準備する
            this.scanningRow = (!this.bottomLineFirst) ? 0 : this.arrangeSize.Height - 1;
            //'下から準備する場合は次のスキャンがあるのでフラグを立てる。
            if (this.scanningRow != 0)
            {
                // Starting at the bottom row means the first wrap to row 0 is not a full pass.
                // scanningNoCount makes the non-sequential button step in ScanNext skip counting
                // that one wrap.
                this.scanningNoCount = 1;
            }

            this.SelectButton();
        }

        /// <summary>
        /// 有効なボタンがあるかを判定する
        /// </summary>
        /// <param name="col">確認するボタンが存在する列番号</param>
        /// <returns>有効なボタンが存在するか</returns>
        protected bool SomeButtonValid(int col)
        {
            // Returns true as soon as any row in the column holds an enabled button. The column
            // scan uses this to skip empty columns.
            for (int row = 0; row < this.arrangeSize.Height; row++)
            {
                if (this.IsValidButton(col, row))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 有効なボタンかどうかを判定する
        /// </summary>
        /// <param name="col">列位置</param>
        /// <param name="row">行位置</param>
        /// <returns>有効なボタンかどうか</returns>
        protected bool IsValidButton(int col, int row)
        {
            // A -1 coordinate logs a warning and counts as invalid. Otherwise a slot is valid only
            // if it holds a button whose inner Button is enabled.
            if (col == -1 || row == -1)
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:IsValidButton()" +
                                      " col=" + col.ToString() +
                                      " row=" + row.ToString(), CustomTraceCategory.Warning);
                return false;
            }
            ALMEVIKButton button = this.buttons[col][row];
            return button != null && button.Button.Enabled;
        }

        /// <summary>
        /// 次にスキャンすべきボタンまたはコントロールを選択する
        /// </summary>
        public bool ScanNext() // 'scanをcontrolまで進める
        {
            // スキャンキーの押下通知
            if (this.GetScanNext != null)
            {
                this.GetScanNext(this, new EventArgs());
            }
            // スキャンキーの決定スイッチが押されたかのフラグをリセットする
            this.decide = false;
            // While a repeat is active, every scan step re-runs the stored command list instead of
            // moving, and returns true.
            if (this.repeatingCommand != null)
            {
                this.parseCommands(this.repeatingCommand, this.repeatingSender);
                return true;
            }
            // A normal step clears RepeatStop, so readout starts again.
            this.RepeatStop = false;            //'次のコマンドは繰り返し実行を許可
            // While a popup is shown, the step goes to the popup and the popup's result is
            // returned.
            if (this.poppingUp)
            {
                return this.popupMenuControl.ScanNext();
            }
            // A stopped panel calls MoveToNextControl unless HoldFocus is set, and returns false
            // in both cases.
            if (this.ScanStopping())
            {
                if (!this.HoldFocus)
                    this.MoveToNextControl();
                return false;
            }
            this.m_Trace.TraceOut("ButtonPanel:scanningCount=" + this.scanningCount.ToString(), CustomTraceCategory.Variable);

            // 漢字画面はスキャン回数は0固定
            if (this.menuName == "panel-kanji_blf")
                this.scanningCount = 0;
            
            // Bidirectional button scanning goes back to column level after two counted passes.
            // This check comes before ScanoutCount and does not depend on it.
            if (this.ButtonScanning() && this.scanType == ScanType.BIDIRECTIONAL && this.scanningCount >= 2)
            {
                this.scanningCount = 0;
                this.scanningRow = -1;
                this.SelectButtonsCol();
                return true;
            }
            else if (this.scanningCount >= this.ScanoutCount)       //'''スキャンを抜ける場合の次の位置をどこにするかはアプリケーション次第
            {
                this.m_Trace.TraceOut("!ButtonPanel:scanningCount==" + this.scanningCount.ToString(), CustomTraceCategory.Variable);
                // Scan-out: with ScanoutCount 2, this branch is taken on the step after the second
                // counted pass at the current level. Highlights are cleared first.
                this.UnselectButtons();
                if (BlockScanning())
                {
                    if (!this.HoldFocus)
                    {
                        this.MoveToNextControl();
                        return true;
                    }
                    this.StopScan();
                    this.UnselectButtons();
                    return false;
                }
                else if (this.ColScanning())
                {
                    // In Block mode, finishing the columns returns to block level instead of
                    // leaving the panel.
                    if (this.scanType == ScanType.BLOCK)
                    {
                        this.SetupForBlockScan();
                        return true;
                    }
                    else if (this.Scanout)
                    {
                        if (!this.HoldFocus)
                        {
                            this.MoveToNextControl();
                            return true;
                        }
                        this.StopScan();
                        this.UnselectButtons();

                        return false;
                    }
                    else
                    {
                        // With Scanout off, the count restarts and the column scan continues
                        // below.
                        this.scanningCount = 0;
                    }
                }
                else if (this.ButtonScanning())
                {
                    if (this.scanType == ScanType.SEQUENTIAL)
                    {
                        if (this.scanout)
                        {
                            if (!this.HoldFocus)
                            {
                                this.MoveToNextControl();
                                return true;
                            }
                            this.StopScan();
                            this.UnselectButtons();
                            return false;
                        }
                        else
                        {
                            this.scanningCount = 0;
                        }
                    }
                    else
                    {
                        // In Bidirectional or Block mode, finishing the buttons returns to the
                        // column.
                        this.scanningCount = 0;
                        this.scanningRow = -1;
                        this.SelectButtonsCol();
                        return true;
                    }
                }
            }
            // The two halves alternate in scanningOrder, and each wrap counts a pass. Forward from
            // block 1 goes to block 0 and adds 1 to scanningCount; backward from block 0 goes to
            // block 1 and also adds 1.
            if (this.BlockScanning())
            {
                this.scanningBlock += this.scanningOrder;
                if (this.scanningBlock < 0)
                {
                    this.scanningBlock = 1;
                    this.scanningCount++;
                }
                else if (this.scanningBlock > 1)
                {
                    this.scanningBlock = 0;
                    this.scanningCount++;
                }
                this.SelectButtonsBlock();
                return true;
            }
            else if (this.ColScanning())
            {
                // Moves one column per iteration, at most Width times, until a column with an
                // enabled button is found. Forward over columns 0–3, column 3 steps to 4, wraps to
                // 0 and counts a pass.
                for (int col = 0; col < this.arrangeSize.Width; col++)
                {
                    this.scanningCol += this.scanningOrder;
                    if (this.ForwardScan())
                    {
                        if (this.scanningCol >= this.scanningColTo)
                        {
                            this.scanningCol = this.scanningColFrom;
                            this.scanningCount++;
                        }
                    }
                    else
                    {
                        // Backward, the count rises on arriving at the first column of the range,
                        // and the step after it wraps to the last column. Over columns 0–3, 1 → 0
                        // counts a pass and 0 → 3 does not.
                        if (this.scanningCol < this.scanningColFrom)
                        {
                            this.scanningCol = this.scanningColTo - 1;
                        }
                        else if (this.scanningCol == this.scanningColFrom)
                        {
                            this.scanningCount++;
                        }
                    }
                    if (this.SomeButtonValid(this.scanningCol))
                    {
                        break;
                    }
                }
                // The column that was found is scrolled into view and highlighted.
                this.EnsureCol();
                this.SelectButtonsCol();
                return true;
            }
            else if (this.ButtonScanning())
            {
                if (this.scanType == ScanType.SEQUENTIAL)
                {
                    // Sequential order runs down each column and then on to the next column in
                    // scanningOrder. The loop is bounded by the number of slots, so a grid with no
                    // enabled button stops after one round. Example with a 3×2 grid, forward:
                    // (0,1) → (1,0), and (2,1) → (0,0) with a counted pass.
                    for (int i = 0; i < this.arrangeSize.Height * this.arrangeSize.Width; i++) //'指定位置からの選択先が無効の場合は、スキャンが無限ループに入らないように
                    {
                        this.scanningRow++;
                        if (this.scanningRow < 0)
                        {
                            this.scanningCol += this.scanningOrder;
                            this.scanningRow = this.arrangeSize.Height - 1;
                        }
                        else if (this.scanningRow >= this.arrangeSize.Height)
                        {
                            this.scanningCol += this.scanningOrder;
                            this.scanningRow = 0;
                        }
                        // Backward, leaving column 0 wraps to the last column and counts a pass.
                        // Rows inside each column still run from top to bottom.
                        if (this.scanningCol < 0)
                        {
                            this.scanningCol = this.arrangeSize.Width - 1;
                            this.EnsureCol();
                            this.scanningCount++;
                        }
                        else if (this.scanningCol >= this.arrangeSize.Width)
                        {
                            this.scanningCol = 0;
                            this.EnsureCol();
                            this.scanningCount++;
                        }
                        else
                        {
                            this.EnsureCol();
                        }

                        this.m_Trace.TraceOut("scannext:[col]" + scanningCol.ToString() + "[Row]" + scanningRow.ToString(), CustomTraceCategory.Variable);
                        this.m_Trace.TraceOut("scanningcount = " + this.scanningCount.ToString(), CustomTraceCategory.Variable);

                        // Stops at the first enabled button and otherwise keeps walking.
                        if (this.IsValidButton(this.scanningCol, this.scanningRow))
                            break;
                    }
                    this.SelectButton();
                    return true;
                }
                else
                {
                    //スキャンが始まったときの起点
                    this.m_Trace.TraceOut("!!scannext2:[col]" + scanningCol.ToString() + "[Row]" + scanningRow.ToString(), CustomTraceCategory.Variable);
                    this.m_Trace.TraceOut("!!scanningcount = " + this.scanningCount.ToString(), CustomTraceCategory.Variable);
                    // Block and Bidirectional button scanning stays in the chosen column, running
                    // the rows from top to bottom and wrapping to row 0.
                    for (int i = 0; i < this.arrangeSize.Height; i++)
                    {
                        this.scanningRow++;
                        if (this.scanningRow < 0)
                        {
                            this.scanningRow = this.arrangeSize.Height - 1;
                            this.scanningCount++;
                        }
                        else if (this.scanningRow >= this.arrangeSize.Height)
                        {
                            this.scanningRow = 0;
                            // A wrap counts a pass unless scanningNoCount was set by a
                            // bottom-first start. That flag is used up on its first wrap.
                            if (this.scanningNoCount != 0)
                            {
                                this.scanningNoCount = 0;
                            }
                            else
                            {
                                this.scanningCount++;
                            }
                        }
                        this.m_Trace.TraceOut("scannext2:[col]" + scanningCol.ToString() + "[Row]" + scanningRow.ToString(), CustomTraceCategory.Variable);
                        this.m_Trace.TraceOut("scanningcount = " + this.scanningCount.ToString(), CustomTraceCategory.Variable);
                        if (this.IsValidButton(this.scanningCol, this.scanningRow))
                            break;
                    }
                    this.SelectButton();
                    return true;
                }
            }
            // Reached only when none of the three scan levels is active. Highlights are cleared
            // and focus moves on.
            this.UnselectButtons();
            this.MoveToNextControl();
            return true;
        }

        /// <summary>
        /// スキャンしているボタンの決定を行う
        /// </summary>
        public void ScanDecide()
        {
            // Descends one level. A stopped scan moves to the first level of its scan type, block
            // level moves to column level and column level moves to button level. At button level,
            // the selected button is clicked.
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanDecide()", CustomTraceCategory.Function);
            // 決定キーの押下通知
            if (this.GetScanDecide != null)
            {
                this.GetScanDecide(this, new EventArgs());
            }
            // A decide during a repeat only ends the repetition and notifies subscribers; nothing
            // is chosen.
            if (this.repeatingCommand != null)
            {
                this.repeatingCommand = null;
                //連続実行の停止を通知
                if (this.Repeat != null)
                {
                    RepeatEventArgs repeatEvent = new RepeatEventArgs(this.repeatingSender, false, "", RepeatEventArgs.RepeatCallType.Default);
                    this.Repeat(this, repeatEvent);
                }
                this.RepeatStop = true;
                this.m_Trace.TraceOut("DEBUG : Repeat Stop", CustomTraceCategory.RetValue);
                return;
            }
            else if (this.poppingUp)
            {
                //スキャンキーの決定スイッチが押されたことを判定
                this.decide = true;
                // During a popup, the decide is forwarded to the popup and marked, so the choice
                // is not read out.
                this.popupMenuControl.ScanDecide();
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanDecide():End=popup", CustomTraceCategory.RetValue);
                return;
            }

            if (this.ScanStopping())
            {
                // When a gaze input device is in use, decide does not start a stopped panel.
                if (apControl?.UseGazeInputDevice == true)
                {
                    // 視線ではスキャンさせない
                    return;
                }

                // The starting point depends on the scan type: Block highlights the first half,
                // Bidirectional the first column and Sequential the first button.
                switch (this.scanType)
                {
                    case ScanType.BLOCK:
                        this.SetupForBlockScan();
                        break;
                    case ScanType.BIDIRECTIONAL:
                        this.SetupForColScan();
                        break;
                    case ScanType.SEQUENTIAL:
                        this.SetupForButtonScan();
                        break;
                }
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanDecide():End=scanstopping", CustomTraceCategory.RetValue);
                return;
            }
            // Each change of level restarts the pass count.
            this.ResetScanCount();
            if (this.BlockScanning())
            {
                this.UnselectButtons();
                this.SetupForColScan();
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanDecide():End=Block", CustomTraceCategory.RetValue);
                return;
            }
            else if (this.ColScanning())
            {
                // When going from column level to button level, the chosen column is kept and the
                // button scan starts at its top or bottom row.
                this.UnselectButtons();
                this.SetupForButtonScan();
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanDecide():End=Col", CustomTraceCategory.RetValue);
                return;
            }
            // At this point the scan is at button level; a -1 coordinate only logs a warning.
            if (this.scanningCol == -1 || this.scanningRow == -1)
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanDecide()" +
                                      " scanningCol=" + this.scanningCol.ToString() +
                                      " scanningRow=" + this.scanningRow.ToString(), CustomTraceCategory.Warning);
                return;
            }
            ALMEVIKButton button = this.buttons[this.scanningCol][this.scanningRow];
            if (button != null)
            {
                //スキャンキーの決定スイッチが押されたことを判定
                this.decide = true;
                // decide is set before the click, so GetReadoutText returns null until the next
                // ScanNext.
                button.Button.PerformClick();
            }
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanDecide():End", CustomTraceCategory.RetValue);
        } // functionScanDecide

        /// <summary>
        /// バックスキャンで指定されたコントロールへフォーカスが戻った場合のInselect
        /// </summary>
        public void ScanGetButtonFocus()
        {
            // Called by ResumeScan. It scrolls to the current column and reselects the single
            // button there.
            this.BringToFront();
            this.EnsureCol();
            this.UnselectButtons();
            this.SelectButton();
        }

        /// <summary>
        /// 非スキャン中のコントロールにスキャンフォーカスが移ったことを通知する
        /// </summary>
        public void ScanGetFocus()
        {
            // Only brings the panel to the front; the selection is left unchanged.
            this.BringToFront();
        }

        /// <summary>
        /// 他のコントロールにスキャンフォーカスが移ったことを通知する
        /// </summary>
        public void ScanLoseFocus()
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanLoseFocus()", CustomTraceCategory.Function);
            // Losing scan focus closes any popup, clears highlights, scrolls back to column 0 and
            // stops the scan, which also ends any repeat.
            if (this.poppingUp)
            {
                this.poppingUp = false;
                this.popupMenuControl.Hide();
            }
            this.UnselectButtons();
            this.startColumn = 0;
            this.Arrange();
            this.StopScan();
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ScanLoseFocus():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// ヘルプウィンドウ用の表示テキストを返す
        /// </summary>
        /// <returns>ヘルプウィンドウ用の表示テキスト</returns>
        public string GetHelpText()
        {
            // The text comes from the popup when it is shown, otherwise from the scanned button,
            // otherwise, at column level, from the column's top button. In all other cases the
            // result is null.
            if (this.poppingUp)
            {
                return this.popupMenuControl.GetHelpText();
            }
            else if (this.buttons != null && this.ButtonScanning() &&
                this.scanningCol >= 0 && this.buttons[this.scanningCol][this.scanningRow] != null)
            {
                return this.buttons[this.scanningCol][this.scanningRow].GetHelpText();
            }
            else if (this.buttons != null && this.ColScanning() && this.buttons[this.scanningCol][0] != null)
            {
                return this.buttons[this.scanningCol][0].GetHelpText();
            }
            return null;
        }

        /// <summary>
        /// 読み上げ用の表示テキストを返す
        /// </summary>
        /// <returns>読み上げ用の表示テキスト</returns>
        public string GetReadoutText()
        {
            // Uses the same order of sources as GetHelpText, but returns nothing after a decide,
            // during a repeat or after a repeat has ended.
            if (this.decide)
            {
                return null;                    //''決定した場合は再度読み上げを行わない
            }
            if (this.repeatingCommand != null)
            {
                return null;                    //''連続実行した場合は再度読み上げを行わない
            }
            if (this.RepeatStop)
            {
                return null;                    //''連続実行した場合は再度読み上げを行わない
            }
            if (this.poppingUp)
            {
                return this.popupMenuControl.GetReadoutText();
            }
            else if (this.buttons != null && this.ButtonScanning() &&
                this.scanningCol >= 0 && this.buttons[this.scanningCol][this.scanningRow] != null)
            {
                return this.buttons[this.scanningCol][this.scanningRow].GetReadoutText();
            }
            else if (this.buttons != null && this.ColScanning() && this.buttons[this.scanningCol][0] != null)
            {
                return this.buttons[this.scanningCol][0].GetReadoutText();
            }
            return null;
        }

        /// <summary>
        /// 短縮入力用の文字列を返す
        /// </summary>
        /// <returns>短縮入力用の文字列</returns>
        public string GetShortText()
        {
            // Returns nothing during a repeat. Otherwise the text is taken in the same order as in
            // GetHelpText.
            if (this.repeatingCommand != null)
            {
                return null;
            }
            if (this.poppingUp)
            {
                return this.popupMenuControl.GetShortText();
            }
            else if (this.buttons != null && this.ButtonScanning() &&
                this.scanningCol >= 0 && this.buttons[this.scanningCol][this.scanningRow] != null)
            {
                return this.buttons[this.scanningCol][this.scanningRow].GetShortText();
            }
            else if (this.buttons != null && this.ColScanning() && this.buttons[this.scanningCol][0] != null)
            {
                return this.buttons[this.scanningCol][0].GetShortText();
            }
            return null;
        }

        //' ***** ボタンパネル上のスクロールボタンに対応 start ***********************

        /// <summary>
        /// 右スクロールボタンをクリックしたときのコールバック
        /// </summary>
        /// <param name="sender">右スクロールボタン</param>
        /// <param name="e">イベントデータ</param>
        private void RightScrollButtonClick(object sender, EventArgs e)
        {
            // Scrolls one column right only while columns remain past the view. With 8 arranged
            // and 5 shown, the start stops at 3.
            if (this.startColumn < this.arrangeSize.Width - this.displaySize.Width) // 'show最終列があるかどうか
            {
                this.startColumn++;
            }
            this.Arrange();
        }

        /// <summary>
        /// 左スクロールボタンをクリックしたときのコールバック
        /// </summary>
        /// <param name="sender">左スクロールボタン</param>
        /// <param name="e">イベントデータ</param>
        private void LeftScrollButtonClick(object sender, EventArgs e)
        {
            // Scrolls one column left, but not below column 0.
            if (this.startColumn > 0)
            {
                this.startColumn--;
            }
            this.Arrange();
        }
        //' ***** ボタンパネル上のスクロールボタンに対応 end ***********************

        /// <summary>
        /// ウインドウサイズ変更時に各部を連動して変更させる
        /// </summary>
        /// <param name="sender">変更が発生したオブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void ALMEVIKButtonPanel_SizeChanged(object sender, EventArgs e)
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ALMEVIKButtonPanel_SizeChanged()", CustomTraceCategory.Function);
            // Resizing before any menu is loaded does nothing. Once buttons exist, the layout is
            // recomputed, then the buttons are moved and resized.
            if (this.buttons != null)
            {
               this.CalcButtonSize();
                this.Arrange();
                this.ResizeButtons();
            }
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:ALMEVIKButtonPanel_SizeChanged():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// 選択したボタンのステータスを解除する。
        /// </summary>
        public void ScanReleaseButton()
        {
            //ステータスを解除しない
        }

        /// <summary>
        /// コマンドの連続実行を停止する。
        /// </summary>
        public void CancelRepeat()
        {
            // Clears the repeat silently. Unlike CancelRepeatCommand, it raises no Repeat event
            // and leaves RepeatStop unchanged.
            this.repeatingCommand = null;
        }

        /// <summary>
        /// 連続コマンドの繰り返しを止める
        /// </summary>
        /// <remarks>
        /// 連続コマンドの中で自身のパネル以外のように遷移した場合
        /// Containerから呼び出される
        /// </remarks>
        public void CancelRepeatCommand()
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:CancelRepeatCommand()", CustomTraceCategory.Function);
            // Ends a repeat the same way ScanDecide does, with the Repeat event and RepeatStop,
            // but has no other effect on the scan.
            if (this.repeatingCommand != null)
            {
                this.repeatingCommand = null;
                //連続実行の停止を通知
                if (this.Repeat != null)
                {
                    RepeatEventArgs repeatEvent = new RepeatEventArgs(this.repeatingSender, false, "", RepeatEventArgs.RepeatCallType.Default);
                    this.Repeat(this, repeatEvent);
                }
                this.RepeatStop = true;
            }
            this.m_Trace.TraceOut("ALMEVIKButtonPanel:CancelRepeatCommand():End", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// スキャン状態からの復帰を実行するか
        /// </summary>
        public void CancelResume()
        {
            // Makes the next ResumeScan leave the current position unchanged.
            this.ResumeCancel = true;
        }

        //スキャンアウトしてスキャンのスタックを削除するために導入
        //スキャンアウトされる直前の情報を記録して後で戻るとき使う
        private bool storeScanningParam = false;
        /// <summary>
        /// These fields form a single snapshot slot, and storeScanningParam tells
        /// restoreScanningParameter whether the slot holds a value.
        /// </summary>
        private int storeScanningBlock;
        private int storeScanningCol;
        private int storeScanningOrder;
        private int storeScanningRow;

        /// <summary>
        /// スキャン情報を退避する
        /// </summary>
        public void storeScanningParameter()
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel storeScanningParameter: scanningCol=" + this.scanningCol.ToString() + " scanningRow=" + this.scanningRow.ToString()
                , CustomTraceCategory.Function);
            // Overwrites any earlier snapshot, so a second store before a restore loses the first
            // one.
            this.storeScanningBlock = this.scanningBlock;
            this.storeScanningCol = this.scanningCol;
            this.storeScanningOrder = this.scanningOrder;
            this.storeScanningRow = this.scanningRow;
            this.storeScanningParam = true;    //スキャン情報退避中フラグをセット
            this.m_Trace.TraceOut("ALMEVIKButtonPanel storeScanningParameter: scanningCol=" + this.scanningCol.ToString() + " scanningRow=" + this.scanningRow.ToString()
                , CustomTraceCategory.RetValue);
        }
        /// <summary>
        /// スキャン情報を復帰する
        /// </summary>
        public void restoreScanningParameter()
        {
            this.m_Trace.TraceOut("ALMEVIKButtonPanel restoreScanningParameter:" +
                " storeScanningParam=" + storeScanningParam.ToString() +
                " scanningCol=" + this.scanningCol.ToString() +
                " scanningRow=" + this.scanningRow.ToString()
                , CustomTraceCategory.Function);
            // Without a stored snapshot, the position is left as it is. A restore uses up the
            // snapshot, so a second restore does nothing.
            if (this.storeScanningParam)  //保存したのがフォーカスを渡す前の記録だと
            {
                //スキャン位置情報を復元する
                this.scanningBlock = this.storeScanningBlock;
                this.scanningCol = this.storeScanningCol;
                this.scanningOrder = this.storeScanningOrder;
                this.scanningRow = this.storeScanningRow;
                this.storeScanningParam = false;    //記録し直すまで無効にする

                //ボタン表示を復元する
                if (this.BlockScanning())
                {
                    this.m_Trace.TraceOut("ALMEVIKButtonPanel restoreScanningParameter: BlockScanning", CustomTraceCategory.Variable);
                    // The highlight is redrawn for whichever level the restored positions
                    // describe.
                    this.SelectButtonsBlock();
                }
                else if (this.ColScanning())
                {
                    this.m_Trace.TraceOut("ALMEVIKButtonPanel restoreScanningParameter: ColScanning", CustomTraceCategory.Variable);
                    this.SelectButtonsCol();
                }
                else if (this.ButtonScanning())
                {
                    this.m_Trace.TraceOut("ALMEVIKButtonPanel restoreScanningParameter: ButtonScanning", CustomTraceCategory.Variable);
                    this.SelectButton();
                }
                else
                    this.m_Trace.TraceOut("ALMEVIKButtonPanel restoreScanningParameter: NotScanning?", CustomTraceCategory.Variable);
            }
            this.m_Trace.TraceOut("ALMEVIKButtonPanel restoreScanningParameter: scanningCol=" + this.scanningCol.ToString() + " scanningRow=" + this.scanningRow.ToString()
                , CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// フォントサイズを変更する
        /// </summary>
        /// <param name="FSize">フォントサイズ</param>
        public void ChangeFontSize(int FSize)
        {
            // Rebuilds each button's fonts in the same family at the new size. Buttons with their
            // own SelectScale also get an enlarged font: size 12 with SelectScale 1.5 gives 18.
            if (this.buttons == null)
            {
                return;
            }
            foreach (ALMEVIKButton[] bArray in this.buttons)
            {
                foreach (ALMEVIKButton button in bArray)
                {
                    if (button == null)
                    {
                        continue;
                    }
                    button.TextFont = new Font(button.TextFont.FontFamily, FSize);
                    button.SizedTextFont = new Font(button.SizedTextFont.FontFamily, FSize);
                    if (button.SelectScale != ALMEVIKButton.SelectScaleDefault)
                    {
                        button.ScaleTextFont = new Font(button.SizedTextFont.Name, (button.SizedTextFont.Size * (float)button.SelectScale), button.SizedTextFont.Style, button.SizedTextFont.Unit);
                    }
                }
            }
        }

        /// <summary>
        /// 現在画面の表示名プロパティ
        /// </summary>
        public string CurrentMenuDisplayName => this.menuDisplayName;

        /// <summary>
        /// 現在画面の親画面名プロパティ
        /// </summary>
        public string CurrentMenuParentName => this.menuParentName;

        /// <summary>
        /// Asks the button at column x, row y to switch its text to the given index. A -1
        /// coordinate logs a warning and changes nothing.
        /// </summary>
        public void ReplaceButtonText(int x, int y, int index)
        {
            if (x == -1 || y == -1)
            {
                this.m_Trace.TraceOut("ALMEVIKButtonPanel:ReplaceButtonText()" +
                                      " x=" + x.ToString() +
                                      " y=" + y.ToString(), CustomTraceCategory.Warning);
                return;
            }
            this.buttons[x][y].ReplaceText(index);
        }

        /// <summary>
        /// Replaces the menu entry that a registered button runs when it is clicked. Coordinates
        /// beyond the grid are ignored.
        /// </summary>
        public void ReplaceButtonElement(int x, int y, XmlElement element)
        {
            if (this.buttons.Length <= x)
            {
                return;
            }
            if (this.buttons[x].Length <= y)
            {
                return;
            }

            ALMEVIKButton button = this.buttons[x][y];
            if (button != null && this.buttonToMenu.ContainsKey(button))
            {
                if (this.buttonToMenu[button] != element)
                {
                    this.buttonToMenu[button] = element;
                }
            }
        }

        /// <summary>
        /// 各ボタンテキストのフォントサイズを、ボタンがきれいに表示できるサイズに調整する
        /// </summary>
        public void AdjustFontSize()
        {
            // For each button, tries sizes from 100 down to 1. It keeps the first size at which
            // the text, measured with both the normal and the sized font family, is strictly
            // smaller than the button in both width and height. If no size fits, the fonts stay as
            // they were.
            for (int col = 0; col < this.arrangeSize.Width; col++)
            {
                for (int row = 0; row < this.arrangeSize.Height; row++)
                {
                    if (this.buttons[col][row] != null)
                    {
                        using (Graphics middleGraph = Graphics.FromHwnd(this.buttons[col][row].Handle))
                        for (uint i = 100; i > 0; i--)
                        {
                            SizeF middleFontSize;
                            SizeF middleFontSizeR;
                            Font testFont = new Font(this.buttons[col][row].TextFont.FontFamily, i);
                            Font testFontR = new Font(this.buttons[col][row].SizedTextFont.FontFamily, i);
                            middleFontSize = middleGraph.MeasureString(this.buttons[col][row].Text, testFont);
                            middleFontSizeR = middleGraph.MeasureString(this.buttons[col][row].Text, testFontR);
                            if ((int)middleFontSize.Height < this.buttons[col][row].Height && (int)middleFontSize.Width < this.buttons[col][row].Width &&
                                (int)middleFontSizeR.Height < this.buttons[col][row].Height && (int)middleFontSizeR.Width < this.buttons[col][row].Width)
                            {
                                this.buttons[col][row].TextFont = testFont;     //'ボタンサイズに納まるフォントだった場合、フォントを更新する。
                                this.buttons[col][row].SizedTextFont = testFontR;
                                if (this.buttons[col][row].SelectScale != ALMEVIKButton.SelectScaleDefault)
                                {
                                    this.buttons[col][row].ScaleTextFont = new Font(testFontR.Name, (testFontR.Size * (float)this.buttons[col][row].SelectScale), testFontR.Style, testFontR.Unit);
                                }
                                break;
                            }
                            // Fonts that did not fit are disposed. The accepted fonts are kept by
                            // the button.
                            testFont.Dispose();
                            testFontR.Dispose();
                        }
                    }
                }
            }
            // After the font changes, the grid is redrawn starting from column 0.
            this.Hide();
            this.startColumn = 0;                                                   //   '表示開始の列番号は先頭
            this.Arrange();
            this.Show();
        }

        /// <summary>
        /// スキャンアウトする回数指定プロパティ
        /// </summary>
        public int ScanoutCount
        {
            get => this.scanoutCount;
            set
            {
                // Values outside 1 to 1000 are ignored and the previous count is kept.
                if (0 < value && 1000 >= value)
                {
                    this.scanoutCount = value;
                }
            }
        }

        /// <summary>
        /// スキャンするかどうか指定プロパティ
        /// </summary>
        public bool Scanout
        {
            get => this.scanout;
            set => this.scanout = value;
        }

        /// <summary> オブジェクト解放時処理 </summary>
        /// <param name="disposing"> 解放するオブジェクト </param>
        protected override void Dispose(bool disposing)
        {
            // Buttons are released and the popup disposed only on explicit disposal. The popup
            // field is set to null afterwards.
            if (disposing)
            {
                this.components?.Dispose();
                this.ReleaseButtons();
                if (this.popupMenuControl != null)
                {
                    this.popupMenuControl.Dispose();
                    this.popupMenuControl = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 部品を初期化する </summary>
        /// <remarks> コンストラクタ中で呼び出される </remarks>
        private void InitializeComponent()
        {
            this.leftScrollButton = new System.Windows.Forms.Button();
            this.rightScrollButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // leftScrollButton
            // 
            this.leftScrollButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftScrollButton.Location = new System.Drawing.Point(0, 0);
            this.leftScrollButton.Name = "leftScrollButton";
            this.leftScrollButton.Size = new System.Drawing.Size(28, 150);
            this.leftScrollButton.TabIndex = 0;
            this.leftScrollButton.Text = "<<";
            this.leftScrollButton.UseVisualStyleBackColor = true;
            this.leftScrollButton.Click += new EventHandler(this.LeftScrollButtonClick);
            // 
            // rightScrollButton
            // 
            this.rightScrollButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightScrollButton.Location = new System.Drawing.Point(120, 0);
            this.rightScrollButton.Name = "rightScrollButton";
            this.rightScrollButton.Size = new System.Drawing.Size(30, 150);
            this.rightScrollButton.TabIndex = 1;
            this.rightScrollButton.Text = ">>";
            this.rightScrollButton.UseVisualStyleBackColor = true;
            this.rightScrollButton.Click += new EventHandler(this.RightScrollButtonClick);
            // 
            // ALMEVIKButtonPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rightScrollButton);
            this.Controls.Add(this.leftScrollButton);
            this.Name = "ALMEVIKButtonPanel";
            this.SizeChanged += new EventHandler(this.ALMEVIKButtonPanel_SizeChanged);
            this.ResumeLayout(false);
        }
        #endregion

        #region private fields

        /// <summary> コンポーネント </summary>
        private System.ComponentModel.IContainer components;

        // GUI
        /// <summary> 左スクロールボタン </summary>
        private System.Windows.Forms.Button leftScrollButton;

        /// <summary> 右スクロールボタン </summary>
        private System.Windows.Forms.Button rightScrollButton;
        #endregion
        /// <summary>
        /// Implements the interface's Visible explicitly, returning the control's own Visible.
        /// </summary>
        bool IKEDControl.Visible => this.Visible;
    }
}
