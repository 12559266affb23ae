namespace MyDownloader.App.UI
{
    /// <summary>
    /// Column indices of the task table. No field uses 7, so 版本信息 is 8. The fields are mutable
    /// statics, so reassigning one moves that column for all callers.
    /// </summary>
    public class TableColumName
    {
        /// <summary>
        /// 任务表列
        /// </summary>
        public TableColumName()
        {
 
        }

        /// <summary>
        /// checkBox
        /// </summary>
        public static int checkbox= 0;
        /// <summary>
        /// 文件名称
        /// </summary>
        public static int 文件名称= 1;
        /// <summary>
        /// 大小
        /// </summary>
        public static int 大小= 2;
        /// <summary>
        /// 状态
        /// </summary>
        public static int 状态= 3;
        /// <summary>
        /// 下载进度
        /// </summary>
        public static int 下载进度= 4;
        /// <summary>
        /// 速度
        /// </summary>
        public static int 速度= 5;
        /// <summary>
        /// 更新时间
        /// </summary>
        public static int 更新时间= 6;

        /// <summary>
        /// 版本信息
        /// </summary>
        public static int 版本信息 = 8;

        /// <summary>
        /// ISBN 号
        /// </summary>
        public static int ISBN = 9;

        /// <summary>
        /// 老师
        /// </summary>
        public static int 老师 = 10;
    }
}
