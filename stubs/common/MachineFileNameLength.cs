// Stand-in for the maker's common library (MachineFileNameLength), written from this program's calls.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace common
{
    /// <summary>
    /// 文件名长度受限的型号（程序目录下 Config/MachineFileNameLength.xml：Machine 元素的 Name、Length）
    /// </summary>
    public class MachineFileNameLength
    {
        /// <summary>
        /// 型号 → 文件名最大长度
        /// </summary>
        public static Dictionary<string, int> LoadSavedList()
        {
            Dictionary<string, int> lengths = new Dictionary<string, int>();
            string file = Path.Combine(Path.Combine(Application.StartupPath, "Config"), "MachineFileNameLength.xml");
            if (!File.Exists(file))
            {
                return lengths;
            }
            XmlDocument document = new XmlDocument();
            document.Load(file);
            foreach (XmlElement element in document.DocumentElement.SelectNodes("Machine"))
            {
                lengths[element.GetAttribute("Name")] = int.Parse(element.GetAttribute("Length"));
            }
            return lengths;
        }
    }
}
