/*
 * Rebuilds, from a folder of single-letter subdirectories, the device and card lists that the main
 * form reads. Refresh builds all four results in locals and swaps them in at the end. If the scan
 * throws partway, the previous results stay in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using common;

namespace BBKEDUSoftApp
{
    /// <summary>
    /// 接入的学习机和存储卡。这里它们是设置的学习机目录（Config/Syn.ini [Device] Folder）下以盘符命名的目录：
    /// 有 model.txt 的是学习机，第一行为型号，第二行（若有）为插在它上面的存储卡的盘符；没有的是存储卡。
    /// </summary>
    public class UsbInfo
    {
        private Dictionary<string, string> ourUSBDisk = new Dictionary<string, string>();
        private Dictionary<string, string> usbDiskLink = new Dictionary<string, string>();
        private string removeUSBDisk = "";
        private string allUSBDisk = "";

        /// <summary>
        /// 学习机：盘符 → 型号
        /// </summary>
        public Dictionary<string, string> OurUSBDisk
        {
            get { return this.ourUSBDisk; }
        }

        /// <summary>
        /// 学习机的盘符 → 插在它上面的存储卡的盘符
        /// </summary>
        public Dictionary<string, string> UsbDiskLink
        {
            get { return this.usbDiskLink; }
        }

        /// <summary>
        /// 存储卡的盘符
        /// </summary>
        public string RemoveUSBDisk
        {
            get { return this.removeUSBDisk; }
        }

        /// <summary>
        /// 全部接入的盘符
        /// </summary>
        public string AllUSBDisk
        {
            get { return this.allUSBDisk; }
        }

        /// <summary>
        /// 重新列出学习机目录下的盘
        /// </summary>
        public void Refresh()
        {
            Dictionary<string, string> our = new Dictionary<string, string>();
            Dictionary<string, string> link = new Dictionary<string, string>();
            string remove = "";
            string all = "";
            DirectoryInfo folder = new DirectoryInfo(SynWork.DevicesFolder());
            // A missing folder gives empty results instead of an exception.
            DirectoryInfo[] disks = folder.Exists ? folder.GetDirectories() : new DirectoryInfo[0];
            // The ordinal name sort fixes the scan order, so the letter strings come out in a
            // repeatable order such as "EFG".
            Array.Sort(disks, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            foreach (DirectoryInfo disk in disks)
            {
                string letter = disk.Name.ToUpper();
                // Anything that is not a single letter A–Z after upper-casing, such as "CD" or
                // "1", is ignored and counted nowhere.
                if (letter.Length != 1 || letter[0] < 'A' || letter[0] > 'Z')
                {
                    continue;
                }
                // Every valid letter goes into the all-disks string, whether it is a device or a
                // card.
                all += letter;
                string modelFile = Path.Combine(disk.FullName, "model.txt");
                if (File.Exists(modelFile))
                {
                    string[] lines = File.ReadAllLines(modelFile);
                    // An empty model.txt still marks a device, with an empty model name.
                    our[letter] = lines.Length > 0 ? lines[0].Trim() : "";
                    // A missing or blank second line records no card link.
                    if (lines.Length > 1 && lines[1].Trim().Length > 0)
                    {
                        link[letter] = lines[1].Trim().ToUpper();
                    }
                }
                else
                {
                    remove += letter;
                }
            }
            this.ourUSBDisk = our;
            this.usbDiskLink = link;
            this.removeUSBDisk = remove;
            this.allUSBDisk = all;
        }
    }
}
