/*
 * Runs an end-to-end check of OperateXml's upload and download against a local HTTP server script
 * started as a child process. StandInServer, used as a class fixture, picks a free loopback port
 * and starts server.py with that port and two temp folders. It then points the program's ini file
 * and web-service URL setting at that server and waits until the port accepts connections. The
 * test uploads a row, downloads, and checks the row comes back. It then uploads a second row and
 * expects the next download to return only that newer one. Dispose kills the server and removes
 * the folders and the ini file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using common;
using MyDownloader.App.com.garsavo;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// stubs/server.py on a free port, serving files from Root, with the program's settings
    /// (Config/ExcelPath.ini under the program folder, the web-service URL) pointing at it.
    /// </summary>
    public class StandInServer : IDisposable
    {
        private readonly Process process;
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string configFolder = Path.Combine(Application.StartupPath, "Config");
        private readonly bool createdConfigFolder;

        public StandInServer()
        {
            // CodeBase: the test runner may load a shadow copy from elsewhere.
            string root = Path.GetDirectoryName(new Uri(typeof(StandInServer).Assembly.CodeBase).LocalPath);
            // Walks up the parent folders of the test assembly until one holds the solution file;
            // that folder is taken as the repository root containing stubs/server.py.
            while (!File.Exists(Path.Combine(root, "MyDownloader.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            Directory.CreateDirectory(this.Root);
            // Binding to port 0 lets the OS choose a free port; the listener is stopped at once so
            // the server script can bind the same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The script gets three arguments: the port, the data folder and the served Root, with
            // both paths quoted so spaces survive.
            ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "server.py") + "\" " + this.Port
                                                         + " \"" + this.dataFolder + "\" \"" + this.Root + "\"");
            info.UseShellExecute = false;
            this.process = Process.Start(info);

            // The program reads its settings from the folder it starts from: here the test host's.
            this.createdConfigFolder = !Directory.Exists(this.configFolder);
            Directory.CreateDirectory(this.configFolder);
            // ServersDirectory is set to the server's base URL with a trailing slash, so relative
            // paths can be appended to it.
            File.WriteAllText(Path.Combine(this.configFolder, "ExcelPath.ini"), "[ExcelPath]\nServersDirectory=http://127.0.0.1:" + this.Port + "/\n");
            // The settings singleton is reached by type name through reflection, then its Default
            // property is read.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(DataDownUploadForX).Assembly
                .GetType("MyDownloader.App.Properties.Settings").GetProperty("Default").GetValue(null, null);
            // Setting through the indexer changes the value only in memory for this process;
            // nothing is saved since Save is not called.
            settings["MyDownloader_App_com_garsavo_DataDownUploadForX"] = "http://127.0.0.1:" + this.Port + "/servicedown/DataDownUploadForX.asmx";

            // Polls up to 100 times at 100 ms, about ten seconds, and returns on the first
            // successful connection; if none succeeds the constructor still finishes and the tests
            // fail on their own calls.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", this.Port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public int Port { get; }

        /// <summary>The folder the server serves files from.</summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            // WaitForExit after Kill ensures the script has ended before its folders are deleted.
            this.process.Kill();
            this.process.WaitForExit();
            foreach (string folder in new[] { this.dataFolder, this.Root })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            // Removes the whole Config folder only if this fixture created it; otherwise only the
            // ini file is deleted.
            if (this.createdConfigFolder)
            {
                Directory.Delete(this.configFolder, true);
            }
            else
            {
                File.Delete(Path.Combine(this.configFolder, "ExcelPath.ini"));
            }
        }
    }

    public class WebServiceTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// Taking the fixture makes xUnit start one server before this class's tests and dispose it
        /// after them.
        /// </summary>
        public WebServiceTests(StandInServer server)
        {
        }

        private static SmartDownModel Row(string id, string publisher)
        {
            SmartDownModel model = new SmartDownModel();
            model.Node1 = "T900";
            model.Node2 = "数学";
            model.Course = new Course();
            model.Course.Id = id;
            model.Course.Url = "http://127.0.0.1/" + id + ".zip";
            model.Course.FileName = id + ".zip";
            model.Course.FileSize = "1024";
            model.Course.Grade = "三年级";
            model.Course.PublishNo = publisher;
            model.Course.Edition.ContentText = "上册";
            model.MachinePath = "/T900/";
            model.Course.MachineIds = ",T900,";
            return model;
        }

        [Fact]
        public void UploadedRowsComeBackAndTheNextDownloadAsksOnlyForNewerOnes()
        {
            OperateXml operateXml = new OperateXml();
            int downloads = 0;
            // Counts how many times downXue999SuccessEvent is raised, so each DownLoadBaiduFile
            // call can be checked for exactly one raise.
            operateXml.downXue999SuccessEvent += (sender, e) => downloads++;

            operateXml.UpLoadBaiduFile(new List<SmartDownModel> { Row("42", "人教版") });
            operateXml.DownLoadBaiduFile("xue999.TMPDOWNING");

            Assert.Equal(1, downloads);
            // UpdateSmartDownModeList is static, so it reflects whichever download ran last.
            SmartDownModel model = Assert.Single(OperateXml.UpdateSmartDownModeList);
            Assert.Equal("42", model.Course.Id);
            Assert.Equal("T900", model.Node1);
            Assert.Equal("人教版", model.Course.PublishNo);
            Assert.Equal("上册", model.Course.Edition.ContentText);
            Assert.Equal(",T900,", model.Course.MachineIds);

            Thread.Sleep(10); // the server stamps rows to the millisecond
            operateXml.UpLoadBaiduFile(new List<SmartDownModel> { Row("43", "北师大版") });
            operateXml.DownLoadBaiduFile("xue999.TMPDOWNING");

            Assert.Equal(2, downloads);
            // A single row with id 43 shows the second download left out row 42 from the earlier
            // upload.
            Assert.Equal("43", Assert.Single(OperateXml.UpdateSmartDownModeList).Course.Id);
        }
    }
}
