// Stand-in for the maker's gallery control (ZGridViewPanel), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace GARSAVO.LM.Controls.CustomControls.JGridView
{
    /// <summary>
    /// 画廊内容：各组自上而下排列，每组一行标题、下面按列排各项；单击某项发出 ZGridViewItemClick。
    /// </summary>
    public class ZGridViewPanel : Panel
    {
        private const int Gap = 10;
        private List<ZGridViewGroup> groups = new List<ZGridViewGroup>();
        private List<ZGridViewItem> items = new List<ZGridViewItem>();

        public event EventHandler<ZGridViewItemEventArgs> ZGridViewItemClick;

        public List<ZGridViewGroup> Groups
        {
            get { return this.groups; }
        }

        public List<ZGridViewItem> Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// 读 startupPath\Config\MainFormPic.xml：根 zGridViews 下 name 等于 model 的 zGridView 节点，
        /// 其中每个 zGridViewGroup（text、columnCount、itemDisplayStyle、itemWidth、itemHeight）
        /// 是一组，组内每个 zGridViewItem（text、imagePath，图片路径相对程序目录）是一项。
        /// itemDisplayStyle 取 ToolStripItemDisplayStyle 的值：1 文字，2 图片，3 图片和文字。
        /// </summary>
        public void FromXML(string startupPath, string model)
        {
            this.Controls.Clear();
            this.groups.Clear();
            this.items.Clear();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Path.Combine(Path.Combine(startupPath, "Config"), "MainFormPic.xml"));
            foreach (XmlNode view in xmlDoc.SelectSingleNode("zGridViews").ChildNodes)
            {
                if (view.NodeType != XmlNodeType.Element || Attribute(view, "name") != model)
                {
                    continue;
                }
                foreach (XmlNode groupNode in view.SelectNodes("zGridViewGroup"))
                {
                    ZGridViewGroup group = new ZGridViewGroup();
                    group.Header.Text = Attribute(groupNode, "text");
                    group.ColumnCount = int.Parse(Attribute(groupNode, "columnCount"));
                    group.ItemWidth = int.Parse(Attribute(groupNode, "itemWidth"));
                    group.ItemHeight = int.Parse(Attribute(groupNode, "itemHeight"));
                    ToolStripItemDisplayStyle style = (ToolStripItemDisplayStyle)int.Parse(Attribute(groupNode, "itemDisplayStyle"));
                    foreach (XmlNode itemNode in groupNode.SelectNodes("zGridViewItem"))
                    {
                        ZGridViewItem item = new ZGridViewItem();
                        item.Text = Attribute(itemNode, "text");
                        item.ImagePath = Attribute(itemNode, "imagePath");
                        item.Image = LoadImage(startupPath, item.ImagePath);
                        item.DisplayStyle = style;
                        item.Group = group;
                        item.Click += new EventHandler(this.item_Click);
                        group.Items.Add(item);
                        this.items.Add(item);
                    }
                    this.groups.Add(group);
                }
                break;
            }
            this.LayoutGroups();
        }

        private void LayoutGroups()
        {
            int y = Gap;
            int width = 0;
            foreach (ZGridViewGroup group in this.groups)
            {
                int rowWidth = group.ColumnCount * (group.ItemWidth + Gap);
                group.Header.Font = new Font(this.Font, FontStyle.Bold);
                group.Header.Bounds = new Rectangle(Gap, y, Math.Max(rowWidth - Gap, 200), 24);
                this.Controls.Add(group.Header);
                y += 28;
                for (int i = 0; i < group.Items.Count; i++)
                {
                    group.Items[i].Bounds = new Rectangle(Gap + (i % group.ColumnCount) * (group.ItemWidth + Gap),
                        y + (i / group.ColumnCount) * (group.ItemHeight + Gap), group.ItemWidth, group.ItemHeight);
                    this.Controls.Add(group.Items[i]);
                }
                int rows = (group.Items.Count + group.ColumnCount - 1) / group.ColumnCount;
                y += rows * (group.ItemHeight + Gap) + Gap;
                width = Math.Max(width, rowWidth + Gap);
            }
            this.Size = new Size(width, y);
        }

        private void item_Click(object sender, EventArgs e)
        {
            if (this.ZGridViewItemClick != null)
            {
                this.ZGridViewItemClick(this, new ZGridViewItemEventArgs((ZGridViewItem)sender));
            }
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? "" : attribute.Value;
        }

        private static Image LoadImage(string startupPath, string imagePath)
        {
            if (imagePath.Length == 0)
            {
                return null;
            }
            string path = Path.Combine(startupPath, imagePath.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
            {
                return null;
            }
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
        }
    }
}
