/*
 * Starts the application as one instance per Windows user. At launch it first tries to reach a
 * running instance over an IPC channel named after the user; if that works, it hands over the
 * command-line arguments and returns at once. Otherwise it builds the main form and publishes the
 * form's enforcer on a server channel, so later launches can reach it. Then it runs the message
 * loop.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;
using MyDownloader.App.SingleInstancing;

namespace BBKEDUSoftApp
{
    static class Program
    {
        /// <summary>
        /// 单实例：第一个实例在这个 IPC 端口上发布 SingleInstanceProxy
        /// </summary>
        private static readonly string PortName = "MyDownloader.App." + Environment.UserName;
        private const string ProxyUri = "SingleInstanceProxy";

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (SendToFirstInstance(args))
            {
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SoftMainForm softMainForm = new SoftMainForm();
            // GetEnforcer searches the form's controls, so it has to run after the constructor has
            // added the download page. It runs before Application.Run, so the proxy is already
            // published while the window is shown.
            PublishEnforcer(new SingleInstanceEnforcerRetriever(softMainForm.GetEnforcer));
            Application.Run(softMainForm);
            // 下载页面的线程不是后台线程：主窗体关闭后结束进程，再次启动时才不会交给它
            Environment.Exit(0);
        }

        /// <summary>
        /// 已有实例在运行时把参数交给它，返回 true
        /// </summary>
        private static bool SendToFirstInstance(string[] args)
        {
            IpcClientChannel channel = new IpcClientChannel();
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                // GetObject only builds a transparent proxy; reading Enforcer is what contacts the
                // port, and it throws RemotingException when no first instance is listening.
                SingleInstanceProxy proxy = (SingleInstanceProxy)Activator.GetObject(typeof(SingleInstanceProxy), "ipc://" + PortName + "/" + ProxyUri);
                ISingleInstanceEnforcer enforcer = proxy.Enforcer;
                enforcer.OnMessageReceived(new MessageEventArgs(args));
                enforcer.OnNewInstanceCreated(EventArgs.Empty);
                return true;
            }
            catch (RemotingException)
            {
                return false;
            }
            finally
            {
                ChannelServices.UnregisterChannel(channel);
            }
        }

        /// <summary>
        /// 第一个实例：有 enforcer 时发布 SingleInstanceProxy，以后启动的实例经它交来参数
        /// </summary>
        private static void PublishEnforcer(SingleInstanceEnforcerRetriever retriever)
        {
            ISingleInstanceEnforcer enforcer = retriever();
            if (enforcer == null)
            {
                return;
            }
            ChannelServices.RegisterChannel(new IpcServerChannel(PortName), false);
            RemotingServices.Marshal(new SingleInstanceProxy(enforcer), ProxyUri);
        }
    }
}
