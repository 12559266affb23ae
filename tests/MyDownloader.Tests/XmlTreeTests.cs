/*
 * Checks that XmlTree.load turns an XML file into TreeView nodes, with and without an XML
 * declaration. The text attribute becomes the node text, name the node name and img the image
 * index, and nested elements become child nodes.
 */
using System.IO;
using System.Windows.Forms;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    public class XmlTreeTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("<?xml version=\"1.0\" encoding=\"utf-8\"?>")]
        public void LoadFillsTheTreeFromTheXmlAttributes(string declaration)
        {
            // The temp file is deleted only after all asserts pass.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, declaration + "<root text=\"全部\" name=\"all\" img=\"2\"><m text=\"型号A\" name=\"A\" img=\"3\"><c text=\"语文\" name=\"A1\" img=\"4\"/></m></root>");
            using (TreeView tree = new TreeView())
            {
                XmlTree.load(file, tree);
                TreeNode root = tree.Nodes[0];
                Assert.Equal("全部", root.Text);
                Assert.Equal(2, root.ImageIndex);
                Assert.Equal("A", root.Nodes[0].Name);
                Assert.Equal("语文", root.Nodes[0].Nodes[0].Text);
            }
            File.Delete(file);
        }
    }
}
