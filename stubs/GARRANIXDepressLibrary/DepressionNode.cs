// Stand-in for the maker's unpack library GARRANIXDepressLibrary (DepressionNode), written from this program's calls.
using System.Collections.Generic;

namespace GARRANIXDepressLibrary
{
    /// <summary>
    /// 一个资料的解压结果
    /// </summary>
    public class DepressionNode
    {
        public DepressionNode()
        {
            this.CurrentHeader = new HeadItem();
            this.FileItemPaths = new Dictionary<string, List<string>>();
        }

        public HeadItem CurrentHeader { get; set; }

        /// <summary>
        /// DestDirectory 下的目录（机器中的存放路径，以目录分隔符结尾；"" 为 DestDirectory 本身）→ 其中的文件
        /// </summary>
        public Dictionary<string, List<string>> FileItemPaths { get; set; }
    }
}
