// Stand-in for the maker's common library (DiskOperator), written from this program's calls.
using System.IO;

namespace common
{
    /// <summary>
    /// 用户数据所在磁盘的空间
    /// </summary>
    public class DiskOperator
    {
        /// <summary>
        /// 磁盘可用空间是否够放下这么多字节
        /// </summary>
        public bool IsSpaceFree(long size)
        {
            string directory = EnvironmentDirectory.GetEnvironmentDirectory();
            DriveInfo disk = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && directory.StartsWith(drive.RootDirectory.FullName) && (disk == null || drive.RootDirectory.FullName.Length > disk.RootDirectory.FullName.Length))
                {
                    disk = drive;
                }
            }
            return disk != null && disk.AvailableFreeSpace > size;
        }
    }
}
