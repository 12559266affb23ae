/*
 * Runs the download engine end to end against an HttpListener on a free loopback port. Answer
 * serves the content array to every request. When acceptRanges is set, it honours a Range header
 * and records each start offset in rangeStarts, and sendDelay can slow each chunk. Each test sets
 * those fields, adds a Downloader to the shared DownloadManager through Add, and calls Run to
 * start it. Run blocks until the manager raises a named event for that downloader, and the test
 * then checks state, segments and the bytes on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using MyDownloader.Core;
using MyDownloader.Extension.SpeedLimit;
using Xunit;

namespace MyDownloader.Tests
{
    public class DownloadEngineTests : IDisposable
    {
        /// <summary>
        /// The provider is named by assembly-qualified type name. Add stores it on the
        /// ResourceLocation so the manager loads the HTTP protocol provider.
        /// </summary>
        private const string HttpProvider = "MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        /// <summary>
        /// Each test instance gets its own random temp folder. Add places files in a "sub" folder
        /// beneath it, which does not exist beforehand.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// These fields are read by Answer on listener threads, so tests set them before starting a
        /// download. Content starts empty, so a test that never sets it serves no body.
        /// </summary>
        private byte[] content = new byte[0];
        private bool acceptRanges = true;
        private int sendDelay;
        /// <summary>
        /// Requests from several segments arrive on different threads, so every access to this list
        /// is done under a lock on the list.
        /// </summary>
        private List<long> rangeStarts = new List<long>();

        public DownloadEngineTests()
        {
            // Binding to port 0 lets the OS pick a free port. The probe is stopped at once so that
            // HttpListener can take the same port through the prefix.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            this.prefix = "http://127.0.0.1:" + port + "/";
            this.listener.Prefixes.Add(this.prefix);
            this.listener.Start();
            // Every request on the prefix goes to Answer. The listener is started first so that
            // requests can be accepted.
            TestHttp.Serve(this.listener, this.Answer);
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            this.listener.Close();
            // The recursive delete also removes the "sub" folder and the downloaded files.
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void SegmentsDownloadTheFileByteForByte()
        {
            // 1000003 bytes do not divide evenly among four segments (250000.75 each), so the byte
            // comparison catches any byte lost or repeated at a segment boundary.
            this.content = RandomBytes(1000003);
            Downloader d = this.AddAndRun("course.zip", 4);

            Assert.Equal(DownloaderState.Stopped, d.State);
            Assert.Equal(4, d.Segments.Count);
            Assert.True(d.RemoteFileInfo.AcceptRanges);
            Assert.Equal(100.0, d.Progress);
            Assert.Equal(this.content, File.ReadAllBytes(d.LocalFile));
        }

        [Fact]
        public void PauseThenStartCompletesFromWhereItStopped()
        {
            this.content = RandomBytes(400000);
            // Answer writes 4096 bytes per chunk. At 10 ms a chunk, 400000 bytes take about 98
            // chunks, which makes the download last long enough to pause it past 20 %.
            this.sendDelay = 10;
            Downloader d = this.Add("paused.zip", 2);
            d.Start();
            while (d.Progress < 20)
            {
                Thread.Sleep(20);
            }
            d.Pause();
            SpinWait.SpinUntil(() => d.State == DownloaderState.Paused, 10000);
            Assert.Equal(DownloaderState.Paused, d.State);
            // A segment with StartPosition below EndPosition still has bytes left, and its
            // StartPosition is where the resumed request must begin. Excluding 0 shows that
            // progress was kept when pausing.
            List<long> stoppedAt = d.Segments.FindAll(s => s.StartPosition < s.EndPosition).ConvertAll(s => s.StartPosition);
            Assert.NotEmpty(stoppedAt);
            Assert.DoesNotContain(0L, stoppedAt);

            // The delay is removed and the recorded starts are cleared, so only the Range requests
            // of the resumed run are compared.
            this.sendDelay = 0;
            lock (this.rangeStarts)
            {
                this.rangeStarts.Clear();
            }
            this.Run(d, d.Start, "DownloadEnded");

            // Sorting removes the order in which the segments' requests happened to arrive.
            this.rangeStarts.Sort();
            Assert.Equal(stoppedAt, this.rangeStarts);
            Assert.Equal(this.content, File.ReadAllBytes(d.LocalFile));
        }

        [Fact]
        public void ServerThatIgnoresRangesStillCompletes()
        {
            this.content = RandomBytes(300000);
            // With ranges off, Answer ignores the Range header, returns 200 with the whole body
            // and no Content-Range. The engine is expected to use a single segment even though
            // four were requested.
            this.acceptRanges = false;
            Downloader d = this.AddAndRun("whole.zip", 4);

            Assert.False(d.RemoteFileInfo.AcceptRanges);
            Assert.Single(d.Segments);
            Assert.Equal(this.content, File.ReadAllBytes(d.LocalFile));
        }

        [Fact]
        public void MissingFileRaisesTheFileInfoError()
        {
            Downloader d = this.Add("missing.zip", 2);
            // Answer returns 404 for the path /missing, so the test waits for the file-info error
            // event instead of DownloadEnded.
            d.ResourceLocation.URL = this.prefix + "missing";
            this.Run(d, d.Start, "DownloaderGetFileInfoErrorChanged");

            Assert.Equal(DownloaderState.Error, d.State);
            Assert.IsType<WebException>(d.LastError);
            Assert.False(File.Exists(d.LocalFile));
        }

        [Fact]
        public void SpeedLimitHoldsTheRateDown()
        {
            this.content = RandomBytes(300000);
            // If MaxRate is read as bytes per second, 300000 bytes need about 3 s. The assertion
            // allows 2.5 s.
            Limit limit = new Limit { Enabled = true, MaxRate = 100000 };
            // The extension is created only for its effect on downloads and is not kept. The
            // finally block turns the limit off whether the test passes or fails.
            new SpeedLimitExtension(limit);
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                Downloader d = this.AddAndRun("slow.zip", 2);

                Assert.True(watch.Elapsed.TotalSeconds >= 2.5, "took " + watch.Elapsed);
                Assert.Equal(this.content, File.ReadAllBytes(d.LocalFile));
            }
            finally
            {
                limit.Enabled = false;
            }
        }

        private class Limit : ISpeedLimitParameters
        {
            public bool Enabled { get; set; }

            public double MaxRate { get; set; }
        }

        private Downloader Add(string name, int segments)
        {
            ResourceLocation rl = new ResourceLocation();
            rl.URL = this.prefix + name;
            rl.ProtocolProviderType = HttpProvider;
            // The name fills several string arguments, the segment list starts empty, and segments
            // is the number of segments requested.
            return DownloadManager.Instance.Add(rl, null, Path.Combine(this.folder, "sub", name), name, "1", "", name, "", "0", new List<Segment>(), null, segments, false, DateTime.Now, "0", null, "", "1", "", "", "", "", name, true);
        }

        private Downloader AddAndRun(string name, int segments)
        {
            Downloader d = this.Add(name, segments);
            this.Run(d, d.Start, "DownloadEnded");
            return d;
        }

        /// <summary>
        /// Runs start and waits for the manager's event of that name about d.
        /// </summary>
        private void Run(Downloader d, Action start, string eventName)
        {
            using (ManualResetEvent raised = new ManualResetEvent(false))
            {
                // The manager is a singleton shared by all downloads, so the handler only signals
                // for this test's downloader.
                EventHandler<DownloaderEventArgs> handler = (s, e) =>
                {
                    if (e.Downloader == d)
                    {
                        raised.Set();
                    }
                };
                // The event is looked up by name so one helper serves both DownloadEnded and
                // DownloaderGetFileInfoErrorChanged. GetEvent returns null for an unknown name,
                // and the next line then fails.
                var info = typeof(DownloadManager).GetEvent(eventName);
                // The handler is attached before start runs, so an event raised immediately is not
                // missed.
                info.AddEventHandler(DownloadManager.Instance, handler);
                try
                {
                    start();
                    // The wait is 30 s. On timeout the failure message carries the downloader
                    // state and LastError.
                    Assert.True(raised.WaitOne(30000), eventName + " not raised; state " + d.State + ", " + d.LastError);
                }
                finally
                {
                    // Removing the handler keeps later downloads from signalling an event that has
                    // already been disposed.
                    info.RemoveEventHandler(DownloadManager.Instance, handler);
                }
            }
        }

        private static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            // Seeding with the count makes the bytes repeatable for a given size.
            new Random(count).NextBytes(bytes);
            return bytes;
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                if (context.Request.Url.AbsolutePath == "/missing")
                {
                    response.StatusCode = 404;
                    return;
                }
                long start = 0;
                long end = this.content.Length - 1;
                // The pattern accepts "bytes=N-" and "bytes=N-M". For example, "bytes=200000-" on
                // 400000 bytes gives start 200000 and end 399999, a length of 200000, and a
                // Content-Range of "bytes 200000-399999/400000".
                Match range = Regex.Match(context.Request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
                if (this.acceptRanges && range.Success)
                {
                    start = long.Parse(range.Groups[1].Value);
                    lock (this.rangeStarts)
                    {
                        this.rangeStarts.Add(start);
                    }
                    if (range.Groups[2].Value.Length > 0)
                    {
                        // An end beyond the content is clamped to the last byte.
                        end = Math.Min(end, long.Parse(range.Groups[2].Value));
                    }
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + this.content.Length);
                }
                // The length is set for HEAD as well, so a HEAD request reports the size without
                // sending a body.
                response.ContentLength64 = end - start + 1;
                if (context.Request.HttpMethod == "HEAD")
                {
                    return;
                }
                // Data goes out in 4096-byte chunks with a shorter last chunk. For 1000003 bytes
                // the last chunk starts at 999424 and holds 579 bytes. Any exception from writing
                // is swallowed, and the response is always closed.
                for (long i = start; i <= end; i += 4096)
                {
                    int count = (int)Math.Min(4096, end - i + 1);
                    response.OutputStream.Write(this.content, (int)i, count);
                    if (this.sendDelay > 0)
                    {
                        Thread.Sleep(this.sendDelay);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Close is wrapped separately because it can throw on a connection that has
                // already failed, and that must not escape the handler.
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
