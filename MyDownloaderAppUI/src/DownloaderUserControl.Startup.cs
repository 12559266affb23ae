/*
 * Builds and wires the downloader control at startup and runs its periodic and background work.
 * The constructor subscribes to download-manager, table, tree and panel events. It then starts two
 * timers: a thread-pool timer that marshals a refresh onto the UI thread every 1.5 s, and a 2 s UI
 * timer that reads ini settings and adds the detail label, disk chart and progress bar once. The
 * news panel switches between a web page chosen by width and a cached local picture, based on
 * network state and the loaded page's title. Data-file updates go through a path list that is also
 * their lock: the first path queued starts a worker for the list head, and later paths wait.
 */
#region
using System;
using System.IO;
using System.Windows.Forms;
using GARRANIXDepressLibrary;
using System.Drawing;
using System.Collections;
using MyDownloader.App.SingleInstancing;
using System.Threading;
using common;
using System.Collections.Generic;
using MyDownloader.Core;
using MyDownloader.DownService;
using XPTable.Renderers;
using XPTable.Models;
using CommControl;
using XPTable.Events;
using ExcelFileUpdateLibrary;
using BBKEDUSoftApp;
using System.Data.SqlClient;
#endregion
namespace MyDownloader.App.UI
{
    /// <summary>
    ///   Summary description for DownloaderUserControl
    /// </summary>
    public partial class DownloaderUserControl : UserControl, ISingleInstanceEnforcer
    {
        /// <summary>
        /// Called from the thread-pool timer through CheckStatus, so it normally starts off the UI
        /// thread, queues itself with BeginInvoke and does the refresh on the second pass. The
        /// refresh is skipped while ClickOperatorCommandGlobal.judgeClickMenu equals
        /// ClickOperatorCommand.ChangeBarStyle. Any exception from TmrRefreshDo is swallowed, so a
        /// failing refresh raises nothing on the UI thread.
        /// </summary>
        private void OnTimedEventRefresh()
        { 
            if(!InvokeRequired)
            {
                try
                {
                    if (ClickOperatorCommandGlobal.judgeClickMenu != ClickOperatorCommand.ChangeBarStyle)
                    {
                        TmrRefreshDo();
                    }
                }
                catch (Exception e)
                {
                }                
            }
            else
            {
                UpdateUICallBackDelegate updateCallBack = new UpdateUICallBackDelegate(OnTimedEventRefresh);
                // If BeginInvoke is called before the form has been shown it will cause an exception.
                while (!IsHandleCreated)
                    Thread.Sleep(10);
                BeginInvoke(updateCallBack);
            }
        }
        /// <summary>
        /// The single CommonDownClass held by DownloadGlobalStaticClass; the constructor subscribes
        /// to its UpDownInfo and DelSynFileInfo events, and the queue methods read excelDirectory
        /// and readAccessOKDic from it.
        /// </summary>
        public CommonDownClass commonDown = DownloadGlobalStaticClass.commonDown;

        /// <summary>
        /// Filled by InitContentUrlDicThread in a fixed order, so each status image is reached by
        /// position: 0 RUBBISH, 1 WORKING, 2 WAITING, 3 PAUSE, 4 END, 5 ERROR, 6 videoplay_no, 7
        /// videoplay_yes.
        /// </summary>
        public List<Image> imageList = new List<Image>();
        private Dictionary<string, string> excelpathToXinghaoDic = new Dictionary<string, string>();
        /// <summary>
        /// Holds the latest worker thread started for each data-file path;
        /// RecursionOperatorDataExcelUpdate replaces the entry when the same path is started again.
        /// </summary>
        private Dictionary<string, Thread> updateExcelFileThreadDic = new Dictionary<string, Thread>();
        /// <summary>
        /// Keys are data-file paths; UpdateExcelFileAfterLoad2Minute overwrites each value with the
        /// time its update was started, as a string, and locks on this table while walking it.
        /// </summary>
        public Hashtable machineExcelPath = new Hashtable();
        private DateTime []SheetNewLastUpdateTime = new DateTime[2];
        DateTime longlongTime = new DateTime(1000, 12, 30, 15, 56, 23);
        private Dictionary<string, DateTime[]> allSheetNewLastUpdateTime = new Dictionary<string, DateTime[]>();

        private Dictionary<string, common.MyTreeNode> UpdateDataMyTreeNodeDic = new Dictionary<string, common.MyTreeNode>();
        /// <summary>
        /// File name under Config/News for the offline news picture. It starts as "test.html", and
        /// ChageWebNewPanel replaces it with "test_max.png" or "test.png" by panel width; the name
        /// plus "_png" is its imageDictionary key.
        /// </summary>
        private string nowHtml = "test.html";
        /// <summary>
        /// 判断节点是否是多册
        /// </summary>
        public Dictionary<string, string> Node2MultiPublish = new Dictionary<string, string>();

        /// <summary>
        /// Cache of news pictures keyed by file name plus "_png", e.g. "test.png_png", so each
        /// offline picture is read from disk once.
        /// </summary>
        public Dictionary<string, Image> imageDictionary = new Dictionary<string, Image>();
        public Dictionary<string, Rectangle> positionDictionary = new Dictionary<string, Rectangle>();
        private Dictionary<string, SmartDownModel> machineVideoDic = new Dictionary<string, SmartDownModel>();

        private bool isUpdateListFlag = true;

        //专题学习tableListHashtable
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> allSelfDefiRecordDic = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        /// <summary>
        /// 标记搜索是否可用，主要TabSelectedChange方法使用
        /// </summary>
        public bool searchAble = true;

        /// <summary>
        /// This map gives one string per key while jixingXinghaoDic gives a list per key, so the
        /// second direction can hold several entries for one key.
        /// </summary>
        private Dictionary<string, string> xinghaoJixingDic = new Dictionary<string, string>();
        private Dictionary<string, List<string>> jixingXinghaoDic = new Dictionary<string, List<string>>();
        
        public Dictionary<string, string> AddDataHashtable = new Dictionary<string, string>();
        
        public Dictionary<string, string> UpdateDataHashtable = new Dictionary<string, string>();
        //机器码类型与需要更新的机型对应关系
        public Dictionary<string, Dictionary<string, string>> UpdateDataHashtableMachine = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, Dictionary<string, string>> AddDataHashtableMachine = new Dictionary<string, Dictionary<string, string>>();

        private string selfSetStr = "自定义设置";
        
        public string baiduSearStr = "百度搜索资料";


        /// <summary>
        /// Entries sit between commas at both ends, so a test for "," + name + "," can match only a
        /// whole entry, e.g. ",BOOK2," but not ",BOOK,".
        /// </summary>
        public string recommandXinghaoStr = ",BOOK2,BOOK3,视频学习机H1,视频学习机H2,视频学习机H3,T2000,";

        /// <summary>
        /// When this starts with "最近更新;", table_TableHScroll uses a header check-box base x of 36
        /// instead of 9.
        /// </summary>
        public string listName = "";
        private Dictionary<string, bool> downloadFilterDic = new Dictionary<string, bool>();
        /// <summary>
        /// DateTime.Today at construction: midnight of that day, which does not move if the control
        /// lives past midnight.
        /// </summary>
        private DateTime todayNow = DateTime.Today;
        private List<SmartDownModel> smartDownModelUpdateListReLoad = new List<SmartDownModel>();
        /// <summary>
        /// Default publish name, replaced whenever the table raises BtnClick with another one.
        /// </summary>
        public string nowPublish = "人教版";
        private string newWebURL_1060 = "";
        /// <summary>
        /// Read from key wwwNewsURL of the DownloadModel ini section. It is empty until the init
        /// tick runs, and ChageWebNewPanel rereads both URLs if it still finds this empty.
        /// </summary>
        private string newWebURL = "";
        /// <summary>
        /// Last URL sent to the news browser, or the local Config/News path after a fallback.
        /// ChageWebNewPanel navigates only when this differs from newWebURL, so storing the local
        /// path forces a new navigation on the next online pass.
        /// </summary>
        private string oldNewWebURL = "";
        /// <summary>
        /// Index of the clicked table row, -1 when none; table_GotFocus restores the SkyBlue
        /// selection colour only when it is not -1.
        /// </summary>
        private int clickRowIndex = -1;
        /// <summary>
        /// Queue of data-file paths and also the lock object for it. Index 0 is the path handed to
        /// the worker, and a worker starts only when an addition leaves exactly one entry.
        /// </summary>
        private List<string> willOperatorDataExcelClassList = new List<string>();
        /// <summary>
        /// Extra condition in UpdateExcelFileThread: while false, a path queued there is added but
        /// no worker is started from there.
        /// </summary>
        private bool isUpdateExcelFileDataThread = true;
        private string useChoose_AutoStartOrNoFlag = "";
       
        private string reLoadExcel_AutoStartOrNoFlag = "";
        private string reLoadExcel_UpdateDataDownSuggest = "";
        private bool isShouldUpdateNewMachine = true;

        //超时刷新时间
        private double ReloadDataUpdateTick = 180;
        //树形目录上次选中节点名
        private string treeViewDataListSelectedNodeName = "";
        private string diskCardName = "";
        private List<ThreadAddXptable> xpThreadList = new List<ThreadAddXptable>();
        private Dictionary<string, SmartDownModel> BaiduSmartDownModelList = new Dictionary<string, SmartDownModel>();
        /// <summary>
        /// DateTime.Now packed with ToBinary at construction, a long that keeps both the ticks and
        /// the DateTimeKind and turns back with DateTime.FromBinary.
        /// </summary>
        private long searchNowDate = DateTime.Now.ToBinary();

        /// <summary>
        /// Runs on the UI thread on tmrInitControl's first tick, 2 s after InitTimeRefresh enables
        /// it. It reads the ini settings, builds the detail label, disk pie chart and hidden
        /// progress bar, and sets up the context menu. It then disables, disposes and nulls the
        /// timer, so it cannot tick again and rebuild these controls.
        /// </summary>
        private void tmrInitControl_Tick(object sender, EventArgs e)
        {
            commonDown.SetMaxDownloadQuenen();

            ReadSynIni rsi = new ReadSynIni();

            newWebURL = rsi.ReadIniKeys("DownloadModel", "wwwNewsURL");
            newWebURL_1060 = rsi.ReadIniKeys("DownloadModel", "wwwNewsURL_1060");
            
            UpdatDataTimeConfig udtc=new UpdatDataTimeConfig();
            udtc.ReadIni();
            // Replaces the default of 180 with the configured seconds from UpdatDataTimeConfig.
            ReloadDataUpdateTick = udtc.TimeUpdateSecond;

            //目录级别详情信息
            lblDataName = new Label();
            this.lblDataName.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.lblDataName.Font = new Font("Times New Roman", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.lblDataName.Location = new Point(140, 22);
            this.lblDataName.Name = "lblDataName";
            this.lblDataName.Size = new Size(486, 16);
            this.lblDataName.TabIndex = 6;
            this.lblDataName.Text = "温馨提示：选择列表中任意一行，此处将显示这行的资料详情。";
            // Added here in code rather than by the designer, so lblDataName does not exist until
            // this tick has run.
            this.panelCourseDetailContainer.Controls.Add(this.lblDataName);

            this.treeViewDataList.AllowDrop = true;
            this.table.AllowDrop = true;
            //放在下面的一个小图容器                        
            this.disk_pieChart = new CommControl.Disk_pieChart();
            this.panelCourseDetailContainer.Controls.Add(this.disk_pieChart);
            this.disk_pieChart.AllDisk = ((long)(0));            
            // Anchored top and right, so the chart keeps its distance from the panel's right edge
            // when the panel resizes.
            this.disk_pieChart.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.disk_pieChart.BackColor = Color.White;
            this.disk_pieChart.BackFlag = true;
            this.disk_pieChart.FreeDisk = ((long)(0));  
            this.disk_pieChart.Margin = new Padding(0);
            this.disk_pieChart.Name = "disk_pieChart";
            this.disk_pieChart.SelectedCount = ((long)(0));
            this.disk_pieChart.TabIndex = 10;
            this.disk_pieChart.UsedDisk = ((long)(0));
            this.disk_pieChart.Size = new Size(174, 104);
            this.disk_pieChart.Location = new Point(628, 19);

            this.xpProgressBar1 = new CommControl.XpProgressBar();
            this.xpProgressBar1.ColorBackGround = Color.White;
            this.xpProgressBar1.ColorBarBorder = Color.FromArgb(170, 240, 170);
            this.xpProgressBar1.ColorBarCenter = Color.FromArgb(10, 150, 10);
            this.xpProgressBar1.ColorOutBorder = Color.FromArgb(102, 154, 204);
            this.xpProgressBar1.ColorText = Color.Black;
            this.xpProgressBar1.Location = new Point(334, 11);
            this.xpProgressBar1.Name = "xpProgressBar1";
            this.xpProgressBar1.Position = 10;
            this.xpProgressBar1.PositionMax = 100;
            this.xpProgressBar1.PositionMin = 0;
            this.xpProgressBar1.RecColorBackGround = Color.Transparent;
            this.xpProgressBar1.Size = new Size(156, 12);
            this.xpProgressBar1.SteepDistance = ((byte)(0));
            this.xpProgressBar1.TabIndex = 0;
            // Created hidden, at position 10 of a 0 to 100 range.
            this.xpProgressBar1.Visible = false;
            if (screenFlag == 1)//宽屏
            {
                // For screenFlag 1 the bar moves 9 pixels left, from x 334 to 325.
                this.xpProgressBar1.Location = new Point(325, 11);
            }

            setContextMenu();
            // After this the field is null, so later code that touches tmrInitControl has to
            // expect null.
            this.tmrInitControl.Enabled = false;
            this.tmrInitControl.Dispose();
            this.tmrInitControl = null;
        }
        /// <summary>
        /// Thread-pool callback of tmrRefreshU, called every 1500 ms. stateInfo is the
        /// AutoResetEvent passed in InitTimeRefresh, and the work goes to OnTimedEventRefresh,
        /// which marshals to the UI thread.
        /// </summary>
        public void CheckStatus(Object stateInfo)
        {
            AutoResetEvent eventX = (AutoResetEvent)stateInfo;
            OnTimedEventRefresh();
        }
        private void InitTimeRefresh()
        {
            TimerCallback timerDelegate = new TimerCallback(CheckStatus);
            System.Threading.AutoResetEvent autoEvent = new System.Threading.AutoResetEvent(false);

            // First call after 1500 ms, then every 1500 ms on a thread-pool thread. The timer has
            // to stay referenced through tmrRefreshU, or the garbage collector can collect it and
            // the calls stop.
            tmrRefreshU = new System.Threading.Timer(timerDelegate, autoEvent, 1500, 1500);
            
            // A Windows Forms timer ticks on the UI thread, so tmrInitControl_Tick may create and
            // add controls directly.
            this.tmrInitControl = new System.Windows.Forms.Timer();
            this.tmrInitControl.Enabled = true;
            this.tmrInitControl.Interval = 2000;
            this.tmrInitControl.Tick += new System.EventHandler(this.tmrInitControl_Tick);
        }

        /// <summary>
        /// InitializeComponent must run first so the designer controls exist before the splitter
        /// distances, event hooks and table setup touch them. InitTimeRefresh starts both timers
        /// before the table handlers below are attached.
        /// </summary>
        public DownloaderUserControl()
        {
            // UserPaint with AllPaintingInWmPaint and DoubleBuffer makes the control paint itself
            // only in WM_PAINT and into an off-screen buffer, which avoids flicker.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            splitContainer2.SplitterDistance = 591;
            centerSplitContainer.SplitterDistance = 591;
            // All DownloadManager subscriptions share one try. If one of them throws, the ones
            // after it are not attached and the exception is swallowed, so the control is still
            // built.
            try
            {
                DownloadManager.Instance.AllocFileSizeFailed += new EventHandler<DownloaderEventArgs>(Instance_AllocFileSizeFailed);
                DownloadManager.Instance.DownloadAdded += new EventHandler<DownloaderEventArgs>(Instance_DownloadAdded);
                DownloadManager.Instance.DownloadRemoved += new EventHandler<DownloaderEventArgs>(Instance_DownloadRemoved);
                DownloadManager.Instance.DownloadEnded += new EventHandler<DownloaderEventArgs>(Instance_DownloadEnded);
                DownloadManager.Instance.DownloadDataError += new EventHandler<DownloaderEventArgs>(Instance_DownloadDataError);
                DownloadManager.Instance.DownloaderGetFileInfoErrorChanged += new EventHandler<DownloaderEventArgs>(Instance_ConnecitonStateChanged);
                DownloadManager.Instance.LoadXMLDataFinished += new EventHandler<DownloaderEventArgs>(Instance_LoadXMLDataFinished);
                DownloadManager.Instance.TreeViewDataListRefresh += new EventHandler(Instance_TreeViewDataListRefresh);
                DownloadManager.Instance.NewFileDownloadThread += new EventHandler(Instance_NewFileDownloadFrom);
                DownloadManager.Instance.AutoStartThreadNotWait += new EventHandler(Instance_AutoStartThreadNotWait);
                DownloadManager.Instance.SegmentErrorPause += new EventHandler<DownloaderEventArgs>(Instance_SegmentErrorPause);
                DownloadManager.Instance.MessageBoxSynError += new EventHandler<MessageBoxErrorEventArgs>(Instance_SynError);
                DownloadManager.Instance.RemoveFromHasDowningMyTreeNode += new EventHandler<CommonDownEventArgs>(Instance_RemoveFromHasDowningMyTreeNode);
            }
            catch (Exception)
            {
            }
            // Looked up by type among the App extensions. The cast throws if another type comes
            // back and yields null if the lookup returns null.
            speedLimit = (MyDownloader.Extension.SpeedLimit.SpeedLimitExtension)App.Instance.GetExtensionByType(typeof(MyDownloader.Extension.SpeedLimit.SpeedLimitExtension));
            LoadImage();
            setNetTableHead();
            initTreeViewAndXPTable();
            InitTimeRefresh();
            table.SizeChanged += new EventHandler(table_SizeChanged);
            table.VisibleChanged += new EventHandler(table_VisibleChanged);
            table.GotFocus += new EventHandler(table_GotFocus);
            table.LostFocus += new EventHandler(table_LostFocus);
            table.BtnClick += new XPTable.Events.BtnClickEventHandler(table_BtnClick);
            table.TableHScroll += new TableHScrollEventHandler(table_TableHScroll);
            table.SeeAllClick += new SeeAllClickEventHandler(table_SeeAllClick);
            treeViewDataList.GotFocus += new EventHandler(treeViewDataList_GotFocus);
            panelCourseDetailContainer.VisibleChanged += new EventHandler(panelCourseDetailContainer_VisibleChanged);
            webNewsPanel.VisibleChanged += new EventHandler(webNewsPanel_VisibleChanged);
            treeViewDataList.BeforeExpand += new TreeViewCancelEventHandler(treeViewDataList_BeforeExpand);
            // Status images are read on a separate thread so the constructor does not wait on
            // disk; imageList and gradeImg are incomplete until that thread finishes.
            Thread initThread = new Thread(new ThreadStart(InitContentUrlDicThread));
            initThread.Start();
            // Created with a 200 ms interval but not started here.
            diskMenuTimer = new System.Windows.Forms.Timer();
            diskMenuTimer.Tick += new EventHandler(DiskMenuTimer_Tick);
            diskMenuTimer.Interval = 200;
            table.HeaderContextMenu.ItemChange += new ItemChangeEventHandler(HeaderContextMenu_ItemChange);
            commonDown.UpDownInfo += new EventHandler<UpDownInfoEventArgs>(UpDownInfo);
            DepressInterface.DepressFinished += new EventHandler<DepressInterfaceEventArgs>(DepressInterface_DepressFinished);
            commonDown.DelSynFileInfo += new EventHandler<DownloaderUserControlEventArgs>(DeleteSysCurrentPcFileInfoEvent);
            SetDownFinishedSyn();
        }

        /// <summary>
        /// Attaches the news panel and browser handlers and runs one refresh at once, rather than
        /// waiting for a visibility change.
        /// </summary>
        public void initWebbrowser()
        {
            webNewsPanel.VisibleChanged += new EventHandler(webNewsPanel_VisibleChanged);
            webNewsBrowser.SizeChanged += new EventHandler(webNewsBrowser_SizeChanged);
            WebNewsPanelVisibleChangedRefresh();
            webNewsPanel.Click += new EventHandler(webNewsPanel_Click);
            webNewsPanel.MouseEnter += new EventHandler(webNewsPanel_MouseEnter);
            webNewsPanel.MouseLeave += new EventHandler(webNewsPanel_MouseLeave);
        }

        /// <summary>
        /// Runs on the thread started by the constructor; Image.FromFile keeps each file open for
        /// as long as its image lives.
        /// </summary>
        private void InitContentUrlDicThread()
        {
            imageList.Add(Image.FromFile(picturePath + "RUBBISH.png"));
            imageList.Add(Image.FromFile(picturePath + "WORKING.png"));
            imageList.Add(Image.FromFile(picturePath + "WAITING.png"));
            imageList.Add(Image.FromFile(picturePath + "PAUSE.png"));
            imageList.Add(Image.FromFile(picturePath + "END.png"));
            imageList.Add(Image.FromFile(picturePath + "ERROR.png"));
            imageList.Add(Image.FromFile(picturePath + "videoplay_no.png"));
            imageList.Add(Image.FromFile(picturePath + "videoplay_yes.png"));
            gradeImg = Image.FromFile(picturePath + "star.png");
        }

        /// <summary>
        /// Called when a column is shown or hidden from the header menu. A shown column gets its
        /// minimum width, and the 下载进度 and ISBN columns give up 20 and 10 pixels while above their
        /// stretch minimums. A hidden column returns the same 20 and 10 pixels while below the
        /// maximums. Example: a 下载进度 column of 130 with a stretch minimum of 100 becomes 110 when a
        /// column is shown. setTableAutoWidth then lays out the rest.
        /// </summary>
        private void HeaderContextMenu_ItemChange(MenuItem item, bool visible)
        {
            ColumnCollection columns = table.ColumnModel.Columns;
            if (visible)
            {
                foreach (Column column in columns)
                {
                    // Matches by header text, and only the first column whose text equals the menu
                    // item's text is resized.
                    if (column.Text.Equals(item.Text))
                    {
                        column.Width = column.MyMinimumWidth;
                        break;
                    }
                }
                if (columns[TableColumName.下载进度].Width > columns[TableColumName.下载进度].StretchMininumWidth)
                {
                    columns[TableColumName.下载进度].Width -= 20;
                }
                if (columns[TableColumName.ISBN].Width > columns[TableColumName.ISBN].StretchMininumWidth)
                {
                    columns[TableColumName.ISBN].Width -= 10;
                }
            }
            else
            {
                if (columns[TableColumName.下载进度].Width < columns[TableColumName.下载进度].MyMaximumWidth)
                {
                    columns[TableColumName.下载进度].Width += 20;
                }
                if (columns[TableColumName.ISBN].Width < columns[TableColumName.ISBN].MyMaximumWidth)
                {
                    columns[TableColumName.ISBN].Width += 10;
                }
            }
            setTableAutoWidth();
        }

        /// <summary>
        /// Keeps topCheckBox over the first column during horizontal scrolling by moving it left by
        /// the scroll offset. The base x is 36 for lists starting with "最近更新;" and 9 otherwise, at
        /// y 31. Example: an offset of 20 gives x 16 or -11; with no horizontal scroll or an offset
        /// of 0 it returns to the base. Exceptions are swallowed.
        /// </summary>
        private void table_TableHScroll(int newValue)
        {
            try
            {
                if (table.HScroll && newValue > 0)
                {
                    if (listName.StartsWith("最近更新;"))
                    {
                        // In the "最近更新;" case newTabPanel is also brought to the front on each
                        // scroll step.
                        newTabPanel.BringToFront();
                        topCheckBox.Location = new Point(36 - newValue, 31);
                    }
                    else
                    {
                        topCheckBox.Location = new Point(9 - newValue, 31);
                    }
                }
                else if (listName.StartsWith("最近更新;"))
                {
                    topCheckBox.Location = new Point(36, 31);
                }
                else
                {
                    topCheckBox.Location = new Point(9, 31);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the selection colour while the table lacks focus; table_GotFocus sets it back.
        /// </summary>
        private void table_LostFocus(object sender, EventArgs e)
        {
            table.SelectionBackColor = Color.Empty;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so this.nowPublish is needed to store it
        /// before the detail panel is rebuilt for the selected tree node.
        /// </summary>
        private void table_BtnClick(object sender, string nowPublish)
        {
            this.nowPublish = nowPublish;
            setCourseDetail(treeViewDataList.SelectedNode);
        }

        /// <summary>
        /// showDiskShow runs each time the panel becomes visible, not when it is hidden.
        /// </summary>
        private void panelCourseDetailContainer_VisibleChanged(object sender, EventArgs e)
        {
            if (panelCourseDetailContainer.Visible)
            {
                showDiskShow();
            }
        }

        /// <summary>
        /// Can be entered from any thread. Off the UI thread it polls every 50 ms for the handle
        /// and queues itself with BeginInvoke. On the UI thread it clears the table selection while
        /// the news panel is visible, then runs ChageWebNewPanel(false). Exceptions are swallowed.
        /// </summary>
        private void WebNewsPanelVisibleChangedRefresh()
        {
            if (!webNewsPanel.InvokeRequired)
            {
                try
                {
                    if (webNewsPanel.Visible)
                    {
                        RemoveTableSelectionItem();
                    }
                    ChageWebNewPanel(false);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                WebNewsPanelVisibleChangedRefreshDelegate refreshCallBack = new WebNewsPanelVisibleChangedRefreshDelegate(WebNewsPanelVisibleChangedRefresh);
                while (!IsHandleCreated)
                    Thread.Sleep(50);
                BeginInvoke(refreshCallBack);
            }
        }

        /// <summary>
        /// The refresh goes through a new thread whose call queues the work with BeginInvoke, so it
        /// runs after this handler returns rather than inside the VisibleChanged event.
        /// </summary>
        private void webNewsPanel_VisibleChanged(object sender, EventArgs e)
        {
            Thread panelThread = new Thread(new ThreadStart(WebNewPanelThread));
            panelThread.Start();
        }

        private void WebNewPanelThread()
        {
            WebNewsPanelVisibleChangedRefresh();
        }

        /// <summary>
        /// Acts only while the news panel is visible. With flag false and no network, it hides the
        /// browser and shows a cached local picture. Otherwise it navigates the hidden browser when
        /// the stored URL differs, or checks a visible browser's page title and falls back on an
        /// error. Passing true skips the offline branch even when IsNetConnection is false.
        /// </summary>
        public void ChageWebNewPanel(bool flag)
        {
            if (webNewsPanel.Visible)
            {
                if (!flag && !IsNetConnection)
                {
                    // Example: a panel 1060 or more pixels wide uses "test_max.png", and a
                    // 1059-pixel panel uses "test.png".
                    if (webNewsPanel.Width >= 1060)
                    {
                        nowHtml = "test_max.png";
                    }
                    else
                    {
                        nowHtml = "test.png";
                    }
                    try
                    {
                        webNewsBrowser.Visible = false;
                        if (!imageDictionary.ContainsKey(nowHtml + "_png"))
                        {
                            // Each picture is loaded once; a missing file throws into the catch
                            // below and leaves the background unchanged, with the browser already
                            // hidden.
                            imageDictionary.Add(nowHtml + "_png", Image.FromFile(Application.StartupPath + "/Config/News/" + nowHtml));
                        }
                        webNewsPanel.BackgroundImage = imageDictionary[nowHtml + "_png"];
                        // Stores the local path so that a later online pass finds a URL different
                        // from newWebURL and navigates again.
                        oldNewWebURL = Application.StartupPath + "/Config/News/" + nowHtml;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        if (!webNewsBrowser.Visible)
                        {
                            // Reread when the init tick has not run yet or the ini gave an empty
                            // value.
                            if (newWebURL.Equals(""))
                            {
                                ReadSynIni rsi = new ReadSynIni();
                                newWebURL = rsi.ReadIniKeys("DownloadModel", "wwwNewsURL");
                                newWebURL_1060 = rsi.ReadIniKeys("DownloadModel", "wwwNewsURL_1060");
                            }
                            // Navigates only when the last requested URL differs from newWebURL,
                            // e.g. after the local fallback path was stored.
                            if (!oldNewWebURL.Equals(newWebURL))
                            {
                                LoadWebNewsBrowser();
                            }
                        }
                        else
                        {
                            string title = webNewsBrowser.Document.Title;
                            // A title containing any of these error texts, or one with neither
                            // "新闻" nor "空白本地页", counts as a failed load. The browser is then
                            // hidden and oldNewWebURL set to the local path, so the next pass,
                            // finding the browser hidden, navigates again.
                            if (title.Contains("Internet Explorer 无法显示该网页")
                                || title.Contains("ERROR: The requested URL could not be retrieved")
                                || title.Contains("Service Unable")
                                || (!title.Contains("新闻") && !title.Contains("空白本地页"))
                                || title.Contains("HTTP 500 内部服务器错误")
                                || title.Contains("错误")
                                || title.Contains("该页无法显示"))
                            {
                                webNewsBrowser.Visible = false;
                                oldNewWebURL = Application.StartupPath + "/Config/News/" + nowHtml;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Uses the wide URL when the browser itself is at least 1060 pixels wide: width 1100 uses
        /// newWebURL_1060, and width 900 uses newWebURL. It navigates, then records the URL in
        /// oldNewWebURL. Off the UI thread it waits for the handle and queues itself with
        /// BeginInvoke.
        /// </summary>
        private void LoadWebNewsBrowser()
        {
            if (!webNewsBrowser.InvokeRequired)
            {
                try
                {
                    string url = newWebURL;
                    if (webNewsBrowser.Width >= 1060)
                    {
                        url = newWebURL_1060;
                    }
                    webNewsBrowser.Navigate(url);
                    oldNewWebURL = url;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                LoadWebNewsBrowserDelegate loadCallBack = new LoadWebNewsBrowserDelegate(LoadWebNewsBrowser);
                while (!IsHandleCreated)
                    Thread.Sleep(10);
                BeginInvoke(loadCallBack);
            }
        }

        /// <summary>
        /// With a clicked row the table shows the SkyBlue selection. In the "net" display mode of
        /// ImageCellRenderer.StrShowType, as when no row is clicked, focus handling goes to
        /// treeViewDataList_GotFocus instead.
        /// </summary>
        private void table_GotFocus(object sender, EventArgs e)
        {
            if (clickRowIndex != -1)
            {
                if (ImageCellRenderer.StrShowType.Equals("net"))
                {
                    treeViewDataList_GotFocus();
                    return;
                }
                table.SelectionBackColor = Color.SkyBlue;
                return;
            }
            treeViewDataList_GotFocus();
        }

        /// <summary>
        /// Mono lays out no hidden control: a table hidden behind the model gallery misses the
        /// window's layout, so when shown it ends again just above the toolbar, as designed.
        /// </summary>
        private void table_VisibleChanged(object sender, EventArgs e)
        {
            if (table.Visible)
            {
                // Example: table.Top 40 and btnBackPanel.Top 500 give a height of 461, putting the
                // table's bottom edge at 501.
                table.Height = btnBackPanel.Top + 1 - table.Top;
            }
        }

        /// <summary>
        /// Widths are recomputed only when a column model with at least one column exists; in the
        /// two image display modes the row heights are recounted as well.
        /// </summary>
        private void table_SizeChanged(object sender, EventArgs e)
        {
            if (table.ColumnModel != null && table.ColumnModel.Columns.Count > 0)
            {
                setTableAutoWidth();
            }
            if (table.TableShowType == TableShowType.SmallImage || table.TableShowType == TableShowType.BigImage)
            {
                table.setCountHeight();
            }
        }

        public void initTreeViewAndXPTable()
        {
            try
            {
                // The array is built before AddRange runs, so if any file fails to load, none of
                // the four images is added and the tree has no icons. On success they take indexes
                // 0 to 3, and index 0 is the default and selected image set below.
                imageListLeft.Images.AddRange(new Image[] {
                    Image.FromFile(picturePath + "downloadsegment_2.png"),
                    Image.FromFile(picturePath + "video.png"),
                    Image.FromFile(picturePath + "downloadsegment_4.png"),
                    Image.FromFile(picturePath + "downloadsegment_3.png") });
            }
            catch (Exception)
            {
            }
            imageListLeft.TransparentColor = Color.Transparent;
            imageListLeft.ImageSize = new Size(16, 16);
            treeViewDataList.BorderStyle = BorderStyle.None;
            treeViewDataList.ImageIndex = 0;
            treeViewDataList.ImageList = imageListLeft;
            treeViewDataList.ItemHeight = 18;
            treeViewDataList.SelectedImageIndex = 0;
            treeViewDataList.ShowPlusMinus = true;
            treeViewDataList.TabIndex = 2;
            table.HeaderRenderer = new GradientHeaderRenderer();
        }

        /// <summary>
        /// Starts an update thread for every machine data file under a lock on machineExcelPath,
        /// pausing 2 s between them, so N files hold the lock for about 2N seconds. UpdateExcelFile
        /// only starts a thread and returns, so the recorded time is when each update began.
        /// </summary>
        private void UpdateExcelFileAfterLoad2Minute()
        {
            try
            {
                lock (machineExcelPath)
                {
                    Hashtable updatedTimes = new Hashtable();
                    foreach (string path in machineExcelPath.Keys)
                    {
                        UpdateExcelFile(path);
                        updatedTimes.Add(path, DateTime.Now.ToString());
                        Thread.Sleep(2000);
                    }
                    // Written in a second loop because changing a Hashtable while enumerating its
                    // Keys throws InvalidOperationException.
                    foreach (string path in updatedTimes.Keys)
                    {
                        machineExcelPath[path] = updatedTimes[path].ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// isAutoUpdate acts as a busy flag. While it is true, a message box is shown and nothing
        /// is queued; otherwise it is set and four data files are queued in this order, the first
        /// starting the worker.
        /// </summary>
        private void UpdateData_Click()
        {
            if (isAutoUpdate)
            {
                using (MyMessageBox messageBox = new MyMessageBox())
                {
                    messageBox.show("数据库更新中,请等待...", false, null);
                }
                return;
            }
            isAutoUpdate = true;
            AddUpdateDataList("Stat");
            AddUpdateDataList("资料BBK");
            // The third table name comes from getXinghao() through
            // common.Util.FromStringToTableNameString.
            AddUpdateDataList(common.Util.FromStringToTableNameString(getXinghao()));
            AddUpdateDataList("SearchFileLib");
        }

        /// <summary>
        /// Turns a table name into excelDirectory + name + ".EDBC", e.g. "Stat" becomes
        /// excelDirectory + "Stat.EDBC", and adds it once. A worker starts only when the list then
        /// holds exactly one path, that is, when this path went into an empty list; later paths
        /// just wait.
        /// </summary>
        private void AddUpdateDataList(string tableName)
        {
            string filePath = commonDown.excelDirectory + tableName + ".EDBC";
            // The lock is held across RecursionOperatorDataExcelUpdate, which reads and indexes
            // this list without locking it itself.
            lock (willOperatorDataExcelClassList)
            {
                if (!willOperatorDataExcelClassList.Contains(filePath))
                {
                    willOperatorDataExcelClassList.Add(filePath);
                }
                if (willOperatorDataExcelClassList.Count == 1)
                {
                    RecursionOperatorDataExcelUpdate();
                }
            }
        }

        /// <summary>
        /// Paths containing "$" or not found on disk are skipped; any other path goes to a new
        /// thread, so the caller does not wait out the delays in UpdateExcelFileThread.
        /// </summary>
        public void UpdateExcelFile(string filePath)
        {
            if (filePath.Contains("$") || !File.Exists(filePath))
            {
                return;
            }
            Thread updateThread = new Thread(new ParameterizedThreadStart(UpdateExcelFileThread));
            updateThread.Start(filePath);
        }

        /// <summary>
        /// Sets isAutoUpdate, so UpdateData_Click reports a running update from here on. It polls
        /// every 20 s until commonDown.readAccessOKDic holds two or three entries, then waits 20 s
        /// more, so a path is queued no sooner than 20 s after the call. Queuing then works as in
        /// AddUpdateDataList, except that no worker starts while isUpdateExcelFileDataThread is
        /// false.
        /// </summary>
        private void UpdateExcelFileThread(object o)
        {
            try
            {
                isAutoUpdate = true;
                string filePath = o.ToString();
                // The wait ends only at a count of exactly 2 or 3; a count of 1 or 4 keeps the
                // thread sleeping.
                while (commonDown.readAccessOKDic.Count != 2 && commonDown.readAccessOKDic.Count != 3)
                {
                    Thread.Sleep(20000);
                }
                Thread.Sleep(20000);
                lock (willOperatorDataExcelClassList)
                {
                    if (!willOperatorDataExcelClassList.Contains(filePath))
                    {
                        willOperatorDataExcelClassList.Add(filePath);
                    }
                    if (willOperatorDataExcelClassList.Count == 1 && isUpdateExcelFileDataThread)
                    {
                        RecursionOperatorDataExcelUpdate();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Expects the caller to hold the lock on willOperatorDataExcelClassList and does nothing
        /// on an empty list. It starts a worker for the list head without removing it, stores the
        /// thread in updateExcelFileDataThread, and records it in updateExcelFileThreadDic under
        /// that path, replacing any earlier thread for the same path.
        /// </summary>
        private void RecursionOperatorDataExcelUpdate()
        {
            if (willOperatorDataExcelClassList.Count > 0)
            {
                updateExcelFileDataThread = new Thread(new ParameterizedThreadStart(UpdateExcelFileDataThread));
                string filePath = willOperatorDataExcelClassList[0];
                if (!updateExcelFileThreadDic.ContainsKey(filePath))
                {
                    updateExcelFileThreadDic.Add(filePath, updateExcelFileDataThread);
                }
                else
                {
                    updateExcelFileThreadDic[filePath] = updateExcelFileDataThread;
                }
                updateExcelFileDataThread.Start(filePath);
            }
        }

        private string diskNameForSyn_BackToSyn = "";
        private bool IsLeaveDiskForShow = true;

        /// <summary>
        /// One ReadXMLClass instance created with the control and kept for its lifetime.
        /// </summary>
        private ReadXMLClass readXMLClass = new ReadXMLClass();

        /// <summary>
        /// 是否允许进行更换type操作
        /// </summary>
        private bool canChioceType=true;
        /// <summary>
        /// 本次课件类型
        /// </summary>
        private string synType = "";
        /// <summary>
        /// 本次同步的是否要进行更改列属性
        /// </summary>
        private bool setColumnWidth = true;
        public List<SmartDownModel> allSmartDownModelList = new List<SmartDownModel>();
        private Dictionary<string, string> xmlModesDic = new Dictionary<string, string>();
        private ToolTip ttTip = new ToolTip();

        /// <summary>
        /// key为机型名称，value为机型图片
        /// </summary>
        private Dictionary<string, Image> imageJixingDictionary = new Dictionary<string, Image>();
        /// <summary>
        /// 不为null，指定同步该机的机器码
        /// </summary>
        public string singleMachine = "";

        public Dictionary<string, DownloadHelperInformation> downloadHelperInformationDic = new Dictionary<string, DownloadHelperInformation>();
        private List<Downloader> endDownloadList = new List<Downloader>();
        private string doubleClickSynId = "";
        private string doubleClickSynName = "";

        public string labelGrade = "";
        public string labelSubject = "";
        public string labelPublisher = "";
        private List<OtherSelf> otherSelfList = new List<OtherSelf>();
        private Dictionary<string, string> filterDic = new Dictionary<string, string>();
        private bool isFirstClckUpdate = true;
        /// <summary>
        /// nowXinghao and nowJixing start with the same text, "请选择机型".
        /// </summary>
        private string nowXinghao ="请选择机型";
        private string nowJixing = "请选择机型"; 
        private string filterText = "";      
        private List<ParseArgmentToSmart> parseArgmentToSmartList = new List<ParseArgmentToSmart>();
        private bool firstSyn = true;
        /// <summary>
        /// A private object used only as a lock target, so code outside this class cannot lock on
        /// it.
        /// </summary>
        private object synProgressLock = new object();
        /// <summary>
        /// 为优盘本次同步进度条明细
        /// </summary>
        private bool ShowSynProgress = true;
        private string oldDiskPath = "";
        /// <summary>
        /// 允许进行是否同步后重启电脑
        /// </summary>
        public bool canAutoSysTmp = true;
        public bool notCloseSoft = true;
        private string VedioNodes = "";
        private ToolTip tableCellToolTip = new ToolTip();
        private List<Dictionary<string, string>> evaluateList = new List<Dictionary<string, string>>();
        public string downloadImgStyle="list";
    }   
}
