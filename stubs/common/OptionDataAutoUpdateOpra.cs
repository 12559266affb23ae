// Stand-in for the maker's common library (OptionDataAutoUpdateOpra, OptionDataAutoUpdate), written from this program's calls.
namespace common
{
    /// <summary>
    /// 读写“更新资料设置”页的选项记录
    /// </summary>
    public class OptionDataAutoUpdateOpra
    {
        /// <summary>
        /// 没有保存过时为新的记录（自动更新方式尚未选择："first"）
        /// </summary>
        public OptionDataAutoUpdate GetOptionRecord()
        {
            return RecordFile.Load<OptionDataAutoUpdate>() ?? new OptionDataAutoUpdate();
        }

        public void SaveOptionRecord(OptionDataAutoUpdate record)
        {
            RecordFile.Save(record);
        }
    }

    /// <summary>
    /// 资料更新设置："true"/"false"；AutoStartOrNoFlag 另有 "first"（还未选择）
    /// </summary>
    public class OptionDataAutoUpdate
    {
        private string updateDataDownSuggest = "false";
        private string downLoadSound = "false";
        private string autoStartOrNoFlag = "first";

        /// <summary>
        /// "true"：不再提示是否更新
        /// </summary>
        public string UpdateDataDownSuggest
        {
            get { return this.updateDataDownSuggest; }
            set { this.updateDataDownSuggest = value; }
        }

        /// <summary>
        /// "true"：下载完成时播放提示音
        /// </summary>
        public string DownLoadSound
        {
            get { return this.downLoadSound; }
            set { this.downLoadSound = value; }
        }

        /// <summary>
        /// "true"：自动更新下载中资料；"false"：不更新
        /// </summary>
        public string AutoStartOrNoFlag
        {
            get { return this.autoStartOrNoFlag; }
            set { this.autoStartOrNoFlag = value; }
        }
    }
}
