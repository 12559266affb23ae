// Stand-in for the maker's common library (UpdatDataTimeConfig), written from this program's calls.
using System.IO;
using System.Windows.Forms;

namespace common
{
    /// <summary>
    /// 目录数据定时更新的间隔（程序目录下 Config/UpdatDataTimeConfig.ini，[UpdateDataTime] TimeUpdateSecond）
    /// </summary>
    public class UpdatDataTimeConfig
    {
        private int timeUpdateSecond = 180;

        /// <summary>
        /// 更新间隔秒数；未设置或不是数字时为 180
        /// </summary>
        public int TimeUpdateSecond
        {
            get { return this.timeUpdateSecond; }
        }

        public void ReadIni()
        {
            string file = Path.Combine(Path.Combine(Application.StartupPath, "Config"), "UpdatDataTimeConfig.ini");
            int seconds;
            if (int.TryParse(IniFile.Read(file, "UpdateDataTime", "TimeUpdateSecond"), out seconds))
            {
                this.timeUpdateSecond = seconds;
            }
        }
    }
}
