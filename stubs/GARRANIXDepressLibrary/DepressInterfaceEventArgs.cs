// Stand-in for the maker's unpack library GARRANIXDepressLibrary (DepressInterfaceEventArgs), written from this program's calls.
using System;

namespace GARRANIXDepressLibrary
{
    public class DepressInterfaceEventArgs : EventArgs
    {
        public DepressInterfaceEventArgs(bool fileRight, DepressionNode depressionNodes)
        {
            this.FileRight = fileRight;
            this.DepressionNodes = depressionNodes;
        }

        /// <summary>
        /// 为假时资料包损坏，不能解压
        /// </summary>
        public bool FileRight { get; private set; }

        public DepressionNode DepressionNodes { get; private set; }
    }
}
