using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommControl;
using MyDownloader.App.SingleInstancing;
using XPTable.Editors;
using XPTable.Events;
using XPTable.Models;
namespace MyDownloader.App.UI
{
	public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
	{
        #region 窗体布局

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panelFunction = new System.Windows.Forms.Panel();
			this.panel6 = new System.Windows.Forms.Panel();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.treeViewDataList = new System.Windows.Forms.TreeView();
			this.paneltreeViewDownLoad = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panelFunctionRight = new System.Windows.Forms.Panel();
			this.panelFunctionLeft = new System.Windows.Forms.Panel();
			this.centerSplitContainer = new System.Windows.Forms.SplitContainer();
			this.topCheckBox = new System.Windows.Forms.CheckBox();
			this.pictureBoxInfoBig = new System.Windows.Forms.PictureBox();
			this.table = new XPTable.Models.Table();
			this.centerSplitContainerBackPanel = new System.Windows.Forms.Panel();
			this.panelCourseDetailContainer = new System.Windows.Forms.Panel();
			this.lblSynFileToSynForm = new System.Windows.Forms.Label();
			this.picBoxData = new System.Windows.Forms.PictureBox();
			this.webNewsPanel = new System.Windows.Forms.Panel();
			this.webNewsBrowser = new System.Windows.Forms.WebBrowser();
			this.contextMenuStripTable = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.playToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DownLoadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DownloadPriorityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SynToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.PauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ResumeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OpenDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteSelfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SelfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.imageListLeft = new System.Windows.Forms.ImageList(this.components);
			this.panelBackGround = new System.Windows.Forms.Panel();
			this.centerPanel = new System.Windows.Forms.Panel();
			this.panelDownloadImage = new System.Windows.Forms.Panel();
			this.BathchDownImage = new System.Windows.Forms.Panel();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.returnJixingPic = new CommControl.NoBackPanel();
			this.xpTableTopImage = new CommControl.NoBackPanel();
			this.zCMDownload = new CommControl.ZContentMenu();
			this.btnBackPanel = new MyDownloader.App.BtnBackPanel();
			this.tabPanel = new MyDownloader.App.TabBackPanel();
			this.newTabPanel = new MyDownloader.App.NewTabPanel();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panelFunction.SuspendLayout();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.paneltreeViewDownLoad.SuspendLayout();
			this.centerSplitContainer.Panel1.SuspendLayout();
			this.centerSplitContainer.Panel2.SuspendLayout();
			this.centerSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoBig)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.table)).BeginInit();
			this.panelCourseDetailContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBoxData)).BeginInit();
			this.webNewsPanel.SuspendLayout();
			this.contextMenuStripTable.SuspendLayout();
			this.panelBackGround.SuspendLayout();
			this.centerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(0, 15, 15, 15);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.panelFunction);
			this.splitContainer1.Panel1MinSize = 152;
			this.splitContainer1.Panel1.BackColor = System.Drawing.Color.White;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.centerSplitContainer);
			this.splitContainer1.Size = new System.Drawing.Size(1009, 732);
			this.splitContainer1.SplitterDistance = 200;
			this.splitContainer1.SplitterIncrement = 3;
			this.splitContainer1.SplitterWidth = 3;
			this.splitContainer1.TabIndex = 0;
			// 
			// panelFunction
			// 
			this.panelFunction.Controls.Add(this.panel6);
			this.panelFunction.Controls.Add(this.splitContainer2);
			this.panelFunction.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelFunction.Location = new System.Drawing.Point(0, 0);
			this.panelFunction.Name = "panelFunction";
			this.panelFunction.Size = new System.Drawing.Size(200, 732);
			this.panelFunction.TabIndex = 0;
			// 
			// panel6
			// 
			this.panel6.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel6.Location = new System.Drawing.Point(200, 0);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(0, 732);
			this.panel6.TabIndex = 1;
			// 
			// splitContainer2
			// 
			this.splitContainer2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer2.IsSplitterFixed = true;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.BackColor = System.Drawing.Color.White;
			this.splitContainer2.Panel1.Controls.Add(this.treeViewDataList);
			this.splitContainer2.Panel1.Controls.Add(this.paneltreeViewDownLoad);
			this.splitContainer2.Panel1.Controls.Add(this.panelFunctionRight);
			this.splitContainer2.Panel1.Controls.Add(this.panelFunctionLeft);
			this.splitContainer2.Panel1.Padding = new System.Windows.Forms.Padding(0, 0, 1, 1);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer2.Panel2.Padding = new System.Windows.Forms.Padding(0, 1, 1, 1);
			this.splitContainer2.Size = new System.Drawing.Size(200, 732);
			this.splitContainer2.SplitterDistance = 589;
			this.splitContainer2.SplitterWidth = 3;
			this.splitContainer2.TabIndex = 0;
			// 
			// treeViewDataList
			// 
			this.treeViewDataList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeViewDataList.BackColor = System.Drawing.Color.White;
			this.treeViewDataList.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeViewDataList.HideSelection = false;
			this.treeViewDataList.Indent = 14;
			this.treeViewDataList.ItemHeight = 16;
			this.treeViewDataList.Location = new System.Drawing.Point(0, 39);
			this.treeViewDataList.Name = "treeViewDataList";
			this.treeViewDataList.Size = new System.Drawing.Size(199, 549);
			this.treeViewDataList.TabIndex = 0;
			this.treeViewDataList.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewDataList_AfterLabelEdit);
			this.treeViewDataList.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewDataList_DragDrop);
			this.treeViewDataList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDataList_AfterSelect);
			this.treeViewDataList.MouseEnter += new System.EventHandler(this.treeViewDataList_MouseEnter);
			this.treeViewDataList.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewDataList_DragEnter);
			this.treeViewDataList.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewDataList_NodeMouseClick);
			this.treeViewDataList.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewDataList_BeforeLabelEdit);
			this.treeViewDataList.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewDataList_BeforeSelect);
			this.treeViewDataList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewDataList_ItemDrag);
			this.treeViewDataList.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewDataList_DragOver);
			// 
			// paneltreeViewDownLoad
			// 
			this.paneltreeViewDownLoad.BackColor = System.Drawing.Color.White;
			this.paneltreeViewDownLoad.Controls.Add(this.panel1);
			this.paneltreeViewDownLoad.Dock = System.Windows.Forms.DockStyle.Top;
			this.paneltreeViewDownLoad.Location = new System.Drawing.Point(0, 0);
			this.paneltreeViewDownLoad.Name = "paneltreeViewDownLoad";
			this.paneltreeViewDownLoad.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
			this.paneltreeViewDownLoad.Size = new System.Drawing.Size(199, 39);
			this.paneltreeViewDownLoad.TabIndex = 2;
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(115, 21);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(84, 18);
			this.panel1.TabIndex = 0;
			// 
			// panelFunctionRight
			// 
			this.panelFunctionRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelFunctionRight.Location = new System.Drawing.Point(199, 0);
			this.panelFunctionRight.Name = "panelFunctionRight";
			this.panelFunctionRight.Size = new System.Drawing.Size(0, 588);
			this.panelFunctionRight.TabIndex = 3;
			// 
			// panelFunctionLeft
			// 
			this.panelFunctionLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelFunctionLeft.Location = new System.Drawing.Point(0, 0);
			this.panelFunctionLeft.Name = "panelFunctionLeft";
			this.panelFunctionLeft.Size = new System.Drawing.Size(0, 588);
			this.panelFunctionLeft.TabIndex = 3;
			// 
			// centerSplitContainer
			// 
			this.centerSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.centerSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.centerSplitContainer.IsSplitterFixed = true;
			this.centerSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.centerSplitContainer.Name = "centerSplitContainer";
			this.centerSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// centerSplitContainer.Panel1
			// 
			this.centerSplitContainer.Panel1.BackColor = System.Drawing.Color.FromArgb(235, 245, 255);
			this.centerSplitContainer.Panel1.Controls.Add(this.zCMDownload);
			this.centerSplitContainer.Panel1.Controls.Add(this.btnBackPanel);
			this.centerSplitContainer.Panel1.Controls.Add(this.topCheckBox);
			this.centerSplitContainer.Panel1.Controls.Add(this.tabPanel);
			this.centerSplitContainer.Panel1.Controls.Add(this.pictureBoxInfoBig);
			this.centerSplitContainer.Panel1.Controls.Add(this.BathchDownImage);
			this.centerSplitContainer.Panel1.Controls.Add(this.newTabPanel);
			this.centerSplitContainer.Panel1.Controls.Add(this.table);
			this.centerSplitContainer.Panel1.Controls.Add(this.centerSplitContainerBackPanel);            
			this.centerSplitContainer.Panel1.Padding = new System.Windows.Forms.Padding(1, 0, 0, 1);
			this.centerSplitContainer.Panel2.BackColor = System.Drawing.Color.White;
			this.centerSplitContainer.Panel2.Controls.Add(this.panelCourseDetailContainer);
			this.centerSplitContainer.Panel2.Controls.Add(this.webNewsPanel);
			this.centerSplitContainer.Panel2.Padding = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.centerSplitContainer.Size = new System.Drawing.Size(806, 732);
			this.centerSplitContainer.SplitterDistance = 589;
			this.centerSplitContainer.SplitterWidth = 3;
			this.centerSplitContainer.TabIndex = 5;
			// 
			// topCheckBox
			// 
			this.topCheckBox.AutoSize = true;
			this.topCheckBox.BackColor = System.Drawing.Color.FromArgb(218, 228, 240);
			this.topCheckBox.Location = new System.Drawing.Point(9, 31);
			this.topCheckBox.Margin = new System.Windows.Forms.Padding(0);
			this.topCheckBox.Name = "topCheckBox";
			this.topCheckBox.Size = new System.Drawing.Size(15, 14);
			this.topCheckBox.TabIndex = 5;
			this.topCheckBox.UseVisualStyleBackColor = false;
			this.topCheckBox.Click += new System.EventHandler(this.topCheckBox_Click);
			this.topCheckBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.topCheckBox_MouseUp);
			this.topCheckBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.topCheckBox_KeyDown);
			// 
			// pictureBoxInfoBig
			// 
			this.pictureBoxInfoBig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
			this.pictureBoxInfoBig.Enabled = false;
			this.pictureBoxInfoBig.Location = new System.Drawing.Point(1,536);
			this.pictureBoxInfoBig.Name = "pictureBoxInfoBig";
			this.pictureBoxInfoBig.Size = new System.Drawing.Size(55,60);
			this.pictureBoxInfoBig.TabIndex = 8;
			this.pictureBoxInfoBig.TabStop = false;
			this.pictureBoxInfoBig.Visible = false;
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.table.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.table.Coursefeature = "";
			this.table.CourseRecommand = "";
			this.table.CourseTitle = "";
			this.table.Cursor = System.Windows.Forms.Cursors.Default;
			this.table.EditStartAction = XPTable.Editors.EditStartAction.Click;
			this.table.FullRowSelect = true;
			this.table.GridColor = System.Drawing.Color.WhiteSmoke;
			this.table.GridLines = GridLines.Rows;
			this.table.HideSelection = true;
			this.table.Location = new System.Drawing.Point(1,27);
			this.table.MultiSelect = true;
			this.table.Name = "table";
			this.table.NoItemsText = "";
			this.table.NowCursor = System.Windows.Forms.Cursors.Default;
			this.table.NowPublish = "人教版";
			this.table.SearchContent = "";
			this.table.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(247)))), ((int)(((byte)(234)))));
			this.table.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(247)))), ((int)(((byte)(234)))));
			this.table.SelectionStyle = XPTable.Models.SelectionStyle.Grid;
			this.table.Size = new System.Drawing.Size(805,529);
			this.table.SortedColumnBackColor = System.Drawing.Color.Transparent;
			this.table.StrShowType = "list";
			this.table.TabIndex = 1;
			this.table.TableShowType = XPTable.Models.TableShowType.Text;
			this.table.TeachTarget = "";
			this.table.Text = "table";
			this.table.UnfocusedSelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(245)))), ((int)(((byte)(255)))));
			this.table.UnfocusedSelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(245)))), ((int)(((byte)(255)))));
			this.table.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.table_GiveFeedback);
			this.table.CellMouseEnter += new XPTable.Events.CellMouseEventHandler(this.table_CellMouseEnter);
			this.table.CellDoubleClick += new XPTable.Events.CellMouseEventHandler(this.table_CellDoubleClick);
			this.table.MouseDown += new System.Windows.Forms.MouseEventHandler(this.table_MouseDown);
			this.table.MouseUp += new System.Windows.Forms.MouseEventHandler(this.table_MouseUp);
			this.table.CellClick += new XPTable.Events.CellMouseEventHandler(this.table_CellClick);
			this.table.MouseMove += new System.Windows.Forms.MouseEventHandler(this.table_MouseMove);
			this.table.CellCheckChanged += new XPTable.Events.CellCheckBoxEventHandler(this.table_CellCheckChanged);
			this.table.NeedAutoColumnWidth += new XPTable.Models.Table.NeedColumnAutoWidthEventHandler(this.table_NeedAutoColumnWidth);
			this.table.DragEnter += new System.Windows.Forms.DragEventHandler(this.table_DragEnter);
            this.table.SelectionChanged += new XPTable.Events.SelectionEventHandler(table_SelectionChanged);
			this.table.CellKeyDown += new XPTable.Events.CellKeyEventHandler(this.table_CellKeyDown);
			this.table.CellMouseLeave += new XPTable.Events.CellMouseEventHandler(this.table_CellMouseLeave);
			// 
			// centerSplitContainerBackPanel
			// 
		    this.centerSplitContainerBackPanel.BackColor = System.Drawing.Color.White;
		    this.centerSplitContainerBackPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.centerSplitContainerBackPanel.Location = new System.Drawing.Point(1,0);
		    this.centerSplitContainerBackPanel.Name = "centerSplitContainerBackPanel";
		    this.centerSplitContainerBackPanel.Size = new System.Drawing.Size(805,588);
		    this.centerSplitContainerBackPanel.TabIndex = 19;
            // 
            // panelCourseDetailContainer
            // 
            this.panelCourseDetailContainer.BackColor = System.Drawing.Color.FromArgb(235, 245, 255);
            this.panelCourseDetailContainer.Controls.Add(this.lblSynFileToSynForm);
			this.panelCourseDetailContainer.Controls.Add(this.picBoxData);
			this.panelCourseDetailContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelCourseDetailContainer.Location = new System.Drawing.Point(1, 1);
			this.panelCourseDetailContainer.Name = "panelCourseDetailContainer";
			this.panelCourseDetailContainer.Size = new System.Drawing.Size(805, 138);
			this.panelCourseDetailContainer.TabIndex = 7;            
			this.panelCourseDetailContainer.Visible = false;
			// 
			// lblSynFileToSynForm
			// 
			this.lblSynFileToSynForm.Location = new System.Drawing.Point(785, 88);
			this.lblSynFileToSynForm.Name = "lblSynFileToSynForm";
			this.lblSynFileToSynForm.Size = new System.Drawing.Size(0, 12);
			this.lblSynFileToSynForm.TabIndex = 8;
            this.lblSynFileToSynForm.Visible = false;
            // 
			// picBoxData
			// 
			this.picBoxData.Location = new System.Drawing.Point(17, 25);
			this.picBoxData.Name = "picBoxData";
			this.picBoxData.Size = new System.Drawing.Size(111, 86);
			this.picBoxData.TabIndex = 1;
			this.picBoxData.TabStop = false;
			this.picBoxData.MouseLeave += new System.EventHandler(this.picBoxData_MouseLeave);
			this.picBoxData.MouseClick += new System.Windows.Forms.MouseEventHandler(this.picBoxData_MouseClick);
			this.picBoxData.MouseEnter += new System.EventHandler(this.picBoxData_MouseEnter);
			// 
			// webNewsPanel
			// 
			this.webNewsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.webNewsPanel.BackColor = System.Drawing.Color.White;
			this.webNewsPanel.Controls.Add(this.webNewsBrowser);
			this.webNewsPanel.Location = new System.Drawing.Point(1,1);
			this.webNewsPanel.Name = "webNewsPanel";
			this.webNewsPanel.Size = new System.Drawing.Size(805,174);
			this.webNewsPanel.TabIndex = 0;
			// 
			// webNewsBrowser
			// 
            this.webNewsBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.webNewsBrowser.IsWebBrowserContextMenuEnabled = false;
			this.webNewsBrowser.Location = new System.Drawing.Point(0,0);
			this.webNewsBrowser.Name = "webNewsBrowser";
			this.webNewsBrowser.ScriptErrorsSuppressed = true;
			this.webNewsBrowser.Size = new System.Drawing.Size(805,150);
			this.webNewsBrowser.TabIndex = 0;
			this.webNewsBrowser.Visible = false;
			this.webNewsBrowser.WebBrowserShortcutsEnabled = false;
			this.webNewsBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webNewsBrowser_PreviewKeyDown);
			this.webNewsBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webNewsBrowser_DocumentCompleted);
			this.webNewsBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webNewsBrowser_Navigated);
			// 
			// contextMenuStripTable
			// 
			this.contextMenuStripTable.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playToolStripMenuItem,
            this.DownLoadToolStripMenuItem,
            this.DownloadPriorityToolStripMenuItem,
            this.SynToolStripMenuItem,
            this.PauseToolStripMenuItem,
            this.DeleteToolStripMenuItem,
            this.ResumeToolStripMenuItem,
            this.OpenDirectoryToolStripMenuItem,
            this.deleteSelfToolStripMenuItem,
            this.SelfToolStripMenuItem,
            this.exportToolStripMenuItem});
			this.contextMenuStripTable.Name = "contextMenuStripTable";
			this.contextMenuStripTable.Size = new System.Drawing.Size(191, 246);
			// 
			// playToolStripMenuItem
			// 
			this.playToolStripMenuItem.Name = "playToolStripMenuItem";
			this.playToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.playToolStripMenuItem.Text = "播放";
			this.playToolStripMenuItem.Visible = false;
			this.playToolStripMenuItem.Click += new System.EventHandler(this.playToolStripMenuItem_Click);
			// 
			// DownLoadToolStripMenuItem
			// 
			this.DownLoadToolStripMenuItem.Name = "DownLoadToolStripMenuItem";
			this.DownLoadToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.DownLoadToolStripMenuItem.Text = "下载";
			this.DownLoadToolStripMenuItem.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// DownloadPriorityToolStripMenuItem
			// 
			this.DownloadPriorityToolStripMenuItem.Name = "DownloadPriorityToolStripMenuItem";
			this.DownloadPriorityToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.DownloadPriorityToolStripMenuItem.Text = "设置等待任务优先下载";
			this.DownloadPriorityToolStripMenuItem.Click += new System.EventHandler(this.DownloadPriorityToolStripMenuItem_Click);
			// 
			// SynToolStripMenuItem
			// 
			this.SynToolStripMenuItem.Name = "SynToolStripMenuItem";
			this.SynToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.SynToolStripMenuItem.Text = "同步";
			this.SynToolStripMenuItem.Click += new System.EventHandler(this.SynToolStripMenuItem_Click);
			// 
			// PauseToolStripMenuItem
			// 
			this.PauseToolStripMenuItem.Name = "PauseToolStripMenuItem";
			this.PauseToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.PauseToolStripMenuItem.Text = "暂停";
			this.PauseToolStripMenuItem.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// DeleteToolStripMenuItem
			// 
			this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
			this.DeleteToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.DeleteToolStripMenuItem.Text = "删除";
			this.DeleteToolStripMenuItem.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// ResumeToolStripMenuItem
			// 
			this.ResumeToolStripMenuItem.Name = "ResumeToolStripMenuItem";
			this.ResumeToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.ResumeToolStripMenuItem.Text = "还原";
			this.ResumeToolStripMenuItem.Click += new System.EventHandler(this.btnResume_Click);
			// 
			// OpenDirectoryToolStripMenuItem
			// 
			this.OpenDirectoryToolStripMenuItem.Name = "OpenDirectoryToolStripMenuItem";
			this.OpenDirectoryToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.OpenDirectoryToolStripMenuItem.Text = "打开所在的文件夹";
			this.OpenDirectoryToolStripMenuItem.Click += new System.EventHandler(this.OpenDirectoryToolStripMenuItem_Click);
			// 
			// deleteSelfToolStripMenuItem
			// 
			this.deleteSelfToolStripMenuItem.Name = "deleteSelfToolStripMenuItem";
			this.deleteSelfToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.deleteSelfToolStripMenuItem.Text = "从自定义列表中删除";
			this.deleteSelfToolStripMenuItem.Visible = false;
			this.deleteSelfToolStripMenuItem.Click += new System.EventHandler(this.deleteSelfToolStripMenuItem_Click);
			// 
			// SelfToolStripMenuItem
			// 
			this.SelfToolStripMenuItem.Name = "SelfToolStripMenuItem";
			this.SelfToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.SelfToolStripMenuItem.Visible = false;
			this.SelfToolStripMenuItem.Text = "添加到自定义列表";
			// 
			// exportToolStripMenuItem
			// 
			this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			this.exportToolStripMenuItem.Size = new System.Drawing.Size(190,22);
			this.exportToolStripMenuItem.Text = "导出数据至目标磁盘";
			this.exportToolStripMenuItem.Visible = false;
			this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
			// 
			// imageListLeft
			// 
			this.imageListLeft.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageListLeft.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListLeft.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelBackGround
			// 
			this.panelBackGround.AutoSize = true;
			this.panelBackGround.Controls.Add(this.centerPanel);
			this.panelBackGround.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBackGround.Location = new System.Drawing.Point(0, 0);
			this.panelBackGround.Name = "panelBackGround";
			this.panelBackGround.Size = new System.Drawing.Size(1009, 732);
			this.panelBackGround.TabIndex = 1;
			// 
			// centerPanel
			// 
			this.centerPanel.Controls.Add(this.returnJixingPic);
			this.centerPanel.Controls.Add(this.panelDownloadImage);
			this.centerPanel.Controls.Add(this.xpTableTopImage);
			this.centerPanel.Controls.Add(this.splitContainer1);
			this.centerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.centerPanel.Location = new System.Drawing.Point(0, 0);
			this.centerPanel.Name = "centerPanel";
			this.centerPanel.Size = new System.Drawing.Size(1009, 732);
			this.centerPanel.TabIndex = 3;
			// 
			// panelDownloadImage
			// 
			this.panelDownloadImage.BackColor = System.Drawing.Color.White;
			this.panelDownloadImage.Location = new System.Drawing.Point(0, 0);
			this.panelDownloadImage.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.panelDownloadImage.Name = "panelDownloadImage";
			this.panelDownloadImage.Size = new System.Drawing.Size(199, 18);
			this.panelDownloadImage.TabIndex = 3; 
            // 
            //BathchDownImage
            // 
            this.BathchDownImage.BackColor = System.Drawing.Color.White;
            this.BathchDownImage.Location = new System.Drawing.Point(0, 0);
            this.BathchDownImage.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.BathchDownImage.Name = "BathchDownImage";
            this.BathchDownImage.Visible = false;
            this.BathchDownImage.Size = new System.Drawing.Size(149, 48);
            this.BathchDownImage.TabIndex = 3;
            this.BathchDownImage.MouseMove +=new MouseEventHandler(BathchDown_Move);
            this.BathchDownImage.Click += new EventHandler(Bathch_Click);
			// 
			// notifyIcon
			// 
			this.notifyIcon.Text = "notifyIcon1";
			this.notifyIcon.Visible = true;
			// 
			// returnJixingPic
			// 
			this.returnJixingPic.Cursor = System.Windows.Forms.Cursors.Default;
			this.returnJixingPic.Enabled = false;
			this.returnJixingPic.Location = new System.Drawing.Point(19, 21);
			this.returnJixingPic.Name = "returnJixingPic";
			this.returnJixingPic.Size = new System.Drawing.Size(96, 18);
			this.returnJixingPic.TabIndex = 5;
			this.returnJixingPic.Click += new System.EventHandler(this.returnJixingPic_Click);
			// 
			// xpTableTopImage
			// 
			this.xpTableTopImage.BackColor = System.Drawing.Color.White;
			this.xpTableTopImage.Location = new System.Drawing.Point(199, 0);
			this.xpTableTopImage.Name = "xpTableTopImage";
			this.xpTableTopImage.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
			this.xpTableTopImage.Size = new System.Drawing.Size(68, 3);
			this.xpTableTopImage.TabIndex = 4;
			// 
			// zCMDownload
			// 
			this.zCMDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.zCMDownload.Location = new System.Drawing.Point(667, 259);
			this.zCMDownload.Name = "zCMDownload";
			this.zCMDownload.Size = new System.Drawing.Size(120, 8);
			this.zCMDownload.TabIndex = 12;
			this.zCMDownload.Text = "zContentMenu1";
			this.zCMDownload.Visible = false;
			this.zCMDownload.ZList = null;
			this.zCMDownload.MouseLeave += new System.EventHandler(this.zCMDownload_MouseLeave);
			this.zCMDownload.MouseMove += new System.Windows.Forms.MouseEventHandler(this.zCMDownload_MouseMove);
			this.zCMDownload.MouseDown += new System.Windows.Forms.MouseEventHandler(this.zCMDownload_MouseDown);
			// 
			// btnBackPanel
			// 
			this.btnBackPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBackPanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(104)))), ((int)(((byte)(183)))));
			this.btnBackPanel.Location = new System.Drawing.Point(1,555);
			this.btnBackPanel.Name = "btnBackPanel";
			this.btnBackPanel.Size = new System.Drawing.Size(805,33);
			this.btnBackPanel.TabIndex = 10;			
			this.btnBackPanel.BtnClick += new MyDownloader.App.BtnClickEventHandler(this.btnBackPanel_BtnClick);
			// 
			// tabPanel
			// 
			this.tabPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabPanel.Location = new System.Drawing.Point(1,0);
			this.tabPanel.Name = "tabPanel";
			this.tabPanel.Size = new System.Drawing.Size(805,27);
			this.tabPanel.TabIndex = 9;
			this.tabPanel.BtnClick += new MyDownloader.App.BtnClickEventHandler(this.tabPanel_BtnClick);
			// 
			// newTabPanel
			// 
			this.newTabPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.newTabPanel.Location = new System.Drawing.Point(1,27);
			this.newTabPanel.Name = "newTabPanel";
			this.newTabPanel.Size = new System.Drawing.Size(29,529);
			this.newTabPanel.TabIndex = 11;
			this.newTabPanel.Visible = false;
			this.newTabPanel.BtnClick += new MyDownloader.App.BtnClickEventHandler(this.newTabPanel_BtnClick);
			// 
			// DownloaderUserControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.panelBackGround);
			this.Name = "DownloaderUserControl";
			this.Size = new System.Drawing.Size(1009, 732);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.panelFunction.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.paneltreeViewDownLoad.ResumeLayout(false);
			this.centerSplitContainer.Panel1.ResumeLayout(false);
			this.centerSplitContainer.Panel1.PerformLayout();
			this.centerSplitContainer.Panel2.ResumeLayout(false);
			this.centerSplitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoBig)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.table)).EndInit();
			this.panelCourseDetailContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBoxData)).EndInit();
			this.webNewsPanel.ResumeLayout(false);
			this.contextMenuStripTable.ResumeLayout(false);
			this.panelBackGround.ResumeLayout(false);
			this.centerPanel.ResumeLayout(false);
			this.Load += new System.EventHandler(this.DownloaderUserControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        #endregion

	}
    
}
