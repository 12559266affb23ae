/*
 * Carries one browser download request: the machine id it targets and the files to fetch. Files
 * has no setter, so callers add items to the list created with the object.
 */
using System.Collections.Generic;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 浏览器发来的一次下载请求：一个机型和要下载的文件
    /// </summary>
    public class DownloadFileFromIEOneMachineClass
    {
        private string machineId = "";
        private List<ParseArgmentToSmart> files = new List<ParseArgmentToSmart>();

        /// <summary>
        /// 机型编码（MACHINETYPE.EDBC 第 3 列）
        /// </summary>
        public string MachineId
        {
            get { return this.machineId; }
            set { this.machineId = value; }
        }

        /// <summary>
        /// 要下载的文件
        /// </summary>
        public List<ParseArgmentToSmart> Files
        {
            get { return this.files; }
        }
    }
}
