/*
 * Wraps an owner-drawn WinForms ComboBox as a switch-scanning control whose items are ListItem
 * objects carrying text, an image, help text and readout text, with colors and fonts loaded from
 * XML settings in Setup. A scanner drives it through ScanDecide, ScanNext, ScanGetFocus and
 * ScanLoseFocus. The first ScanDecide expands the list and starts scanIndex. Each ScanNext steps
 * scanIndex with wrap-around and scrolls it into view through EnsureItem. A second ScanDecide
 * opens a popup menu, whose chosen commands come back through popupMenu_ScanStop into
 * ParseCommands to select, step or leave. While poppingUp is set, scanning and text queries go to
 * the popup menu, and StopScan sets scanIndex back to -1, collapses the list and restores
 * originalHeight.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections.Generic;
using AlneTia.DenUtil;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// KED用のコンボボックス。
    /// </summary>
    public class ALMEVIKComboBox : System.Windows.Forms.UserControl, IKEDControl, IKEDScanGroup
    {
        // コンボボックスで使用するメッセージ用の定数宣言
        public const int CB_GETTOPINDEX = 0x015B;           // リストボックス内の最上部に表示されている項目のインデックスを取得
        /// <summary>
        /// Sent by the TopIndex setter with the item index as wParam; the TopIndex getter sends
        /// CB_GETTOPINDEX above and reads the index from the return value.
        /// </summary>
        public const int CB_SETTOPINDEX = 0x015C;           // 指定された位置までリストボックス内の項目を表示
        public const int CB_GETCOMBOBOXINFO = 0x0164;       // コンボボックスにある情報を取得

        // ドロップダウンの行数設定用変数
        public int dropDownLines = 3;

        // スキャニングに関する変数
        protected int scanningOrder = 1;
        /// <summary>
        /// -1 means the list is not being scanned, which is what ScanStopping tests; any other
        /// value is the index of the item currently highlighted by scanning, kept in range by
        /// ScanNext's wrap-around.
        /// </summary>
        protected int scanIndex = -1;
        /// <summary>
        /// Counts how many times scanIndex has wrapped past either end of the list since the scan
        /// started; ScanNext compares it with ScanoutCount to decide when to give up.
        /// </summary>
        protected int scanCount;
        /// <summary>
        /// Backing field for CanFocus; starts true.
        /// </summary>
        private bool canFocus = true;

        /// <summary>
        /// Backing field for ScanoutCount, defaulting to two wraps; the property setter only
        /// accepts 1 to 1000.
        /// </summary>
        private int scanoutCount = 2;
        /// <summary>
        /// When true, ScanNext ends the scan once scanCount reaches ScanoutCount; when false it
        /// resets scanCount to 0 and keeps cycling.
        /// </summary>
        protected bool scanout = true;

        // コントロールの体裁に関する変数
        protected Font textFont;
        /// <summary>
        /// Taken from the SizedTextFont setting, or when that is missing, TextFont read again with
        /// scaleRatio as its scale.
        /// </summary>
        protected Font sizedTextFont;
        /// <summary>
        /// Base text color, also given to listBox1.ForeColor; each selected and scanning text color
        /// falls back to it when its own setting is empty.
        /// </summary>
        protected Color textColor;
        /// <summary>
        /// Used by ListItem.GetTextColor for the selected item when it is not drawn as scanned.
        /// </summary>
        protected Color selectedTextColor;
        /// <summary>
        /// Text color for scanned items that are not selected, and for the closed box while the
        /// control has scan focus.
        /// </summary>
        protected Color scanningTextColor;
        /// <summary>
        /// Text color for an item that is both scanned and selected.
        /// </summary>
        protected Color scanningSelectedTextColor;
        /// <summary>
        /// Base background, also given to listBox1.BackColor; each selected and scanning background
        /// falls back to it when its own setting is empty.
        /// </summary>
        protected Color backColor;
        /// <summary>
        /// Background for the selected item when not drawn as scanned.
        /// </summary>
        protected Color selectedBackColor;
        /// <summary>
        /// Background for scanned unselected items, for the closed box under scan focus, and for
        /// empty rows drawn while the control has focus and no item is scanned.
        /// </summary>
        protected Color scanningBackColor;
        /// <summary>
        /// Background for an item that is both scanned and selected.
        /// </summary>
        protected Color scanningSelectedBackColor;
        /// <summary>
        /// True from ScanGetFocus until ScanLoseFocus; listBox1_DrawItem uses it to paint the whole
        /// control in scanning colors while the scanner is on it.
        /// </summary>
        protected bool fullControlSelected;
        /// <summary>
        /// Read from ScaleRatio with a default of 1.0; it scales the TextFont fallback for
        /// sizedTextFont.
        /// </summary>
        protected double scaleRatio;
        /// <summary>
        /// Read from the ExpandItem setting.
        /// </summary>
        protected bool scalable;

        // アイコンの幅などを考慮した項目の幅に調整するための変数
        protected int imageWidth;

        // 設定用XMLに関する変数
        protected System.Xml.XmlElement applicationSetting;     // アプリケーションの設定(XML形式)
        /// <summary>
        /// Passed to SettingInfoManager, and searched for an AppearanceDefaults/PopupMenu element
        /// that takes precedence in defaultsForPopup.
        /// </summary>
        protected System.Xml.XmlElement controlSetting;         // コントロールの設定(XML形式)
        /// <summary>
        /// Default settings list handed to SettingInfoManager together with controlSetting.
        /// </summary>
        protected List<System.Xml.XmlElement> defaults;         // 初期値設定(XML形式)
        /// <summary>
        /// True from PopupMenu until the popup reports ScanEnd or the control loses scan focus;
        /// meanwhile ScanNext, ScanDecide and the text getters forward to popupMenuControl.
        /// </summary>
        protected bool poppingUp;
        /// <summary>
        /// Popup menu defaults for this form, with this control's own AppearanceDefaults/PopupMenu
        /// element inserted at the front when present.
        /// </summary>
        protected List<System.Xml.XmlElement> defaultsForPopup;

        // 選択可能(可変選択)設定に関する変数
        protected bool multiSelectable;
        /// <summary>
        /// Read from SortItems and applied to listBox1.Sorted, so item indices follow sort order
        /// rather than insertion order when set.
        /// </summary>
        protected bool sortItem;
        /// <summary>
        /// Set by BeginUpdate and cleared by EndUpdate; while set, Redraw does nothing at all.
        /// </summary>
        protected bool stopUpdate;      // 再描画処理を行わないようにするためのフラグ．

        // 読み上げに関する変数
        private bool firstScanItem;     // スキャンを開始した直後は読み上げを行わないため．

        // ヘルプテキスト機能による文字列取得用変数
        protected string helpText;

        // フォームを保持する変数
        protected Form form;

        // 設定情報を取得するための保持変数
        protected SettingInfoManager settingManager;

        // スキャナーとのインターフェイス
        protected IKEDAPControl apControl;

        /// <summary>
        /// 最終テキスト選択状態が確定したときの通知
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// スキャン対象になったときの通知
        /// </summary>
        public event EventHandler GetScanFocus;

        // リストボックスのハンドル用インスタンス．
        protected IntPtr listboxHandle;

        // 元の高さを保持するための変数．
        protected int originalHeight;

        /// <summary>
        /// ポップアップメニュー用のXMLエレメント
        /// </summary>
        protected XmlElement popupMenuInfo;
        /// <summary>
        /// Created together with the control; Dispose disposes it and sets the field to null.
        /// </summary>
        protected ALMEVIKPopupMenu popupMenuControl = new ALMEVIKPopupMenu();

        // リストアイテム(内部クラス)
        /// <summary>
        /// KEDコンボボックスのアイテムクラス
        /// </summary>
        public class ListItem
        {
            /// <summary>
            /// 表示テキスト．
            /// </summary>
            protected string text;
            /// <summary>
            /// ヘルプテキスト．
            /// </summary>
            public string helpText;
            /// <summary>
            /// 読み上げテキスト．
            /// </summary>
            public string readoutText;
            /// <summary>
            /// 画像を格納する変数．
            /// </summary>
            protected Image image;
            /// <summary>
            /// 親コントロールのリスト
            /// </summary>
            protected ALMEVIKComboBox parent;
            /// <summary>
            /// テキスト表示のフォントスタイル
            /// </summary>
            protected Font textFont;
            /// <summary>
            /// テキスト表示のフォントカラー
            /// </summary>
            protected Color textColor;

            /// <summary>
            /// テキスト表示のフォントスタイル取得
            /// </summary>
            public Font TextFont
            {
                // May be null; listBox1_DrawItem then draws the item's text with the list's font.
                get { return this.textFont; }

                set { this.textFont = value; }
            }

            /// <summary>
            /// テキスト表示のフォントカラー取得
            /// </summary>
            public Color TextColor
            {
                // Empty by default; any non-empty value overrides every state color in
                // GetTextColor, so such an item does not change text color when selected or
                // scanned.
                get { return this.textColor; }

                set { this.textColor = value; }
            }

            /// <summary>
            /// テキストを取得するプロパティ．
            /// </summary>
            public string Text
            {
                // Set only by the constructors, so an item made by GetListItem() with no arguments
                // has null text and listBox1_DrawItem draws only its background and image.
                get { return text; }
            }

            /// <summary>
            /// 画像を格納するプロパティ．
            /// </summary>
            public Image Image
            {
                // 取得
                get { return image; }
            }

            /// <summary>
            /// 選択しているアイテムか否か情報を取得するプロパティ．
            /// </summary>
            public bool Selected
            {
                // 取得
                get { return this.parent.listBox1.SelectedItem == this; }
            }

            /// <summary>
            /// 親コントロールのリストを返却するプロパティ．
            /// </summary>
            public ALMEVIKComboBox Parent
            {
                // 返却
                get { return parent; }
            }

            /// <summary>
            /// アイテムを生成するコンストラクタ．
            /// </summary>
            /// <param name="parent"></param>
            public ListItem(ALMEVIKComboBox parent)
            {
                // 親コントロールのリストを格納
                this.parent = parent;
            }

            /// <summary>
            /// テキストと画像を指定してアイテムを生成するコンストラクタ．
            /// </summary>
            /// <param name="parent"></param>
            public ListItem(ALMEVIKComboBox parent, string text, Image image)
            {
                // 親コントロールのリストを格納
                this.parent = parent;
                // Text and image may both be null; drawing skips whichever is missing.
                this.text = text;
                this.image = image;
            }

            /// <summary>
            /// ヘルプテキストと読み上げテキストも指定してアイテムを生成するコンストラクタ．
            /// </summary>
            /// <param name="parent"></param>
            public ListItem(ALMEVIKComboBox parent, string text, string helpText, string readoutText, Image image)
            {
                // 親コントロールのリストを格納
                this.parent = parent;
                // Help and readout text are returned for this item by the control's GetHelpText
                // and GetReadoutText while scanning rests on it.
                this.text = text;
                this.helpText = helpText;
                this.readoutText = readoutText;
                this.image = image;
            }

            /// <summary>
            /// テキストの色を取得するメソッド．
            /// </summary>
            /// <param name="scanning"></param>
            /// <returns></returns>
            public System.Drawing.Color GetTextColor(bool scanning)
            {
                // テキスト表示色が空でない場合
                if (!textColor.IsEmpty)
                {
                    // 文字色を返却
                    return textColor;
                }

                // スキャン中の場合
                if (scanning)
                {
                    // 選択状態の場合は
                    if (Selected)
                    {
                        // スキャン中の選択時の文字色を返却
                        return parent.scanningSelectedTextColor;
                    }

                    // スキャン中の文字色を返却
                    return parent.scanningTextColor;
                }

                // 選択時の場合は
                if (Selected)
                {
                    // 選択時の文字色を返却
                    return parent.selectedTextColor;
                }

                // 上記以外のケースでは，親要素の文字色を返却
                return parent.textColor;
            }

            /// <summary>
            /// 背景色を取得するメソッド．
            /// </summary>
            /// <param name="scanning"></param>
            /// <returns></returns>
            public System.Drawing.Color GetBackColor(bool scanning)
            {
                // スキャン中の場合
                if (scanning)
                {
                    // 選択中の場合
                    if (Selected)
                    {
                        // スキャン中の選択時の背景色を返却
                        return parent.scanningSelectedBackColor;
                    }
                    
                    // Scanned but not selected.
                    return parent.scanningBackColor;
                }

                // 選択中の場合
                if (Selected)
                {
                    // 選択中の背景色を返却
                    return parent.selectedBackColor;
                }

                // 上記以外は親要素の背景色を返却する．
                return parent.backColor;
            }

            /// <summary>
            /// 文字列を返却するToSting()オーバーライドメソッド．
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // TEXTを返却
                return text;
            }

            /// <summary>
            /// 短いテキストを返却するメソッド．
            /// </summary>
            public string GetShortText()
            {
                // Same value as ToString and Text; the control's GetShortText returns it for the
                // item under scanning.
                return text;
            }

            /// <summary>
            /// ヘルプテキストを返却するメソッド．
            /// </summary>
            public string GetHelpText()
            {
                // Per-item help text; when this is null, the control's GetHelpText still returns
                // it for a scanned item instead of the control-level help text.
                return helpText;
            }

            /// <summary>
            /// 語り手読み上げ用テキストを返却するメソッド．
            /// </summary>
            public string GetReadoutText()
            {
                // 語り手読み上げ用テキストを返却
                return readoutText;
            }

            /// <summary>
            /// 項目の高さを返却するメソッド．
            /// </summary>
            /// <returns></returns>
            public int GetItemHeight()
            {
                // フォントの高さを基準にする
                int height = parent.listBox1.Font.Height;

                // 画像の方が高い場合は画像の高さにする
                if (image != null && height < image.Height)
                {
                    // The row is as tall as the taller of font and image, e.g. a 12-pixel font
                    // with a 16-pixel icon gives a 16-pixel row; listBox1_MeasureItem uses this.
                    height = image.Height;
                }

                // Feeds listBox1_MeasureItem, and through the list's item heights also
                // EnsureItem's visibility checks.
                return height;
            }
        }

        /// <summary>
        /// 初期化コンストラクタ．
        /// </summary>
        public ALMEVIKComboBox()
        {
            // そのフォームのコンポーネントを初期化する初期化メソッドを呼び出す．
            InitializeComponent();

            // リストボックスの描画方法は，オーナードローに設定
            listBox1.DrawMode = DrawMode.OwnerDrawVariable;

            // ドロップダウンスタイル
            listBox1.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// リストボックスハンドルのアップデート処理．
        /// </summary>
        public void updateListboxHandle()
        {
            // コンボボックスの情報を格納する変数
            ALMEVIKUtils.Win32COMBOBOXINFO COMBOBOXINFO;

            // コンボボックス情報のインスタンスを生成
            COMBOBOXINFO = new ALMEVIKUtils.Win32COMBOBOXINFO();

            // コンボボックス情報のサイズ情報を更新
            COMBOBOXINFO.cbSize = Marshal.SizeOf(COMBOBOXINFO);

            // コンボボックスの情報を取得
            ALMEVIKUtils.GetComboBoxInfo(listBox1.Handle, ref COMBOBOXINFO);

            // 読み取ったコンボボックスのリストボックスのハンドルデータを格納
            listboxHandle = COMBOBOXINFO.hwndList;
        }

        /// <summary>
        /// 初期値XMLのファイルを使用したセットアップメソッド．
        /// </summary>
        /// <param name="newForm"></param>
        /// <param name="newApControl"></param>
        /// <param name="type"></param>
        /// <param name="newApplicationSetting"></param>
        /// <param name="newControlSetting"></param>
        /// <param name="newDefaults"></param>
        public void Setup(Form newForm, IKEDAPControl newApControl,
            String type, XmlElement newApplicationSetting, XmlElement newControlSetting, List<XmlElement> newDefaults)
        {
            // originalHeight is captured only here, so StopScan and listBox1_SelectedIndexChanged
            // restore the height the control had when Setup was called with a form.
            if (newForm != null)
            {
                // 元の高さを退避
                originalHeight = this.Height;

                // コンボボックスを保持するフォームを設定
                form = newForm;

                // apControlのセットアップ
                apControl = newApControl;
            }
            // The overload below takes the form's own defaults only when a form is set.
            Setup(type, newApplicationSetting, newControlSetting, newDefaults);

            // Popup results reach ParseCommands only through this ScanEnd subscription, which the
            // overload without a form does not make.
            if (newForm != null)
            {
                // スキャンの停止の通知をするイベントハンドラの初期化
                popupMenuControl.ScanEnd += new EventHandler(popupMenu_ScanStop);

                // スキャン可能リストにオブジェクトを格納
                if (apControl != null)
                {
                    // Registration with the scanner is what lets this control receive
                    // ScanGetFocus, ScanNext and ScanDecide calls and be the target of
                    // AdvanceControlFocus.
                    apControl.RegisterControl(form, this);
                }
            }
        }

        /// <summary>
        /// 初期値XMLのファイルを使用しないセットアップメソッド．
        /// </summary>
        /// <param name="type"></param>
        /// <param name="newApplicationSetting"></param>
        /// <param name="newControlSetting"></param>
        /// <param name="newDefaults"></param>
        public void Setup(String type,
            XmlElement newApplicationSetting, XmlElement newControlSetting, List<XmlElement> newDefaults)
        {
            // アプリケーションの設定をXML形式のエレメントを格納
            applicationSetting = newApplicationSetting;

            // コントロールの設定をXML形式のエレメントを格納
            controlSetting = newControlSetting;

            // 初期値設定をXML形式のエレメントを格納
            defaults = newDefaults;

            // 設定の形式を取得して格納
            String Setting;
            // A null type yields a null selector for SettingInfoManager instead of a
            // Settings[@Type=...] path.
            if (type == null)
            {
                Setting = null;
            }
            else
            {
                // Builds an XPath selector, e.g. type "Large" gives Settings[@Type='Large']; the
                // type text is inserted without quoting.
                Setting = "Settings[@Type='" + type + "']";
            }

            // ポップアップメニュー用の初期値設定を取得する．
            defaultsForPopup = ALMEVIKUtils.GetDefaultsForControl(form?.Name, "PopupMenu");
            // form?.Name above passes null when Setup runs without a form; the control's own popup
            // appearance element is then looked up here.
            if (controlSetting != null)
            {
                XmlElement element = (XmlElement)controlSetting.SelectSingleNode("AppearanceDefaults/PopupMenu");
                if (element != null)
                {
                    // Inserted at index 0 so the control-level element comes before the form-level
                    // defaults in the list given to the popup menu.
                    defaultsForPopup.Insert(0, element);
                }
            }

            // ポップアップメニューのセットアップ
            popupMenuControl.Setup(type, null, defaultsForPopup);

            // 設定情報の管理するクラスの初期化
            settingManager = new SettingInfoManager(Setting, controlSetting, defaults);

            // スケール比率を設定
            scaleRatio = settingManager.QueryDouble("ScaleRatio", 1.0);

            // フォントの体裁情報(スタイル，カラー，背景色)を設定
            textFont = settingManager.QueryFont("TextFont", 1.0);
            // An explicit SizedTextFont entry wins over the scaled fallback below.
            sizedTextFont = settingManager.QueryFont("SizedTextFont", 1.0);
            if (sizedTextFont == null && textFont != null)
            {
                // Only when TextFont exists: the same entry is read again with scaleRatio, e.g.
                // 1.5, as its scale instead of 1.0.
                sizedTextFont = settingManager.QueryFont("TextFont", scaleRatio);
            }
            textColor = settingManager.QueryColor("TextColor");

            // 選択時のフォントのカラー表示色を設定
            selectedTextColor = settingManager.QueryColor("SelectedTextColor");
            // Empty means no SelectedTextColor entry, so selected items use the plain text color.
            if (selectedTextColor.IsEmpty)
            {
                selectedTextColor = textColor;
            }

            // スキャン中のフォントのカラー表示色を設定
            scanningTextColor = settingManager.QueryColor("ScanningTextColor");
            // Without a ScanningTextColor entry, scanned items keep the plain text color and only
            // the background can mark them.
            if (scanningTextColor.IsEmpty)
            {
                scanningTextColor = textColor;
            }

            // スキャン選択時のフォントのカラー表示色を設定
            scanningSelectedTextColor = settingManager.QueryColor("ScanningSelectedTextColor");
            if (scanningSelectedTextColor.IsEmpty)
            {
                // 通常の文字色と同じ色で設定
                scanningSelectedTextColor = textColor;
            }

            // 背景色を設定
            backColor = settingManager.QueryColor("BackColor");

            // 選択時の背景色の表示を設定
            selectedBackColor = settingManager.QueryColor("SelectedBackColor");
            // The three background states fall back to backColor the same way the text colors fall
            // back to textColor.
            if (selectedBackColor.IsEmpty)
            {
                // 通常の背景色と同じ色に設定
                selectedBackColor = backColor;
            }
            // スキャン中の背景色を設定
            scanningBackColor = settingManager.QueryColor("ScanningBackColor");
            // Without a ScanningBackColor entry, scanned rows get the plain background.
            if (scanningBackColor.IsEmpty)
            {
                scanningBackColor = backColor;
            }

            // スキャン選択時の背景色を設定
            scanningSelectedBackColor = settingManager.QueryColor("ScanningSelectedBackColor");
            // Without a ScanningSelectedBackColor entry, a scanned selected row gets the plain
            // background, not selectedBackColor.
            if (scanningSelectedBackColor.IsEmpty)
            {
                scanningSelectedBackColor = backColor;
            }

            // ポップアップメニュー用XMLを格納
            popupMenuInfo = settingManager.Query("Menu[@Name='decidePopup']");

            // スケール比率を設定
            scaleRatio = settingManager.QueryDouble("ScaleRatio", 1.0);
            // 複数選択不可・可変選択を設定
            multiSelectable = settingManager.QueryBool("MultiSelectable");
            // 拡大・縮小を設定
            scalable = settingManager.QueryBool("ExpandItem");
            // 並び替えか否かを設定
            sortItem = settingManager.QueryBool("SortItems");

            // ヘルプテキストを設定
            helpText = settingManager.QueryString("HelpText");

            // リストボックスのプロパティ(ソートするか否か)などを設定する
            listBox1.Sorted = sortItem;
            // The native control gets only the base colors and font; per-item and per-state colors
            // are painted in listBox1_DrawItem.
            listBox1.BackColor = backColor;
            listBox1.ForeColor = textColor;
            // フォントも追加する．
            listBox1.Font = textFont;
        }

        /// <summary>
        /// 項目をすべて削除するメソッド．
        /// </summary>
        public void Clear()
        {
            // コンボボックスに格納している項目を削除する．
            listBox1.Items.Clear();

            // 画像の幅を初期化
            imageWidth = 0;
        }

        /// <summary>
        /// ALMEVIKComboBox専用のListItemのオブジェクトを生成し返却する．
        /// </summary>
        public ListItem GetListItem()
        {
            // リストアイテムをかえす
            return new ListItem(this);
        }

        /// <summary>
        /// ALMEVIKComboBox専用のListItem(image)のオブジェクトを生成し返却する．
        /// </summary>
        /// <param name="text"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public ListItem GetListItem(string text, Image image)
        {
            // Items are bound to this control, so their Selected state and fallback colors are
            // read from it.
            return new ListItem(this, text, image); // 通常タイプ
        }

        /// <summary>
        /// ALMEVIKComboBox専用のListItem(text, readText)のオブジェクトを生成し返却する．
        /// </summary>
        /// <param name="text"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public ListItem GetListItem(string text, string helpText, string readoutText, Image image)
        {
            // Help and readout text set here are what the scanner reads back while this item is
            // scanned.
            return new ListItem(this, text, helpText, readoutText, image); // 通常タイプ
        }

        /// <summary>
        /// 項目の調整を行うメソッド．
        /// </summary>
        /// <param name="item"></param>
        protected void AdjustSize(ListItem item)
        {
            // 引数の項目の画像がnullでなく，画像の幅が設定画像の幅より大きい場合は
            if (item.Image != null && item.Image.Width > imageWidth)
            {
                // 画像の幅を格納する．
                imageWidth = item.Image.Width;
            }
        }

        /// <summary>
        /// 項目追加のメソッド．
        /// </summary>
        /// <param name="item">項目を格納するデータ</param>
        public void Add(ListItem item)
        {
            // リストボックスに項目を追加
            listBox1.Items.Add(item);

            // 項目の調整を行うメソッド
            AdjustSize(item);

            // 描画メソッドの呼び出し
            Redraw();
        }

        /// <summary>
        /// 項目追加のメソッド．
        /// </summary>
        /// <param name="text">テキスト情報のデータ</param>
        /// <param name="image">画像情報のデータ</param>
        public void Add(string text, Image image)
        {
            // Adding goes through Add(ListItem), so imageWidth widens to this image and the list
            // redraws unless updates are suspended.
            ListItem item = GetListItem(text, image);

            // リストのアイテムに項目情報を追加
            Add(item);
        }

        /// <summary>
        /// 表示するアイテムを追加するメソッド．
        /// </summary>
        /// <param name="text"></param>
        /// <param name="helpText"></param>
        /// <param name="readoutText"></param>
        /// <param name="image"></param>
        public void Add(string text, string helpText, string readoutText, Image image)
        {
            // Same path as the overload above, with help and readout text added.
            ListItem item = GetListItem(text, helpText, readoutText, image);

            // リストのアイテムに項目情報を追加
            Add(item);
        }

        /// <summary>
        /// 指定したインデックスの項目追加するメソッド．
        /// </summary>
        /// <param name="index">挿入する位置</param>
        /// <param name="item">項目を格納するデータ</param>
        public void Insert(int index, ListItem item)
        {
            // リストボックスの項目追加
            listBox1.Items.Insert(index, item);

            // 項目の調整処理メソッド
            AdjustSize(item);

            // 描画のメソッドを呼び出し
            Redraw();
        }

        /// <summary>
        /// 項目を削除するメソッド．
        /// </summary>
        /// <param name="index">インデックスの値</param>
        public void RemoveAt(int index)
        {
            // インデックスの位置の項目を削除
            listBox1.Items.RemoveAt(index);

            // 再描画の通知メソッドを呼び出す．
            Redraw();
        }

        /// <summary>
        /// 項目を削除するメソッド．(直接)
        /// </summary>
        /// <param name="item">削除する項目</param>
        public void Remove(ListItem item)
        {
            // インデックスの取得を行い．再描画の通知メソッドを呼び出す．
            RemoveAt(IndexOf(item));
        }

        /// <summary>
        /// 指定した項目が格納されているインデックスを返却する．
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(ListItem item)
        {
            // リストボックスが格納している項目の指定のアイテムのインデックスを返却する．
            return listBox1.Items.IndexOf(item);
        }

        /// <summary>
        /// 項目数を返却するメソッド．
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            // リストボックスの項目数を返却
            return listBox1.Items.Count;
        }

        /// <summary>
        /// 格納しているアイテム情報を取得するメソッド．
        /// </summary>
        /// <param name="index">インデックスの値</param>
        /// <returns></returns>
        public ListItem GetItem(int index)
        {
            // リストボックスの格納している項目数に引数の値が含まれていない場合は．
            if (index < 0 || index >= listBox1.Items.Count)
            {
                // 何も返却しない
                return null;
            }

            // リストボックスからを格納している項目を返却する．
            return (ListItem)listBox1.Items[index];
        }

        /// <summary>
        /// 選択しているアイテムの格納データを返却するメソッド．
        /// </summary>
        /// <returns></returns>
        public ListItem GetSelectedItem()
        {
            // リストボックスのアイテムを返却
            return (ListItem)listBox1.SelectedItem;
        }

        /// <summary>
        /// 選択しているアイテムのインデックス情報を返却するメソッド．
        /// </summary>
        /// <returns></returns>
        public int GetSelectedItemIndex()
        {
            // 選択しているアイテムの格納データを取得
            ListItem item = GetSelectedItem();

            // アイテムのデータがない場合は
            if (item == null)
            {
                // 無効な値(0より小さい値)を返却するのみ
                return -1;
            }

            // アイテムの位置情報を返却する
            return listBox1.Items.IndexOf(item);
        }

        /// <summary>
        /// 選択しているアイテムのテキスト情報を返却する．
        /// </summary>
        /// <returns></returns>
        public string GetSelectedItemText()
        {
            // 選択しているアイテムの格納データを取得
            ListItem item = GetSelectedItem();

            // アイテムのデータがない場合は
            if (item == null)
            {
                // 何も返却しない．
                return null;
            }

            // 選択しているアイテムのデータのテキストを返却する．
            return item.Text;
        }

        /// <summary>
        /// アイテムを選択状態に指定するメソッド(インデックスバーション)
        /// </summary>
        /// <param name="index"></param>
        public void SelectItem(int index)
        {
            // 指定したインデックスが範囲内の場合は
            if (index >= 0 && index < listBox1.Items.Count)
            {
                // 格納アイテムの指定した値を選択状態にする
                listBox1.SelectedItem = listBox1.Items[index];
            }
        }

        /// <summary>
        /// アイテムを選択状態に指定するメソッド(格納データ版)
        /// </summary>
        /// <param name="item"></param>
        public void SelectItem(ListItem item)
        {
            // 格納アイテムの指定した値を選択状態にする
            listBox1.SelectedItem = item;
        }

        /// <summary>
        /// アップデート状態にさせるメソッド．
        /// </summary>
        public void BeginUpdate()
        {
            // アップデートモードを許可する．
            stopUpdate = true;

            // リストの再描画を行わないため，
            listBox1.BeginUpdate();
        }

        /// <summary>
        /// アップデート状態を終了させるメソッド．
        /// </summary>
        public void EndUpdate()
        {
            // アップデートモードを終了する．
            stopUpdate = false;

            // リストの再描画を再開する．
            listBox1.EndUpdate();
        }

        /// <summary>
        /// ポップアップ用のスキャンをストップするメソッド．
        /// </summary>
        /// <param name="sender">センダー情報を格納</param>
        /// <param name="e">イベント情報を格納</param>
        private void popupMenu_ScanStop(object sender, EventArgs e)
        {
            // ポップアップメニュー用のイベント引数情報データを格納
            PopupMenuEventArgs pe = (PopupMenuEventArgs)e;

            // ポップアップを行っているモードかの有無を初期化
            // Cleared before the commands run, so next and previous candidate step the list.
            poppingUp = false;

            // イベント引数情報データ内に格納コマンド情報データがある場合は
            if (pe.Commands != null)
            {
                // コマンド情報を解析
                ParseCommands((XmlElement)pe.Commands, (Control)sender);
            }
        }

        /// <summary>
        /// コマンドを解析する
        /// </summary>
        /// <param name="commandNode"></param>
        /// <param name="sender"></param>
        protected void ParseCommands(XmlElement commandNode, Control sender)
        {
            // コマンド情報が格納されていない場合は
            if (commandNode == null)
            {
                // 処理を抜ける
                return;
            }
            // コマンド情報内の格納子供情報分処理を繰り返す．
            foreach (XmlNode childNode in commandNode.ChildNodes)
            {
                // 格納子供情報の名前情報を格納
                string name = childNode.Name;

                // 名前が内部コマンドの場合
                if (name == "LocalCommand")
                {
                    // 子供情報内の文字情報内が確定の場合
                    if (childNode.InnerText == decideStr)
                    {
                        // リストボックスのアイテムの選択状態にスキャンのインデックス値を格納
                        listBox1.SelectedIndex = scanIndex;

                        // スキャンの停止処理
                        StopScan();

                        // 次のコントロールへのフォーカス移動を行う．
                        MoveToNextControl();
                    }
                    // 子供情報内の文字情報内が次の確定の場合
                    else if (childNode.InnerText == nextDecideStr)
                    {
                        // 順方向に次の候補をスキャンする．
                        scanningOrder = 1;
                        // scanningOrder stays 1 afterwards, so later ScanNext calls and
                        // EnsureItem's scrolling also run forward.
                        ScanNext();
                    }
                    // 子供情報内の文字情報内が前の確定の場合
                    else if (childNode.InnerText == prevDecideStr)
                    {
                        // 逆方向に次の候補をスキャンする．
                        scanningOrder = -1;
                        // scanningOrder stays -1 afterwards, so later ScanNext calls keep moving
                        // backward until ScanDecide, PopupMenu or listBox1_DropDown sets it back
                        // to 1.
                        ScanNext();
                    }
                    // 子供情報内の文字情報内が戻るの場合
                    else if (childNode.InnerText == returnStr)
                    {
                        // スキャンの停止処理
                        StopScan();

                        // 次のコントロールへのフォーカス移動を行う．
                        MoveToNextControl();
                    }
                }
            }
        }

        /// <summary>
        /// 内部描画を再描画するメソッド．
        /// </summary>
        protected void Redraw()
        {
            // Between BeginUpdate and EndUpdate nothing is invalidated; otherwise both the combo
            // box and its drop-down list window are, the latter through the handle fetched fresh
            // from GetComboBoxInfo on each call.
            if (!this.stopUpdate)
            {
                // リストボックス内容を再描画
                listBox1.Invalidate();

                // リストボックスハンドルのアップデート処理
                this.updateListboxHandle();

                // 指定した矩形の描画領域を無効化し再描画する．
                ALMEVIKUtils.InvalidateRect(this.listboxHandle, System.IntPtr.Zero, 0);
            }
        }

        /// <summary>
        /// 項目をスキャン中か・の有無情報を取得するメソッド．
        /// </summary>
        /// <returns></returns>
        protected bool ScanStopping()
        {
            // スキャンのストップ中か否かをチェックして返却する．
            return scanIndex < 0;
        }

        /// <summary>
        /// スキャンストップ．
        /// </summary>
        protected void StopScan()
        {
            // スキャンのインデックス値を初期化する．
            scanIndex = -1;

            // リストボックスのサイズを元のサイズに戻す．
            listBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            // Closing the drop-down and restoring originalHeight undoes GrowHeight; originalHeight
            // is 0 unless Setup got a form. Mono keeps its dropped-down flag through the Simple
            // style set in listBox1_DropDown, and then has no list to close and throws.
            try { listBox1.DroppedDown = false; } catch (NullReferenceException) { }
            this.Height = originalHeight;

            // 格納アイテムがあり，未選択の場合は
            if (listBox1.Items.Count != 0 && listBox1.SelectedIndex == -1)
            {
                // 選択位置に先頭の項目を格納する．
                listBox1.SelectedIndex = 0;
            }

            // 内部描画を更新する．
            Redraw();
        }

        /// <summary>
        /// 次のフォーカス可能なコントロールに進むメソッド．
        /// </summary>
        protected void MoveToNextControl()
        {
            // スキャナー用コントローラが格納されている場合は
            if (apControl != null)
            {
                // コントロールフォーカスを進める．
                apControl.AdvanceControlFocus(form, this);
            }
        }

        /// <summary>
        /// 表示できる項目の有無を取得するメソッド．
        /// </summary>
        protected bool isVisible(int top, int index, int[] heights)
        {
            // 引数で渡された項目が先頭より前の場合
            if (index < top)
            {
                // 処理を抜ける．
                return false;
            }

            // Sums the heights from top through index inclusive, e.g. top 2 and index 4 with
            // 15-pixel rows gives 45, so index counts as visible only if the list's client area is
            // at least 45 pixels tall.
            int h = 0;

            // 先頭からインデックスまでの項目分処理を繰り返す．
            for (int i = top; i <= index; i++)
            {
                // 項目の高さを加算
                h += heights[i];
            }

            // クライアント領域の値
            ALMEVIKUtils.Win32RECT rect = new ALMEVIKUtils.Win32RECT();

            // リストボックスのハンドルアップデート処理
            this.updateListboxHandle();

            //指定したウィンドウのクライアント領域の寸法を取得
            ALMEVIKUtils.GetClientRect(listboxHandle, out rect);

            // 項目の高さの合計がクライアント領域の高さ以下の場合
            if (h <= rect.bottom - rect.top)
            {
                // trueを返却
                return true;
            }

            // falseを返却
            return false;
        }

        /// <summary>
        /// 最上部の行番号を取得，設定メソッド．
        /// </summary>
        protected int TopIndex
        {
            // Asks the native combo box for the index of its first visible list item.
            get
            {
                // 現在スクロール中の位置のデータ値を取得
                return ((IntPtr)ALMEVIKUtils.SendMessage(listBox1.Handle, CB_GETTOPINDEX, IntPtr.Zero, IntPtr.Zero)).ToInt32();
            }
            // Scrolls the list so the item at value is on top; EnsureItem passes values from 0 up
            // to scanIndex - 1.
            set
            {
                // 格納しているアイテムの指定した値を取得したサイズをスクロールする．
                ALMEVIKUtils.SendMessage(
                    listBox1.Handle,
                    CB_SETTOPINDEX,
                    new IntPtr(value), // wParam
                    IntPtr.Zero        // lParam
                );
            }
        }

        /// <summary>
        /// スキャン対象項目が表示されるようにスクロールするメソッド．
        /// </summary>
        protected void EnsureItem()
        {
            // スキャニングのインデックスの値が先頭か否かをチェックする．
            if (scanIndex == 0)
            {
                // 最上部の行番号に格納アイテムの位置の値を格納して処理を抜ける．
                TopIndex = 0;
                // Scanning is on the first item, including the forward wrap from the last item, so
                // the list is scrolled to the very top.
                return;
            }

            // スキャンの回り方が逆回りで
            // スキャンの回る位置が，一番上に表示している項目以前の場合は
            if (scanningOrder < 0 && (scanIndex <= TopIndex))
            {
                // 直近を表示するようにする．
                TopIndex = scanIndex - 1;
                // Moving backward onto or above the top row scrolls so the item before the scanned
                // one is on top, e.g. scanIndex 5 with top 6 or top 5 sets top 4, and the next
                // backward step is already shown.
                return;
            }

            // リストボックス内の項目のサイズを取得する整数型の変数の配列を初期化する．
            int[] heights = new int[listBox1.Items.Count];

            // リストアイテムの高さ分処理を繰り返す．
            for (int i = 0; i < listBox1.Items.Count; i++)
            {
                // 項目の高さを格納変数にセットしていく．
                heights[i] = listBox1.GetItemHeight(i);
            }

            // スキャンの回る方向が逆回す時
            if (scanningOrder < 0)
            {
                // 表示可能項目で，処理を抜ける．
                if (isVisible(TopIndex, scanIndex - 1, heights) && isVisible(TopIndex, scanIndex, heights))
                {
                    // Backward scan: the current scroll position is kept when both the scanned
                    // item and the one before it fit from the current top.
                    return;
                }

                // 最上部の行番号からリストボックス内の項目数分処理を繰り返す．
                for (int i = TopIndex; i < listBox1.Items.Count; i++)
                {
                    // 表示可能か
                    if (isVisible(i, scanIndex - 1, heights) && isVisible(i, scanIndex, heights))
                    {
                        // 最上部の行番号を指定した位置の値を格納する．
                        TopIndex = i;
                        // Searches downward from the current top for the first top row that shows
                        // both the scanned item and its predecessor.
                        return;
                    }
                }
                // No top row shows both items, so the scroll position is left unchanged.
                return;
            }

            // スキャン中のインデックス値に1加算した値を格納する．
            int next = scanIndex + 1;

            // 次の候補がリストボックス内の項目数以上の場合は
            if (next >= listBox1.Items.Count)
            {
                // リストボックス内の項目数から1減らした値を次の候補に格納する．
                next = listBox1.Items.Count - 1;
            }

            // 表示可能か
            if (isVisible(TopIndex, next, heights) && isVisible(TopIndex, scanIndex, heights))
            {
                // Forward scan: next is clamped to the last item, so at the end of the list both
                // checks reduce to the scanned item itself.
                return;
            }

            // リストボックス内の項目数分処理を繰り返す．
            for (int i = 0; i < listBox1.Items.Count; i++)
            {
                // 表示可能か
                if (isVisible(i, next, heights) && isVisible(i, scanIndex, heights))
                {
                    // 最上部の行番号にインデックス値を格納
                    TopIndex = i;
                    // Takes the first top row, counting from 0, that shows both the scanned item
                    // and the next one; e.g. 20-pixel rows, a 60-pixel list and scanIndex 7 fail
                    // for tops 0 to 5 and settle on top 6, showing items 6 to 8.
                    return;
                }
            }
        }

        /// <summary>
        /// ポップアップメニューを表示するメソッド．
        /// </summary>
        /// <param name="sender"></param>
        protected void PopupMenu(Control sender)
        {
            // ポップアップ中のフラグをオン
            poppingUp = true;

            // スキャン中の上から下を確認するように設定
            scanningOrder = 1;

            // ポップアップメニューを格納
            popupMenuControl.LoadMenu(popupMenuInfo);

            // ポップアップメニューを表示
            popupMenuControl.ShowLayout(sender);
        }

        /// <summary>
        /// 次の候補をスキャンするメソッド．
        /// </summary>
        public bool ScanNext()
        {
            // ポップアップ中のフラグが有効な場合は
            if (poppingUp)
            {
                // ポップアップメニューのスキャンをする調査メソッドを呼び出し
                return popupMenuControl.ScanNext();
            }

            // スキャン中が停止中の場合は
            if (ScanStopping())
            {
                // 次のコントロールにフォーカスを移動し処理を抜ける．
                MoveToNextControl();
                // Without an active list scan, each step only passes the scanner on to the next
                // registered control.
                return true;
            }

            // スキャン数がスキャン確定数以上の場合は
            if (scanCount >= ScanoutCount)
            {
                // スキャン確定か
                if (scanout)
                {
                    // スキャンの停止処理
                    StopScan();

                    // 次のコントロールへのフォーカス移動を行う．
                    MoveToNextControl();
                    // The scan gives up without selecting anything, e.g. with 3 items and
                    // ScanoutCount 2 the highlight goes 0,1,2,0,1,2 and the seventh call ends the
                    // scan, because the first step from the starting index counts as a wrap.
                    return true;
                }

                // スキャン数の初期化
                scanCount = 0;
            }

            // 最初のスキャンしている項目の有無情報を初期化
            firstScanItem = false;

            // スキャンのインデックスデータにスキャンの順番(スキャンの座標)を格納
            scanIndex += scanningOrder;

            // スキャンのインデックスがリストボックスの項目数以上の場合
            if (scanIndex >= listBox1.Items.Count)
            {
                // スキャンインデックスを初期化
                scanIndex = 0;

                // スキャン数を加算
                scanCount++;
            }

            // スキャンのインデックスが負の場合
            else if (scanIndex < 0)
            {
                // リストボックスの項目数1から引いた値を格納
                scanIndex = listBox1.Items.Count - 1;

                // スキャン数を加算
                scanCount++;
            }

            // スキャン対象項目が表示されるようにスクロールする．
            EnsureItem();

            // 内部描画を再描画する．
            Redraw();
            // Always true on this path; only the popup branch returns the popup menu's own result.
            return true;
        }

        /// <summary>
        /// 選択情報を確定するメソッド．
        /// </summary>
        public void ScanDecide()
        {
            // ポップアップ中のフラグが有効な場合は
            if (poppingUp)
            {
                // ポップアップメニューの選択情報確定調査メソッドを呼び出し
                popupMenuControl.ScanDecide();
                // While the popup is open, decide goes to the popup, and the list's own scan state
                // is left as it is.
                return;
            }

            // スキャン中が停止中の場合
            if (ScanStopping())
            {
                // 最初のスキャンしている項目の有無情報を初期化
                firstScanItem = true;

                // スキャンインデックスを初期化及びリストボックスの項目数1から引いた値を格納
                scanIndex = listBox1.Items.Count - 1;

                // スキャン数を初期化
                scanCount = 0;

                // 要素の一覧を表示する形式にする
                listBox1.DropDownStyle = ComboBoxStyle.Simple;

                // 表示行数分の高さに拡張する
                GrowHeight();

                // スキャン方向を順方向に設定する
                scanningOrder = 1;

                // 内部描画を再描画する．
                Redraw();
                // Starting at the last index makes the first ScanNext wrap onto item 0, counting
                // toward ScanoutCount, while firstScanItem keeps GetReadoutText silent until that
                // step; the next ScanDecide, with scanIndex now non-negative, opens the popup
                // menu.
                return;
            }

            // ポップアップメニュー処理
            PopupMenu(this);
        }

        /// <summary>
        /// スキャン中に，スキャン対象になったときの通知するメソッド．
        /// </summary>
        public void ScanGetFocus()
        {
            // スキャン対象になったときのイベントハンドラが登録されていれば
            if (GetScanFocus != null)
            {
                // スキャンの動作通知
                GetScanFocus(this, EventArgs.Empty);
            }

            // このコントロールを最前面に移動する．
            this.BringToFront();

            // フォーカスフラグを有効に設定
            fullControlSelected = true;

            // 内部描画を再描画する．
            Redraw();
        }

        /// <summary>
        /// スキャン中に，スキャン対象から外れたときの通知するメソッド．
        /// </summary>
        public void ScanLoseFocus()
        {
            // ポップアップ中のフラグが有効な場合は
            if (poppingUp)
            {
                // ポップアップ中のフラグを初期化
                poppingUp = false;

                //ポップアップメニューを非表示にします．
                popupMenuControl.Hide();
            }

            // フォーカスフラグを無効に設定
            fullControlSelected = false;

            // スキャンを停止する．
            StopScan();
        }

        /// <summary>
        /// スキャーン中に，ヘルプテキストを取得する通知を行うメソッド．
        /// </summary>
        public string GetHelpText()
        {
            // ポップアップ中のフラグが有効な場合は
            if (poppingUp)
            {
                // ポップアップメニュー内のヘルプテキストを返却する．
                return popupMenuControl.GetHelpText();
            }

            // スキャン中のインデックスの値がリストボックスの項目の範囲内の場合
            if (scanIndex >= 0 && scanIndex < listBox1.Items.Count)
            {
                // スキャンインデックスの格納してるアイテムのGetHelpText()メソッド(ヘルプテキストを)を返却する．
                return GetItem(scanIndex).GetHelpText();
            }

            // ヘルプテキストを返却する．
            return helpText;
        }

        /// <summary>
        /// スキャーン中に，語り手読み上げテキストを取得する通知を行うメソッド．
        /// </summary>
        public string GetReadoutText()
        {
            // ポップアップ中のフラグが有効な場合は
            if (poppingUp)
            {
                // ポップアップメニュー内の語り手読み上げテキストを返却する．
                return popupMenuControl.GetReadoutText();
            }

            // スキャン開始直後でない場合は
            if (scanIndex >= 0 && scanIndex < listBox1.Items.Count && !firstScanItem)
            {
                // スキャンインデックスの格納してるアイテムのGetReadoutText()メソッド(語り手読み上げテキストを)を返却する．
                return GetItem(scanIndex).GetReadoutText();
            }

            // 語り手読み上げテキストがない場合
            return null;
        }

        /// <summary>
        /// スキャーン中に，格納しているアイテム情報を取得する通知を行うメソッド
        /// </summary>
        public string GetShortText()
        {
            // ポップアップ中のフラグが有効な場合は
            if (poppingUp)
            {
                // ポップアップメニュー内のテキスト情報を返却する
                return popupMenuControl.GetShortText();
            }

            // スキャン中のインデックスの値がリストボックスの項目の範囲内の場合は
            if (scanIndex >= 0 && scanIndex < listBox1.Items.Count)
            {
                // スキャンインデックスの格納項目のGetShortText()メソッドがテキスト情報を返却
                return GetItem(scanIndex).GetShortText();
            }

            // null返却
            return null;
        }

        #region リストボックスオーナードローイベントハンドラ
        /// <summary>
        /// リストボックスを描画するイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元コントロール</param>
        /// <param name="e">描画イベントの情報</param>
        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // 描画するアイテムのインデックス情報を格納
            ListItem item = GetItem(e.Index);

            //　アイテムが格納されていない場合
            if (item == null)
            {
                // 空の場合用のブラシの色情報の変数を初期化
                Color back;

                // フォーカスが有効かつスキャン中か否かをチェック
                back = (fullControlSelected && ScanStopping()) ? scanningBackColor : backColor;

                // 背景色の情報を格納した色情報のブラシを生成する．
                Brush emptyBrush = new SolidBrush(back);

                // 描画領域を背景色で塗りつぶす．
                e.Graphics.FillRectangle(emptyBrush, e.Bounds);

                // ブラシのオブジェクトに格納してるブラシデータを破棄
                emptyBrush.Dispose();
                // An index with no item, such as -1, still has its whole rectangle painted, using
                // scanningBackColor only while the control has scan focus and no item is scanned.
                return;
            }

            // 背景色と文字色の変数を初期化
            Color itemBackColor, itemTextColor;

            // リストボックスのオープン状態の有無情報を確認しオープンをしていない場合は
            if (!listBox1.DroppedDown)
            {
                // フォーカス有効時はスキャン時の背景色を格納しない場合はベースの背景色を格納
                itemBackColor = (fullControlSelected) ? scanningBackColor : backColor;

                // フォーカス有効時はスキャン時のフォント色を格納しない場合はベースのフォント色を格納
                itemTextColor = (fullControlSelected) ? scanningTextColor : textColor;
            }
            // オープン中の場合
            else
            {
                // スキャン対象か否かに応じた背景色を格納
                itemBackColor = item.GetBackColor(e.Index == scanIndex || fullControlSelected && ScanStopping());

                // スキャン対象か否かに応じた文字色を格納
                itemTextColor = item.GetTextColor(e.Index == scanIndex || fullControlSelected && ScanStopping());
            }

            // 選択時の文字と背景のブラシの初期化
            Brush backBrush = new SolidBrush(itemBackColor);
            // When closed, the shown item uses the scanning colors whenever the control has scan
            // focus; when dropped down, an item is drawn as scanned if it is at scanIndex, or if
            // the control has focus and no item is scanned, and in selected colors if it is the
            // list's SelectedItem.
            Brush textBrush = new SolidBrush(itemTextColor);

            // アイテムに対してのテキストを描画するフォント設定の初期化
            Font font = item.TextFont;

            // アイテムに対してのテキストを描画するフォント設定が格納されていない場合は
            if (font == null)
            {
                // リストボックスのフォント情報を格納
                font = e.Font;
            }

            // 描画領域を背景色で塗りつぶす．
            e.Graphics.FillRectangle(backBrush, e.Bounds);

            // アイテムの画像プロパティがnullでない場合
            if (item.Image != null)
            {
                // 描画領域の左上に画像を描画する．
                e.Graphics.DrawImage(item.Image, new Point(e.Bounds.Left, e.Bounds.Top));
            }

            // アイテムのテキストプロパティがnullでない場合
            if (item.Text != null)
            {
                // 画像の幅だけずらした位置に文字列を描画する．
                e.Graphics.DrawString(item.Text, font, textBrush, e.Bounds.Left + item.Parent.imageWidth, e.Bounds.Top);
            }

            // ブラシのオブジェクトに格納してるブラシデータを破棄
            backBrush.Dispose();
            // Brushes are created on every draw call, so both are disposed here; the item's font
            // and image are not.
            textBrush.Dispose();
        }

        /// <summary>
        /// リストボックスの項目の高さを決定するイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox1_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // アイテムのインデックスを格納
            ListItem item = GetItem(e.Index);

            // アイテムの高さを取得して項目の高さに格納する．
            e.ItemHeight = item.GetItemHeight();
        }
        #endregion

        #region リストボックスイベントハンドラ
        /// <summary>
        /// リストボックスののアイテム選択状態が変更されたときに発生するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // リストボックスのサイズを元のサイズに戻す．
            listBox1.DropDownStyle = ComboBoxStyle.DropDownList;

            // Any selection change, including the one made by the decide command in ParseCommands,
            // collapses the list back to the original height and ends an active scan.
            this.Height = originalHeight;

            // 格納アイテムがあり，未選択の場合は
            if (listBox1.Items.Count != 0 && listBox1.SelectedIndex == -1)
            {
                // 選択位置に先頭の項目を格納する．
                listBox1.SelectedIndex = 0;
            }

            // スキャン中の場合
            if (!ScanStopping())
            {
                // スキャンの停止処理
                StopScan();
            }

            // 内部描画を再描画する．
            Redraw();

            // イベント呼び出し
            if (SelectedItemChanged != null)
            {
                // Raised after the scan has stopped and the control has redrawn, so handlers see
                // the collapsed control with the new selection.
                SelectedItemChanged(this, e);
            }
        }

        /// <summary>
        /// リストボックスのドロップダウンが表示される直前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox1_DropDown(object sender, EventArgs e)
        {
            // スキャナー用コントローラがあり，このコントロールがアクティブでない場合
            if (apControl != null && (apControl.GetActiveControl() != this))
            {
                // スキャナー用コントローラにスキャンフォーカスを要求する
                apControl.DemandScanFocus(form, this, false);

                // スキャンキー情報を初期化
                scanIndex = -1;

                // このコントロールを最前面に移動する．
                this.BringToFront();
            }

            // スキャンのインデックス値が0未満の場合は
            if (scanIndex < 0)
            {
                // スキャンのインデックス値初期化
                scanIndex = 0;

                // スキャンのインデックス値スキャン数をクリア
                scanCount = 0;

                // 回る方向にスキャン量を調整
                scanningOrder = 1;
            }

            // ドロップ可能な要素のリストのドロップリストの高さを調整
            listBox1.DropDownHeight = listBox1.Font.Height * dropDownLines;

            // 視線入力デバイスを使用していない場合
            if (apControl == null || apControl != null && !apControl.UseGazeInputDevice)
            {
                // 要素の一覧を表示する形式にする
                listBox1.DropDownStyle = ComboBoxStyle.Simple;

                // 表示行数分の高さに拡張する
                GrowHeight();
            }
            else
            {
                // 項目にスキャン中のフォーカスを
                ScanGetFocus();
            }

            // スキャン対象項目が表示されるようにスクロールする．
            EnsureItem();

            // 内部描画を再描画する．
            Redraw();
        }

        /// <summary>
        /// 表示する項目数を調整するメソッド．
        /// </summary>
        private void GrowHeight()
        {
            // フォントの高さと表示行数から計算した結果をコンボボックスの高さに代入
            this.Height = (int)(listBox1.Font.Height * (dropDownLines + 1.5));
        }
        #endregion

        /// <summary>
        /// スキャンボタンを離したときに行う処理
        /// </summary>
        public void ScanReleaseButton()
        {
        }

        /// <summary>
        /// スキャン確定数
        /// </summary>
        public int ScanoutCount
        {
            // Number of wraps ScanNext allows before it stops the scan, when Scanout is true.
            get
            {
                return scanoutCount;
            }

            set
            {
                // Values outside 1 to 1000 are ignored and the previous count stays, e.g. setting
                // 0 leaves the default of 2.
                if (0 < value && 1000 >= value)
                {
                    scanoutCount = value;
                }
            }
        }

        /// <summary>
        /// スキャンで決定可能かどうか
        /// </summary>
        public bool Scanout
        {
            // Whether ScanNext may end the scan on its own after ScanoutCount wraps.
            get
            {
                return this.scanout;
            }

            set
            {
                // false makes ScanNext reset scanCount and keep cycling, so the list scan then
                // ends only through the popup commands, a selection change or ScanLoseFocus.
                scanout = value;
            }
        }


        #region デストラクタオーバーライド
        /// <summary>
        /// デストラクタのオーバーライド．
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // コンポーネントを保有している場合は
            if (disposing && (components != null))
            {
                // コンポーネントの設定を破棄する．
                components.Dispose();
            }

            // ベースクラスのデストラクタを呼び出し
            base.Dispose(disposing);

            // ポップアップメニューコントロールがnullでない場合は
            if (popupMenuControl != null)
            {
                // ポップアップメニューの設定を破棄する．
                popupMenuControl.Dispose();
                // Nulled after disposal so a later Dispose call skips it.
                popupMenuControl = null;
            }
        }
        #endregion

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(150, 20);
            this.listBox1.TabIndex = 0;
            this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBox1_MeasureItem);
            this.listBox1.DropDown += new System.EventHandler(this.listBox1_DropDown);
            // 
            // ALMEVIKComboBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listBox1);
            this.Name = "ALMEVIKComboBox";
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// A ComboBox despite its name; every item, selection, drop-down and drawing operation in
        /// this class goes through it.
        /// </summary>
        private System.Windows.Forms.ComboBox listBox1;
        #endregion

        /// <summary>
        /// Explicit IKEDControl member that reports the control's ordinary Visible state to the
        /// scanner.
        /// </summary>
        bool IKEDControl.Visible
        {
            get
            {
                return this.Visible;
            }
        }

        /// <summary>
        /// トレースを出力して，バグ確認して調査を行うための変数
        /// </summary>
        static private DenUtil.CustomTrace m_Trace = new DenUtil.CustomTrace();

        /// <summary>
        /// 例えばイメージの間隔調整などを調整するために使用する定数．
        /// </summary>
        protected static int imageMargin = 10;

        /// <summary>
        /// 確定に割り当てるコマンド用文字列情報．
        /// </summary>
        public static string decideStr = "確定";
        /// <summary>
        /// 次の候補を確定に割り当てるコマンド用文字列情報．
        /// </summary>
        public static string nextDecideStr = "次候補";
        /// <summary>
        /// 前の候補を確定に割り当てるコマンド用文字列情報．
        /// </summary>
        public static string prevDecideStr = "前候補";
        /// <summary>
        /// 戻るに割り当てるコマンド用文字列情報．
        /// </summary>
        public static string returnStr = "戻る";

        /// <summary>
        /// Settable flag backed by canFocus, which starts as true.
        /// </summary>
        public bool CanFocus { get => canFocus; set => canFocus = value; }
    }
}
