// Stand-in for the maker's common library (SelfDefiRecord), written from this program's calls.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace common
{
    /// <summary>
    /// 自定义列表：型号 → 列表名 → 列表中的资料（用户数据目录下 SelfDefiRecord.xml）
    /// </summary>
    public class SelfDefiRecord
    {
        private static readonly object FileLock = new object();

        public Dictionary<string, Dictionary<string, Dictionary<string, string>>> GetSelfDefiRecordDic()
        {
            Dictionary<string, Dictionary<string, Dictionary<string, string>>> records = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            lock (FileLock)
            {
                string file = RecordFile.PathOf("SelfDefiRecord");
                if (!File.Exists(file))
                {
                    return records;
                }
                XmlDocument document = new XmlDocument();
                document.Load(file);
                foreach (XmlElement machine in document.DocumentElement.SelectNodes("Machine"))
                {
                    Dictionary<string, Dictionary<string, string>> lists = new Dictionary<string, Dictionary<string, string>>();
                    foreach (XmlElement list in machine.SelectNodes("List"))
                    {
                        Dictionary<string, string> items = new Dictionary<string, string>();
                        foreach (XmlElement item in list.SelectNodes("Item"))
                        {
                            items[item.GetAttribute("Key")] = item.GetAttribute("Value");
                        }
                        lists[list.GetAttribute("Name")] = items;
                    }
                    records[machine.GetAttribute("Name")] = lists;
                }
            }
            return records;
        }

        public void SaveSelfDefiRecord(Dictionary<string, Dictionary<string, Dictionary<string, string>>> records)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("SelfDefiRecord");
            document.AppendChild(root);
            foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, string>>> machine in records)
            {
                XmlElement machineElement = Append(root, "Machine", "Name", machine.Key);
                foreach (KeyValuePair<string, Dictionary<string, string>> list in machine.Value)
                {
                    XmlElement listElement = Append(machineElement, "List", "Name", list.Key);
                    foreach (KeyValuePair<string, string> item in list.Value)
                    {
                        Append(listElement, "Item", "Key", item.Key).SetAttribute("Value", item.Value);
                    }
                }
            }
            lock (FileLock)
            {
                document.Save(RecordFile.PathOf("SelfDefiRecord"));
            }
        }

        private static XmlElement Append(XmlElement parent, string name, string attribute, string value)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            element.SetAttribute(attribute, value);
            parent.AppendChild(element);
            return element;
        }
    }
}
