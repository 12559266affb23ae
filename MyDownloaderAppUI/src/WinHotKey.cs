using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 窗体的快捷键：按下登记的键时，窗体处于活动状态就收到 WM_HOTKEY（WParam 为登记的编号）
    /// </summary>
    public class WinHotKey : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_HOTKEY = 0x0312;

        private static WinHotKey filter;
        private static Dictionary<IntPtr, Dictionary<int, Keys>> hotKeys = new Dictionary<IntPtr, Dictionary<int, Keys>>();

        /// <param name="modifiers">1 Alt，2 Ctrl，4 Shift</param>
        public static bool RegisterHotKey(IntPtr hWnd, int id, int modifiers, Keys key)
        {
            if (filter == null)
            {
                filter = new WinHotKey();
                Application.AddMessageFilter(filter);
            }
            if (!hotKeys.ContainsKey(hWnd))
            {
                hotKeys.Add(hWnd, new Dictionary<int, Keys>());
            }
            Keys keyData = key;
            keyData |= (modifiers & 1) != 0 ? Keys.Alt : Keys.None;
            keyData |= (modifiers & 2) != 0 ? Keys.Control : Keys.None;
            keyData |= (modifiers & 4) != 0 ? Keys.Shift : Keys.None;
            hotKeys[hWnd][id] = keyData;
            return true;
        }

        public static bool UnregisterHotKey(IntPtr hWnd, int id)
        {
            return hotKeys.ContainsKey(hWnd) && hotKeys[hWnd].Remove(id);
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN)
            {
                return false;
            }
            Keys keyData = (Keys)m.WParam.ToInt32() | Control.ModifierKeys;
            foreach (KeyValuePair<IntPtr, Dictionary<int, Keys>> window in hotKeys)
            {
                Form form = Control.FromHandle(window.Key) as Form;
                if (form == null || form != Form.ActiveForm)
                {
                    continue;
                }
                foreach (KeyValuePair<int, Keys> hotKey in window.Value)
                {
                    if (hotKey.Value == keyData)
                    {
                        Message hotKeyMessage = Message.Create(window.Key, WM_HOTKEY, new IntPtr(hotKey.Key), IntPtr.Zero);
                        typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { hotKeyMessage });
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
