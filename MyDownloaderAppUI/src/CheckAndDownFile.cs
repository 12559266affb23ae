/*
 * Keeps local .EDBC data files usable. It unpacks their .ZIP archives, and it fetches a fresh
 * archive from the server when an archive fails to unpack or when neither file exists.
 * DownLoadDataFile handles one file on the caller's thread. DepressOtherZipFile starts a separate
 * thread that applies the same recovery to every .ZIP in a folder and then deletes .EDBK files.
 * Both paths rely on ExcelFileOperator: UnMakeZipFile reports failure with the string "Error",
 * GetExcelPathDirectory supplies the server folder, and DownAndUnMakeZipFile downloads and unpacks
 * the archive.
 */
using System;
using System.IO;
using System.Threading;
using common;
using System.Windows.Forms;
namespace common
{
    static class CheckAndDownFile
    {
        public static void DownLoadDataFile(string excelPath)
        {
            // The replace is case-sensitive, so a path without the upper-case ".EDBC" text leaves
            // zipFileName equal to excelPath.
            string zipFileName = excelPath.Replace(".EDBC", ".ZIP");
            System.IO.FileInfo fi = new System.IO.FileInfo(zipFileName);
            // Short-circuiting means fi.Length is read only for an existing file, where it cannot
            // throw. An empty archive is treated like a missing one and falls through to the .EDBC
            // check.
            if (System.IO.File.Exists(zipFileName) && fi.Length > 0)
            {
                //zip文件存在，解压zip文件
                ExcelFileOperator excelFileOperator = new ExcelFileOperator();
                // Unpacks into the archive's own folder, which is the text before the last
                // directory separator.
                string retFlag = excelFileOperator.UnMakeZipFile(zipFileName, zipFileName.Substring(0, zipFileName.LastIndexOf(Path.DirectorySeparatorChar)), "");
                if (retFlag.Equals("Error"))
                {
                    //Zip文件损坏，重新下载数据文件
                    try
                    {
                        // If the first delete throws, the second is skipped, but the download
                        // below still runs.
                        File.Delete(zipFileName);
                        File.Delete(excelPath);
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();//有可能能看到xls或者edbc的文件不能删除，就先不删除吧
                    }
                    ExcelPathDirectory excelPathDirectory = excelFileOperator.GetExcelPathDirectory();
                    // The file name is the text between the last separator and the last dot. For
                    // example, C:\data\A1.EDBC gives "A1", so url is ServersDirectory + "A1.ZIP".
                    string url = excelPathDirectory.ServersDirectory + excelPath.Substring(excelPath.LastIndexOf(Path.DirectorySeparatorChar)+1, (excelPath.LastIndexOf(".") - excelPath.LastIndexOf(Path.DirectorySeparatorChar)) - 1) + ".ZIP";
                    bool flag = excelFileOperator.DownAndUnMakeZipFile(url, excelPath);
                    if (flag)
                    {
                        File.Delete(zipFileName);
                    }
                    excelFileOperator = null;
                    excelPathDirectory = null;
                    return;
                }
            }
            else if( !System.IO.File.Exists(excelPath))
            {
                //zip文件不存在，而且edbc文件也不存在，就重新下载数据文件
                ExcelFileOperator excelFileOperator = new ExcelFileOperator();
                // Reached when the archive is missing or empty and the .EDBC file is also absent;
                // an existing .EDBC with no archive is left alone.
                ExcelPathDirectory excelPathDirectory = excelFileOperator.GetExcelPathDirectory();
                string url = excelPathDirectory.ServersDirectory + excelPath.Substring(excelPath.LastIndexOf(Path.DirectorySeparatorChar)+1, (excelPath.LastIndexOf(".") - excelPath.LastIndexOf(Path.DirectorySeparatorChar)) - 1) + ".ZIP";
                bool flag=excelFileOperator.DownAndUnMakeZipFile(url, excelPath);
                if (flag)
                {
                    File.Delete(zipFileName);
                }
                excelFileOperator = null;
                excelPathDirectory = null;
            }
        }

        /// <summary>
        /// Guards against starting a second scan. Only DepressOtherZipFile sets it and nothing in
        /// this class clears it, so calls after the first do nothing.
        /// </summary>
        private static bool isDepressing;
         /// <summary>
        /// 当存在压缩文件时解压EDBC文件
        /// </summary>
        /// <param name="strDirectory"></param>
        public static void DepressOtherZipFile(string strDirectory)
        {
            if (!isDepressing )
            {               
             // The scan runs on a separate thread so this call returns at once; the directory
             // string is passed as the thread's object argument.
             Thread newthread=new Thread (new ParameterizedThreadStart(DepressOtherZipFileThread));
                newthread.Start(strDirectory);
                isDepressing = true;
            }
           
        }

        private static void DepressOtherZipFileThread(object o)
        {
            Thread.Sleep(2000);
            string strDirectory = o.ToString();
            DirectoryInfo dir = new DirectoryInfo(strDirectory);
            // Only the top folder is scanned. Unlike DownLoadDataFile, an archive that unpacks
            // without "Error" is left on disk.
            FileInfo[] fi = dir.GetFiles("*.ZIP");
            foreach (FileInfo file in fi)
            {
                // An exception for one archive is caught so the loop moves on to the next file.
                try
                {
                    //先查看Excel文件是否存在
                    string excelPath = file.FullName.Replace(".ZIP", ".EDBC");
                    string zipFileName = file.FullName;
                    ExcelFileOperator excelFileOperator = new ExcelFileOperator();
                    string retFlag = excelFileOperator.UnMakeZipFile(zipFileName, zipFileName.Substring(0, zipFileName.LastIndexOf(Path.DirectorySeparatorChar)), "");
                    // Same recovery as DownLoadDataFile: delete both files, rebuild the server URL
                    // from the file name and download again.
                    if (retFlag.Equals("Error"))
                    {
                        //Zip文件损坏，重新下载数据文件
                        try
                        {
                            File.Delete(zipFileName);
                            File.Delete(excelPath);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();//有可能能看到xls或者edbc的文件不能删除，就先不删除吧
                        }
                        ExcelPathDirectory excelPathDirectory = excelFileOperator.GetExcelPathDirectory();
                        string url = excelPathDirectory.ServersDirectory + excelPath.Substring(excelPath.LastIndexOf(Path.DirectorySeparatorChar) + 1, (excelPath.LastIndexOf(".") - excelPath.LastIndexOf(Path.DirectorySeparatorChar)) - 1) + ".ZIP";
                        bool flag = excelFileOperator.DownAndUnMakeZipFile(url, excelPath);
                        if (flag)
                        {
                            File.Delete(zipFileName);
                        }
                        excelFileOperator = null;
                        excelPathDirectory = null;
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    continue;
                }
            }
            //删掉*.edbk文件
            fi = dir.GetFiles("*.EDBK");
            // Each .EDBK file is deleted on its own; one that cannot be deleted is skipped.
            foreach (FileInfo file in fi)
            {
                try
                {
                   file.Delete();
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    continue;
                }
            }
        }
    }
}
