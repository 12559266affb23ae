// Stand-in for the maker's common library (SearchFileNameLib), written from this program's calls.
namespace common
{
    /// <summary>
    /// 扫描到的本地文件：所在目录、文件名和它在目录中的编号、地址与适用机型
    /// </summary>
    public class SearchFileNameLib
    {
        private string schoolVersion = "";
        private string fileDirectory = "";
        private string fileId = "";
        private string fileName = "";
        private string filePath = "";
        private string machineIds = "";
        private string netFileName = "";

        public string SchoolVersion
        {
            get { return this.schoolVersion; }
            set { this.schoolVersion = value; }
        }

        public string FileDirectory
        {
            get { return this.fileDirectory; }
            set { this.fileDirectory = value; }
        }

        public string FileId
        {
            get { return this.fileId; }
            set { this.fileId = value; }
        }

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public string FilePath
        {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        public string MachineIds
        {
            get { return this.machineIds; }
            set { this.machineIds = value; }
        }

        public string NetFileName
        {
            get { return this.netFileName; }
            set { this.netFileName = value; }
        }
    }
}
