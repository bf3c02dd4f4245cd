/*
 * Loads the remote-control form's settings when constructed and exposes them as properties. The
 * constructor first makes sure TTRemoteControlData.xml in the data folder parses, and restores it
 * from a backup or the setup default when it doesn't. It then does the same for the local setting
 * file in the XML folder and keeps that document in ApplicationSetting. ReadConfigFileSetting
 * fills the fields: it calls ImportAPSettings for application-wide values and reads fonts and
 * colours from either a separate system file or the same document. UpdateConfigFile writes the
 * current InitLastMenu back into the kept document and saves it to ConfigFilePath, and
 * GetDenMainModulePath is a static lookup of the main program's path in another setting file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DALROVEL {
    /// <summary>
    /// Most properties are plain field wrappers filled by the constructor; their setters change
    /// only memory, and InitLastMenu is the only value written back to disk, by UpdateConfigFile.
    /// </summary>
    public class ConfigInfo {
        /// <summary>
        /// ConfigFilePath プロパティ
        /// </summary>
        private readonly string _configFilePath;
        /// <summary>
        /// Set once in the constructor to the local setting file path and used by UpdateConfigFile
        /// as the save target, even if ApplicationSetting is later replaced.
        /// </summary>
        public string ConfigFilePath { get { return _configFilePath; } }

        /// <summary>
        /// リモコン用のXMLファイル（記事タイトル）設定用プロパティ
        /// </summary>
        public string TTRcDataXmlName
        {
            get { return _TTRcDataXmlName; }
        }
        /// <summary>
        /// Filled from OtherSettings/TTRcDataXml by ImportAPSettings; stays null when OtherSettings
        /// is absent.
        /// </summary>
        private string _TTRcDataXmlName;

        /// <summary>
        /// リモコンCNFファイル（担当部署表示名称）設定用プロパティ
        /// </summary>        
        public string RcManagerCnfName
        {
            get { return _RcManagerCnfName; }
        }
        /// <summary>
        /// Filled from OtherSettings/RcManagerCnf by ImportAPSettings; stays null when
        /// OtherSettings is absent.
        /// </summary>
        private string _RcManagerCnfName;

        /// <summary>
        /// ユーザコントロールエリア
        /// </summary>
        public Rectangle UserCtrlArea
        {
            get { return _userCtrlArea; }
            set { _userCtrlArea = value; }
        }
        /// <summary>
        /// Not read from any file here; stays Rectangle.Empty until a caller sets it.
        /// </summary>
        private Rectangle _userCtrlArea = Rectangle.Empty;

        /// <summary>
        /// RCUtilitiesクラス取得用プロパティ
        /// </summary>
        public RCUtilities Utils
        {
            get { return _utils; }
            set { _utils = value; }
        }
        /// <summary>
        /// Static, so every ConfigInfo instance reads and writes the same RCUtilities object
        /// through the instance property.
        /// </summary>
        private static RCUtilities _utils;

        //再起動時の自動コマンド送信間隔
        /// <summary>
        /// 再起動時の自動コマンド送信間隔
        /// </summary>
        /// <value>再起動時の自動コマンド送信間隔</value>
        	public int DefaultRepeatInterval { 
        		 get { return defaultRepeatInterval; } 
        	}
        /// <summary>
        /// Starts at RemoteControlCommand.DefaultRepeatInterval and is replaced only when the
        /// setting file has a DefaultRepeatInterval element, after which ImportAPSettings clamps it
        /// into the command's minimum to maximum range.
        /// </summary>
        private int defaultRepeatInterval = RemoteControlCommand.DefaultRepeatInterval;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConfigInfo() {
            string funcName = "RCUSRAP:ConfigInfo:ConfigInfo()";

            AlneTia.DenUtil.CustomTrace ctrace = new DenUtil.CustomTrace();

            RCUtilities.OutStartFuncTrace(funcName);

            bool checkOk = true;
            // One XmlDocument is reused: the first Load only validates TTRemoteControlData.xml,
            // and the second Load replaces its whole content with the local setting file, which is
            // the document that is kept.
            XmlDocument xDoc = new XmlDocument();

            // TTRemoteControlDataのXMLデータのCHECK
            string xmlPath = Path.Combine(ALMEVIKUtils.DenNoSinDatFolder, "TTRemoteControlData.xml");
            try {
                xDoc.Load(xmlPath);
            } catch (Exception e) when (e is XmlException || e is FileNotFoundException) {
                checkOk = false;
                ctrace.TraceOut("ConfigInfo() : TTRemoteControlData.XMLのCHECKで例外が発生しました。 ",
                                AlneTia.DenUtil.CustomTraceCategory.Exception);
            }
            // Only a file that does not parse or does not exist leads here; the .bak file in the
            // data folder is preferred and the setup default in the program folder is used only
            // when no .bak exists.
            if (!checkOk) {
                //ディフォルト設定ファイルがセットアップされているかも知れないのでそのファイルをコピーして作成する。
                string bakPath = Path.Combine(ALMEVIKUtils.DenNoSinDatFolder, "TTRemoteControlData.bak");
                if (!File.Exists(bakPath)) {
                    bakPath = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, @"DEFAULT\TTRemoteControlData.def");
                }
                string newPath = Path.Combine(ALMEVIKUtils.DenNoSinDatFolder, "TTRemoteControlData.xml");
                // Overwrites the broken or missing file. This step is outside any try, so if
                // neither the .bak nor the setup default exists, File.Copy throws and the
                // exception leaves the constructor. The copied file is not parsed again here.
                File.Copy(bakPath, newPath, true);

                ctrace.TraceOut("TTRemoteControlData.XMLを作成しました。",
                                AlneTia.DenUtil.CustomTraceCategory.Exception);
            } else {
                //バックアップファイルの作成
                string bakPath = Path.Combine(ALMEVIKUtils.DenNoSinDatFolder, "TTRemoteControlData.bak");
                // The backup is refreshed only after a successful parse, so the .bak holds the
                // last copy that loaded, and that is what the repair branch restores.
                File.Copy(xmlPath, bakPath, true);
            }

            // 自データの解析
            checkOk = true;
            // ConfigFilePath is recorded before loading, so it is set even when the file has to be
            // recreated from a backup.
            string iFileName = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder, Properties.Settings.Default.LocalSettingFile);
            _configFilePath = iFileName;

            try {
                xDoc.Load(iFileName);
            } catch (Exception e) when (e is XmlException || e is FileNotFoundException) {
                checkOk = false;
                ctrace.TraceOut("ConfigInfo() : DALROVEL.XMLのLOADで例外が発生しました。 ", AlneTia.DenUtil.CustomTraceCategory.Exception);
            }
            // Same repair-and-backup scheme as above, using bakDALROVEL.XML and
            // DEFAULT\_DALROVEL.XML instead.
            if (!checkOk) {
                //ディフォルト設定ファイルがセットアップされているかも知れないのでそのファイルをコピーして作成する。
                string bakPath = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder, "bakDALROVEL.XML");
                if (!File.Exists(bakPath)) {
                    bakPath = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, @"DEFAULT\_DALROVEL.XML");
                }
                string newPath = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder, Properties.Settings.Default.LocalSettingFile);
                File.Copy(bakPath, newPath, true);
                // This reload is outside the try, so if the restored copy is also missing or
                // malformed, the exception propagates out of the constructor.
                xDoc.Load(iFileName);            //作成したファイルを再度Load
                               
                ctrace.TraceOut("DALROVEL.XMLを再度、読み込みました。",
                                AlneTia.DenUtil.CustomTraceCategory.Exception);
            } else {
                //バックアップファイルの作成
                string bakPath = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder, "bakDALROVEL.XML");
                File.Copy(iFileName, bakPath, true);
            }
            // Kept so that UpdateConfigFile can edit and save this same document later.
            _applicationSetting = xDoc;

            try {
                ReadConfigFileSetting(xDoc);
                // The end trace is written only when reading finished without an exception
                // reaching this block; ReadConfigFileSetting and ImportAPSettings already catch
                // their own errors.
                RCUtilities.OutEndFuncTrace(funcName);
            } catch (Exception ex) {
                RCUtilities.ExceptionHandler(ex, funcName, true);
            }
        }

        #region ConfigSettings
        /// <summary>
        /// AP共通設定を取込む
        /// </summary>
        /// <param name="doc">コンフィグファイル</param>
        private void ImportAPSettings(XmlDocument doc) {
            string funcName = "RCUSRAP:ConfigInfo:ImportAPSettigs()";

            try {
                XmlNode appProSetNode;
                StringBuilder appProperties = new StringBuilder();

                // ApplicationSetting/ApplicationProperties
                appProperties.Append("ApplicationSetting/");
                appProperties.Append("ApplicationProperties");
                // Path ApplicationSetting/ApplicationProperties; when the node is missing, all
                // three values keep their previous contents.
                appProSetNode = doc.SelectSingleNode(appProperties.ToString());

                if (appProSetNode != null) {
                    XmlElement textNode;
                    XmlNode otherSettings = appProSetNode.SelectSingleNode("OtherSettings");
                    if (otherSettings != null) {
                        //リモコン用のXMLファイル（記事タイトル）
                        textNode = (XmlElement)otherSettings.SelectSingleNode("TTRcDataXml");
                        // Both elements are read without a null check, so OtherSettings must
                        // contain them. Otherwise the exception goes to the catch below, and
                        // DefaultRepeatInterval is not read.
                        _TTRcDataXmlName = textNode.InnerText;

                        // リモコンCNFファイル（担当部署表示名称）
                        textNode = (XmlElement)otherSettings.SelectSingleNode("RcManagerCnf");
                        _RcManagerCnfName = textNode.InnerText;
                    }

                    // 再起動時の自動コマンド送信間隔
                    textNode = (XmlElement)appProSetNode.SelectSingleNode("DefaultRepeatInterval");
                    if (textNode != null) {
                        // On text like "abc" or an empty element, TryParse sets the field to 0, so
                        // an unreadable value ends up at MinimumRepeatInterval after the first
                        // clamp.
                        int.TryParse( textNode.InnerText, out defaultRepeatInterval);
                        // 不正値 25未満の場合は 25
                        if (RemoteControlCommand.MinimumRepeatInterval > defaultRepeatInterval) {
                            defaultRepeatInterval = RemoteControlCommand.MinimumRepeatInterval;
                        }
                        // 不正値 60秒を超える場合は 60秒
                        if (RemoteControlCommand.MaximumRepeatInterval < defaultRepeatInterval) {
                            defaultRepeatInterval = RemoteControlCommand.MaximumRepeatInterval;
                        }
                    }
                }
            } catch (Exception ex) {
                RCUtilities.ExceptionHandler(ex, funcName, true);
            }
        }

        /// <summary>
        /// FormRect プロパティ
        /// </summary>
        public Rectangle FormRect {
            get { return _formRect; }
            set { _formRect = value; }
        }

        /// <summary>
        /// FormTitle プロパティ
        /// </summary>
        public string FormTitle {
            get { return _formTitle; }
            set { _formTitle = value; }
        }

        /// <summary>
        /// FormFont1 プロパティ
        /// </summary>
        public Font FormFont1 {
            get { return _formFont1; }
            set { _formFont1 = value; }
        }

        /// <summary>
        /// FormFont2 プロパティ
        /// </summary>
        public Font FormFont2 {
            get { return _formFont2; }
            set { _formFont2 = value; }
        }

        /// <summary>
        /// ColorBackground プロパティ
        /// </summary>
        public Color ColorBackground {
            get { return _colorBackground; }
            set { _colorBackground = value; }
        }

        /// <summary>
        /// ColorForeground プロパティ
        /// </summary>
        public Color ColorForeground {
            get { return _colorForeground; }
            set { _colorForeground = value; }
        }

        /// <summary>
        /// MenuLabelSize プロパティ
        /// </summary>
        public Rectangle MenuLabelSize {
            get { return _menuLabelSize; }
            set { _menuLabelSize = value; }
        }

        /// <summary>
        /// MainMenuPanelRect プロパティ。メニューパネルの矩形
        /// </summary>
        public Rectangle MainMenuPanelRect {
            get { return _mainMenuPanelRect; }
            set { _mainMenuPanelRect = value; }
        }

        /// <summary>
        /// MainControlPanelRect プロパティ
        /// コントロールパネルの矩形。
        /// 幅、高さ、x座標、y座標、
        /// </summary>
        public Rectangle MainControlPanelRect {
            get { return _mainControlPanelRect; }
            set { _mainControlPanelRect = value; }
        }

        /// <summary>
        /// IsInitLastMenu プロパティ
        /// true:ディフォルトメニューを最後に更新したメニュー、false:ディフォルトメニューを特定メニュー。
        /// </summary>
        public bool IsInitLastMenu {
            get { return _IsInitLastMenu; }
        }

        /// <summary>
        /// InitLastMenu プロパティ
        /// 最後に更新したメニューのコントロール名。
        /// </summary>
        public string InitLastMenu {
            get { return _InitLastMenu; }
            set { _InitLastMenu = value; }
        }

        /// <summary>
        /// StaticMenu プロパティ
        /// ディフォルトメニューの指定
        /// </summary>
        public string StaticMenu {
            get { return _staticMenu; }
            set { _staticMenu = value; }
        }

        /// <summary>
        /// MsgBoxTimeOut プロパティ
        /// MessageBoxのタイムアウト
        /// </summary>
        public int MsgBoxTimeOut {
            get { return _msgBoxTimeOut; }
            set { _msgBoxTimeOut = value; }
        }

        /// <summary>
        /// ParentForm プロパティ
        /// </summary>
        static Form _parentForm = null;
        public Form ParentForm {
            get { return _parentForm; }
            set { _parentForm = value; }
        }

        /// <summary>
        /// ApplicationSetting プロパティ
        /// </summary>
        public XmlDocument ApplicationSetting {
            get { return _applicationSetting; }
            set { _applicationSetting = value; }
        }
        private XmlDocument _applicationSetting;

        /// <summary>
        /// Formの設定
        /// </summary>
        /// <param name="doc">コンフィグファイル</param>
        private void ReadConfigFileSetting(XmlDocument doc) {
            string funcName = "RCUSRAP:ConfigInfo:ReadConfigFileSetting()";

            try {
                // With no document, every field keeps its default.
                if (doc == null) {
                    return;
                }

                // Application-wide values are read first, and always from doc rather than from the
                // appearance document below.
                ImportAPSettings(doc);

                // Configファイルの読み込み
                XmlDocument appearanceDoc = new XmlDocument();
                // SystemSettingPath may name a separate file that holds the appearance defaults.
                // Only fonts and colours are taken from it; the Forms section below is always read
                // from doc.
                XmlNode node = doc.SelectSingleNode("ApplicationSetting/ApplicationProperties/SystemSettingPath");
                if (node != null) {
                    string path = node.InnerText;
                    if (File.Exists(path)) {
                        // If the system file exists but is malformed, the load exception goes to
                        // the catch, and the rest of this method is skipped.
                        appearanceDoc.Load(path);
                    } else {
                        //Systemのファイルが見つからなかったので、自分自身のXMLを使用
                        appearanceDoc = doc;
                    }
                } else {
                    //Systemのファイル指定がないので、自分自身のXMLを使用
                    appearanceDoc = doc;
                }

                // 2012/12/03 DEN200番対応 ->
                XmlNode formFontNode = appearanceDoc.SelectSingleNode("ApplicationSetting/AppearanceDefaults/Static/TextFont");
                if (formFontNode != null) {
                    _formFont1 = ALMEVIKUtils.getFont(formFontNode.InnerText, 1.0, null);
                    // FormFont2 is set to the same Font object as FormFont1, so both properties
                    // refer to one instance until a setter replaces one of them.
                    _formFont2 = _formFont1;
                }
                XmlNode textColorNode = appearanceDoc.SelectSingleNode("ApplicationSetting/AppearanceDefaults/Static/TextColor");
                if (textColorNode != null) {
                    // Color.FromName takes a colour name such as "Black". An unknown name gives a
                    // colour that is not a known colour and whose components are all zero.
                    _colorForeground = Color.FromName(textColorNode.InnerText);
                }
                XmlNode backColorNode = appearanceDoc.SelectSingleNode("ApplicationSetting/AppearanceDefaults/Static/BackColor");
                if (backColorNode != null) {
                    _colorBackground = Color.FromName(backColorNode.InnerText);
                }
                // 2012/12/03 DEN200番対応 <-

                // Form情報の読み込み
                StringBuilder strBuilder = new StringBuilder();
                // ApplicationSetting/Forms/Form[@Name='RCForm']/SpecialSetting
                strBuilder.Append("ApplicationSetting/");
                strBuilder.Append("Forms/");
                strBuilder.Append("Form[@Name='RCForm']/");
                strBuilder.Append("SpecialSetting");
                // Form[@Name='RCForm'] selects the Form element whose Name attribute is RCForm;
                // without it, none of the form settings below are changed.
                XmlNode specialSetting = doc.SelectSingleNode(strBuilder.ToString());
                if (specialSetting != null) {
                    node = specialSetting.SelectSingleNode("Title");
                    if (node != null) {
                        _formTitle = node.InnerText;
                    } else {
                        _formTitle = string.Empty;
                    }

                    node = specialSetting.SelectSingleNode("ControlPanelSize");
                    if (node != null) {
                        string strTemp;
                        strTemp = node.InnerText;
                        if (strTemp.Length > 0) {
                            // The text is Width,Height,X,Y in that order: "640,480,10,20" gives
                            // Width 640, Height 480, X 10, Y 20. Any other number of parts leaves
                            // the rectangle unchanged. A non-numeric part makes Int32.Parse throw,
                            // which ends reading at this setting.
                            string[] strSize = strTemp.Split(new char[] { ',' });
                            if (strSize.Length == 4) {
                                _mainControlPanelRect.Width = Int32.Parse(strSize[0]);
                                _mainControlPanelRect.Height = Int32.Parse(strSize[1]);
                                _mainControlPanelRect.X = Int32.Parse(strSize[2]);
                                _mainControlPanelRect.Y = Int32.Parse(strSize[3]);
                            }
                        }
                    } else {
                        _formRect = Rectangle.Empty;
                    }

                    node = specialSetting.SelectSingleNode("MenuNameLabel");
                    if (node != null) {
                        string strTemp;
                        strTemp = node.InnerText;
                        if (strTemp.Length > 0) {
                            // Same Width,Height,X,Y layout and failure behaviour as
                            // ControlPanelSize.
                            string[] strSize = strTemp.Split(new char[] { ',' });
                            if (strSize.Length == 4) {
                                _menuLabelSize.Width = Int32.Parse(strSize[0]);
                                _menuLabelSize.Height = Int32.Parse(strSize[1]);
                                _menuLabelSize.X = Int32.Parse(strSize[2]);
                                _menuLabelSize.Y = Int32.Parse(strSize[3]);
                            }
                        }
                    } else {
                        _menuLabelSize = Rectangle.Empty;
                    }

                    node = specialSetting.SelectSingleNode("IsInitLastMenu");
                    if (node != null) {
                        string strTemp;
                        strTemp = node.InnerText;
                        if (strTemp.Length > 0) {
                            // Only the exact texts "static" and "latest" are recognised; any other
                            // non-empty text keeps the current value.
                            if (strTemp == "static") {
                                _IsInitLastMenu = false;
                            } else if (strTemp == "latest") {
                                _IsInitLastMenu = true;
                            }
                        }
                    } else {
                        _IsInitLastMenu = false;
                    }

                    node = specialSetting.SelectSingleNode("InitialMenuCtrl");
                    if (node != null) {
                        string strTemp;
                        strTemp = node.InnerText;
                        if (strTemp.Length > 0) {
                            // An empty element keeps the previous value, while a missing element
                            // clears it to an empty string.
                            _InitLastMenu = strTemp;
                        }
                    } else {
                        _InitLastMenu = string.Empty;
                    }

                    node = specialSetting.SelectSingleNode("StaticMenuCtrl");
                    if (node != null) {
                        string strTemp;
                        strTemp = node.InnerText;
                        if (strTemp.Length > 0) {
                            _staticMenu = strTemp;
                        }
                    } else {
                        // Used only when the element is missing; an empty element keeps whatever
                        // was set before.
                        _staticMenu = "almevikButtonPanelMain";
                    }

                    node = specialSetting.SelectSingleNode("MessageBoxTimeOut");
                    if (node != null) {
                        string strTemp;
                        strTemp = node.InnerText;
                        // Non-numeric text sets the timeout to 0; a missing element leaves the
                        // field unchanged.
                        Int32.TryParse(strTemp, out _msgBoxTimeOut);
                    }
                }
            } catch (Exception ex) {
                RCUtilities.ExceptionHandler(ex, funcName, true);
            }
        }

        /// <summary>
        /// 設定ファイル(DALROVEL.xml)を更新する（初期メニュー名の変更）
        /// </summary>
        public void UpdateConfigFile() {
            string funcName = "RCUSRAP:ConfigInfo:UpdateConfigFile()";

            try {
                RCUtilities.OutStartFuncTrace(funcName);

                // Saves to the path recorded by the constructor, whatever document
                // ApplicationSetting currently holds.
                string fileName = _configFilePath;
                if (String.IsNullOrEmpty(fileName)) {
                    return;
                }

                XmlDocument doc = _applicationSetting;
                if (doc == null) {
                    return;
                }

                // Form情報の読み込み
                StringBuilder strBuilder = new StringBuilder();
                // ApplicationSetting/Forms/Form[@Name='RCForm']/SpecialSetting
                strBuilder.Append("ApplicationSetting/");
                strBuilder.Append("Forms/");
                strBuilder.Append("Form[@Name='RCForm']/");
                strBuilder.Append("SpecialSetting");
                XmlNode specialSettingNode = doc.SelectSingleNode(strBuilder.ToString());
                if (specialSettingNode != null) {
                    // An existing InitialMenuCtrl is replaced by a new element that holds
                    // InitLastMenu as text; if there is none, the new element is appended at the
                    // end of SpecialSetting.
                    XmlNode oldNode = specialSettingNode.SelectSingleNode("InitialMenuCtrl");
                    XmlNode newNode = doc.CreateElement("InitialMenuCtrl");
                    XmlNode node = doc.CreateTextNode(_InitLastMenu);
                    newNode.AppendChild(node);
                    if (newNode != null && oldNode != null) {
                        specialSettingNode.ReplaceChild(newNode, oldNode);
                    } else if(newNode != null && oldNode == null) {
                        specialSettingNode.AppendChild(newNode);
                    }
                }

                // The document is saved even when SpecialSetting is missing, in which case the
                // in-memory document is written unchanged.
                doc.Save(fileName);

                RCUtilities.OutEndFuncTrace(funcName);
            } catch (Exception ex) {
                RCUtilities.ExceptionHandler(ex, funcName, true);
            }
        }

        #endregion

        private int _msgBoxTimeOut;
        private Rectangle _formRect;
        private string _formTitle;
        private Font _formFont1;
        private Font _formFont2;
        private Color _colorBackground;
        private Color _colorForeground;
        private Rectangle _menuLabelSize;       //メニュー名称ラベルのサイズ
        private Rectangle _mainMenuPanelRect;   //メインメニューパネルの矩形 
        private Rectangle _mainControlPanelRect;    //メインコントロールパネルの矩形     
        private bool _IsInitLastMenu;               //ディフォルトメニューを最後に更新したメニューにする。
        private string _InitLastMenu;               //ディフォルトメニュー名
        private string _staticMenu;                 //ディフォルトメニュー名

        /// <summary>
        /// Reads the main program's file name from SettingFile, which is a different file from
        /// LocalSettingFile, and combines it with the program folder. Path.Combine returns the
        /// setting value itself when that value is an absolute path.
        /// </summary>
        public static string GetDenMainModulePath() {
            string settingPath = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder, Properties.Settings.Default.SettingFile);
            //設定ファイルを読む
            XmlDocument doc = new XmlDocument();
            // Load is outside the try, so a missing or malformed setting file throws its own
            // exception to the caller.
            doc.Load(settingPath);

            string retPath;
            try {
                XmlNode node = doc.SelectSingleNode("ApplicationSetting/ApplicationProperties/SystemProgramName");
                // A missing SystemProgramName element makes node null, and the InnerText access
                // then throws NullReferenceException, which the catch turns into an
                // ApplicationException naming the setting file.
                retPath = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, node.InnerText);
                if (!File.Exists(retPath)) {
                    string msg = String.Format("“{0}”が見つかりません。", retPath);
                    // This FileNotFoundException is not caught by the NullReferenceException
                    // handler, so it reaches the caller with the full path in its message.
                    throw new FileNotFoundException(msg);
                }
            } catch (NullReferenceException) {
                string msg = String.Format("“{0}”に設定が記述されていません。", settingPath);
                throw new ApplicationException(msg);
            }
            return retPath;
        }

    }
}
