using System;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// ボタンパネル通知で使用するイベント
    /// </summary>
    public class ButtonPanelEventArgs : EventArgs
    {
        /// <summary>
        /// コマンド
        /// </summary>
        protected string command;

        /// <summary>
        /// 通知元のコントロール
        /// </summary>
        protected object sender;

        /// <summary>
        /// ButtonPanelEventArgsのコンストラクタ
        /// </summary>
        /// <param name="sender">通知元のコントロール</param>
        /// <param name="command">コマンド文字列</param>
        public ButtonPanelEventArgs(object sender, string command)
        {
            // The command text is stored as given; receivers compare it as a string.
            this.command = command;
            // Sender is held so handlers can tell which panel sent the command.
            this.sender = sender;
        }

        /// <summary>
        /// コマンド
        /// </summary>
        public string Command
        {
            // May be null if constructed that way.
            get { return command; }
        }

        /// <summary>
        /// 通知元のコントロール
        /// </summary>
        public object Sender
        {
            // Returned as object; callers cast to the control type they expect.
            get { return sender; }
        }
    }
}
