// Stand-in for the maker's web-resource search library WebBrowerForm (UrlEvent), written from this program's calls.
using System;

namespace WebBrowerForm
{
    /// <summary>
    /// 搜索窗口中选定了一个文件。
    /// </summary>
    public class UrlEvent : EventArgs
    {
        private FileModelEventArgs fileModelEventArgs;

        public UrlEvent(FileModelEventArgs fileModelEventArgs)
        {
            this.fileModelEventArgs = fileModelEventArgs;
        }

        public FileModelEventArgs FileModelEventArgs
        {
            get { return this.fileModelEventArgs; }
        }
    }
}
