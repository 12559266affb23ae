/*
 * Drives the download-management table in this part of the control: it reads the auto-sync setting
 * from an ini file, fills the detail panel when a row is selected, keeps the header checkbox and
 * check count in step with row checkboxes, and forwards download-manager events to the control's
 * handlers. Row selection finds the row's SmartDownModel by course Id in
 * commonDown.selectedSmartDownList and may swap it for a tree node found by URL. It then builds a
 * breadcrumb with ViewString or the Node2–Node5 fields, and sets the picture from the shared
 * imageDictionary cache. UpdateList starts worker threads that refresh the list.
 * UpdateDataDownLoadingState recomputes every row's status image and tag from the URL-keyed lists
 * held by commonDown. RefreshTable and DownloadRemoved marshal work onto the UI thread with
 * BeginInvoke.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using MyDownloader.DownService;
using System.IO;
using XPTable.Events;
using common;
using System.Diagnostics;
using MyDownloader.Core;
using System.Drawing.Imaging;
using XPTable.Models;
using XPTable.Renderers;
using BBKEDUSoftApp;
using System.Security.Cryptography.X509Certificates;
using GARRANIXDepressLibrary;
using System.Runtime.Remoting.Messaging;
using System.Web.Services.Protocols;

namespace MyDownloader.App.UI
{
    public partial class DownloaderUserControl : UserControl, SingleInstancing.ISingleInstanceEnforcer
    {
        /// <summary>
        /// Sets downFinishedSyn from the DownloadFinishedSyn/SynOrNo ini key. Only a
        /// case-insensitive "False" turns it off; any other value, including an empty string or
        /// "yes", turns it on. NeedAutoSys is reset to 0 only for the exact text "True", so "true"
        /// or "TRUE" enables sync but leaves NeedAutoSys as it was. Any exception while reading
        /// leaves sync off. That includes the NullReferenceException thrown if the read returned
        /// null.
        /// </summary>
        public void SetDownFinishedSyn()
        {
            try
            {
                DownQueueSynSettingIni dqs = new DownQueueSynSettingIni();
                string OrAuto = dqs.ReadSynIniKeys("DownloadFinishedSyn", "SynOrNo");
                // The comparison ignores case here but not in the "True" check below, so the two
                // tests can disagree on mixed-case input.
                if (OrAuto.Equals("False", StringComparison.OrdinalIgnoreCase))
                {
                    downFinishedSyn = false;
                }
                else
                {
                    downFinishedSyn = true;
                    //如果有设置自动同步
                    if (OrAuto.Equals("True"))
                    {
                        // Reached only when the stored text is exactly "True".
                        NeedAutoSys = 0;
                    }
                }
                // Drops the reader reference; nothing else in this method uses it.
                dqs = null;
            }
            catch (Exception ex)
            {
                // A failed read is treated the same as an explicit "False".
                downFinishedSyn = false; 
            }
        }

        /// <summary>
        /// Fills the detail panel for the newly selected row. It first hides picBig, then finds the
        /// row's model by the course Id kept in the row Tag. For download or search lists it may
        /// redirect to a tree node so that breadcrumb fields are available. It then sets the label,
        /// tooltip, description and picture. With no selection it resets the panel through
        /// ClearTableSelectionItem. Every error is swallowed, so a failure part way leaves the
        /// panel partly updated. showDiskShow runs at the end, or just before the early return.
        /// </summary>
        private void table_SelectionChanged(object sender, SelectionEventArgs e)
        {
            try
            {
                //下载管理切换视频时把视频信息关闭，播放时重新打开
                if (picBig != null)
                {
                    // SendToBack keeps the hidden preview behind the detail controls until
                    // playback shows it again.
                    picBig.Visible = false;
                    picBig.SendToBack();
                }
            }
            catch (Exception ee)
            {
            }

            try
            {
                // The whole detail refresh is skipped when the image renderer is in "net" display
                // mode.
                if (ImageCellRenderer.StrShowType.Equals("net") == false)
                {
                    // Only the first selected index is used, even when several rows are selected.
                    if ((e != null) && (e.NewSelectedIndicies.Length > 0))
                    {
                        // The row Tag holds the course Id. A row without a Tag yields "", which
                        // matches only a course whose Id is also "".
                        string table_Id = (table.TableModel.Rows[e.NewSelectedIndicies[0]].Tag == null) ? "" :
                            table.TableModel.Rows[e.NewSelectedIndicies[0]].Tag.ToString();

                        // Stays null when typeOfDown is None, and that null is what
                        // LblDownLoadTipShow then receives.
                        SmartDownModel itemNode = null;

                        // The row is matched to its model in every list mode.
                        if (typeOfDown != OperatorCommand.None)
                        {
                            // Linear search; the first model whose Course.Id equals the row Id
                            // wins, and each exit path below breaks or returns.
                            for (int i = 0; i < commonDown.selectedSmartDownList.Count; i++)
                            {
                                itemNode = commonDown.selectedSmartDownList[i];
                                if (itemNode.Course.Id.Equals(table_Id))
                                {
                                    // Long breadcrumb paths are cut with an ellipsis, and the
                                    // tooltip set below carries the full text.
                                    lblDataName.AutoEllipsis = true;

                                    // For the download list and the search-results list, the list
                                    // model is swapped for a tree node found by the course URL
                                    // relative to the site root. Trees are tried in order:
                                    // myRootTreeNode, then recommandCourseHelp's root, then
                                    // baiduNode. The first non-null hit wins.
                                    if (listName.StartsWith("下载DownLoad;") == true || listName.StartsWith(baiduSearStr) == true)
                                    {
                                        //此处查询选中对应的资料是否在当前年级树或通用目录树中都没有出现。baidu树的获取
                                        string urlWeb = itemNode.Course.Url.Replace("http://www.courses.example/", "");
                                        // With no grade tree loaded, the search starts from null
                                        // so the later trees are still tried.
                                        if (myRootTreeNode == null)
                                        {
                                            itemNode = null;
                                        }
                                        else
                                        {
                                            itemNode = myRootTreeNode.getTreeNodeByUrl(urlWeb);
                                        }
                                        // Each fallback runs only if every earlier lookup returned
                                        // null and its own tree exists.
                                        if (itemNode == null && recommandCourseHelp != null && recommandCourseHelp.MyRootTreeNode != null)
                                        {
                                            itemNode = recommandCourseHelp.MyRootTreeNode.getTreeNodeByUrl(urlWeb);
                                        }
                                        if (itemNode == null && baiduNode != null)
                                        {
                                            itemNode = baiduNode.getTreeNodeByUrl(urlWeb);
                                        }
                                        // No tree knows this URL, so the panel shows only the bare
                                        // file name from the list model. It also shows the generic
                                        // picture and returns early, which skips the breadcrumb
                                        // code and LblDownLoadTipShow.
                                        if (itemNode == null)
                                        {
                                            // The list item is read again by index because
                                            // itemNode is null here.
                                            lblDataName.Text = commonDown.selectedSmartDownList[i].Course.FileName;
                                            ttTip.SetToolTip(lblDataName, commonDown.selectedSmartDownList[i].Course.FileName);

                                            string picSrc = "";

                                            // getXinghao returning "请选择机型" means no model is
                                            // chosen. In that case the description depends on
                                            // whether the file name starts with "(讲义)", and the
                                            // teacher panel and pie-chart background are adjusted.
                                            // With a model chosen, the description is set to
                                            // "非本机型资料".
                                            if (getXinghao().Equals("请选择机型"))
                                            {
                                                if (lblDataName.Text.StartsWith("(讲义)"))
                                                {
                                                    getTxtDataDescription().Text = "讲义无法添加到自定义设置中";
                                                }
                                                else
                                                {
                                                    getTxtDataDescription().Text = "";
                                                }

                                                getTeacherbPanel().Visible = false;
                                                // The field and the setter are both set to true, so
                                                // the chart background is matched whether it reads
                                                // the field or reacts to the setter.
                                                disk_pieChart.BackFlag = true;//画图背景色设置成与背景一致
                                                disk_pieChart.setBackFlag(true);

                                                // Images are cached in imageDictionary under name +
                                                // "_png" and loaded from picturePath at most once
                                                // per key. The ContainsKey check comes first because
                                                // Dictionary.Add throws on a duplicate key.
                                                if (imageDictionary.ContainsKey("系统机器软件_png"))
                                                {
                                                    picBoxData.Image = imageDictionary["系统机器软件_png"];
                                                }
                                                else
                                                {
                                                    // Image.FromFile throws if the file is missing; the
                                                    // outer catch then ends the handler without the
                                                    // final showDiskShow.
                                                    Image big = Image.FromFile(picturePath + "系统机器软件.png");
                                                    imageDictionary.Add("系统机器软件_png", big);
                                                    picBoxData.Image = big;
                                                }
                                            }
                                            else
                                            {
                                                // The same cached generic picture is used whether or
                                                // not a model is chosen; only the description text
                                                // differs.
                                                if (imageDictionary.ContainsKey("系统机器软件_png"))
                                                {
                                                    picBoxData.Image = imageDictionary["系统机器软件_png"];
                                                }
                                                else
                                                {
                                                    Image big = Image.FromFile(picturePath + "系统机器软件.png");
                                                    imageDictionary.Add("系统机器软件_png", big);
                                                    picBoxData.Image = big;
                                                }


                                                getTxtDataDescription().Text = "非本机型资料";
                                            }

                                            if (File.Exists(picSrc))
                                            {
                                                picBoxData.Image = Image.FromFile(picSrc);
                                            }

                                            // Clearing picBig means the next selection change has
                                            // no preview control to hide.
                                            picBig = null;

                                            getTeacherbPanel().Visible = false;
                                            // The course detail panel is shown and the news
                                            // browser panel hidden, so the fallback details are
                                            // visible.
                                            panelCourseDetailContainer.Visible = true;
                                            webNewsPanel.Visible = false;
                                            // Called here because the return below skips the
                                            // showDiskShow at the end of the handler.
                                            showDiskShow();
                                            return;
                                        }
                                    }

                                    // Breadcrumb prefix shown before the file name. Each non-empty
                                    // node is followed by " ＞ ", so Node2="A", Node3="",
                                    // Node4="B", Node5="C" gives "A ＞ B ＞ C ＞ ".
                                    string nodeStr = "";
                                    // Only for nowXinghao "T800" and a Node2 containing ':' is the
                                    // path rebuilt by ViewString from grade, subject and publisher
                                    // codes; every other case joins Node2–Node5 directly.
                                    if (nowXinghao.Equals("T800"))
                                    {
                                        if (itemNode.Node2.Contains(":"))
                                        {
                                            nodeStr = ViewString(itemNode, nowXinghao);
                                        }
                                        else
                                        {
                                            nodeStr = (itemNode.Node2.Equals("") ? "" : itemNode.Node2 + " ＞ ") +
                                (itemNode.Node3.Equals("") ? "" : itemNode.Node3 + " ＞ ") +
                                (itemNode.Node4.Equals("") ? "" : itemNode.Node4 + " ＞ ") +
                                (itemNode.Node5.Equals("") ? "" : itemNode.Node5 + " ＞ ");
                                        }

                                    }
                                    else
                                    {
                                        // Same join as the T800 branch without ':'; the two
                                        // branches build identical strings.
                                        nodeStr = (itemNode.Node2.Equals("") ? "" : itemNode.Node2 + " ＞ ") +
                                (itemNode.Node3.Equals("") ? "" : itemNode.Node3 + " ＞ ") +
                                (itemNode.Node4.Equals("") ? "" : itemNode.Node4 + " ＞ ") +
                                (itemNode.Node5.Equals("") ? "" : itemNode.Node5 + " ＞ ");
                                    }




                                    // The breadcrumb and the trimmed file name form both the label
                                    // and its tooltip.
                                    lblDataName.Text = nodeStr + itemNode.Course.FileName.Trim();
                                    ttTip.SetToolTip(lblDataName, nodeStr + itemNode.Course.FileName.Trim());
                                    // Throws if Content or ContentText is null; the catch around
                                    // the whole handler then leaves the picture from the previous
                                    // selection.
                                    getTxtDataDescription().Text = itemNode.Course.Content.ContentText.Trim();

                                    try
                                    {
                                        // Cleared first so a stale ImageLocation from an earlier
                                        // row cannot reload over the Image set below.
                                        picBoxData.ImageLocation = "";

                                        // An Isplay of "0" gets a static picture. It is the cached
                                        // picture keyed by picBoxData.Tag, or else the generic
                                        // picture. Any other Isplay value loads the course's own
                                        // image from the path getImgSrc returns.
                                        if (itemNode.Course.Isplay.Equals("0"))
                                        {
                                            if (picBoxData.Tag != null)
                                            {

                                                // picBoxData.Tag holds the key of the current model
                                                // picture, as set by ClearTableSelectionItem.
                                                string bigKey = picBoxData.Tag.ToString();
                                                if (imageDictionary.ContainsKey(bigKey + "_png") == false && File.Exists(bigKey + "_png"))
                                                {
                                                    imageDictionary.Add(bigKey + "_png", Image.FromFile(picturePath + "系统机器软件.png"));
                                                }
                                                // A model picture is stretched to the box; the
                                                // generic fallback keeps the current SizeMode.
                                                if (imageDictionary.ContainsKey(bigKey + "_png"))
                                                {
                                                    picBoxData.Image = imageDictionary[bigKey + "_png"];
                                                    picBoxData.SizeMode = PictureBoxSizeMode.StretchImage;
                                                }
                                                else
                                                {
                                                    // The generic picture is cached only if its file
                                                    // exists, so a missing file leaves the image
                                                    // unchanged instead of throwing.
                                                    if (imageDictionary.ContainsKey("系统机器软件_png") == false && File.Exists(picturePath + "系统机器软件.png"))
                                                    {
                                                        imageDictionary.Add("系统机器软件_png", Image.FromFile(picturePath + "系统机器软件.png"));
                                                    }
                                                    if (imageDictionary.ContainsKey("系统机器软件_png"))
                                                    {
                                                        picBoxData.Image = imageDictionary["系统机器软件_png"];
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // No model key on the picture box: use the generic
                                                // picture, loading it on first use.
                                                if (imageDictionary.ContainsKey("系统机器软件_png") == false && File.Exists(picturePath + "系统机器软件.png"))
                                                {
                                                    imageDictionary.Add("系统机器软件_png", Image.FromFile(picturePath + "系统机器软件.png"));
                                                }
                                                if (imageDictionary.ContainsKey("系统机器软件_png"))
                                                {
                                                    picBoxData.Image = imageDictionary["系统机器软件_png"];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            string imgSrc = getImgSrc(itemNode);
                                            // Loading the image before setting ImageLocation means
                                            // a missing file throws here and the catch below ends
                                            // the search.
                                            picBoxData.Image = Image.FromFile(imgSrc);
                                            picBoxData.ImageLocation = imgSrc;
                                        }
                                        picBig = null;
                                    }
                                    catch (Exception ex)
                                    {
                                        // Ends the search loop even on failure, so no later list
                                        // item with the same Id is tried.
                                        break;
                                    }

                                    // Stop at the first match.
                                    break;
                                }
                            }
                        }


                        // Runs after the search even when no Id matched. In that case itemNode
                        // still holds the last list item examined, or null when the list was empty
                        // or typeOfDown is None.
                        LblDownLoadTipShow(table.TableModel.Rows[e.NewSelectedIndicies[0]], itemNode);

                    }
                    else if ((e != null) && (e.NewSelectedIndicies.Length == 0))
                    {
                        //如果没有选中 则界面恢复原样
                        ClearTableSelectionItem();
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Reached on every path except the early return for nodes missing from every tree,
            // which calls showDiskShow itself.
            showDiskShow();

        }

        /// <summary>
        /// Builds the breadcrumb for T800 items. On first use it loads xmlModesDic from
        /// Config\ModelIndex.xml for currentXinghao. The first key whose entry contains Node2
        /// becomes the leading segment, followed by grade, subject and publisher names mapped from
        /// the course's numeric codes, then Node5. If no key matches, Node2 leads instead. An empty
        /// dictionary or any exception falls back to the plain Node2–Node5 join.
        /// </summary>
        private string ViewString(SmartDownModel sm, string currentXinghao)
        {
            try
            {
                // Loading is lazy and repeats on every call while the file yields no entries.
                if (xmlModesDic.Count <= 0)
                {
                    string modelFile = Application.StartupPath + "\\Config\\ModelIndex.xml";
                    xmlModesDic = LoadModesXML(modelFile, currentXinghao);
                }
                if (xmlModesDic.Count > 0)
                {
                    bool exist = false;
                    // Key order is the dictionary's enumeration order, so when several entries
                    // contain Node2 the first one enumerated decides the prefix.
                    foreach (string keyStr in xmlModesDic.Keys)
                    {
                        if (xmlModesDic[keyStr].Contains(sm.Node2))
                        {
                            exist = true;
                            // Unknown codes map to "" and are shown as "其它". The three segments
                            // are therefore never empty, and their ternaries below always add a
                            // segment.
                            string gradeStr = Util.GradeIntToString(sm.Course.Grade);
                            if (gradeStr.Equals(""))
                            {
                                gradeStr = "其它";
                            }
                            string subjectStr = Util.FindIntToSubject(sm.Course.Subject);
                            if (subjectStr.Equals(""))
                            {
                                subjectStr = "其它";
                            }
                            string pubStr = Util.FindPublishByNumber(sm.Course.PublishNo);
                            if (pubStr.Equals(""))
                            {
                                pubStr = "其它";
                            }
                            //前面带出版本 后面出现书名 形如(先锋2011＞ 小学 ＞ 语文 ＞ 人教版  ＞ 一年级上册 › 一年级上册课件 人教版 › 26《我是什么》课件（39张）.ppt
                            string finalStr = (keyStr.Equals("") ? "" : keyStr + " ＞ ") +
                                (gradeStr.Equals("") ? "" : gradeStr + " ＞ ") +
                                (subjectStr.Equals("") ? "" : subjectStr + " ＞ ") +
                                (pubStr.Equals("") ? "" : pubStr + " ＞ ") +
                                (sm.Node5.Equals("") ? "" : sm.Node5 + " ＞ ");
                            return finalStr;
                        }
                    }
                    // exist is set only just before the return inside the loop, so reaching this
                    // test means no key matched and it is always true.
                    if (!exist)
                    {
                        string gradeStr = Util.GradeIntToString(sm.Course.Grade);
                        if (gradeStr.Equals(""))
                        {
                            gradeStr = "其它";
                        }
                        string subjectStr = Util.FindIntToSubject(sm.Course.Subject);
                        if (subjectStr.Equals(""))
                        {
                            subjectStr = "其它";
                        }
                        string pubStr = Util.FindPublishByNumber(sm.Course.PublishNo);
                        if (pubStr.Equals(""))
                        {
                            pubStr = "其它";
                        }

                        //前面带出版本 后面出现书名 形如(先锋2011＞ 小学 ＞ 语文 ＞ 人教版  ＞ 一年级上册 › 一年级上册课件 人教版 › 26《我是什么》课件（39张）.ppt
                        string finalStr = (sm.Node2.Equals("") ? "" : sm.Node2 + " ＞ ") +
                            (gradeStr.Equals("") ? "" : gradeStr + " ＞ ") +
                            (subjectStr.Equals("") ? "" : subjectStr + " ＞ ") +
                            (pubStr.Equals("") ? "" : pubStr + " ＞ ") +
                            (sm.Node5.Equals("") ? "" : sm.Node5 + " ＞ ");
                        return finalStr;
                    }
                }
            }
            catch (Exception e)
            { }

            // Fallback shared with the non-T800 breadcrumb: the non-empty nodes joined with " ＞ ".
            return (sm.Node2.Equals("") ? "" : sm.Node2 + " ＞ ") +
                (sm.Node3.Equals("") ? "" : sm.Node3 + " ＞ ") +
                (sm.Node4.Equals("") ? "" : sm.Node4 + " ＞ ") +
                (sm.Node5.Equals("") ? "" : sm.Node5 + " ＞ ");
        }

        /// <summary>
        /// Returns the description box, creating it on first call and adding it to
        /// panelCourseDetailContainer at a fixed position and size. Later calls return the same
        /// instance, so callers can use it without checking for null. The box is read-only, and
        /// clicked links go to txtDataDescription_LinkClicked.
        /// </summary>
        public RichTextBox getTxtDataDescription()
        {
            if (txtDataDescription == null)
            {
                txtDataDescription = new System.Windows.Forms.RichTextBox();
                txtDataDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
                txtDataDescription.BackColor = System.Drawing.Color.FromArgb(235, 245, 255);
                txtDataDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
                txtDataDescription.ForeColor = System.Drawing.SystemColors.WindowText;
                txtDataDescription.Name = "txtDataDescription";
                txtDataDescription.ReadOnly = true;
                txtDataDescription.Text = "";
                // The handler is attached once because this block runs only when the box does not
                // exist yet.
                txtDataDescription.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.txtDataDescription_LinkClicked);
                // Added to the panel before Location and Size are set; the fixed values then place
                // it inside the detail area.
                panelCourseDetailContainer.Controls.Add(this.txtDataDescription);
                txtDataDescription.Location = new Point(140, 41);
                txtDataDescription.Size = new Size(486, 70);

            }
            return txtDataDescription;
        }

        /// <summary>
        /// 清除表格的选中行  可能会被多次调用 暂时没有解决事件侦听问题
        /// </summary>
        private void ClearTableSelectionItem()
        {
            // Resets the detail panel: clears the selection, shows the current model picture or
            // the generic one, and restores the hint text.
            try
            {
                // Clearing selections may raise the selection-changed event again, which calls
                // back into this method when nothing is selected.
                table.TableModel.Selections.Clear();

                string myTagStr = "";
                // With no model chosen, the key stays "", so the lookup below uses "_png" and
                // falls through to the generic picture.
                if (getXinghao().Equals("请选择机型") == false)
                {
                    if (picBoxData.Tag != null)
                    {
                        myTagStr = picBoxData.Tag.ToString();
                    }
                }

                // The model picture is copied from ImageJixingDictionary into the imageDictionary
                // cache under Tag + "_png" the first time it is needed.
                if (imageDictionary.ContainsKey(myTagStr + "_png") == false
                        && ImageJixingDictionary.ContainsKey(myTagStr))
                {
                    Image img1 = ImageJixingDictionary[myTagStr];
                    imageDictionary.Add(myTagStr + "_png", img1);
                }

                if (imageDictionary.ContainsKey(myTagStr + "_png"))
                {
                    picBoxData.Image = imageDictionary[myTagStr + "_png"];
                    // Tag now records nowXinghao. The selection handler then uses it as the key
                    // prefix for this cached picture.
                    picBoxData.Tag = nowXinghao;
                }
                else
                {
                    // Indexes directly, so if the generic picture was never cached this throws.
                    // The catch then also skips the text resets below.
                    picBoxData.Image = imageDictionary["系统机器软件_png"];
                    picBoxData.Tag = null;
                }


                getTxtDataDescription().Text = "";
                // Hint text shown while no row is selected.
                lblDataName.Text = "温馨提示：选择列表中任意一行，此处将显示这行的资料详情。";
            }
            catch (Exception exMy)
            { }

        }

        /// <summary>
        /// Keeps tableCheckCount and the header checkbox in step with a row checkbox. Checking a
        /// row increments the count. The header is checked when the count reaches the row count, or
        /// when a scan finds no enabled row left unchecked. Unchecking a row decrements the count
        /// and always clears the header. checkBoxClickFlag is a one-shot request to redraw the disk
        /// display after a click.
        /// </summary>
        private void table_CellCheckChanged(object sender, CellCheckBoxEventArgs e)
        {
            // BeginUpdate and EndUpdate batch the header and cell changes into one redraw.
            table.BeginUpdate();

            if (e.Cell.Checked)
            {
                // The count includes disabled rows, so it may never reach the row count even when
                // every enabled row is checked.
                tableCheckCount++;

                //勾选完全部的时候
                if (tableCheckCount == table.TableModel.Rows.Count)
                {
                    topCheckBox.Checked = true;
                }
                else
                {
                    //两种情况下topCheckBox会更新：
                    //1.表格刚刷新完
                    //2.点击表格checkBox后
                    if (!topCheckBox.Checked)
                    {
                        // The header is set first and cleared on the first enabled unchecked row.
                        // Example: 5 rows, 1 disabled and 4 checked gives a count of 4, not 5, but
                        // the scan finds no enabled unchecked row, so the header stays checked.
                        topCheckBox.Checked = true;
                        foreach (Row row in table.TableModel.Rows)
                        {
                            if (!row.Cells[0].Checked && row.Cells[0].Enabled)
                            {
                                topCheckBox.Checked = false;
                                break;
                            }
                        }
                    }
                }

            }
            else
            {
                tableCheckCount--;
                topCheckBox.Checked = false;
            }

            if (checkBoxClickFlag)
            {
                showDiskShow();
                // Reset so that later checkbox changes without a click do not redraw the disk
                // display.
                checkBoxClickFlag = false;
            }
            table.Invalidate();
            table.EndUpdate();


        }


        /// <summary>
        /// Unchecks the header checkbox and runs its click handler on the UI thread. Other threads
        /// re-post this same method with BeginInvoke and return at once.
        /// </summary>
        private void RefreshTable()
        {
            if (this.InvokeRequired)
            {
                // Busy-waits until the control has a window handle, because BeginInvoke throws
                // without one; the calling thread blocks until the handle exists.
                RefreshTableDelegate downInfo = new RefreshTableDelegate(RefreshTable);
                while (!this.IsHandleCreated) ;
                this.BeginInvoke(downInfo);
            }
            else
            {
                try
                {
                    topCheckBox.Checked = false;
                    // Null sender and arguments; the click handler is called directly rather than
                    // through a real click.
                    topCheckBox_Click(null, null);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// table数据发生 checkbox 为选中状态 遍历所有数据 置为false
        /// </summary>
        private void SetRowUnCheck()
        {
            // Passes every checked row to CheckBoxSelectAllRefresh and then redraws the disk
            // display. tableCheckCount is read again on each pass, so rows after the count drops
            // to zero are skipped.
            if (tableCheckCount > 0)
            {
                for (int i = 0; i < table.TableModel.Rows.Count; i++)
                {
                    //我是被选中的有数据的行
                    if (tableCheckCount > 0
                        && table.TableModel.Rows[i].Cells[(int)TableColumName.checkbox].Checked)
                    {
                        // Rows are visited by index, so the row collection is assumed not to
                        // change length during the loop.
                        CheckBoxSelectAllRefresh(table.TableModel.Rows[i]);
                    }
                }
            }
            // Runs even when nothing was checked.
            showDiskShow();
        }

        /// <summary>
        /// The handlers below unwrap the Downloader from the event arguments and pass it, with any
        /// extra fields, to the matching handler.
        /// </summary>
        public void Instance_DownloadAdded(object sender, DownloaderEventArgs e)
        {
            Downloader d = e.Downloader;
            DownloaderAdded(d, e.ShouldSaveAgain);
        }

        public void Instance_DownloadEnded(object sender, DownloaderEventArgs e)
        {
            Downloader d = e.Downloader;
            DownloadEnded(d);
        }

        public void Instance_DownloadDataError(object sender, DownloaderEventArgs e)
        {
            Downloader d = e.Downloader;
            DownloadDataError(d);
        }

        public void Instance_AllocFileSizeFailed(object sender, DownloaderEventArgs e)
        {
            Downloader d = e.Downloader;
            AllocFileSizeFailed(d, e.AllocLocalFileFlag, e.AllocalFileInfo);
        }

        /// <summary>
        /// Lets commonDown update its own state first. When no download is left running, it calls
        /// UpdateListThread directly on the raising thread rather than starting a new thread.
        /// </summary>
        public void Instance_ConnecitonStateChanged(object sender, DownloaderEventArgs e)
        {
            Downloader d = e.Downloader;
            commonDown.ConnecitonStateChanged(d);
            if (commonDown.DownloadingListCount() == 0)
            {
                try
                {
                    UpdateListThread("StateChanged");
                }
                catch (Exception ex)
                {
                }
            }
        }

        public void Instance_DownloadRemoved(object sender, DownloaderEventArgs e)
        {
            DownloadRemoved(e.Downloader);
        }

        /// <summary>
        /// Posts to the UI thread and, from there, starts a background thread that calls
        /// DownloadManager.OnRemoveLocalDownFile for the downloader. The event thread returns at
        /// once and the file work stays off the UI thread. BeginInvoke fails without a window
        /// handle, and that exception is caught and dropped.
        /// </summary>
        private void DownloadRemoved(Downloader d)
        {
            try
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    try
                    {
                        // A full collection runs on the UI thread before the removal thread
                        // starts.
                        GC.Collect();
                        Thread removeThread = new Thread(RemoveLocalFileThread);
                        removeThread.Start(d);
                    }
                    catch (Exception innerEx)
                    {
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 附属于MyMessageList 与RefushDownLoadList方法
        /// </summary>
        /// <param name="o"></param>
        private void RemoveLocalFileThread(object o)
        {
            // The thread argument must be a Downloader; anything else throws InvalidCastException
            // on this thread.
            Downloader d = (Downloader)o;
            DownloadManager.Instance.OnRemoveLocalDownFile(d);
        }

        /// <summary>
        /// 下载完成时用状态以及下载队列进行界面刷新
        /// </summary>
        public void UpdateList()
        {
            // Refreshes the list after downloads change. It returns at once for the "jixing" and
            // "wangge" lists, when the 下载管理 menu is not active, when isUpdateListFlag is off, and
            // when there is no table model or nothing is downloading.
            if (listName.Equals("jixing") || listName.Equals("wangge"))
            {
                return;
            }
  
            if (ClickOperatorCommandGlobal.judgeClickMenu != ClickOperatorCommand.下载管理)
            {
                return;
            }

            if (!isUpdateListFlag)
            {
                return;
            }
            if (table.TableModel == null || commonDown.DownloadingListCount() == 0)
            {
                return;
            }

            try
            {
                // A new worker is started only when none exists or the previous one is no longer
                // alive, so at most one UpdateListThread runs from here.
                if ((updateListThread == null) || (updateListThread != null
                    && (updateListThread.IsAlive == false || updateListThread.ThreadState == System.Threading.ThreadState.Stopped)))
                {
                    updateListThread = new Thread(UpdateListThread);
                    // The string argument names the caller for UpdateListThread, as "StateChanged"
                    // does in the connection handler.
                    updateListThread.Start("updateListThread");
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // In finally, so a TableTimeRefresh thread starts every time the guards pass, even
                // when the update thread was already running or starting it failed.
                Thread t1 = new Thread(TableTimeRefresh);
                t1.Start();
            }

        }

        /// <summary>
        /// Recomputes every row's status image and tag from commonDown's URL-keyed state lists.
        /// Each write is skipped when the cell already holds that value, so unchanged rows are left
        /// untouched. Errors in one row are swallowed and the loop moves on; an error outside the
        /// per-row blocks stops the whole pass.
        /// </summary>
        private void UpdateDataDownLoadingState()
        {

            try
            {
                RowCollection rows = this.table.TableModel.Rows;
                // The row count is captured once; a row removed during the pass makes a later
                // index throw, and the outer catch ends the pass.
                int rowsCount = rows.Count;

                for (int i = 0; i < rowsCount; i++)
                {
                    Row row = rows[i];
                    if (row == null)
                    {
                        continue;
                    }
                    // Checked rows go through CheckBoxSelectAllRefresh before their state is read.
                    if (row.Cells[(int)TableColumName.checkbox].Checked)
                    {
                        CheckBoxSelectAllRefresh(row);
                    }
                    // The checkbox cell Tag holds the row's SmartDownModel; rows without one are
                    // left as they are.
                    SmartDownModel d = (SmartDownModel)(row.Cells[(int)TableColumName.checkbox].Tag);
                    if (d == null)
                    {
                        continue;
                    }

                    //在下载目录实时刷新
                    if (commonDown.hastTableHasDownLoadForUrl.ContainsKey(d.Course.Url))
                    {
                        //table的状态进度以及下载队列状态队列
                        string[] tableValue = commonDown.hastTableHasDownLoadForUrl[d.Course.Url].ToString().Split(new string[1] { ";" }, StringSplitOptions.None);
                        try
                        {
                            //状态停止
                            if (tableValue[1].EndsWith("0"))
                            {
                                try
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.为开始下载])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.为开始下载];
                                    }
                                    // Only the exact text "100" counts as complete; "100.0" does
                                    // not.
                                    if (tableValue[0].ToString().Equals("100"))
                                    {
                                        if (row.Cells[(int)TableColumName.状态].Tag == null
                                                             || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.已停止且预览图片有推荐状态直接打开)
                                        {
                                            row.Cells[(int)TableColumName.状态].Tag = TableImageState.已停止且预览图片有推荐状态直接打开;
                                        }
                                    }
                                    else
                                    {
                                        if (row.Cells[(int)TableColumName.状态].Tag == null
                                                             || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.已停止且预览图片没有推荐状态)
                                        {
                                            row.Cells[(int)TableColumName.状态].Tag = TableImageState.已停止且预览图片没有推荐状态;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }

                            }
                            else if (tableValue[0].Equals("100") && tableValue[1].Equals("1"))
                            {
                                // A finished download with an Isplay other than "0" gets the
                                // open-video image; Isplay "0" gets the play image.
                                if(d.Course.Isplay.Equals("0")==false)
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.加载完成显示打开视频])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.加载完成显示打开视频];
                                    }
                                    if (row.Cells[(int)TableColumName.状态].Tag == null
                                        || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.加载完成且预览图片有推荐状态直接打开)
                                    { 
                                        row.Cells[(int)TableColumName.状态].Tag = TableImageState.加载完成且预览图片有推荐状态直接打开;
                                    }
                                }
                                else
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.为播放])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.为播放];
                                    }
                                    if (row.Cells[(int)TableColumName.状态].Tag == null
                                        || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.加载完成且预览图片没有推荐状态)
                                    {
                                        row.Cells[(int)TableColumName.状态].Tag = TableImageState.加载完成且预览图片没有推荐状态;
                                    }
                                }
                            }
                            else if (commonDown.removeNotLocalList.ContainsKey(d.Course.Url))
                            {
                                // Entries in removeNotLocalList look like finished ones when
                                // Isplay is not "0". Otherwise they look like stopped ones, with
                                // the tag chosen by progress as in the stopped branch.
                                if (d.Course.Isplay.Equals("0") == false)
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.加载完成显示打开视频])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.加载完成显示打开视频];
                                    }
                                    if (row.Cells[(int)TableColumName.状态].Tag == null
                                        || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.加载完成且预览图片有推荐状态直接打开)
                                    {
                                        row.Cells[(int)TableColumName.状态].Tag = TableImageState.加载完成且预览图片有推荐状态直接打开;
                                    }
                                }
                                else
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.为开始下载])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.为开始下载];
                                    }
                                    if (tableValue[0].ToString().Equals("100"))
                                    {
                                        if (row.Cells[(int)TableColumName.状态].Tag == null
                                                             || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.已停止且预览图片有推荐状态直接打开)
                                        {
                                            row.Cells[(int)TableColumName.状态].Tag = TableImageState.已停止且预览图片有推荐状态直接打开;
                                        }
                                    }
                                    else
                                    {
                                        if (row.Cells[(int)TableColumName.状态].Tag == null
                                                             || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.已停止且预览图片没有推荐状态)
                                        {
                                            row.Cells[(int)TableColumName.状态].Tag = TableImageState.已停止且预览图片没有推荐状态;
                                        }
                                    }
                                }
                            }
                            else if (commonDown.removeLocalList.ContainsKey(d.Course.Url))
                            {
                                // The open-video image is set before the Isplay test; for Isplay
                                // "0" it is cleared again below.
                                if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.加载完成显示打开视频])
                                {
                                    row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.加载完成显示打开视频];
                                }
                                if (d.Course.Isplay.Equals("0") == false)
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.加载完成显示打开视频])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.加载完成显示打开视频];
                                    }
                                    if (row.Cells[(int)TableColumName.状态].Tag == null
                                        || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.加载完成且预览图片有推荐状态直接打开)
                                    {
                                        row.Cells[(int)TableColumName.状态].Tag = TableImageState.加载完成且预览图片有推荐状态直接打开;
                                    }
                                }
                                else
                                {
                                    // For Isplay "0", the image is removed and the tag marks a
                                    // rotating downloading state.
                                    if (row.Cells[(int)TableColumName.状态].Image != null)
                                        row.Cells[(int)TableColumName.状态].Image = null;
                                    if (row.Cells[(int)TableColumName.状态].Tag == null
                                        || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.正在下载且预览图片没有推荐状态且状态图片可旋转)
                                    {
                                        row.Cells[(int)TableColumName.状态].Tag = TableImageState.正在下载且预览图片没有推荐状态且状态图片可旋转;
                                    }
                                }
                                // Progress is reset to 0 for rows in removeLocalList; int.Parse
                                // throws on non-numeric Data and the row is skipped.
                                if (row.Cells[(int)TableColumName.下载进度].Data == null ||
                                   int.Parse(row.Cells[(int)TableColumName.下载进度].Data.ToString()) != 0)
                                {
                                    row.Cells[(int)TableColumName.下载进度].Data = 0;
                                }

                            }
                            else if (commonDown.resumeDownloadlList.ContainsKey(d.Course.Url))
                            {
                                // Rows in resumeDownloadlList get the same images and tags as
                                // finished rows.
                                if (d.Course.Isplay.Equals("0") == false)
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.加载完成显示打开视频])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.加载完成显示打开视频];
                                    }
                                    if (row.Cells[(int)TableColumName.状态].Tag == null
                                        || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.加载完成且预览图片有推荐状态直接打开)
                                    {
                                        row.Cells[(int)TableColumName.状态].Tag = TableImageState.加载完成且预览图片有推荐状态直接打开;
                                    }
                                }
                                else
                                {
                                    if (row.Cells[(int)TableColumName.状态].Image == null
                                        || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.为播放])
                                    {
                                        row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.为播放];
                                        
                                    }
                                    if (row.Cells[(int)TableColumName.状态].Tag == null
                                        || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.加载完成且预览图片没有推荐状态)
                                    {
                                        row.Cells[(int)TableColumName.状态].Tag = TableImageState.加载完成且预览图片没有推荐状态;
                                    }
                                }
                            }
                            else if (commonDown.downloadingList.ContainsKey(d.Course.Url))
                            {
                                // Active downloads show the stop-download image with the rotating
                                // tag.
                                if (row.Cells[(int)TableColumName.状态].Image == null
                                    || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.停止下载])
                                {
                                    row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.停止下载];

                                }

                                if (row.Cells[(int)TableColumName.状态].Tag == null
                                    || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.正在下载且预览图片有推荐状态且状态图片可旋转)
                                {
                                    row.Cells[(int)TableColumName.状态].Tag = TableImageState.正在下载且预览图片有推荐状态且状态图片可旋转;
                                }
                            }
                            else if (commonDown.willDownloadItem.ContainsKey(d.Course.Url))
                            {
                                // Rows waiting in willDownloadItem show the queue image.
                                if (row.Cells[(int)TableColumName.状态].Image == null
                                    || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.下载队列])
                                {
                                    row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.下载队列];

                                }
                                if (row.Cells[(int)TableColumName.状态].Tag == null
                                    || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.等待中且预览图片没有推荐状态WD)
                                {
                                    row.Cells[(int)TableColumName.状态].Tag = TableImageState.等待中且预览图片没有推荐状态WD;
                                }
                            }
                            else if (commonDown.willPauseDownLoaderStringList.ContainsKey(d.Course.Url))
                            {
                                // Rows being paused get the pause image, and their speed text is
                                // cleared.
                                if (row.Cells[(int)TableColumName.状态].Image == null
                                    || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.暂停正在下载])
                                {
                                    row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.暂停正在下载];
                                }
                                if (row.Cells[(int)TableColumName.速度].Text == null ||
                                    !row.Cells[(int)TableColumName.速度].Text.Equals(""))
                                {
                                    row.Cells[(int)TableColumName.速度].Text = "";
                                }

                                if (row.Cells[(int)TableColumName.状态].Tag == null
                                                 || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.暂停正在下载)
                                {
                                    row.Cells[(int)TableColumName.状态].Tag = TableImageState.暂停正在下载;
                                }
                            }
                            //打开视频特用状态图标
                            else if (d.Course.Isplay.Equals("0") == false)
                            {
                                if (row.Cells[(int)TableColumName.状态].Image == null
                                    || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.加载完成显示打开视频])
                                {
                                    row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.加载完成显示打开视频];
                                }
                                if (row.Cells[(int)TableColumName.状态].Tag == null
                                    || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.加载完成且预览图片有推荐状态直接打开)
                                {
                                    row.Cells[(int)TableColumName.状态].Tag = TableImageState.加载完成且预览图片有推荐状态直接打开;
                                }

                            }
                            else
                            {
                                // Anything else is shown as paused with an empty speed.
                                if (row.Cells[(int)TableColumName.状态].Image == null
                                    || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.暂停正在下载])
                                {
                                    row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.暂停正在下载];
                                }
                                if (row.Cells[(int)TableColumName.速度].Text == null ||
                                    !row.Cells[(int)TableColumName.速度].Text.Equals(""))
                                {
                                    row.Cells[(int)TableColumName.速度].Text = "";
                                    
                                }

                                if (row.Cells[(int)TableColumName.状态].Tag == null
                                    || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.暂停正在下载)
                                {
                                    row.Cells[(int)TableColumName.状态].Tag = TableImageState.暂停正在下载;
                                }
                            }
                        }
                        catch (Exception e31)
                        {
                        }

                    }
                    else if (commonDown.willDownloadItem.ContainsKey(d.Course.Url))
                    {
                        try
                        {

                            if (row.Cells[(int)TableColumName.状态].Image == null
                                || row.Cells[(int)TableColumName.状态].Image != imageList[(int)TableImageIndex.暂停正在下载])
                            {
                                row.Cells[(int)TableColumName.状态].Image = imageList[(int)TableImageIndex.暂停正在下载];
                            }
                            if (row.Cells[(int)TableColumName.状态].Tag == null
                                 || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.暂停正在下载)
                            {
                                row.Cells[(int)TableColumName.状态].Tag = TableImageState.暂停正在下载;
                            }
                        }
                        catch (Exception e31)
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            // Neither tracked nor queued: the speed is cleared, the tag is set to
                            // the rotating state, the image depends on list and Isplay, and
                            // progress is reset to 0.
                            if (row.Cells[(int)TableColumName.速度].Text == null ||
                                !row.Cells[(int)TableColumName.速度].Text.Equals(""))
                            {
                                row.Cells[(int)TableColumName.速度].Text = "";
                            }
                            if (row.Cells[(int)TableColumName.状态].Tag == null
                                || (TableImageState)(row.Cells[(int)TableColumName.状态].Tag) != TableImageState.正在下载且预览图片没有推荐状态且状态图片可旋转)
                            {
                                row.Cells[(int)TableColumName.状态].Tag = TableImageState.正在下载且预览图片没有推荐状态且状态图片可旋转;
                            }
                            // In the "视频播放" list the current image is kept unless the Isplay test
                            // below replaces or clears it.
                            if (listName.Equals("视频播放") == false)
                            {
                                if (row.Cells[(int)TableColumName.状态].Image != null)
                                    row.Cells[(int)TableColumName.状态].Image = null;
                            }
                            if (d.Course.Isplay.Equals("0") == false)
                            {
                                // A non-"0" Isplay sets image index 6 directly; for Isplay "0" the
                                // image is cleared in every list.
                                if (row.Cells[(int)TableColumName.状态].Image == null
                                    || row.Cells[(int)TableColumName.状态].Image != imageList[6])
                                {
                                    row.Cells[(int)TableColumName.状态].Image = imageList[6];
                                }

                            }
                            else
                            {
                                if (row.Cells[(int)TableColumName.状态].Image != null)
                                    row.Cells[(int)TableColumName.状态].Image = null;
                            }
                            // int.Parse throws on non-numeric Data, and the catch then skips only
                            // this row.
                            if (row.Cells[(int)TableColumName.下载进度].Data == null ||
                                  int.Parse(row.Cells[(int)TableColumName.下载进度].Data.ToString()) != 0)
                            {
                                row.Cells[(int)TableColumName.下载进度].Data = 0;
                            }
                        }
                        catch (Exception e32)
                        {
                        }
                    }
                }
            }
            catch (Exception e33)
            {
            }

        }

    }
}
