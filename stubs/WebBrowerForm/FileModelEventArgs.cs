// Stand-in for the maker's web-resource search library WebBrowerForm (FileModelEventArgs), written from this program's calls.
using System;

namespace WebBrowerForm
{
    /// <summary>
    /// 网上找到的一个文件。
    /// </summary>
    public class FileModelEventArgs : EventArgs
    {
        public string FileId = "";
        public string FileName = "";
        public string FileUrl = "";
        public string FileSize = "";
        public DateTime FileUpdateTime;
        public string MachineIds = "";
        public string Node2 = "";
        public string Node3 = "";
        public string Node4 = "";
        public string Node5 = "";
        public string Node6 = "";
        public string FilePublish = "";
        public string FileVersion = "";
        public string FileGrade = "";
        public string ISBN = "";
        public string FileContext = "";
    }
}
