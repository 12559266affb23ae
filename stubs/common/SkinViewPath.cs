// Stand-in for the maker's common library (SkinViewPath), written from this program's calls.
using System.IO;
using System.Windows.Forms;

namespace common
{
    /// <summary>
    /// 界面皮肤图片所在目录
    /// </summary>
    public class SkinViewPath
    {
        /// <summary>
        /// 默认皮肤目录（程序目录下 Skins/default，不带结尾分隔符）
        /// </summary>
        public string GetDefaultViewPathShow()
        {
            return Path.Combine(Path.Combine(Application.StartupPath, "Skins"), "default");
        }
    }
}
