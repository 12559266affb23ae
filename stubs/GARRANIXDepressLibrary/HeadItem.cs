// Stand-in for the maker's unpack library GARRANIXDepressLibrary (HeadItem), written from this program's calls.

namespace GARRANIXDepressLibrary
{
    /// <summary>
    /// 一个解压资料的记录（depression.EDBC 的 headItem 一行）
    /// </summary>
    public class HeadItem
    {
        /// <summary>
        /// 资料包的文件名
        /// </summary>
        public string SourceName { get; set; } = "";

        /// <summary>
        /// 资料的名称
        /// </summary>
        public string DestName { get; set; } = "";

        public string SourceId { get; set; } = "";

        public string ExtendName { get; set; } = "";

        public string School { get; set; } = "";

        public string Teacher { get; set; } = "";

        public string ISBN { get; set; } = "";

        public string Edition { get; set; } = "";

        public string PicPath { get; set; } = "";

        public string FileInformation { get; set; } = "";

        /// <summary>
        /// 各型号机器中的存放路径，与 MachineIds 一一对应
        /// </summary>
        public string MachinePath { get; set; } = "";

        public string Size { get; set; } = "";

        /// <summary>
        /// 资料包所在目录，以目录分隔符结尾
        /// </summary>
        public string SourceDirectory { get; set; } = "";

        /// <summary>
        /// 解压出的文件所在目录，以目录分隔符结尾
        /// </summary>
        public string DestDirectory { get; set; } = "";

        /// <summary>
        /// 加密后的下载地址
        /// </summary>
        public string Attribute1 { get; set; } = "";

        /// <summary>
        /// 下载地址中的文件名
        /// </summary>
        public string NetFileName { get; set; } = "";

        public string MachineIds { get; set; } = "";
    }
}
