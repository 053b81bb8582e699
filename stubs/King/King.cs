// Stand-in for the King program: while running it registers King's window with the user32 stand-in,
// keeps and prints every message it gets, answers olcPing (118) with PONG (7179) and any other command
// with 1. It writes King's install keys that the add-in reads, and sends King's commands to the
// add-in's receiver window by calling its window procedure with WM_COPYDATA, as SendMessage does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Stubs.King
{
    public class KingMessage
    {
        public int Command;
        public string Text;
    }

    public class King
    {
        public const string WindowTitle = "King";
        public const string Guid = "9613F876-C037-4B55-B10B-6B9E72714AD1";
        const int WM_COPYDATA = 0x4A;
        const string Quadrant = @"SOFTWARE\Quadrant\";

        [StructLayout(LayoutKind.Sequential)]
        struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)] public string lpData;
        }

        delegate int WndProc(int hwnd, uint msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll")] static extern int RegisterWindow(string cls, string title, WndProc proc);
        [DllImport("user32.dll")] static extern void UnregisterWindow(int hwnd);

        public readonly List<KingMessage> Received = new List<KingMessage>();
        readonly Action<string> print;
        readonly WndProc proc;
        int hwnd;

        public King(Action<string> print)
        {
            this.print = print;
            proc = Receive;
        }

        public void Start()
        {
            if (hwnd == 0)
                hwnd = RegisterWindow("TKing", WindowTitle, proc);
        }

        public void Stop()
        {
            UnregisterWindow(hwnd);
            hwnd = 0;
        }

        int Receive(int window, uint msg, int wParam, IntPtr lParam)
        {
            if (msg != WM_COPYDATA)
                return 0;
            var data = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            var message = new KingMessage { Command = (int)data.dwData, Text = data.lpData };
            Received.Add(message);
            print("King got " + message.Command + ": " + message.Text.Replace("\r\n", "\\r\\n").Replace("\n", "\\n"));
            return message.Command == 118 ? 7179 : 1;
        }

        /// <summary>King's install keys: Lastver under the package, Build and ApplicationDataPath under that version.</summary>
        public static void InstallKing(string package, string version, string build, string dataPath)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Quadrant + package))
                key.SetValue("Lastver", version);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Quadrant + package + "\\" + version))
            {
                key.SetValue("Build", build);
                key.SetValue("ApplicationDataPath", dataPath);
            }
        }

        /// <summary>The add-in's install keys, as King's setup writes them.</summary>
        public static void InstallAddin(string build, string belongsTo, int test, int showProblemFolders)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Quadrant + "TelnoTia"))
            {
                key.SetValue("Build", build);
                key.SetValue("BehoortBij", belongsTo);
                key.SetValue("Test", test);
                key.SetValue("ToonProbleemFolders", showProblemFolders);
            }
        }

        /// <summary>Sends a King command: the text starts with the GUID.</summary>
        public int SendCommand(int command, string args)
        {
            return Send(command, command, Guid + "," + args);
        }

        /// <summary>WM_COPYDATA to the window titled TelnoTiaAddinReceiver; 0 when there is none.</summary>
        public int Send(int wParam, int command, string text)
        {
            Form receiver = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "TelnoTiaAddinReceiver");
            if (receiver == null)
                return 0;
            var data = new COPYDATASTRUCT { dwData = (IntPtr)command, cbData = text.Length + 1, lpData = text };
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(data, lParam, false);
                Message m = Message.Create(receiver.Handle, WM_COPYDATA, (IntPtr)wParam, lParam);
                object[] args = { m };
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(receiver, args);
                return (int)((Message)args[0]).Result;
            }
            finally
            {
                Marshal.DestroyStructure(lParam, typeof(COPYDATASTRUCT));
                Marshal.FreeHGlobal(lParam);
            }
        }
    }
}
