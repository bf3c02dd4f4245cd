using System;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// リピートコマンド通知で使用するイベント
    /// </summary>
    public class RepeatEventArgs : EventArgs
    {
        /// <summary>
        /// Tells receivers why a repeat event was sent.
        /// </summary>
        public enum RepeatCallType
        {
            /// <summary>
            /// Default is 0, so omitting the argument keeps callers' existing behaviour.
            /// </summary>
            Default = 0,
            /// <summary>
            /// Marks a repeat raised because scanning stopped.
            /// </summary>
            StopScan = 1,
            /// <summary>
            /// Marks a repeat reported while the pointer moves over a button; receivers ignore it.
            /// </summary>
            MouseMove = 2
        }

        /// <summary>
        /// リピート開始(true)か停止(false)か
        /// </summary>
        protected bool repeatstart;

        /// <summary>
        /// 繰り返し動作するコマンド
        /// </summary>
        protected string repeatcommand;

        /// <summary>
        /// 通知元のコントロール
        /// </summary>
        protected object sender;

        /// <summary>
        /// Set only through the constructor; it is Default when the caller omits it.
        /// </summary>
        protected RepeatCallType callType;

        /// <summary>
        /// RepeatEventArgsのコンストラクタ
        /// </summary>
        /// <param name="sender">通知元のコントロール</param>
        /// <param name="repeatstart">リピート開始(true)か停止(false)か</param>
        /// <param name="repeatcommand">繰り返し動作するコマンド文字列</param>
        public RepeatEventArgs(object sender, bool repeatstart, string repeatcommand, RepeatCallType callType = RepeatCallType.Default)
        {
            // true starts the repeat and false stops it, for the same command.
            this.repeatstart = repeatstart;
            // A stop event should carry the same command as its start event so the receiver can
            // match them.
            this.repeatcommand = repeatcommand;
            // Kept as object so that any control can raise the event.
            this.sender = sender;
            // The optional parameter lets older calls compile unchanged and get Default.
            this.callType = callType;
        }

        /// <summary>
        /// リピートを開始するかどうか
        /// </summary>
        /// <value>繰り返し動作開始のときtrue、停止のときfalse</value>
        public bool RepeatStart
        {
            // Read-only; a separate event is needed to stop a repeat.
            get { return repeatstart; }
        }

        /// <summary>
        /// 繰り返し動作するコマンド
        /// </summary>
        public string RepeatCommand
        {
            // May be null; no check is made.
            get { return repeatcommand; }
        }

        /// <summary>
        /// Eventを送ったコントロール
        /// </summary>
        public object Sender
        {
            // Returned as object.
            get { return sender; }
        }

        /// <summary>
        /// Read-only view of why the event was raised.
        /// </summary>
        public RepeatCallType CallType
        {
            // Default unless the sender passed StopScan.
            get { return callType; }
        }

    }
}
