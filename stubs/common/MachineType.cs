// Stand-in for the maker's common library (MachineType), written from this program's calls.
using System.Collections.Generic;

namespace common
{
    /// <summary>
    /// 一类机器和其中的型号
    /// </summary>
    public class MachineType
    {
        private string name = "";
        private List<MachineModel> machineTypeList = new List<MachineModel>();

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public List<MachineModel> MachineTypeList
        {
            get { return this.machineTypeList; }
        }
    }

    /// <summary>
    /// 一个型号和它要解压出的文件类型
    /// </summary>
    public class MachineModel
    {
        private string name = "";
        private List<MachineModile> modileList = new List<MachineModile>();

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public List<MachineModile> ModileList
        {
            get { return this.modileList; }
        }
    }

    public class MachineModile
    {
        private string extName = "";

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string ExtName
        {
            get { return this.extName; }
            set { this.extName = value; }
        }
    }
}
