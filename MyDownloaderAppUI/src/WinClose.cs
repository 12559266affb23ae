/*
 * Ends the Windows session through Win32 calls. DoExitWin enables SeShutdownPrivilege in the
 * current process token, then passes flg straight to ExitWindowsEx as its flags. Any exception is
 * swallowed.
 */
using System;
using System.Runtime.InteropServices;


namespace MyDownloader.App.UI
{
    class WinClose
    {
        /// <summary>
        /// Matches TOKEN_PRIVILEGES with exactly one LUID_AND_ATTRIBUTES entry. Pack = 1 keeps the
        /// 4-byte count, 8-byte LUID and 4-byte attributes next to each other, 16 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]

        internal struct TokPriv1Luid
        {
            public int Count;

            public long Luid;

            public int Attr;
        }
        [DllImport("kernel32.dll", ExactSpelling = true)]

        internal static extern IntPtr GetCurrentProcess();
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]

        internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);
        [DllImport("advapi32.dll", SetLastError = true)]

        internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]

        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);
        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]

        internal static extern bool ExitWindowsEx(int flg, int rea);
        internal const int SE_PRIVILEGE_ENABLED = 2;
        internal const int TOKEN_QUERY = 0x00000008;
        internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
        public static void DoExitWin(int flg)
        {
            try
            {
                bool ok;
                TokPriv1Luid tp;
                IntPtr hproc = WinClose.GetCurrentProcess();
                IntPtr htok = IntPtr.Zero;
                // AdjustTokenPrivileges needs a token opened with adjust rights.
                ok = WinClose.OpenProcessToken(hproc, WinClose.TOKEN_ADJUST_PRIVILEGES | WinClose.TOKEN_QUERY, ref htok);
                tp.Count = 1;
                tp.Luid = 0;
                tp.Attr = WinClose.SE_PRIVILEGE_ENABLED;
                // Null as the host looks up the privilege's LUID on the local system.
                ok = WinClose.LookupPrivilegeValue(null, WinClose.SE_SHUTDOWN_NAME, ref tp.Luid);
                // Enables only that one privilege. Zero length and null pointers mean the previous
                // state is not returned. ExitWindowsEx needs this privilege to shut down or
                // restart.
                ok = WinClose.AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
                ok = WinClose.ExitWindowsEx(flg, 0);
            }
            catch (Exception)
            {
            }
        }
    }
}
