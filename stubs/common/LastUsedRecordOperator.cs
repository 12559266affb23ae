// Stand-in for the maker's common library (LastUsedRecordOperator, LastUsedRecord), written from this program's calls.
namespace common
{
    /// <summary>
    /// 保存最近一次使用的机型
    /// </summary>
    public class LastUsedRecordOperator
    {
        public void SaveLastUsedRecord(LastUsedRecord record)
        {
            RecordFile.Save(record);
        }
    }

    public class LastUsedRecord
    {
        private string machineType = "";
        private string mahcineName = "";
        private string showType = "";
        private string machineChipID = "";
        private string machineDataCode = "";

        /// <summary>
        /// 机型（如 点读机）
        /// </summary>
        public string MachineType
        {
            get { return this.machineType; }
            set { this.machineType = value; }
        }

        /// <summary>
        /// 型号
        /// </summary>
        public string MahcineName
        {
            get { return this.mahcineName; }
            set { this.mahcineName = value; }
        }

        public string ShowType
        {
            get { return this.showType; }
            set { this.showType = value; }
        }

        public string MachineChipID
        {
            get { return this.machineChipID; }
            set { this.machineChipID = value; }
        }

        public string MachineDataCode
        {
            get { return this.machineDataCode; }
            set { this.machineDataCode = value; }
        }
    }
}
