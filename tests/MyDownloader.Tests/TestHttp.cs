using System;
using System.Net;
using System.Threading;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The tests' own HTTP servers: each request is answered on the thread pool until the listener closes.
    /// </summary>
    internal static class TestHttp
    {
        public static void Serve(HttpListener listener, Action<HttpListenerContext> answer)
        {
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => answer(context));
                }
            }) { IsBackground = true }.Start();
        }
    }
}
