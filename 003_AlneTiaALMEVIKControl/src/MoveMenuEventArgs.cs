using System;
using System.Windows.Forms;
using AlneTia.DenUtil;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// メニュー切替え通知で使用するイベント
    /// </summary>
    public class MoveMenuEventArgs : EventArgs
    {
        /// <summary>
        /// メニュー名
        /// </summary>
        protected string menuname;

        /// <summary>
        /// 表示されているメニュー名
        /// </summary>
        protected string displayname;

        /// <summary>
        /// 呼び出し元のメニュー名
        /// </summary>
        protected string parentname;

        /// <summary>
        /// 通知元のコントロール
        /// </summary>
        protected object sender;

        /// <summary>
        /// MoveMenuEventArgsのコンストラクタ
        /// </summary>
        public MoveMenuEventArgs(object sender, string menuname, string displayname, string parentname)
        {
            // Fields are set only here; the class exposes them read-only.
            this.menuname = menuname;
            // The display name is kept apart from MenuName so that a menu may show a different
            // label.
            this.displayname = displayname;
            // May be null for a top-level menu; no check is made.
            this.parentname = parentname;
            // Kept as object so that any control type can raise the event.
            this.sender = sender;
        }

        /// <summary>
        /// メニュー名
        /// </summary>
        public string MenuName
        {
            // Returned as given to the constructor; may be null.
            get { return menuname; }
        }

        /// <summary>
        /// 表示されているメニュー名
        /// </summary>
        public string DisplayName
        {
            // Returned unchanged; may differ from MenuName.
            get { return displayname; }
        }

        /// <summary>
        /// 呼び出し元のメニュー名
        /// </summary>
        public string ParentName
        {
            // Null when the menu has no parent.
            get { return parentname; }
        }

        /// <summary>
        /// 通知元のコントロール
        /// </summary>
        public object Sender
        {
            // This mirrors the sender argument of the handler, held in the args.
            get { return sender; }
        }
    }
}
