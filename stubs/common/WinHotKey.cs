// Stand-in for the maker's common library (WinHotKey), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace common
{
    /// <summary>
    /// Hot keys of a window: while that window is the active form, pressing the key delivers
    /// WM_HOTKEY with the id to its WndProc. Plain C# over a message filter, not user32; the
    /// callers register plain keys, so modifiers are not matched.
    /// </summary>
    public static class WinHotKey
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_HOTKEY = 0x0312;

        private static readonly Dictionary<KeyValuePair<IntPtr, int>, Keys> hotKeys = new Dictionary<KeyValuePair<IntPtr, int>, Keys>();
        private static readonly HotKeyFilter filter = new HotKeyFilter();

        public static bool RegisterHotKey(IntPtr hWnd, int id, int modifiers, Keys key)
        {
            lock (hotKeys)
            {
                if (hotKeys.Count == 0)
                {
                    Application.AddMessageFilter(filter);
                }
                hotKeys[new KeyValuePair<IntPtr, int>(hWnd, id)] = key;
            }
            return true;
        }

        public static bool UnregisterHotKey(IntPtr hWnd, int id)
        {
            lock (hotKeys)
            {
                bool removed = hotKeys.Remove(new KeyValuePair<IntPtr, int>(hWnd, id));
                if (hotKeys.Count == 0)
                {
                    Application.RemoveMessageFilter(filter);
                }
                return removed;
            }
        }

        private class HotKeyFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != WM_KEYDOWN || Form.ActiveForm == null)
                {
                    return false;
                }
                Keys pressed = (Keys)m.WParam.ToInt32();
                IntPtr active = Form.ActiveForm.Handle;
                foreach (KeyValuePair<KeyValuePair<IntPtr, int>, Keys> hotKey in new List<KeyValuePair<KeyValuePair<IntPtr, int>, Keys>>(hotKeys))
                {
                    if (hotKey.Key.Key == active && hotKey.Value == pressed)
                    {
                        Message hot = Message.Create(active, WM_HOTKEY, (IntPtr)hotKey.Key.Value, IntPtr.Zero);
                        typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form.ActiveForm, new object[] { hot });
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
