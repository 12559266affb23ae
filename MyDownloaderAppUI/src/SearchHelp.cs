/*
 * Reads the comma-separated publisher order once from the saved MachineTypeNode list, strips its
 * spaces and keeps it for the rest of the process.
 */
using common;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 检索用的出版社列表
    /// </summary>
    public class SearchHelp
    {
        private static string allPublishList;

        /// <summary>
        /// 全部出版社（版本）的排列顺序，逗号分隔（MachineTypeNode.xml 的 allpublish）
        /// </summary>
        public static string allpublish
        {
            get
            {
                if (allPublishList == null)
                {
                    allPublishList = MachineTypeNode.LoadSavedList("allpublish").Replace(" ", "");
                }
                return allPublishList;
            }
        }
    }
}
