// Stand-in for the maker's common library (small data holders), written from this program's calls.
using System.IO;

namespace common
{
    /// <summary>
    /// 版本或内容简介的文字
    /// </summary>
    public class CourseContent
    {
        private string contentText = "";

        public string ContentText
        {
            get { return this.contentText; }
            set { this.contentText = value; }
        }
    }

    /// <summary>
    /// 多版本排序时当前所在的章、节、小节标题
    /// </summary>
    public class ChaptersTitle
    {
        private string chapters_0 = "";
        private string chapters_1 = "";
        private string chapters_2 = "";
        private bool chapters_2_Change;

        public string Chapters_0
        {
            get { return this.chapters_0; }
            set { this.chapters_0 = value; }
        }

        public string Chapters_1
        {
            get { return this.chapters_1; }
            set { this.chapters_1 = value; }
        }

        public string Chapters_2
        {
            get { return this.chapters_2; }
            set { this.chapters_2 = value; }
        }

        public bool Chapters_2_Change
        {
            get { return this.chapters_2_Change; }
            set { this.chapters_2_Change = value; }
        }
    }

    /// <summary>
    /// 读取一个目录表的参数：表名、数据文件和只读取此时间以后的数据
    /// </summary>
    public class DateSetArg
    {
        private string sheetName;
        private string fileName;
        private string updateTime;

        public DateSetArg(string sheetName, string fileName, string updateTime)
        {
            this.sheetName = sheetName;
            this.fileName = fileName;
            this.updateTime = updateTime;
        }

        public string SheetName
        {
            get { return this.sheetName; }
        }

        public string FileName
        {
            get { return this.fileName; }
        }

        public string UpdateTime
        {
            get { return this.updateTime; }
        }
    }

    /// <summary>
    /// 一个下载文件适用的机型、机器中的路径和编号（多个值以 Util.MachineIdsPathSourceIds() 分隔）
    /// </summary>
    public class UpdateMachineIds
    {
        private string machineIds = "";
        private string machinePath = "";
        private string sourceIds = "";
        private string fileURL = "";

        public string MachineIds
        {
            get { return this.machineIds; }
            set { this.machineIds = value; }
        }

        public string MachinePath
        {
            get { return this.machinePath; }
            set { this.machinePath = value; }
        }

        public string SourceIds
        {
            get { return this.sourceIds; }
            set { this.sourceIds = value; }
        }

        /// <summary>
        /// 加密后的下载地址
        /// </summary>
        public string FileURL
        {
            get { return this.fileURL; }
            set { this.fileURL = value; }
        }
    }

    /// <summary>
    /// 接入的学习机磁盘和它的型号名
    /// </summary>
    public class diskInfromation
    {
        public DriveInfo disk;
        public string diskRealName;
    }

    /// <summary>
    /// 服务器上数据文件的地址和本地的数据目录
    /// </summary>
    public class ExcelPathDirectory
    {
        private string serversDirectory = "";
        private string downloadEDBCServersPath = "";
        private string downloadTmpServersPath = "";
        private string localDirectory = "";

        /// <summary>
        /// 目录压缩包所在的服务器目录（以 / 结尾）
        /// </summary>
        public string ServersDirectory
        {
            get { return this.serversDirectory; }
            set { this.serversDirectory = value; }
        }

        /// <summary>
        /// 空的下载列表库 downloads.zip 的地址
        /// </summary>
        public string DownloadEDBCServersPath
        {
            get { return this.downloadEDBCServersPath; }
            set { this.downloadEDBCServersPath = value; }
        }

        /// <summary>
        /// 空的新文件库 downloads_tmp.zip 的地址
        /// </summary>
        public string DownloadTmpServersPath
        {
            get { return this.downloadTmpServersPath; }
            set { this.downloadTmpServersPath = value; }
        }

        /// <summary>
        /// 程序目录下存放目录数据的子目录
        /// </summary>
        public string LocalDirectory
        {
            get { return this.localDirectory; }
            set { this.localDirectory = value; }
        }
    }
}
