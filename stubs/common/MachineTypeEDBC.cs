// Stand-in for the maker's common library (MachineTypeEDBC), written from this program's calls.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace common
{
    /// <summary>
    /// 已见过的型号（用户数据目录下 MachineTypeEDBC.xml）。新型号先记为 "false"，
    /// 下载列表中的文件补上这个型号的适用信息后改为 "true"。
    /// </summary>
    public class MachineTypeEDBC
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// 所有记录的型号 → 目录表名
        /// </summary>
        public static Dictionary<string, string> LoadSavedList()
        {
            return LoadSavedListForList(new List<string>(ReadMachines().Keys));
        }

        /// <summary>
        /// 给出的型号 → 目录表名
        /// </summary>
        public static Dictionary<string, string> LoadSavedListForList(List<string> machines)
        {
            Dictionary<string, string> tables = new Dictionary<string, string>();
            foreach (string machine in machines)
            {
                tables[machine] = Util.FromStringToTableNameString(machine);
            }
            return tables;
        }

        /// <summary>
        /// 所有记录的型号 → "true"/"false"
        /// </summary>
        public static Hashtable GetExistMachine()
        {
            return new Hashtable(ReadMachines());
        }

        /// <summary>
        /// 还记为 "false" 的新型号
        /// </summary>
        public static Hashtable GetNotExistMachine()
        {
            Hashtable notExist = new Hashtable();
            foreach (KeyValuePair<string, string> machine in ReadMachines())
            {
                if (machine.Value.Equals("false"))
                {
                    notExist.Add(machine.Key, machine.Value);
                }
            }
            return notExist;
        }

        /// <summary>
        /// 记下新型号（键），记为 "false"；已记录的不变
        /// </summary>
        public static void SaveNotExistMachineFalse(Hashtable machines)
        {
            lock (FileLock)
            {
                Dictionary<string, string> saved = ReadMachines();
                foreach (object machine in machines.Keys)
                {
                    if (!saved.ContainsKey(machine.ToString()))
                    {
                        saved.Add(machine.ToString(), "false");
                    }
                }
                WriteMachines(saved);
            }
        }

        /// <summary>
        /// 这些型号（键）已处理完，记为 "true"
        /// </summary>
        public static void SaveNotExistToExistMachineFalse(Hashtable machines)
        {
            lock (FileLock)
            {
                Dictionary<string, string> saved = ReadMachines();
                foreach (object machine in machines.Keys)
                {
                    saved[machine.ToString()] = "true";
                }
                WriteMachines(saved);
            }
        }

        private static Dictionary<string, string> ReadMachines()
        {
            Dictionary<string, string> machines = new Dictionary<string, string>();
            lock (FileLock)
            {
                string file = RecordFile.PathOf("MachineTypeEDBC");
                if (File.Exists(file))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(file);
                    foreach (XmlElement element in document.DocumentElement.SelectNodes("Machine"))
                    {
                        machines[element.GetAttribute("Name")] = element.GetAttribute("Exist");
                    }
                }
            }
            return machines;
        }

        private static void WriteMachines(Dictionary<string, string> machines)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("MachineTypes");
            document.AppendChild(root);
            foreach (KeyValuePair<string, string> machine in machines)
            {
                XmlElement element = document.CreateElement("Machine");
                element.SetAttribute("Name", machine.Key);
                element.SetAttribute("Exist", machine.Value);
                root.AppendChild(element);
            }
            document.Save(RecordFile.PathOf("MachineTypeEDBC"));
        }
    }
}
