/*
 * Brings the window with the given handle to the front through user32 calls: a minimised window is
 * first asked to restore, and then it is made the foreground window.
 */
using System;
using System.Runtime.InteropServices;

namespace AlneTia.DorbeRex.DALROVEL
{
    public class LegacyTool
    {
        //定数
        private const int SW_RESTORE = 9;

        //API宣言
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// ShowWindowAsync only posts the request to the window's thread, so the restore may still
        /// be pending when SetForegroundWindow runs.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// 指定したウィンドウハンドルのウィンドウをアクティブにする
        /// </summary>
        /// <param name="hWnd">アクティブにするウィンドウのハンドル</param>
        public static void SetActivateWindow(IntPtr hWnd)
        {
            //最小化されているかどうか調べる
            if (IsIconic(hWnd))
            {
                //元のサイズに戻す
                ShowWindowAsync(hWnd, SW_RESTORE);
            }

            //ウィンドウをアクティブにする
            SetForegroundWindow(hWnd);
        }

    }
}
