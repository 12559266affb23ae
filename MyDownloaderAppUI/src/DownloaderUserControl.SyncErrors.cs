/*
 * Keeps a sync configuration file on the chosen drive and moves sync-related prompts onto the
 * control's UI thread. createHideFile(diskPath) makes sure "synConfig\synFinishConfig.xml" exists
 * with a "depress" root, creating it when needed, then records the drive in oldDiskPath and copies
 * the file into the environment directory. Prompt text is read from ReadSynIni by section and key.
 * SynError shows a message from a new thread, which then Invokes onto the UI thread so the raising
 * thread does not wait. The prompt methods store the user's answers in the shared fields
 * NoDiskFreeSpaceFormReturn, NoDiskFreeSpace and SynFileNotExistErrorShowAgain.
 */
using System;
using System.Windows.Forms;
using File = System.IO.File;
using System.Threading;
using System.IO;
using System.Xml;
using System.Text;
using BBKEDUSoftApp;
using CommControl;
using GARRANIXDepressLibrary;
using common;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, MyDownloader.App.SingleInstancing.ISingleInstanceEnforcer
    {
        public delegate void AddSysCurrentPcFileInfoDelegate(GARRANIXDepressLibrary.DepressionNode addNode);
        /// <summary>
        /// On the UI thread this forwards directly to softMainForm.addSysCurrentPcFileInfo. From
        /// any other thread it posts the call with BeginInvoke and returns before the node is
        /// added.
        /// </summary>
        public void AddSysCurrentPcFileInfo(DepressionNode addNode)
        {
            if (!this.InvokeRequired)
            {
                softMainForm.addSysCurrentPcFileInfo(addNode);
            }
            else
            {
                AddSysCurrentPcFileInfoDelegate be = AddSysCurrentPcFileInfo;
                // BeginInvoke needs the window handle, so this loop waits without sleeping until
                // the handle is created.
                while (!this.IsHandleCreated)
                {

                }
                this.BeginInvoke(be, addNode);
            }
        }
        /// <summary>
        /// 当用户选择同步盘符时，复制盘符下的同步配置文件到同步应用程序下
        /// </summary>
        /// <param name="diskPath"></param>
        public void createHideFile(String diskPath)
        {
            try
            {
                // diskPath is joined to the rest of the path without a separator, so it must end
                // with one: "E:\" gives "E:\synConfig\synFinishConfig.xml". A null or empty path
                // does nothing.
                if (diskPath != null && !diskPath.Equals(""))
                {
                    if (!File.Exists(diskPath + "synConfig\\synFinishConfig.xml"))
                    {
                        createHideFile(diskPath + "synConfig\\", "synFinishConfig.xml");
                    }
                    else
                    {
                        String fileName = diskPath + "synConfig\\synFinishConfig.xml";
                        // An existing file that cannot be parsed or has no root "depress" element
                        // is overwritten with a new, empty one.
                        bool exsitOurFile = checkOurXmlFile(fileName);
                        if (!exsitOurFile)
                        {
                            createHideFile(diskPath + "synConfig\\", "synFinishConfig.xml");
                        }
                    }
                    // Any exception before this point is caught silently, so oldDiskPath keeps its
                    // old value and the caller gets no signal.
                    oldDiskPath = diskPath;
                    // Overwrite is true, so this replaces any earlier copy in the environment
                    // directory.
                    File.Copy(diskPath + "synConfig\\synFinishConfig.xml", EnvironmentDirectory.GetEnvironmentDirectory() + "synFinishConfig.xml", true);
                }
            }
            catch (Exception e)
            {
            }
        }

        public bool checkOurXmlFile(string filePath)
        {
            XmlDocument xDoc = new XmlDocument();
            try
            {
                xDoc.Load(filePath);
                // Called on the document, this path matches only a root element named "depress".
                XmlNode xn = (XmlNode)xDoc.SelectSingleNode("depress");
                if (xn != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // A missing file or malformed XML gives false, so the caller recreates the file.
                return false;
            }
        }

        /// <summary>
        /// 当文件不存在时，创建文件同时创建隐藏目录
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        public void createHideFile(String filePath, String fileName)
        {
            try
            {
                if (filePath != null)
                {
                    // This has no effect if the directory already exists. fileName is appended
                    // directly, so filePath must end with a separator.
                    DirectoryInfo configPath = Directory.CreateDirectory(filePath);
                    XmlTextWriter writer = new XmlTextWriter(filePath + fileName, System.Text.Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("depress");
                    writer.WriteEndElement();
                    writer.Close();
                    FileAttributes att = FileAttributes.Hidden;
                    // Hidden is set on the directory, not the XML file, and it replaces all of
                    // that directory's other attributes.
                    File.SetAttributes(filePath, att);
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// 当磁盘空间不足时提示
        /// </summary>
        private delegate void synNoSpaceNoTipFormCallBack();
        /// <summary>
        /// Invoke is synchronous, so a background caller waits until the box is closed and the
        /// fields are set.
        /// </summary>
        private void synNoSpaceNoTipForm()
        {
            if (this.InvokeRequired)
            {
                synNoSpaceNoTipFormCallBack s = new synNoSpaceNoTipFormCallBack(synNoSpaceNoTipForm);
                this.Invoke(s);
            }
            else
            {
                using (MyMessageBox m = new MyMessageBox())
                {
                    ReadSynIni ri = new ReadSynIni();
                    m.show(ri.ReadIniKeys("DownloadModel", "DiskNotEnoughConntion"), true, true, null, "");
                    // NoDiskFreeSpace is updated only when Returnflag is true. Otherwise it keeps
                    // its previous value.
                    NoDiskFreeSpaceFormReturn = m.Message.Returnflag;
                    if (NoDiskFreeSpaceFormReturn)
                    {
                        NoDiskFreeSpace = m.Message.NoAskFlag;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 当指定的第三方程序不存在时提示
        /// </summary>
        /// <param name="fileName"></param>
        private delegate void SynFileNotExistErrorFormCallBack(string fileName);
        private void SynFileNotExistErrorForm(string fileName)
        {
            if (this.InvokeRequired)
            {
                SynFileNotExistErrorFormCallBack s = new SynFileNotExistErrorFormCallBack(SynFileNotExistErrorForm);
                this.Invoke(s, fileName);
            }
            else
            {
                using (CommControl.MyMessageBox m = new MyMessageBox())
                {
                    ReadSynIni ri = new ReadSynIni();
                    // The file name comes first, followed by two spaces and the localized message.
                    m.show(fileName + "  " + ri.ReadIniKeys("DownloadModel", "SynFileNotExistError"), true, true, null, "");
                    if (m.Message.Returnflag)
                    {
                        // As with the disk-space prompt, the flag changes only when Returnflag is
                        // true.
                        SynFileNotExistErrorShowAgain = m.Message.NoAskFlag;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 当消息类库抛出异常时提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Instance_SynError(object sender, MyDownloader.Core.MessageBoxErrorEventArgs e)
        {
            ReadSynIni ri = new ReadSynIni();
            // e.Section and e.Text are used as the ini section and key that select the text shown,
            // not as the message itself.
            SynError(ri.ReadIniKeys(e.Section, e.Text));
        }

        /// <summary>
        /// 用一个线程来打开提示框，以免阻塞其他线程，
        /// </summary>
        /// <param name="information"></param>
        private void SynError(string information)
        {
            // Each error gets its own thread. That thread, not the one raising the event, blocks
            // on Invoke.
            Thread th = new Thread(new ParameterizedThreadStart(SynErrorThread));
            th.Start(information);
        }
        private void SynErrorThread(object o)
        {
            try
            {
                // Exceptions are swallowed here, for example from Invoke on a disposed control, so
                // the thread ends quietly.
                SynErrorForm(o.ToString());
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// 弹出提示框
        /// </summary>
        /// <param name="information">异常信息</param>
        private delegate void SynErrorFormCallBack(String information);
        private void SynErrorForm(String information)
        {
            if (this.InvokeRequired)
            {
                SynErrorFormCallBack s = new SynErrorFormCallBack(SynErrorForm);
                this.Invoke(s, information);
            }
            else
            {
                MyMessageBox m = new MyMessageBox();
                m.show(information, false, null);
            }
        }

        /// <summary>
        /// Exceptions thrown during disposal, including from base.Dispose, are caught and ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                        components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception e)
            {

            }
        }
    }
}
