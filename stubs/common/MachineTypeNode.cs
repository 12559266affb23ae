// Stand-in for the maker's common library (MachineTypeNode), written from this program's calls.
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace common
{
    /// <summary>
    /// 机型分类的配置列表（程序目录下 Config/MachineTypeNode.xml，每个列表一个元素）
    /// </summary>
    public class MachineTypeNode
    {
        /// <summary>
        /// 按名称读出一个列表（如 h2Type、allDianduji）；没有时为空
        /// </summary>
        public static string LoadSavedList(string name)
        {
            string file = Path.Combine(Path.Combine(Application.StartupPath, "Config"), "MachineTypeNode.xml");
            if (!File.Exists(file))
            {
                return "";
            }
            XmlDocument document = new XmlDocument();
            document.Load(file);
            XmlNode node = document.DocumentElement.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }
    }
}
