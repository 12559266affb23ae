// Stand-in for the maker's common library (ExcelPathIniOperator), written from this program's calls.
using System.IO;
using System.Windows.Forms;

namespace common
{
    /// <summary>
    /// 读取数据文件的服务器地址与本地目录（程序目录下 Config/ExcelPath.ini，[ExcelPath] 节）
    /// </summary>
    public class ExcelPathIniOperator
    {
        public ExcelPathDirectory ReadIni()
        {
            string file = Path.Combine(Path.Combine(Application.StartupPath, "Config"), "ExcelPath.ini");
            ExcelPathDirectory excelPathDirectory = new ExcelPathDirectory();
            excelPathDirectory.ServersDirectory = IniFile.Read(file, "ExcelPath", "ServersDirectory");
            excelPathDirectory.DownloadEDBCServersPath = IniFile.Read(file, "ExcelPath", "DownloadEDBCServersPath");
            excelPathDirectory.DownloadTmpServersPath = IniFile.Read(file, "ExcelPath", "DownloadTmpServersPath");
            excelPathDirectory.LocalDirectory = IniFile.Read(file, "ExcelPath", "LocalDirectory");
            return excelPathDirectory;
        }
    }
}
