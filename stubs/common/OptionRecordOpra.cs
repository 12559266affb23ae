// Stand-in for the maker's common library (OptionRecordOpra, OptionRecord), written from this program's calls.
namespace common
{
    /// <summary>
    /// 读写“基本设置”页的选项记录
    /// </summary>
    public class OptionRecordOpra
    {
        /// <summary>
        /// 没有保存过时为新的记录（各项为空，即选中；MiniTray 为 null，即关闭时退出）
        /// </summary>
        public OptionRecord GetOptionRecord()
        {
            return RecordFile.Load<OptionRecord>() ?? new OptionRecord();
        }

        public void SaveOptionRecord(OptionRecord record)
        {
            RecordFile.Save(record);
        }
    }

    /// <summary>
    /// 基本设置：各项为 "True"/"False"
    /// </summary>
    public class OptionRecord
    {
        private string autoDownload = "";
        private string autoSuggest = "";
        private string autoLogin = "";
        private string shutSuggest = "";
        private string miniTray;
        private string scanTime = "";
        private string screenHelp = "";
        private string autoStartSoft = "";
        private string openGuide = "";

        public string AutoDownload
        {
            get { return this.autoDownload; }
            set { this.autoDownload = value; }
        }

        public string AutoSuggest
        {
            get { return this.autoSuggest; }
            set { this.autoSuggest = value; }
        }

        public string AutoLogin
        {
            get { return this.autoLogin; }
            set { this.autoLogin = value; }
        }

        public string ShutSuggest
        {
            get { return this.shutSuggest; }
            set { this.shutSuggest = value; }
        }

        public string MiniTray
        {
            get { return this.miniTray; }
            set { this.miniTray = value; }
        }

        public string ScanTime
        {
            get { return this.scanTime; }
            set { this.scanTime = value; }
        }

        public string ScreenHelp
        {
            get { return this.screenHelp; }
            set { this.screenHelp = value; }
        }

        public string AutoStartSoft
        {
            get { return this.autoStartSoft; }
            set { this.autoStartSoft = value; }
        }

        public string OpenGuide
        {
            get { return this.openGuide; }
            set { this.openGuide = value; }
        }
    }
}
