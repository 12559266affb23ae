/*
 * Event arguments that carry a progress number and a text message. The constructor sets both, and
 * the public setters change them later without a range check, so the 0-100 range is not enforced.
 */
using System;

namespace MyDownloader.Extension.PersistedList
{
    public class PersistedScanSendProgress : EventArgs
    {
        /// <summary>
        /// 进度消息，0-100的整数
        /// </summary>
        private int progress;
        /// <summary>
        /// 进度详细消息，文本
        /// </summary>
        private string progressInfo;

        public PersistedScanSendProgress(int progress, string progressInfo)
        {
            this.progress = progress;
            this.progressInfo = progressInfo;
        }

        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        public string ProgressInfo
        {
            get { return progressInfo; }
            set { progressInfo = value; }
        }
    }
}
