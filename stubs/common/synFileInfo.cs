// Stand-in for the maker's common library (synFileInfo), written from this program's calls.
using System.IO;
using System.Xml;

namespace common
{
    /// <summary>
    /// 学习机上同步过的资料：盘根下 synConfig/synFinishConfig.xml，根 depress 下每个资料一个
    /// &lt;file id name flag/&gt;（flag 1 同步完，0 没有同步完，其他为调用者给的状态，如 2 电脑上已删除）。
    /// 用户数据目录下的 synFinishConfig.xml 是所选学习机那份的副本。
    /// </summary>
    public class synFileInfo
    {
        /// <summary>
        /// 在学习机（盘符根 diskPath）上记下资料 id 同步完或没有同步完
        /// </summary>
        public void setFinishSynFileInfo(string fileName, string diskPath, string id, bool finish)
        {
            SetFlag(Path.Combine(SynWork.DiskFolder(diskPath), "synConfig", "synFinishConfig.xml"), fileName, id, finish ? 1 : 0);
        }

        /// <summary>
        /// 资料 id 在电脑上删除后，副本中它的记录标为 flag
        /// </summary>
        public void delFinishSynFileInfo(string fileName, int flag, string id)
        {
            SetFlag(EnvironmentDirectory.GetEnvironmentDirectory() + "synFinishConfig.xml", fileName, id, flag);
        }

        /// <summary>
        /// 副本写回学习机（盘符根 diskPath）
        /// </summary>
        public void SetFinishSynFileInfoThread(string diskPath)
        {
            string target = Path.Combine(SynWork.DiskFolder(diskPath), "synConfig", "synFinishConfig.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(EnvironmentDirectory.GetEnvironmentDirectory() + "synFinishConfig.xml", target, true);
        }

        private static void SetFlag(string xmlFile, string fileName, string id, int flag)
        {
            XmlDocument document = new XmlDocument();
            if (File.Exists(xmlFile))
            {
                document.Load(xmlFile);
            }
            else
            {
                document.AppendChild(document.CreateElement("depress"));
            }
            XmlElement record = null;
            foreach (XmlElement file in document.DocumentElement.GetElementsByTagName("file"))
            {
                if (file.GetAttribute("id").Equals(id))
                {
                    record = file;
                }
            }
            if (record == null)
            {
                record = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement("file"));
                record.SetAttribute("id", id);
            }
            record.SetAttribute("name", fileName);
            record.SetAttribute("flag", flag.ToString());
            Directory.CreateDirectory(Path.GetDirectoryName(xmlFile));
            document.Save(xmlFile);
        }
    }
}
