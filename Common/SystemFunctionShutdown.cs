/*
 * Wraps Windows calls that log off, restart or power off the machine and that switch monitors off
 * or on. DoExitWin first enables a privilege, looked up by name, in the current process token,
 * then calls ExitWindowsEx with the flags each public method passes. The monitor methods broadcast
 * a system command message to all top-level windows.
 */
using System;
using System.Runtime.InteropServices;
using Str = Lookup.StringLookup;

namespace Common
{
    public class SystemFunctionShutdown
    {
        /// <summary>
        /// Handle value 0xffff makes SendMessage deliver the message to all top-level windows.
        /// </summary>
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);


        /// <summary>
        /// Matches the TOKEN_PRIVILEGES layout for a single privilege (count, LUID and attribute
        /// flags), packed without padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }

        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool CloseHandle(IntPtr h);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]

        private static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool ExitWindowsEx(int DoFlag, int rea);

        //发送前置消息
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, uint wParam, int lParam);

        private static void DoExitWin(int DoFlag)
        {
            bool ok;
            TokPriv1Luid tp;
            IntPtr hproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;
            // 0x20 | 0x8 requests TOKEN_ADJUST_PRIVILEGES and TOKEN_QUERY, the rights
            // AdjustTokenPrivileges needs on this token.
            ok = OpenProcessToken(hproc, 0x20 | 0x8, ref htok);

            tp.Count = 1;
            tp.Luid = 0;
            // 0x2 is SE_PRIVILEGE_ENABLED; with Count 1, the adjustment below enables only the
            // privilege looked up next.
            tp.Attr = 0x2;
            ok = LookupPrivilegeValue(null, Str.ol99ukmDA(0), ref tp.Luid);
            ok = AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            // ExitWindowsEx is called only after the token change, because the privilege has to be
            // enabled first.
            ok = ExitWindowsEx(DoFlag, 0);
            CloseHandle(htok);
        }

        public static void Reboot()
        {
            // 6 is EWX_REBOOT (2) plus EWX_FORCE (4).
            DoExitWin(6);
        }

        /// <summary>
        /// 关机
        /// </summary>
        public static void PowerOff()
        {
            // 12 is EWX_POWEROFF (8) plus EWX_FORCE (4).
            DoExitWin(12);
        }
        /// <summary>
        /// 注销
        /// </summary>
        public static void LogOff()
        {
            // 4 is EWX_FORCE with EWX_LOGOFF (0), which gives a forced log-off.
            DoExitWin(4);
        }
        /// <summary>
        /// 关闭显示器
        /// </summary>
        public static void CloseMonitor()
        {
            // 0x112 is WM_SYSCOMMAND and 0xF170 is SC_MONITORPOWER; lParam 2 turns the display
            // off.
            SendMessage(HWND_BROADCAST, 0x112, 0xF170, 2);
        }
        /// <summary>
        /// 打开显示器
        /// </summary>
        public static void OpenMonitor()
        {
            // With the same command, lParam −1 turns the display back on.
            SendMessage(HWND_BROADCAST, 0x0112, 0xF170, -1);
        }

        /// <summary>
        /// 强制关机
        /// </summary>
        public static void Shutdown()
        {
           // 5 is EWX_SHUTDOWN (1) plus EWX_FORCE (4).
           DoExitWin(5);
        }
    }
}
