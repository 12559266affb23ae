// Stand-in for the maker's common library (DownQueueSynSettingIni), written from this program's calls.
using System.IO;

namespace common
{
    /// <summary>
    /// 用户的下载队列与下载完成后同步设置（用户数据目录下 DownQueueSynSetting.ini）
    /// </summary>
    public class DownQueueSynSettingIni
    {
        private string FileName
        {
            get { return Path.Combine(EnvironmentDirectory.GetEnvironmentDirectory(), "DownQueueSynSetting.ini"); }
        }

        public string ReadQueueIniKeys(string section, string key)
        {
            return IniFile.Read(this.FileName, section, key);
        }

        public string ReadSynIniKeys(string section, string key)
        {
            return IniFile.Read(this.FileName, section, key);
        }

        public void WriteQueueIni(string section, string key, string value)
        {
            IniFile.Write(this.FileName, section, key, value);
        }
    }
}
