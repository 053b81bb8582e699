using System;
using System.Runtime.InteropServices;

namespace TelnoTia
{
    /// <summary>
    /// The add-in's side of the WM_COPYDATA link to King. Every text starts with COPYDATAGUID and a
    /// comma; the command travels in dwData and in wParam.
    /// </summary>
    public class MsgHelper
    {
        public const int WM_COPYDATA = 0x4A;
        private const string KingWindowTitle = "King";

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// True when King's window exists and answers the ping with PONG.
        /// </summary>
        public bool kingActief()
        {
            int window = FindWindow(null, KingWindowTitle);
            return window != 0 && sendCopyDataMessage(AddinModule.olcPing, "", window) == AddinModule.PONG;
        }

        /// <summary>
        /// Sends the command to the given window, or to King's own window when window is 0, and
        /// returns SendMessage's result (0 when there is no such window).
        /// </summary>
        public int sendCopyDataMessage(int command, string data, int window)
        {
            if (window == 0)
                window = FindWindow(null, KingWindowTitle);
            COPYDATASTRUCT cds = new COPYDATASTRUCT();
            cds.dwData = (IntPtr)command;
            cds.lpData = AddinModule.COPYDATAGUID + "," + data;
            cds.cbData = cds.lpData.Length + 1;
            return SendMessage(window, WM_COPYDATA, command, ref cds);
        }
    }
}
