/*
 * Reads button menus from the application settings XML, holds them as MenuItem objects with lists
 * of ButtonItem, and writes them back out as XML elements. MenuManager is one shared instance, and
 * its static Config must be assigned before any lookup. GetMenuItem queries that document for a
 * Button-type Menu node and hands its outer XML to MenuItem.MenuXmlParser, which passes each Item
 * child to ButtonItem.XmlParser. The ToXmlData methods on MenuItem and ButtonItem rebuild the same
 * Menu/Item shape that the parsers read. The lookup, parse, list and serialization methods wrap
 * their work in try/catch, pass exceptions to RCUtilities.ExceptionHandler and, if that call
 * returns, fall back to null or an empty string; RemoteControlCommand only carries repeat-interval
 * constants.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using System.Windows.Forms;

using AlneTia.DenUtil;

namespace AlneTia.DorbeRex.DALROVEL
{
    /// <summary>
    /// リモートコントロールコマンドクラスです、アプリ独自のコマンドを運用する場合、必要に応じて変更、追加できます。
    /// </summary>
	class RemoteControlCommand
	{
        /// <summary>
        /// リモコン誤操作防止の為、リピート送信を行う場合の最小押下時間
        /// </summary>
        public const int MinimumRepeatInterval = 25;

        /// <summary>
        /// リモコン誤操作防止の為、リピート送信を行う場合の最大押下時間
        /// </summary>
        public const int MaximumRepeatInterval = 60000;

        /// <summary>
        /// デフォルトのリピート送信の押下時間
        /// </summary>
        public const int DefaultRepeatInterval = 1200;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        private RemoteControlCommand()
        {
        }

	}

	/// <summary>
    /// 表示要素管理クラス
    /// </summary>
	public class MenuManager
	{
        /// <summary>
        /// メニューマネージャー クラスです。
        /// </summary>
        private static readonly MenuManager _instance = new MenuManager();

        /// <summary>
        /// メニュー情報
        /// </summary>
        private MenuItem _currentMenuItem;

        /// <summary>
        /// 設定情報
        /// </summary>
        private static ConfigInfo _config = null;


        /// <summary>
        /// メニューマネージャーのインスタンスを取得します。
        /// </summary>
        /// <value>メニューマネージャーのインスタンス</value>
        public static MenuManager Instance
        {
            get
            {
                // The static readonly field creates the single instance before first use, and the
                // constructor is private, so every caller shares this object and its current menu.
                return _instance;
            }
        }

        /// <summary>
        /// Configファイルを設定します
        /// </summary>
        /// <value>Configファイル</value>
        public static ConfigInfo Config
        {
            set
            {
                // The setting holder is a static field shared by all callers and has no getter. It
                // must be assigned before GetMenuItem or GetInitMenuFromCtrlName run; otherwise
                // reading ApplicationSetting throws on null and the exception goes to the handler.
                _config = value;
            }
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        private MenuManager()
        {
        }

        /// <summary>
        /// メニューの情報を取得します。
        /// </summary>
        /// <param name="menuName">メニューキー</param>
        /// <returns>メニュー情報</returns>
        public MenuItem GetMenuItem(string menuName)
        {
            // This label is handed to RCUtilities.ExceptionHandler so that the catch block can
            // report which method failed; the other methods use the same pattern.
            string strMethodName = "RCUSRAP:MenuManager:GetMenuItem()";

            try
            {
                //---------------------------------
                // 設定ファイルを読み込み
                //---------------------------------

                XmlDocument docConfig = _config.ApplicationSetting;

                //---------------------------------
                // メニュー情報を取得
                //---------------------------------
                StringBuilder strXpath = new StringBuilder();
                // The name is spliced between single quotes, so for menuName "Main" the path is
                // ApplicationSetting/Menus/Menu[@Name='Main'][@Type='Button']. A name that holds a
                // single quote makes the expression invalid, and the resulting exception is
                // caught.
                strXpath.Append("ApplicationSetting/");
                strXpath.Append("Menus/");
                strXpath.Append("Menu[@Name='");
                strXpath.Append(menuName);
                strXpath.Append("'][@Type='Button']");

                // SelectSingleNode returns only the first match in document order, so when two
                // Button menus share a name, the later one is never read.
                XmlNode node = docConfig.SelectSingleNode(strXpath.ToString());

                // The node's OuterXml, including the Menu root element, is re-parsed as a document
                // of its own by MenuXmlParser. A missing node falls through to the null return.
                if (node != null)
                {
                    //---------------------------------
                    // メニューの解析処理へ
                    //---------------------------------
                    return MenuItem.MenuXmlParser(menuName, node.OuterXml);
                }
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            // Null means there was no matching Button menu, or an exception occurred that the
            // handler did not rethrow.
            return null;
        }


        /// <summary>
        /// 現在のメニュー情報を指定して設定を行います。
        /// </summary>
        /// <param name="menuName">メニューキー</param>
        public void SetCurrentMenu(string menuName)
        {
            string strMethodName = "RCUSRAP:MenuManager:SetCurrentMenu()";

            try
            {
                //---------------------------------
                // 指定されたメニュー情報を取得
                //---------------------------------
                MenuItem item = GetMenuItem(menuName);

                // When the lookup yields null, the menu that was current before stays current
                // instead of being cleared.
                if (item != null)
                {
                    _currentMenuItem = item;
                }

            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }
        }

        /// <summary>
        /// 対象制御名から初期表示メニューを取得する
        /// </summary>
        /// <param name="controlName">制御名</param>
        /// <returns>初期表示メニュー</returns>
        public string GetInitMenuFromCtrlName(string controlName)
        {
            string strMethodName = "RCUSRAP:MenuManager:GetInitMenuFromCtrlName()";

            try
            {
                //---------------------------------
                // 設定ファイルを読み込み
                //---------------------------------

                XmlDocument docConfig = _config.ApplicationSetting;

                //---------------------------------
                // 初期表示メニューを取得
                //---------------------------------
                StringBuilder strXpath = new StringBuilder();
                // For controlName "PanelA" this builds
                // ApplicationSetting/Forms/Form[@Name='RCForm']/Controls/ButtonPanel[@Name='PanelA']/Settings/Properties/InitialMenu.
                // The form name is fixed, so only panels under RCForm are searched.
                strXpath.Append("ApplicationSetting/");
                strXpath.Append("Forms/");
                strXpath.Append("Form[@Name='RCForm']/");
                strXpath.Append("Controls/");
                strXpath.Append("ButtonPanel[@Name='");
                strXpath.Append(controlName);
                strXpath.Append("']/");
                strXpath.Append("Settings/");
                strXpath.Append("Properties/");
                strXpath.Append("InitialMenu");

                XmlNode node = docConfig.SelectSingleNode(strXpath.ToString());

                if (node != null)
                {
                    // InnerText joins all descendant text, and the value is returned untrimmed,
                    // exactly as written in the element.
                    return node.InnerText;
                }

            }
            catch (Exception ex)
            {

                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            //初期表示対象メニューが設定できない場合
            return string.Empty;
        }
	}

	/// <summary>
    /// メニュー情報クラスです
    /// </summary>
	public class MenuItem
	{
        /// <summary>
        /// メニュー情報
        /// </summary>
        private string _name;

        /// <summary>
        /// ボタン情報リスト
        /// </summary>
        private List<ButtonItem> _buttonList;


        /// <summary>
        /// メニュー情報
        /// </summary>
        public string Name
        {
            // 文字列であること
            get
            {
                return _name;
            }
            set
            {
                // No check is made on the assigned value; ToXmlData later writes whatever is
                // stored here as the Name attribute.
                _name = value;
            }
        }


        /// <summary>
        /// ボタン情報リスト
        /// </summary>
        public List<ButtonItem> ButtonList
        {
            get
            {
                return _buttonList;
            }
            set
            {
                // The setter replaces the list reference itself. AutoRegistMenuItem and
                // SearchButtonItem then work on the new list, and a null list makes them throw
                // into the handler.
                _buttonList = value;
            }
        }

        /// <summary>
        /// トレースクラス
        /// </summary>
        /// <remarks>トレースをするためのクラスを定義して使用します</remarks>
        public CustomTrace m_Trace = new CustomTrace();



        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="list">ボタン情報リスト</param>
        /// <param name="menuName">メニュー名</param>
        public MenuItem(List<ButtonItem> list, string menuName)
        {
            // The list is stored by reference, not copied, so inserts and removals made later by
            // AutoRegistMenuItem are visible to whoever passed the list in.
            _buttonList = list;
            _name = menuName;
        }

        /// <summary>
        /// メニューXMLの解析を行います。
        /// </summary>
        /// <param name="menuName">メニュー名</param>
        /// <param name="xml">メニューのXML</param>
        /// <returns>メニュー情報</returns>
        public static MenuItem MenuXmlParser(string menuName, string xml)
        {
            string strMethodName = "RCUSRAP:MenuItem:MenuXmlParser()";

            try
            {
                // A fresh document is built from the string, so the parsed result keeps no link to
                // the configuration document it came from.
                XmlDocument doc = new XmlDocument();

                // メニューのxmlをロードします
                doc.LoadXml(xml);

                List<ButtonItem> listButton = new List<ButtonItem>();

                // すべてのitemを解析します
                XmlNodeList items = doc.SelectNodes("Menu/Item");

                // The document root is the Menu element itself, so Menu/Item selects only its
                // direct Item children; deeper nested items are not visited.
                foreach (XmlElement element in items)
                {
                    // Each button receives the menu name, which becomes its FamilyMenuName. Items
                    // that fail to parse come back null and are dropped, so the list can be
                    // shorter than the number of Item elements.
                    ButtonItem item = ButtonItem.XmlParser(menuName, element.OuterXml);

                    if (item != null)
                    {
                        listButton.Add(item);
                    }
                }

                // A menu with no Item children still yields a MenuItem with an empty list, not
                // null.
                return new MenuItem(listButton, menuName);
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            return null;
        }

        /// <summary>
        /// メニュー情報をXmlデータに変換します
        /// </summary>
        /// <param name="doc">XMLデータ</param>
        /// <returns>Xmlデータ</returns>
        public XmlElement ToXmlData(XmlDocument doc)
        {
            string strMethodName = "RCUSRAP:MenuItem:ToXmlData()";

            try
            {
                // A null document raises an exception that the catch block reports, after which
                // null is returned.
                if (doc == null)
                {
                    throw new Exception();
                }


                // The element is created by doc but not inserted into it, so the caller must
                // append it. Name and Type="Button" are the attributes that GetMenuItem filters
                // on, so the output can be found again by that query.
                XmlElement element = doc.CreateElement("Menu");

                element.SetAttribute("Name", _name);
                element.SetAttribute("Type", "Button");

                if (_buttonList != null)
                {
                    // すべてのボタン情報を挿入
                    foreach (ButtonItem item in _buttonList)
                    {
                        // Null entries are skipped, and so are buttons whose own serialization
                        // fails; the rest of the menu is still written.
                        if (item != null)
                        {
                            XmlElement buttonElement = item.ToXmlData(doc);

                            if (buttonElement != null)
                            {
                                element.AppendChild(buttonElement);
                            }
                        }
                    }
                }

                return element;
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            return null;
        }

        /// <summary>
        ///  ボタン情報を挿入します。
        /// </summary>
        /// <param name="button ">ボタン情報</param>
        /// <returns>上限を超えて削除されたボタン情報</returns>
        public ButtonItem AutoRegistMenuItem(ButtonItem button)
        {
            string strMethodName = "RCUSRAP:MenuItem:AutoRegistMenuItem()";

            ButtonItem removedItem = null;

            try
            {
                // Returning null here gives the same result as a duplicate or as a successful
                // insert without overflow, so callers cannot tell these cases apart by the return
                // value.
                if (button == null)
                {
                    return null;
                }

                // 重複チェック
                for (int i = 0; i < _buttonList.Count; i++)
                {
                    // The == operator is reference equality for this class, so only the very same
                    // ButtonItem object counts as a duplicate. A new object with identical texts
                    // and commands is inserted again.
                    if (button == _buttonList[i])
                    {
                        m_Trace.TraceOut(string.Format(Properties.Resources.strInfoMMDuplication,button.DisplayText), CustomTraceCategory.Warning);
                        return null;
                    }
                }

                // 情報履歴を挿入
                m_Trace.TraceOut(string.Format(Properties.Resources.strInfoMMRegist,button.DisplayText), CustomTraceCategory.Info);

                // Inserts at index 5 rather than the front, so the first five entries stay in
                // place; a list with fewer than five items gets the button at its end.
                _buttonList.Insert(Math.Min(5, _buttonList.Count), button);

                // The list is capped at 25 entries, and a 26th entry is cut at index 25, the last
                // position. For a list of 25, the new button goes to index 5, the item that was at
                // index 24 slides to index 25, and it is removed and returned. Only one entry is
                // removed per call, so a list that already held more than 25 stays above the cap.
                if (25 < _buttonList.Count)
                {
                    removedItem = _buttonList[25];
                    _buttonList.RemoveAt(25);
                    
                    m_Trace.TraceOut(string.Format(Properties.Resources.strInfoMMOver, button.DisplayText), CustomTraceCategory.Info);
                }

                // The result is null when nothing overflowed; otherwise it is the item that was
                // evicted from the end.
                return removedItem;
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            return null;
        }

        /// <summary>
        /// 指定したコマンドを表示情報から検索する
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns>該当するボタン表示情報</returns>
        public ButtonItem SearchButtonItem(string command)
        {
            string strMethodName = "RCUSRAP:MenuItem:SearchButtonItem()";

            try
            {
                // A linear scan returns the first button whose LocalCommand equals command by
                // ordinal string comparison, so with several matches the earliest in list order
                // wins. Buttons parsed without a LocalCommand hold an empty string, so searching
                // for an empty string returns the first of them.
                foreach (ButtonItem item in _buttonList)
                {
                    // A null entry in the list throws here, which ends the search through the
                    // catch block.
                    if (item.LocalCommand == command)
                    {
                        return item;
                    }
                }
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            // Null covers both the case of no match and the case of a failed search.
            return null;
        }
    }


    /// <summary>
    /// ボタン情報クラス
    /// </summary>
    public class ButtonItem
    {
        /// <summary>
        /// ボタン情報（メニュー）
        /// </summary>
        private string _familyMenuName;

        /// <summary>
        /// ボタン情報（表示文字）
        /// </summary>
        private string _displayText;

        /// <summary>
        /// ボタン情報（ヘルプ文字)
        /// </summary>
        private string _helpText;

        /// <summary>
        /// ボタン情報（読み上げ文字）
        /// </summary>
        private string _readoutText;

        /// <summary>
        /// ボタン情報（システムコマンド）
        /// </summary>
        private string _systemCommand;

        /// <summary>
        /// ボタン情報（ローカルコマンド）
        /// </summary>
        private string _localCommand;

        /// <summary>
        /// ボタン情報（移動メニュー）
        /// </summary>
        private string _moveMenu;


        /// <summary>
        /// ボタン情報（メニュー）
        /// </summary>
        public string FamilyMenuName
        {
            get
            {
                return _familyMenuName;
            }

            set
            {
                _familyMenuName = value;
            }
        }


        /// <summary>
        /// ボタン情報（表示文字）
        /// </summary>
        public string DisplayText
        {
            get
            {
                return _displayText;
            }

            set
            {
                _displayText = value;
            }
        }

        /// <summary>
        /// ボタン情報（ヘルプ文字）
        /// </summary>
        public string HelpText
        {
            get
            {
                return _helpText;
            }

            set
            {
                _helpText = value;
            }
        }


        /// <summary>
        /// ボタン情報（読み上げ文字）
        /// </summary>
        public string ReadoutText
        {
            get
            {
                return _readoutText;
            }

            set
            {
                _readoutText = value;
            }
        }

        /// <summary>
        /// ボタン情報（システムコマンド）
        /// </summary>
        public string SystemCommand
        {
            get
            {
                return _systemCommand;
            }

            set
            {
                _systemCommand = value;
            }
        }

        /// <summary>
        /// ボタン情報（ローカルコマンド）
        /// </summary>
        public string LocalCommand
        {
            get
            {
                return _localCommand;
            }

            set
            {
                _localCommand = value;
            }
        }

        /// <summary>
        /// ボタン情報（移動メニュー）
        /// </summary>
        public string MoveMenu
        {
            get
            {
                return _moveMenu;
            }

            set
            {
                _moveMenu = value;
            }
        }


        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public ButtonItem()
        {
        }


        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="familyMenuName">メニュー名</param>
        /// <param name="displayText">表示文字</param>     
        /// <param name="helpText">ヘルプ文字</param>
        /// <param name="readoutText">読み上げ文字</param>
        /// <param name="systemCommand">システムコマンド</param>
        /// <param name="localCommand">ローカルコマンド</param>
        /// <param name="moveMenu">移動メニュー</param>
        public ButtonItem(string familyMenuName, string displayText, string helpText, 
            string readoutText, string systemCommand, string localCommand, string moveMenu)
        {
            string strMethodName = "RCUSRAP:ButtonItem:ButtonItem()";

            try
            {
                // The values are stored unchecked. A null is allowed, and ToXmlData then leaves
                // out the matching text or command element.
                _familyMenuName = familyMenuName;
                _displayText = displayText;
                _helpText = helpText;
                _readoutText = readoutText;
                _systemCommand = systemCommand;
                _localCommand = localCommand;
                _moveMenu = moveMenu;
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }
        }


        /// <summary>
        /// XMLの解析を行います。
        /// </summary>
        /// <param name="menuName">メニュー名</param>
        /// <param name="xml">XML</param>
        /// <returns>ボタン情報</returns>
        public static ButtonItem XmlParser(string menuName, string xml)
        {
            string strMethodName = "RCUSRAP:ButtonItem:XmlParser()";

            try
            {
                string strDisplayText;
                string strHelpText;
                string strReadoutText;
                string strSystemCommand;
                string strLocalCommand;
                string strMoveMenu;

                //---------------------------------
                // アプリケーション設定からメニュー情報を取得する
                //--------------------------------- 
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                // The string must have Item as its root element. The display, help and readout
                // texts sit under Item/Button/Settings/Properties, while the commands sit under
                // Item/Commands.
                string strXPath = "Item/Button/Settings/Properties/";

                // ToXmlData writes two Settings children, Type 1 and Type 2. SelectSingleNode
                // takes the first match in document order, so when both copies contain the
                // element, the Type 1 value is read back.
                XmlElement element = (XmlElement)doc.SelectSingleNode(strXPath + "Text");

                if (element != null)
                {
                    strDisplayText = element.InnerText;
                }
                else
                {
                    // Each missing element becomes string.Empty rather than null, so a parsed
                    // button never holds null texts or commands.
                    strDisplayText = string.Empty;
                }

                element = (XmlElement)doc.SelectSingleNode(strXPath + "HelpText");
                if (element != null)
                {
                    strHelpText = element.InnerText;
                }
                else
                {
                    strHelpText = string.Empty;
                }

                element = (XmlElement)doc.SelectSingleNode(strXPath + "ReadoutText");
                if (element != null)
                {
                    strReadoutText = element.InnerText;
                }
                else
                {
                    strReadoutText = string.Empty;
                }

                element = (XmlElement)doc.SelectSingleNode("Item/Commands/SystemCommand");
                if (element != null)
                {
                    strSystemCommand = element.InnerText;
                }
                else
                {
                    strSystemCommand = string.Empty;
                }

                element = (XmlElement)doc.SelectSingleNode("Item/Commands/LocalCommand");
                if (element != null)
                {
                    strLocalCommand = element.InnerText;
                }
                else
                {
                    strLocalCommand = string.Empty;
                }

                element = (XmlElement)doc.SelectSingleNode("Item/Commands/MoveMenu");
                if (element != null)
                {
                    strMoveMenu = element.InnerText;
                }
                else
                {
                    strMoveMenu = string.Empty;
                }

                // FamilyMenuName comes from the menu name argument, not from anything in the XML.
                return new ButtonItem(menuName,
                                    strDisplayText, 
                                    strHelpText,
                                    strReadoutText,
                                    strSystemCommand,
                                    strLocalCommand,
                                    strMoveMenu);
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            return null;
        }

        /// <summary>
        /// Xmlデータを作成します。
        /// </summary>
        /// <param name="doc">XMLデータ</param>
        /// <returns>ButtonItemのXMLデータ</returns>
        public XmlElement ToXmlData(XmlDocument doc)
        {
            string strMethodName = "RCUSRAP:ButtonItem:ToXmlData()";

            try
            {
                // Text fields are written only when they are not null. An empty string still
                // produces an empty element, so texts parsed as empty round-trip as empty
                // elements.
                XmlElement propertiesElement = doc.CreateElement("Properties");

                if (_displayText != null)
                {
                    XmlElement displayTextElement = doc.CreateElement("Text");
                    XmlText displayTextData = doc.CreateTextNode(_displayText);
                    displayTextElement.AppendChild(displayTextData);
                    propertiesElement.AppendChild(displayTextElement);
                }

                if (_helpText != null)
                {
                    XmlElement helpTextElement = doc.CreateElement("HelpText");
                    XmlText helpTextData = doc.CreateTextNode(_helpText);
                    helpTextElement.AppendChild(helpTextData);
                    propertiesElement.AppendChild(helpTextElement);
                }

                if (_readoutText != null)
                {
                    XmlElement readoutTextElement = doc.CreateElement("ReadoutText");
                    XmlText readoutTextData = doc.CreateTextNode(_readoutText);
                    readoutTextElement.AppendChild(readoutTextData);
                    propertiesElement.AppendChild(readoutTextElement);
                }


                XmlElement settingElement1 = doc.CreateElement("Settings");
                settingElement1.AppendChild(propertiesElement);

                // Clone copies the Settings element together with its Properties subtree. The Type
                // attributes are set after cloning, so each copy gets its own value, giving two
                // identical Settings elements that differ only in Type.
                XmlElement settingElement2 = (XmlElement)settingElement1.Clone();
                settingElement1.SetAttribute("Type", "1");
                settingElement2.SetAttribute("Type", "2");

                XmlElement buttonElement = doc.CreateElement("Button");
                buttonElement.AppendChild(settingElement1);
                buttonElement.AppendChild(settingElement2);

                XmlElement commandsElement = doc.CreateElement("Commands");

                // Commands use IsNullOrEmpty rather than the null test used for the texts, so an
                // empty command is left out entirely. XmlParser reads a missing command back as
                // empty, so the round trip keeps the value.
                if (!string.IsNullOrEmpty(_systemCommand))
                {
                    XmlElement systemCommandElement = doc.CreateElement("SystemCommand");
                    XmlText systemCommandData = doc.CreateTextNode(_systemCommand);
                    systemCommandElement.AppendChild(systemCommandData);
                    commandsElement.AppendChild(systemCommandElement);
                }

                if (!string.IsNullOrEmpty(_localCommand))
                {
                    XmlElement localCommandElement = doc.CreateElement("LocalCommand");
                    XmlText localCommandData = doc.CreateTextNode(_localCommand);
                    localCommandElement.AppendChild(localCommandData);
                    commandsElement.AppendChild(localCommandElement);
                }

                if (!string.IsNullOrEmpty(_moveMenu))
                {
                    XmlElement moveMenuElement = doc.CreateElement("MoveMenu");
                    XmlText moveMenuData = doc.CreateTextNode(_moveMenu);
                    moveMenuElement.AppendChild(moveMenuData);
                    commandsElement.AppendChild(moveMenuElement);
                }


                XmlElement targetElement = doc.CreateElement("Item");

                if (buttonElement.HasChildNodes)
                {
                    targetElement.AppendChild(buttonElement);
                }

                // Commands is appended only when at least one command was written, so a button
                // with no commands yields an Item that holds only Button.
                if (commandsElement.HasChildNodes)
                {
                    targetElement.AppendChild(commandsElement);
                }

                // The Item is created by doc but left unattached. MenuItem.ToXmlData appends it
                // under its Menu element, giving the Menu/Item shape that MenuXmlParser reads.
                return targetElement;
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, strMethodName, true);
            }

            // A null doc throws on the first CreateElement call and lands in the catch block, so
            // null is returned if the handler does not rethrow.
            return null;
        }

    } // END of Class
}
