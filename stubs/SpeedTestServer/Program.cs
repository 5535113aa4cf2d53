// Stand-in for the speed-test server that SpeedTest.RunWPF measures against: on
// http://localhost:<port>/ (port from the command line, 8080 by default), a GET streams bytes
// until the client stops reading or 1 GiB is sent, and a POST reads the whole body and answers 200.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace SpeedTestServer
{
    public static class Program
    {
        private const long MaxDownloadBytes = 1L << 30;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Console.WriteLine($"Speed-test server on http://localhost:{port}/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Serve(context));
            }
        }

        private static async Task Serve(HttpListenerContext context)
        {
            try
            {
                if (context.Request.HttpMethod == "POST")
                {
                    await context.Request.InputStream.CopyToAsync(Stream.Null);
                }
                else
                {
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.SendChunked = true;
                    byte[] buffer = new byte[81920];
                    Random.Shared.NextBytes(buffer);
                    for (long sent = 0; sent < MaxDownloadBytes; sent += buffer.Length)
                    {
                        await context.Response.OutputStream.WriteAsync(buffer, 0, buffer.Length);
                    }
                }
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException)
            {
                // The client stopped reading.
                context.Response.Abort();
            }
        }
    }
}
