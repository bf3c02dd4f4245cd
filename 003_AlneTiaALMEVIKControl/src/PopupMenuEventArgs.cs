/*
 * Carries a popup menu's result: the sending control, a menu name and an XML element of commands.
 * ALMEVIKComboBox's ScanEnd handler casts its event arguments to this type and runs Commands
 * through ParseCommands when they are not null.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using AlneTia.DenUtil;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// ポップアップメニュー通知で使用するイベント
    /// </summary>
    public class PopupMenuEventArgs : EventArgs
    {
        /// <summary>
        /// メニュー名
        /// </summary>
        protected string menuname;

        /// <summary>
        /// 通知元のコントロール
        /// </summary>
        protected object sender;

        /// <summary>
        /// 外部コマンド
        /// </summary>
        protected XmlElement commands;

        /// <summary>
        /// PopupMenuEventArgsのコンストラクタ
        /// </summary>
        public PopupMenuEventArgs(object sender, string menuname, XmlElement commands)
        {
            this.menuname = menuname;
            
            // Commands may be null, and the combo box then runs no commands and only clears its
            // popup state.
            this.commands = commands;
            this.sender = sender;
        }

        /// <summary>
        /// 外部コマンド
        /// </summary>
        public XmlElement Commands
        {
            get { return commands; }
        }

        /// <summary>
        /// 通知元のコントロール
        /// </summary>
        public object Sender
        {
            get { return sender; }
        }
    }
}
