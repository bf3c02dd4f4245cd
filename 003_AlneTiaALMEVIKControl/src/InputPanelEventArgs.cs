/*
 * Event argument that carries a single integer size for input panel events.
 */
using System;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// 入力パネルのイベント引数
    /// </summary>
    public class InputPanelEventArgs : EventArgs
    {
        public int size;

        public InputPanelEventArgs(int size)
        {
            this.size = size;
        }
    }
}
