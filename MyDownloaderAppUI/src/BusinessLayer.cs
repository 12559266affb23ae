using System;
using System.Windows.Forms;
namespace MyDownloader.App.UI
{
    /// <summary>		
    /// TreeView operation option state 
    /// </summary>		
    public enum TreeViewOptionState : byte
    {
        /// <summary>		
        /// Machine synchronization
        /// </summary>		
        MACHINEDO = 0,
        /// <summary>		
        /// Download data displayed
        /// </summary>		
        DOWNLOADDO = 1,
        /// <summary>		
        /// Data updated synchronously
        /// </summary>		
        SYNCHINADO = 2,
        /// <summary>
        /// Means that no TreeView operation is in progress.
        /// </summary>
        NULLSTATE = 3
    }
}
namespace MyDownloader.App
{
    /// <summary>
    /// TreeView objects incident
    /// </summary>
    public class TreeViewNodeEventArgs : EventArgs
    {
        private TreeView treeViewer;
        public TreeViewNodeEventArgs(TreeView treeView)
        {
            this.treeViewer = treeView;
        }
        public TreeView TreeViewer
        {
            get { return treeViewer; }
        }
    }
}
