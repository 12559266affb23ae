using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GARSAVO.LM.Utilities.Helpers;
using MyDownloader.App.com.garsavo;
using Xunit;

namespace MyDownloader.Tests
{
    public class StandInServer : IDisposable
    {
        private readonly Process process;
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public StandInServer()
        {
            // CodeBase: the test runner may load a shadow copy from elsewhere.
            string root = Path.GetDirectoryName(new Uri(typeof(StandInServer).Assembly.CodeBase).LocalPath);
            while (!File.Exists(Path.Combine(root, "MyDownloader.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "server.py") + "\" " + this.Port + " \"" + this.dataFolder + "\"");
            info.UseShellExecute = false;
            this.process = Process.Start(info);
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

        public void Dispose()
        {
            this.process.Kill();
            this.process.WaitForExit();
            if (Directory.Exists(this.dataFolder))
            {
                Directory.Delete(this.dataFolder, true);
            }
        }
    }

    public class WebServiceTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public WebServiceTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void UploadedRowComesBackOnlyFromAnEarlierDate()
        {
            DataDownUploadForX service = new DataDownUploadForX();
            service.Url = "http://127.0.0.1:" + this.server.Port + "/servicedown/DataDownUploadForX.asmx";
            string before = service.GetDate();
            Thread.Sleep(10); // the server stamps rows to the millisecond
            service.UploadData(new string[] { "42", "http://127.0.0.1/a.zip", "a.zip", "1024", null, "T900", "数学", "", "", "", "",
                                              "三年级", "数学", "人教版", "978", "上册", "/T900/", ",T900," });
            string after = service.GetDate();

            DataRow row = DataSetSurrogateHelper.GetDataSetFromGZipBytes(service.QueryResourcesXue999(before)).Tables[0].Rows[0];
            Assert.Equal("42", row["Id"]);
            Assert.Equal("人教版", row["Publisher"]);
            Assert.Equal(",T900,", row["machineIds"]);
            Assert.True(DateTime.Parse(row["UpdateTime"].ToString()) >= DateTime.Parse(before));
            Assert.Empty(DataSetSurrogateHelper.GetDataSetFromGZipBytes(service.QueryResourcesXue999(after)).Tables[0].Rows);
        }
    }
}
