using System;

namespace MyDownloader.DownService
{
    public class EnumClass
    {
        public EnumClass()
        {
        }
    }

    #region DataGridViewDataTable中，uncDoneDataTable表中imgState列图片对应的状态
    /// <summary>
    /// DownloaderPanel.cs文件里面uncDoneDataTable表中imgState列的状态图片数组中的，状态和ImageList中各个状态图片下标的对应关系
    /// </summary>
    public enum TableImageState
    {
        /// <summary>
        /// The order of these members has to match the image indexes in the ImageList, since each
        /// value is used as an index there.
        /// </summary>
        NeedToPrepare,         // 启动后的状态，如：更新文件于5M 之内，进入这个状态，待下载的下载项都是需要立刻启动下载的时候
        Preparing,          //查询服务器状态中，，如：更新文件大于等于5M时，会进入这个状态
        WaitingForReconnect,   //掉线重新连接中

        Prepared,          //预连接之后
        Working,          //下载中，，下载状态
        Pausing,           //暂停
        Paused,        //暂停状态
        Ended,         // 下载成功
        EndedWithError,    //下载时发生了错误

        /// <summary>
        /// Images used for items that are being cleaned up.
        /// </summary>
        RubbishUnFinished,            //清理文件图片
        RubbishFinished,           //清理文件完成图片

        PlayingUnFinished,            //视频播放图片
        PlayingFinished,           //视频播放完成图片            
        /// <summary>
        /// Last member, used for any state not listed above.
        /// </summary>
        OtherState,

        // 下载列表各行的状态标记（行的Tag）
        ERROR, COMMIT, MENGMENG, FINISHD, WAIT, DOWN, PAUSE,
        UnDownloadDelete, DownloadedDelete, DownLoading, WillDownload, OnPause, Download, PlayDown,
        FreeDisk, DownloadWrong, WillPause, Willstart, Downing, Completed, PlayStateMode,
        stateDowning, stateDownError, stateDownForce, stateDownLate, stateWaitingDown, statePlayError,
        stateDontRun, stateDownEnd, stateDownFinished, stateCanPlay,
        已停止且预览图片有推荐状态直接打开, 已停止且预览图片没有推荐状态,
        加载完成且预览图片有推荐状态直接打开, 加载完成且预览图片没有推荐状态,
        正在下载且预览图片有推荐状态且状态图片可旋转, 正在下载且预览图片没有推荐状态且状态图片可旋转,
        等待中且预览图片没有推荐状态WD, 暂停正在下载
    }
    #endregion
  
    #region 当前操作是下载服务的，还是写盘操作的Enum
   
    /// <summary>
    /// 当前的操作
    /// </summary>
    public enum OperatorCommand : byte
    {
        DOWNLOAD = 0,
       
        SYNCHRON = 1,
        /// <summary>
        /// Marks a purchase operation.
        /// </summary>
        BUY=2,
        None,
        /// <summary>
        /// 浏览资料库
        /// </summary>
        Add,
        download,
        searchfile,
        初始化
    }
  
    #endregion

    #region PauseRemoveEndOperator 当前操作是暂停，移除，还是停止的的Enum
    /// <summary>
    /// 当前操作是暂停，移除，还是停止的操作
    /// </summary>
    public enum PauseRemoveEndOperator : byte
    {
        /// <summary>
        /// 如果是暂停操作，在提示下载成功，全部下载成功，下载服务停止都不显示
        /// </summary>
        PAUSEOPERATOR = 0,
        /// <summary>
        /// 如果是移除操作，在提示下载成功，全部下载成功，下载服务停止都不显示
        /// </summary>
        REMOVEOPERATOR = 1,
        /// <summary>
        /// 如果是移除操作，在下载成功服务停止都会提示
        /// </summary>
        ENDOPERATOR = 2,
        /// <summary>
        /// 下载完成
        /// </summary>
        END = 3,
        /// <summary>
        /// 停在暂停列表中（如数据出错后重置）
        /// </summary>
        STOP = 4
    }
   
    #endregion
  
   
    #region 下载动作操作符
    /// <summary>
    /// 下载动作操作符
    /// </summary>
    public enum ActionDownloaderOperator:byte
    {
        /// <summary>
        /// 如果是暂停操作，在提示下载成功，全部下载成功，下载服务停止都不显示
        /// </summary>
        PAUSEOPERATOR = 0,
        /// <summary>
        /// 如果是移除操作，在提示下载成功，全部下载成功，下载服务停止都不显示
        /// </summary>
        REMOVEOPERATOR = 1,
    
        /// <summary>
        /// 离线下载
        /// </summary>
        STARTOPERATOR = 3,
        /// <summary>
        /// 续传下载
        /// </summary>
        RESUMEOPERATOR = 4,
        /// <summary>
        /// 智能更新
        /// </summary>
        SYNATIALOPERATOR=5,
        /// <summary>
        /// 视频直播
        /// </summary>
        FreeVideoPlay=6,
        /// <summary>
        /// 优先下载
        /// </summary>
        Downloadpriority=7,
        /// <summary>
        /// 打开目录
        /// </summary>
        Opendir=8,

        // 按操作挑选列表中的行（getSelectedSmartdownByOperator）
        BATCHRESTARTDOWNLOAD, BATCHRESUMEDOWNLOAD, DOWNLOAD, PAUSE, PLAY, RESTART, ERROR, SELFDOWNLOAD,
        Reload, Pause, Delete, Resume, Play, Syn, OpenFile, DownloadPriority, OpenDirectory, AddToMoveTo
    }
    #endregion
  
    #region  下载完成同步的方式有两种,一种是(CLICK)点击下载完成后接着下下一个同步磁盘中全部文件，一种是(DOWNLOADEND)全部下载完成后同步文件，只能使用其中的一种
    /// <summary>
    /// 下载完成同步
    /// </summary>
    public enum DownloadFinishSynCommand : byte
    {
        /// <summary>
        /// 是点击操作
        /// </summary>
        CLICK=0,
        /// <summary>
        /// 是下载完成操作
        /// </summary>
        DOWNLOADEND=1,
        /// <summary>
        /// 是其他卡操作
        /// </summary>
        SYNOTHERCARD=2
    }
    #endregion
 
    #region  Log Mode Enum
    /// <summary>
    /// Selects which log a message is written to.
    /// </summary>
    enum LogMode
    {
        //错误日志
        Error = 0,
        //信息日志
        Information = 1
    }
    #endregion

    #region 当弹出完成提示的时候，是属于一下状态中的哪个状态的标识Enum
    /// <summary>
    /// 当弹出完成提示的时候，是属于一下状态中的哪个状态的标识
    /// </summary>
    enum UpdateTipMode 
    {
        /// <summary>
        /// 第一次打开软件
        /// </summary>
        FirstOpen = 0,
        /// <summary>
        /// 打开软件第二次开始
        /// </summary>
        HasOpen = 1,
        /// <summary>
        /// 换机器打开软件
        /// </summary>
        TurnMachine=2,
        dontUpdateTip,
        firstTimeTipMode
    }
    #endregion

    #region 下载来源
    /// <summary>
    /// 下载是用户在本程序中开始的，还是下载助手（机器端）请求的
    /// </summary>
    public enum DownloadFromType
    {
        init,
        Defalult,
        DowlaodHelp
    }
    #endregion
}
