using System;

namespace MyDownloader.Core
{
    /// <summary>
    /// Section and Text are the ini keys of the message to show.
    /// </summary>
    public class MessageBoxErrorEventArgs : EventArgs
    {
        public MessageBoxErrorEventArgs(string section, string text)
        {
            this.Section = section;
            this.Text = text;
        }

        public string Section { get; private set; }

        public string Text { get; private set; }
    }
}
