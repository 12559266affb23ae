/*
 * A borderless, skinned options dialog that gathers settings views from the app's extensions and
 * shows one at a time in the right-hand panel. On load, each extension's UI part supplies views,
 * and each view whose Text equals one of five fixed titles is docked into pnlExtension and
 * recorded in the Tag of the matching left-side entry. Clicking an entry shows one child of
 * pnlExtension by a fixed index and marks that entry as selected, and the hover handlers use
 * nowPanel to leave the selected entry alone. OK, Cancel, the close panel and the two hotkeys all
 * go through ProcessSettings, which walks the five Tags and hands each view back to its extension
 * to persist, dispose or notify of lost focus.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using MyDownloader.App.Extensions;
using MyDownloader.Core.UI;
using MyDownloader.Core.Extensions;
using MyDownloader.Core;

using common;

namespace MyDownloader.App.UI
{
    public partial class OptionsForm : Form
    {
        #region 方法委托事件

        /// <summary>
        /// Callback that ProcessSettings applies to each tracked extension, always with a
        /// one-element array holding that extension's view.
        /// </summary>
        private delegate void ProcessItemDelegate(IExtension extension, System.Windows.Forms.Control[] options);

        /// <summary>
        /// Within this class it is raised only from btnOK_Click, after settings are persisted and
        /// DialogResult is set to OK. The cancel path never raises it.
        /// </summary>
        public event EventHandler ResponseMainChanged;

        #endregion

        #region 构造函数 委托 事件

        /// <summary>
        /// Border image drawn by OnPaint. It stays null if loading fails, and then nothing extra is
        /// painted.
        /// </summary>
        private Bitmap bit;
        //正在使用的panel
        private Panel nowPanel;
        /// <summary>
        /// Skin folder prefix with a trailing slash, and every image name is appended to it. If
        /// LoadImage fails before assigning it, the empty default makes later loads use bare file
        /// names.
        /// </summary>
        private string picturePath = "";

        public OptionsForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent because it assigns images to the buttons and
            // panels that the designer creates.
            LoadImage();
        }

        private void LoadImage()
        {
            // One try covers every load. The first missing or unreadable file stops the remaining
            // assignments and is swallowed, so the form keeps whatever images were set before the
            // failure.
            try
            {
                SkinViewPath skinViewPath = new SkinViewPath();
                
                //初始化皮肤路径
                picturePath = skinViewPath.GetDefaultViewPathShow() + "/MyDownloader/";

                //背景图片
                bit = new Bitmap(picturePath + "optionborder.png");
                // The color 229,233,241 is also the form's BackColor and TransparencyKey. Pixels
                // of that color in the border image become transparent and show the form
                // background, which the key makes see-through, so the image outlines the visible
                // window.
                bit.MakeTransparent(Color.FromArgb(229, 233, 241));
                this.btnOks.BackgroundImage = Image.FromFile(picturePath + "option_ok_no.png");
                this.btnCancel.BackgroundImage = Image.FromFile(picturePath + "option_cancel_no.png");
                this.panel1.BackgroundImage = Image.FromFile(picturePath + "btn_sz.png");
                this.pathLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg.png");
                this.panel2.BackgroundImage = Image.FromFile(picturePath + "download_sz_close_no.png");
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Draws the border image at the top-left corner before base.OnPaint raises the Paint
        /// event, so any Paint handlers draw on top of it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (bit != null)
                e.Graphics.DrawImage(bit, new Point(0, 0));
            base.OnPaint(e);
        }

        #endregion

        #region 窗体加载

        /// <summary>
        /// Builds the settings pages. For example, if one extension returns a base-settings view
        /// and a path view, both are docked into pnlExtension in that order. baseLabel.Tag and
        /// pathLabel.Tag then each get an ExtensionControl that pairs the extension with its view.
        /// </summary>
        private void OptionsForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Extensions are visited in list order and views are added in the order met. The
                // page switches rely on this putting the base, path, proxy, speed and update-data
                // views at indices 0 to 4.
                for (int i = 0; i < App.Instance.Extensions.Count; i++)
                {
                    IExtension extension = App.Instance.Extensions[i];
                    IUIExtension uiext = extension.UIExtension;
                    if (uiext == null)
                        continue;

                    // A null or empty array means the extension contributes no pages and is
                    // skipped, as is an extension with no UI part.
                    Control[] sett = uiext.CreateSettingsView();
                    if (sett == null || sett.Length == 0)
                        continue;

                    for (int j = 0; j < sett.Length; j++)
                    {
                        // A new ExtensionControl is made for every view, but only views whose Text
                        // matches one of the five titles are stored in a Tag and added to the
                        // panel. Other views are dropped.
                        ExtensionControl item = new ExtensionControl();
                        item.Iextension = extension;
                        // Matching compares the view's Text exactly with the title string. A
                        // second view with the same title overwrites the Tag, but both views stay
                        // in pnlExtension and shift the indices after them.
                        if (sett[j].Text.Equals("基本设置"))
                        {
                            baseLabel.Name = extension.Name;
                            item.Control = sett[j];
                            baseLabel.Tag = item;
                            // The inner label's Click is wired here to the same handler as its
                            // panel, so clicking the title text switches pages as well. The
                            // panel's own Click comes from the designer.
                            this.label3.Click += new System.EventHandler(this.baseLabel_Click);
                            // Fill docking respects pnlExtension's 1-pixel Padding, so the border
                            // drawn by pnlExtension_Paint stays visible around the view.
                            sett[j].Dock = DockStyle.Fill;
                            this.pnlExtension.Controls.Add(sett[j]);
                        }
                        else if (sett[j].Text.Equals("默认路径"))
                        {
                            pathLabel.Name = extension.Name;
                            item.Control = sett[j];
                            pathLabel.Tag = item;
                            this.label1.Click += new System.EventHandler(this.pathLabel_Click);
                            sett[j].Dock = DockStyle.Fill;
                            this.pnlExtension.Controls.Add(sett[j]);
                        }
                        else if (sett[j].Text.Equals("代理"))
                        {
                            proxyLabel.Name = extension.Name;
                            item.Control = sett[j];
                            proxyLabel.Tag = item;
                            this.label2.Click += new System.EventHandler(this.proxyLabel_Click);
                            sett[j].Dock = DockStyle.Fill;
                            this.pnlExtension.Controls.Add(sett[j]);
                        }
                        else if (sett[j].Text.Equals("限速"))
                        {
                            speedLabel.Name = extension.Name;
                            item.Control = sett[j];
                            speedLabel.Tag = item;
                            this.label4.Click += new System.EventHandler(this.speedLabel_Click);
                            sett[j].Dock = DockStyle.Fill;
                            this.pnlExtension.Controls.Add(sett[j]);
                        }
                        else if (sett[j].Text.Equals("更新资料设置"))
                        {
                            // For update data, Name and Tag go on the label rather than on
                            // updateDataPanel, and ProcessSettings reads the label's Tag to match.
                            lblUpateDataSetting.Name = extension.Name;
                            item.Control = sett[j];
                            lblUpateDataSetting.Tag = item;
                            this.lblUpateDataSetting.Click += new System.EventHandler(this.updateDataPanel_Click);
                            sett[j].Dock = DockStyle.Fill;
                            this.pnlExtension.Controls.Add(sett[j]);
                        }
                    }
                }

                // Selects the base-settings page at startup, hiding the other views and setting
                // nowPanel so the hover handlers skip that entry.
                baseLabel_Click(null, null);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 限速设置
        /// <summary>
        /// Shows the speed-limit page, index 3 in pnlExtension, and marks speedLabel as the current
        /// entry.
        /// </summary>
        public void speedLabel_Click(object sender, EventArgs e)
        {
            try
            {
                nowPanel = speedLabel;
                // Each page switch sets all five indices explicitly. With fewer than five
                // children, an out-of-range index throws, the catch swallows it, and only the
                // steps before it take effect.
                this.pnlExtension.Controls[1].Visible = false;
                this.pnlExtension.Controls[2].Visible = false;
                this.pnlExtension.Controls[0].Visible = false;
                this.pnlExtension.Controls[3].Visible = true;
                this.pnlExtension.Controls[4].Visible = false;
                this.baseLabel.BackgroundImage = null;
                proxyLabel.BackgroundImage = null;
                pathLabel.BackgroundImage = null;
                // Only the selected entry gets xz_bg.png. The others are cleared so that no
                // xz_bg0.png hover image is left behind on them.
                speedLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg.png");
                updateDataPanel.BackgroundImage = null;
            }
            catch (Exception)
            {
                
            }
        }
        #endregion

        #region 基本设置
        /// <summary>
        /// Shows the base-settings page at index 0. OptionsForm_Load also calls it directly with
        /// null arguments, which this handler never reads.
        /// </summary>
        private void baseLabel_Click(object sender, EventArgs e)
        {
            try
            {
                nowPanel = baseLabel;
                this.pnlExtension.Controls[1].Visible = false;
                this.pnlExtension.Controls[2].Visible = false;
                this.pnlExtension.Controls[3].Visible = false;
                this.pnlExtension.Controls[0].Visible = true;
                this.pnlExtension.Controls[4].Visible = false;
                proxyLabel.BackgroundImage = null;
                pathLabel.BackgroundImage = null;
                speedLabel.BackgroundImage = null;
                baseLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg.png");
                updateDataPanel.BackgroundImage = null;
            }
            catch (Exception)
            {
                
            }
        }
        #endregion

        #region 默认目录
        /// <summary>
        /// Shows the default-path page at index 1 and marks pathLabel as current.
        /// </summary>
        private void pathLabel_Click(object sender, EventArgs e)
        {
            try
            {
                nowPanel = pathLabel;
                this.pnlExtension.Controls[0].Visible = false;
                this.pnlExtension.Controls[2].Visible = false;
                this.pnlExtension.Controls[3].Visible = false;
                this.pnlExtension.Controls[1].Visible = true;
                this.pnlExtension.Controls[4].Visible = false;
                proxyLabel.BackgroundImage = null;
                baseLabel.BackgroundImage = null;
                speedLabel.BackgroundImage = null;
                pathLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg.png");
                updateDataPanel.BackgroundImage = null;
            }
            catch (Exception)
            {
                
            }
            
        }
        #endregion

        #region 代理服务器
        /// <summary>
        /// Shows the proxy page at index 2 and marks proxyLabel as current.
        /// </summary>
        private void proxyLabel_Click(object sender, EventArgs e)
        {
            try
            {
                nowPanel = proxyLabel;
                this.pnlExtension.Controls[0].Visible = false;
                this.pnlExtension.Controls[1].Visible = false;
                this.pnlExtension.Controls[3].Visible = false;
                this.pnlExtension.Controls[2].Visible = true;
                this.pnlExtension.Controls[4].Visible = false;
                pathLabel.BackgroundImage = null;
                baseLabel.BackgroundImage = null;
                speedLabel.BackgroundImage = null;
                proxyLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg.png");
                updateDataPanel.BackgroundImage = null;
            }
            catch (Exception)
            {
                
            }
        }
        #endregion

        #region OK CANCEL

        /// <summary>
        /// Applies process to the five tracked views in a fixed order: path, proxy, base, speed,
        /// update data. A Tag that was never set gives null from the as cast, so the dereference
        /// throws and the catch skips that entry and all entries after it.
        /// </summary>
        private void ProcessSettings(ProcessItemDelegate process)
        {
            try
            {
                ExtensionControl ec1 = pathLabel.Tag as ExtensionControl;
                // The array holds a reference to the view itself, so a callback that disposes it
                // disposes the control docked in pnlExtension.
                process(ec1.Iextension, new Control[] { ec1.Control });

                ExtensionControl ec2 = proxyLabel.Tag as ExtensionControl;
                process(ec2.Iextension, new Control[] { ec2.Control });

                ExtensionControl ec3 = baseLabel.Tag as ExtensionControl;
                process(ec3.Iextension, new Control[] { ec3.Control });

                ExtensionControl ec4 = speedLabel.Tag as ExtensionControl;
                process(ec4.Iextension, new Control[] { ec4.Control });
                
                ExtensionControl ec5 = lblUpateDataSetting.Tag as ExtensionControl;
                process(ec5.Iextension, new Control[] { ec5.Control });

            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Persists and then disposes every tracked view, sets DialogResult to OK, which ends a
        /// ShowDialog call, and finally raises ResponseMainChanged. WndProc also calls it with null
        /// arguments when the hotkey with id 402 fires.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            ProcessSettings(delegate(IExtension extension, Control[] options)
            {
                try
                {
                    // A failure while persisting one extension is swallowed, so that extension's
                    // view is still disposed and the later entries are still processed.
                    extension.UIExtension.PersistSettings(options);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                // Disposal runs even when PersistSettings threw. After this the views are gone, so
                // the pages cannot be shown again.
                foreach (Control control in options)
                    control.Dispose();
            });
            this.DialogResult = DialogResult.OK;
            // Raised after DialogResult is set, so subscribers see the dialog already marked OK.
            OnResponseMainChanged();
        }

        /// <summary>
        /// The null check skips the call when nothing has subscribed.
        /// </summary>
        protected virtual void OnResponseMainChanged()
        {
            if (ResponseMainChanged != null)
            {
                ResponseMainChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disposes the tracked views without persisting anything, then sets DialogResult to
        /// Cancel. The close panel panel2 and the hotkey with id 403 both route here.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            ProcessSettings(delegate(IExtension extension, Control[] options)
            {
                foreach (Control control in options)
                    control.Dispose();
            });
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region 皮肤切换

        /// <summary>
        /// Pressed-state image for OK. The enter and leave handlers below swap between the hover
        /// and normal images, and each call loads a new Image from disk.
        /// </summary>
        private void btnOK_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                this.btnOks.BackgroundImage = Image.FromFile(picturePath + "option_ok_flash.png");
            }
            catch (Exception)
            {
                
            }
        }

        private void btnOK_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                this.btnOks.BackgroundImage = Image.FromFile(picturePath + "option_ok_yes.png");
            }
            catch (Exception)
            {
                
            }
        }

        private void btnOK_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                this.btnOks.BackgroundImage = Image.FromFile(picturePath + "option_ok_no.png");
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Pressed-state image for Cancel, paired with the enter and leave handlers below in the
        /// same way as the OK button.
        /// </summary>
        private void btnCancel_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                this.btnCancel.BackgroundImage = Image.FromFile(picturePath + "option_cancel_flash.png");
            }
            catch (Exception)
            {
                
            }
        }

        private void btnCancel_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                this.btnCancel.BackgroundImage = Image.FromFile(picturePath + "option_cancel_yes.png");
            }
            catch (Exception)
            {
                
            }
        }

        private void btnCancel_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                this.btnCancel.BackgroundImage = Image.FromFile(picturePath + "option_cancel_no.png");
            }
            catch (Exception)
            {
                
            }
        }

        #endregion

        #region leftPanel的边框

        /// <summary>
        /// Draws a 1-pixel solid border in one color on all four sides of the left navigation
        /// panel's client rectangle.
        /// </summary>
        private void leftPanel_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Panel p = (Panel)sender;
                ControlPaint.DrawBorder(e.Graphics,
                    p.ClientRectangle,
                    Color.FromArgb(255, 112, 138, 155), 1, ButtonBorderStyle.Solid,   // Left   
                    Color.FromArgb(255, 112, 138, 155), 1, ButtonBorderStyle.Solid,    // Top   
                    Color.FromArgb(255, 112, 138, 155), 1, ButtonBorderStyle.Solid,    // Right   
                    Color.FromArgb(255, 112, 138, 155), 1, ButtonBorderStyle.Solid);    // Bottom  
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Draws the same kind of border as leftPanel_Paint but in another color. The panel's
        /// 1-pixel Padding keeps the docked views from covering it.
        /// </summary>
        private void pnlExtension_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Panel p = (Panel)sender;
                ControlPaint.DrawBorder(e.Graphics,
                    p.ClientRectangle,
                    Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid,   // Left   
                    Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid,    // Top   
                    Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid,    // Right   
                    Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid);    // Bottom 
            }
            catch (Exception)
            {
                
            }
        }
        #endregion

        #region 关闭图片
        /// <summary>
        /// Hover image for the close panel, which the designer wires to btnCancel_Click. The leave
        /// handler restores the normal image.
        /// </summary>
        private void panel2_MouseEnter(object sender, EventArgs e)
        {
            this.panel2.BackgroundImage = Image.FromFile(picturePath + "download_sz_close_yes.png");
        }

        private void panel2_MouseLeave(object sender, EventArgs e)
        {
            this.panel2.BackgroundImage = Image.FromFile(picturePath + "download_sz_close_no.png");
        }
        #endregion

        #region 切换

        /// <summary>
        /// Hover highlight for the base entry. The check against nowPanel keeps the selected
        /// entry's xz_bg.png from being replaced on enter or cleared on leave, and the other
        /// entries follow the same rule.
        /// </summary>
        private void baseLabel_MouseEnter(object sender, EventArgs e)
        {
            if (!this.baseLabel.Equals(nowPanel))
            {
                this.baseLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg0.png");
            }
        }

        private void baseLabel_MouseLeave(object sender, EventArgs e)
        {
            if (!this.baseLabel.Equals(nowPanel))
            {
                this.baseLabel.BackgroundImage = null;
            }
        }

        private void pathLabel_MouseEnter(object sender, EventArgs e)
        {
            if (!this.pathLabel.Equals(nowPanel))
            {
                this.pathLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg0.png");
            }
        }

        private void pathLabel_MouseLeave(object sender, EventArgs e)
        {
            if (!this.pathLabel.Equals(nowPanel))
            {
                this.pathLabel.BackgroundImage = null;
            }
        }

        private void proxyLabel_MouseEnter(object sender, EventArgs e)
        {
            if (!this.proxyLabel.Equals(nowPanel))
            {
                this.proxyLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg0.png");
            }
        }

        private void proxyLabel_MouseLeave(object sender, EventArgs e)
        {
            if (!this.proxyLabel.Equals(nowPanel))
            {
                this.proxyLabel.BackgroundImage = null;
            }
        }

        //窗体非活动状态，取消注册的快捷键
        private void OptionsForm_Deactivate(object sender, EventArgs e)
        {
            UnRegistOptionFormHotKey();
        }

        //窗体活动状态，重注册快捷键
        private void OptionsForm_Activated(object sender, EventArgs e)
        {
            RegistOptionFormHotKey();
        }

        //注册快捷键
        private void RegistOptionFormHotKey()
        {
            // These ids are the ones WndProc matches, and 0 is passed as the modifier argument.
            // Because registration follows Activated and release follows Deactivate, the hotkeys
            // exist only while this form is the active window.
            WinHotKey.RegisterHotKey(this.Handle, 402, 0, Keys.Return);
            WinHotKey.RegisterHotKey(this.Handle, 403, 0, Keys.Escape);

        }

        //取消快捷键注册
        private void UnRegistOptionFormHotKey()
        {
            WinHotKey.UnregisterHotKey(this.Handle, 402);
            WinHotKey.UnregisterHotKey(this.Handle, 403);

        }

        //处理快捷键
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0312) // WM_HOTKEY
            {
                // For a hotkey message, WParam carries the id given at registration, so 402 runs
                // the OK path and 403 runs the cancel path.
                IntPtr ptr = m.WParam;
                int id = ptr.ToInt32();
                switch (id)
                {
                    case 402: //确定
                        // Called directly, bypassing the button, with null arguments that the
                        // handler does not use.
                        btnOK_Click(null, null);
                        break;
                    case 403: //关闭选项
                        btnCancel_Click(null, null);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Only messages other than hotkeys reach the base handler. Hotkey messages with
                // ids other than 402 and 403 are consumed and ignored.
                base.WndProc(ref m);
            }
        }
        #endregion

        #region 限速设置

        /// <summary>
        /// Applies the same hover rule as the other entries to the speed-limit entry.
        /// </summary>
        private void speedLabel_MouseEnter(object sender, EventArgs e)
        {
            if (!this.speedLabel.Equals(nowPanel))
            {
                this.speedLabel.BackgroundImage = Image.FromFile(picturePath + "xz_bg0.png");
            }
        }

        private void speedLabel_MouseLeave(object sender, EventArgs e)
        {
            if (!this.speedLabel.Equals(nowPanel))
            {
                this.speedLabel.BackgroundImage = null;
            }
        }
        #endregion

        #region 更新资料设置

        private void updateDataPanel_MouseEnter(object sender, EventArgs e)
        {
            if (!this.updateDataPanel.Equals(nowPanel))
            {
                this.updateDataPanel.BackgroundImage = Image.FromFile(picturePath + "xz_bg0.png");
            }
        }

        private void updateDataPanel_MouseLeave(object sender, EventArgs e)
        {
            if (!this.updateDataPanel.Equals(nowPanel))
            {
                this.updateDataPanel.BackgroundImage = null;
            }
        }

        /// <summary>
        /// Shows the update-data page at index 4 and marks updateDataPanel as current. Its label,
        /// not the panel, holds the Tag that ProcessSettings reads.
        /// </summary>
        private void updateDataPanel_Click(object sender, EventArgs e)
        {
            try
            {
                nowPanel = updateDataPanel;
                this.pnlExtension.Controls[1].Visible = false;
                this.pnlExtension.Controls[2].Visible = false;
                this.pnlExtension.Controls[0].Visible = false;
                this.pnlExtension.Controls[3].Visible = false;
                this.pnlExtension.Controls[4].Visible = true;
                this.baseLabel.BackgroundImage = null;
                proxyLabel.BackgroundImage = null;
                pathLabel.BackgroundImage = null;
                speedLabel.BackgroundImage = null;
                updateDataPanel.BackgroundImage = Image.FromFile(picturePath + "xz_bg.png");
            }
            catch (Exception)
            {
                
            }
        }
        #endregion

        #region 设置点击外部失去焦点
        /// <summary>
        /// Clicking the form background passes each tracked view to its extension's
        /// LostFocusSettings. The views stay alive and nothing is persisted here.
        /// </summary>
        private void OptionsForm_Click(object sender, EventArgs e)
        {
            try
            {
                ProcessSettings(delegate(IExtension extension, Control[] options)
                {
                    try
                    {
                        // A failure from one extension is swallowed, so the later entries in
                        // ProcessSettings still get the call.
                        extension.UIExtension.LostFocusSettings(options);
                    }
                    catch (Exception)
                    {
                        
                    }
                });
            }
            catch (Exception)
            {
                
            }            
        }

        #endregion

        #region 点击leftPanel失去焦点
        /// <summary>
        /// Runs the same lost-focus pass as OptionsForm_Click, triggered by clicks on the left
        /// panel's empty area.
        /// </summary>
        private void leftPanel_Click(object sender, EventArgs e)
        {
            try
            {
                ProcessSettings(delegate(IExtension extension, Control[] options)
                {
                    try
                    {
                        extension.UIExtension.LostFocusSettings(options);
                    }
                    catch (Exception) { }
                });
            }
            catch (Exception)
            {
                
            }
            
        }
        #endregion
    }
}
