/*
 * Records a tree node before and after a move; the constructor sets both, and either can later be
 * read or replaced.
 */
using System.Windows.Forms;

namespace MyDownloader.App.UI
{
   public class NodeModel
    {
       private TreeNode fromNode;//原来树节点

       public TreeNode FromNode
       {
           get { return fromNode; }
           set { fromNode = value; }
       }
       private TreeNode toNode;//移动后树节点

       public TreeNode ToNode
       {
           get { return toNode; }
           set { toNode = value; }
       }
       public NodeModel(TreeNode fn,TreeNode tn)
       {
           fromNode = fn;
           toNode = tn;
       }
    }
}
