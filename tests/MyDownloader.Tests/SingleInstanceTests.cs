/*
 * Checks that a second program start finds the enforcer published in this process, passes its
 * command-line arguments to it and exits.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using BBKEDUSoftApp;
using MyDownloader.App.SingleInstancing;
using Xunit;

namespace MyDownloader.Tests
{
    public class SingleInstanceTests
    {
        /// <summary>
        /// A MarshalByRefObject, so the second process calls this object across the channel rather
        /// than getting a copy; it records the message and signals creation.
        /// </summary>
        private class Enforcer : MarshalByRefObject, ISingleInstanceEnforcer
        {
            public string[] Message;
            public readonly ManualResetEvent Created = new ManualResetEvent(false);

            public void OnMessageReceived(MessageEventArgs e)
            {
                this.Message = (string[])e.Message;
            }

            public void OnNewInstanceCreated(EventArgs e)
            {
                this.Created.Set();
            }
        }

        /// <summary>
        /// This process publishes an enforcer the way the first instance does; the program started a
        /// second time hands its arguments to it and exits.
        /// </summary>
        [Fact]
        public void ASecondStartHandsItsArgumentsToTheFirstAndExits()
        {
            Enforcer enforcer = new Enforcer();
            // PublishEnforcer is private to Program, so it is reached by reflection, with a
            // retriever that always returns the local enforcer.
            Type program = typeof(SoftMainForm).Assembly.GetType("BBKEDUSoftApp.Program");
            program.GetMethod("PublishEnforcer", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new SingleInstanceEnforcerRetriever(() => enforcer) });
            try
            {
                // Runs the program under mono with a URL and an argument holding a space, quoted
                // so it arrives as one argument.
                ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(SoftMainForm).Assembly.Location + "\" http://127.0.0.1/a.zip \"第 二\"");
                info.UseShellExecute = false;
                using (Process second = Process.Start(info))
                {
                    // Killed after 30 s so a hung second start cannot block the run; exited being
                    // false then fails the test.
                    bool exited = second.WaitForExit(30000);
                    if (!exited)
                    {
                        second.Kill();
                    }
                    Assert.True(exited);
                }
                Assert.True(enforcer.Created.WaitOne(0));
                Assert.Equal(new[] { "http://127.0.0.1/a.zip", "第 二" }, enforcer.Message);
            }
            finally
            {
                // Every IPC server channel is unregistered, so none stays registered in this
                // process after the test.
                foreach (IChannel channel in ChannelServices.RegisteredChannels)
                {
                    if (channel is IpcServerChannel)
                    {
                        ChannelServices.UnregisterChannel(channel);
                    }
                }
            }
        }
    }
}
