/*
 * Holds program-wide state as static fields, created on first use of the class and shared by every
 * caller: one CommonDownClass download controller plus lists of disk letters, removable drives and
 * disk entries. The lists are plain List<T> with no locking.
 */
using System.Collections.Generic;
using System.IO;
using common;

namespace MyDownloader.DownService
{
    public static class DownloadGlobalStaticClass
    {
        /// <summary>
        /// 程序唯一的下载控制
        /// </summary>
        public static CommonDownClass commonDown = new CommonDownClass();

        /// <summary>
        /// 磁盘列表
        /// </summary>
        public static List<string> diskLetterList = new List<string>();
       
     
        /// <summary>
        /// 可移动硬盘信息
        /// </summary>
        public static List<DriveInfo> RemoveDiskList = new List<DriveInfo>();
     
        /// <summary>
        /// 我们的机器
        /// </summary>
        public static List<diskInfromation> OurMachineList = new List<diskInfromation>();
    }
}
