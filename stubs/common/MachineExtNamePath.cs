// Stand-in for the maker's common library (MachineExtNamePath), written from this program's calls.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace common
{
    /// <summary>
    /// 各型号从下载的资料包中解压出的文件类型（程序目录下 Config/MachineExtNamePath.xml：
    /// MachineType 元素下的 Machine 元素，可带 Node1、Node2 属性限定资料分类，其下 Modile 元素的 ExtName）
    /// </summary>
    public class MachineExtNamePath
    {
        /// <summary>
        /// 每类机器一项，其中只含适用于这个资料分类的型号；参数为空时不限定
        /// </summary>
        public List<MachineType> LoadSavedList(string node1, string node2)
        {
            List<MachineType> list = new List<MachineType>();
            string file = Path.Combine(Path.Combine(Application.StartupPath, "Config"), "MachineExtNamePath.xml");
            if (!File.Exists(file))
            {
                return list;
            }
            XmlDocument document = new XmlDocument();
            document.Load(file);
            foreach (XmlElement typeElement in document.DocumentElement.SelectNodes("MachineType"))
            {
                MachineType machineType = new MachineType();
                machineType.Name = typeElement.GetAttribute("Name");
                foreach (XmlElement machineElement in typeElement.SelectNodes("Machine"))
                {
                    if (!Applies(machineElement.GetAttribute("Node1"), node1) || !Applies(machineElement.GetAttribute("Node2"), node2))
                    {
                        continue;
                    }
                    MachineModel model = new MachineModel();
                    model.Name = machineElement.GetAttribute("Name");
                    foreach (XmlElement modileElement in machineElement.SelectNodes("Modile"))
                    {
                        MachineModile modile = new MachineModile();
                        modile.ExtName = modileElement.GetAttribute("ExtName");
                        model.ModileList.Add(modile);
                    }
                    machineType.MachineTypeList.Add(model);
                }
                list.Add(machineType);
            }
            return list;
        }

        private static bool Applies(string configured, string node)
        {
            return node.Equals("") || configured.Equals("") || configured.Equals(node);
        }
    }
}
