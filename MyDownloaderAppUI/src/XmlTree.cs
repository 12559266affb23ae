using System;
using System.Xml;
using System.Windows.Forms;//树型控件引用

namespace MyDownloader.App.UI
{
    public class XmlTree
    {
        //导入xml数据到树控件

        /// <summary>
        /// 导入xml数据到树控件
        /// </summary>
        /// <param name="xmlFileName">xml文件路径</param>
        /// <param name="treeView">树控件对象</param>
        public static void load(String xmlFileName, TreeView treeView)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external resources the file references, such as a DTD, are not
            // fetched while loading.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(xmlFileName);//引入xml文档
            }
            catch (Exception e)
            {
                // On a load error the tree has not been cleared yet, so it keeps its previous
                // nodes.
                MessageBox.Show(e.Message);
                return;
            }
            // The root element is the document element, so a declaration or comment before it
            // is skipped.
            XmlNode xmlRoot = xmlDoc.DocumentElement;//检索根节点
            // Clearing first stops repeated loads from stacking several root nodes.
            treeView.Nodes.Clear();
            //检索节点属性
            String text = xmlRoot.Attributes.Item(0).Value;//获取第一个属性
            String name = xmlRoot.Attributes.Item(1).Value;
            int imageIndex = int.Parse(xmlRoot.Attributes.Item(2).Value);
            // Both image indexes start at 0 and only ImageIndex is replaced, so the selected image
            // stays 0: an index of 3 shows image 3 until the node is selected.
            TreeNode rootNode = new TreeNode(text, 0, 0);//设置顶层节点
            rootNode.Name = name;
            rootNode.ImageIndex = imageIndex;
            treeView.Nodes.Add(rootNode);//加载节点到树
            passThrough(xmlRoot, rootNode);//遍历xml文档树并添加节点
            rootNode.Expand();//展开根节点
        }
        /// <summary>
        /// 迭代遍历方法
        /// </summary>
        /// <param name="xmlRoot">xml文档根节点</param>
        /// <param name="rootNode">显示根节点</param>
        public static void passThrough(XmlNode xmlRoot, TreeNode rootNode)
        {
            if (xmlRoot.HasChildNodes)
            {
                for (int i = 0; i < xmlRoot.ChildNodes.Count; i++)
                {
                    XmlNode xmlNode = xmlRoot.ChildNodes[i];//获取当前节点
                    // Text, comment and whitespace nodes have no attribute collection and are
                    // skipped, while elements always have one.
                    if (xmlNode.Attributes == null)
                    {
                        continue;
                    }
                    //检索节点属性
                    String name = xmlNode.Name;
                    // An element without attributes keeps these defaults: empty text, its element
                    // name and image 1.
                    String text = "";
                    int imageIndex = 1;
                    // Each pass reads the same first three attributes, so an element needs either
                    // none or at least three.
                    for (int j = 0; j < xmlNode.Attributes.Count; j++)
                    {
                        text = xmlNode.Attributes.Item(0).Value;//获取第一个属性
                        name = xmlNode.Attributes.Item(1).Value;
                        imageIndex = int.Parse(xmlNode.Attributes.Item(2).Value);
                    }
                    //添加节点
                    TreeNode curNode = new TreeNode(text, 0, 0);
                    curNode.Name = name;
                    curNode.ImageIndex = imageIndex;
                    rootNode.Nodes.Add(curNode);
                    // Recursing through each element nests its descendants to the full depth of
                    // the XML.
                    passThrough(xmlNode, curNode);
                }

            }
        }
    }
}
