// Stand-in for the maker's common library (ReadSynIni), written from this program's calls.
using System;
using System.IO;
using System.Windows.Forms;

namespace common
{
    /// <summary>
    /// 读取程序的设置与提示文字 INI（默认为程序目录下 Config/Syn.ini）
    /// </summary>
    public class ReadSynIni
    {
        private string fFileName = Path.Combine(Path.Combine(Application.StartupPath, "Config"), "Syn.ini");

        public string FFileName
        {
            get { return this.fFileName; }
            set { this.fFileName = value; }
        }

        public string ReadIniKeys(string section, string key)
        {
            return IniFile.Read(this.fFileName, section, key);
        }

        /// <summary>
        /// 写入键值（没有的文件、节、键都会建立）；写不进去时为 false，同 WritePrivateProfileString
        /// </summary>
        public bool WriteIniKeys(string section, string key, string value)
        {
            try
            {
                IniFile.Write(this.fFileName, section, key, value);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
