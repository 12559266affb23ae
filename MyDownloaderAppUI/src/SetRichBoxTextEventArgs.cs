/*
 * Carries a request from the teacher panel to show or hide the description text box, and the text
 * to put in it; both values are fixed at construction.
 */
using System;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 老师面板请求设置说明文本框：是否显示，显示的文字。
    /// </summary>
    public class SetRichBoxTextEventArgs : EventArgs
    {
        private bool visible;
        private string text;

        public SetRichBoxTextEventArgs(bool visible, string text)
        {
            this.visible = visible;
            this.text = text;
        }

        public bool Visible
        {
            get { return this.visible; }
        }

        public string Text
        {
            get { return this.text; }
        }
    }
}
