/*
 * Backs the basic-settings tab and a small shutdown helper. When built, the control loads its
 * header image and sets each option from two stores: whether a value exists under the current
 * user's Run registry key (start with the system), and the string fields of the record returned by
 * OptionRecordOpra. SetBaseOptionRecord goes the other way: it first writes or deletes the Run
 * value, then stores every option as a "True"/"False" string and saves the record. The Paint
 * handlers draw a separator line under three of the panels. ShutDownClass hands a fixed set of
 * exit flags to WinClose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security;
using System.Security.Permissions;
using common;


namespace MyDownloader.App.UI
{
    /// <summary>
    /// 选项卡中的基本设置的类
    /// </summary>
    public partial class BaseSetUserControl : UserControl
    {
        /// <summary>
        /// Name of the value under the Run key; IsExistKey and DeleteKey match it ignoring case, so
        /// "garranixdownload" counts as the same entry.
        /// </summary>
        private string keyName = "GARRANIXDownload";

        /// <summary>
        /// 默认实现
        /// </summary>
        public BaseSetUserControl()
        {
            InitializeComponent();
            // A missing skin folder or image is ignored here, so the header panel just shows no
            // background and the control still builds.
            try
            {
                SkinViewPath svp = new SkinViewPath();
                string filepath = svp.GetDefaultViewPathShow() + "/MyDownloader/";
                this.panel1.BackgroundImage = Image.FromFile(filepath + "settile.png");
            }
            catch (Exception)
            {
            }
            // Runs after InitializeComponent, because it needs the check boxes and radio buttons
            // to exist.
            changeChChecked();
        }

        /// <summary>
        /// 绘制边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panel2_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Only the bottom edge has width 1; the other three are 0, so a single line is
                // drawn under the panel as a separator.
                ControlPaint.DrawBorder(
                e.Graphics, (sender as Panel).ClientRectangle,
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//左
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//上
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//右
                Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid);//下
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 绘制边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panel3_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Same bottom-only separator as panel2.
                ControlPaint.DrawBorder(
                e.Graphics, (sender as Panel).ClientRectangle,
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//左
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//上
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//右
                Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid);//下
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 根据注册表和保存的设置初始化各选项的勾选状态
        /// </summary>
        public void changeChChecked()
        {
            // Auto-start is not read from the saved record; it reflects whether the Run value is
            // present right now.
            chkBoxAutoStart.Checked = this.IsExistKey();
            OptionRecordOpra option = new OptionRecordOpra();
            OptionRecord temp = option.GetOptionRecord();
            // Any stored text other than "false" (any case) counts as checked. For example "False"
            // becomes "false" and clears the box, while "True" or an empty string checks it.
            chbAutoDownload.Checked = !temp.AutoDownload.ToLower().Equals("false");
            chbAutoSuggest.Checked = !temp.AutoSuggest.ToLower().Equals("false");
            chbAutoLogin.Checked = !temp.AutoLogin.ToLower().Equals("false");
            chbAutoShut.Checked = !temp.ShutSuggest.ToLower().Equals("false");
            // MiniTray is the only field tested for null. A null or "false" value selects "exit
            // program", so one of the two radio buttons is always selected.
            if (temp.MiniTray != null && !temp.MiniTray.ToLower().Equals("false"))
            {
                radioBtnTray.Checked = true;
            }
            else
            {
                radioBtnClose.Checked = true;
            }
            scanTimes.Checked = !temp.ScanTime.ToLower().Equals("false");
            chbScreenHelp.Checked = !temp.ScreenHelp.ToLower().Equals("false");
            chbAutoRunSoft.Checked = !temp.AutoStartSoft.ToLower().Equals("false");
            checkBoxOpenGuide.Checked = !temp.OpenGuide.ToLower().Equals("false");
        }

        /// <summary>
        /// 写入/删除注册表键
        /// </summary>
        public void chkBoxAutoStart_CheckedChanged()
        {
            // The value written to the Run key is the full path of this executable in the
            // application's startup folder.
            string appPath = System.IO.Path.Combine(Application.StartupPath, @"GARSAVOStudyManager.exe");
            // Only the fully checked state writes the value; any other state removes it.
            if (chkBoxAutoStart.CheckState == CheckState.Checked)
            {
                // WriteKey's true/false result is not used here.
                WriteKey(keyName, appPath);
            }
            else
            {
                DeleteKey(keyName);
            }
        }

        /// <summary>
        /// 是否存在建
        /// </summary> 
        public bool IsExistKey()
        {
            bool _exist = false;
            RegistryPermission writePermission = new RegistryPermission(RegistryPermissionAccess.AllAccess,
                                                                         @"CurrentUser\Microsoft\Windows\CurrentVersion\Run");
            // Asserts registry access for this call under code access security; RevertAssert below
            // ends the assert.
            writePermission.Assert();
            string[] aimNames = new string[] { };
            try
            {
                RegistryKey LM = Registry.CurrentUser;
                // If the Run key is missing, OpenSubKey returns null and GetValueNames then
                // throws, so the method reports false through the catch.
                RegistryKey aimdir = LM.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                aimNames = aimdir.GetValueNames();
            }
            catch
            {
                return false;
            }
            CodeAccessPermission.RevertAssert();
            // Scans value names instead of reading the value, so the match ignores case.
            foreach (string strTemp in aimNames)
            {
                if (strTemp.ToUpper() == keyName.ToUpper())
                {
                    _exist = true;
                    return _exist;
                }
            }
            return _exist;
        }

        /// <summary>
        /// 写入注册表
        /// </summary>
        /// <param name="keyName">名称</param>
        /// <param name="keyValue">值</param>
        public bool WriteKey(string keyName, string keyValue)
        {
            RegistryPermission writePermission = new RegistryPermission(RegistryPermissionAccess.AllAccess,
                                                                         @"CurrentUser\Microsoft\Windows\CurrentVersion\Run");
            writePermission.Assert();
            RegistryKey LM = Registry.CurrentUser;
            try
            {
                // CreateSubKey opens the Run key or creates it if it is absent; SetValue replaces
                // any value already stored under the same name.
                RegistryKey runKeys = LM.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
                runKeys.SetValue(keyName, keyValue);
                LM.Close();
                // True means the value was written; any exception gives false.
                return true;
            }
            catch
            {
                CodeAccessPermission.RevertAssert();
                return false;
            }
        }

        /// <summary>
        /// 删除键
        /// </summary>
        /// <param name="keyName"></param>
        public void DeleteKey(string keyName)
        {
            RegistryPermission writePermission = new RegistryPermission(RegistryPermissionAccess.AllAccess,
                                                                         @"CurrentUser\Microsoft\Windows\CurrentVersion\Run");
            writePermission.Assert();
            RegistryKey LM = Registry.CurrentUser;
            try
            {
                RegistryKey aimdir = LM.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                string[] aimNames = aimdir.GetValueNames();
                // Removes every value name that matches ignoring case, not only an exact-case
                // match.
                foreach (string strTemp in aimNames)
                {
                    if (strTemp.ToUpper() == keyName.ToUpper())
                    {
                        // Passing false means a value that no longer exists does not throw.
                        aimdir.DeleteValue(strTemp, false);
                    }
                }
            }
            catch
            {
            }
            // Errors such as a missing Run key are swallowed, so a failed delete is silent.
            CodeAccessPermission.RevertAssert();
        }

        /// <summary>
        /// 设置选项卡
        /// </summary>
        public void SetBaseOptionRecord()
        {
            // The registry is updated before the record is saved, so auto-start takes effect even
            // though it is not stored in the record.
            this.chkBoxAutoStart_CheckedChanged();//选中与否开机 启动状态
            OptionRecordOpra option = new OptionRecordOpra();
            // Reloads the stored record and overwrites only the fields below, so any other fields
            // keep their saved values.
            OptionRecord reocrd = option.GetOptionRecord();//获取
            // bool.ToString gives "True" or "False", which changeChChecked reads back as checked
            // or unchecked.
            reocrd.AutoDownload = chbAutoDownload.Checked.ToString();//开机后自动下载
            reocrd.AutoSuggest = chbAutoSuggest.Checked.ToString();//开启每日提示更新
            reocrd.AutoLogin = chbAutoLogin.Checked.ToString();//开机后自动登陆
            reocrd.ShutSuggest = chbAutoShut.Checked.ToString();//关闭正在下载的提示
            //保存托盘勾选状态
            reocrd.MiniTray = radioBtnTray.Checked.ToString();//最小化到托盘
            reocrd.ScreenHelp = chbScreenHelp.Checked.ToString();//是否有开启屏幕帮助
            reocrd.AutoStartSoft = chbAutoRunSoft.Checked.ToString();//启机后启动下载助手
            reocrd.ScanTime = scanTimes.Checked.ToString();//是否开启定期扫描功能
            reocrd.OpenGuide = checkBoxOpenGuide.Checked.ToString();//是否打开了设置向导
            option.SaveOptionRecord(reocrd);
        }

        /// <summary>
        /// 绘制边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panel4_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Same bottom-only separator as panel2.
                ControlPaint.DrawBorder(
                e.Graphics, (sender as Panel).ClientRectangle,
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//左
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//上
                Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,//右
                Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid);//下
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// 关闭电脑的类
    /// </summary>
    public class ShutDownClass
    {
        /// <summary>
        /// Exit flags in the Windows ExitWindowsEx style; they are combined bitwise below.
        /// </summary>
        internal const int EWX_SHUTDOWN = 0x00000001;
        internal const int EWX_FORCE = 0x00000004;
        internal const int EWX_POWEROFF = 0x00000008;
        internal const int EWX_FORCEIFHUNG = 0x00000010;

        /// <summary>
        /// 关机方法
        /// </summary> 
        public void ShutDownNow()
        {
            // Shut down and power off, forcing applications to close; 0x04 | 0x01 | 0x08 | 0x10
            // gives 0x1D.
            WinClose.DoExitWin(EWX_FORCE | EWX_SHUTDOWN | EWX_POWEROFF | EWX_FORCEIFHUNG);
        }
    }
}
