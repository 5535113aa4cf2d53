// Stand-in for the outside SpeedtestCustom assembly: SpeedTest.RunWPF measures download and
// upload speed against the URL it is given, using HttpClient.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using UIUtils;

namespace SpeedtestCustom
{
    public static class SpeedTest
    {
        private static readonly TimeSpan TestDuration = TimeSpan.FromSeconds(10);
        private const int UploadSize = 8 * 1024 * 1024;

        /// <summary>
        /// Runs the test while the window keeps pumping messages. On success ul and dl hold the
        /// measured bits per second (left unchanged for a direction not tested); false when the
        /// test could not be run.
        /// </summary>
        public static bool RunWPF(Window owner, Color back, Color fore, string url, bool dotestupload, bool dotestdownload, ref long ul, ref long dl)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }
            Task<(long up, long down)> test = Task.Run(() => Measure(uri, dotestupload, dotestdownload));
            if (Dispatcher.FromThread(Thread.CurrentThread) != null)
            {
                DispatcherFrame frame = new DispatcherFrame();
                test.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
                Dispatcher.PushFrame(frame);
            }
            try
            {
                (long up, long down) = test.GetAwaiter().GetResult();
                if (dotestupload)
                {
                    ul = up;
                }
                if (dotestdownload)
                {
                    dl = down;
                }
                return true;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("SpeedTest - " + e.Message);
                return false;
            }
        }

        private static async Task<(long up, long down)> Measure(Uri uri, bool upload, bool download)
        {
            using (HttpClient client = new HttpClient() { Timeout = TestDuration + TimeSpan.FromSeconds(20) })
            {
                long down = download ? await MeasureDownload(client, uri) : 0;
                long up = upload ? await MeasureUpload(client, uri) : 0;
                return (up, down);
            }
        }

        private static async Task<long> MeasureDownload(HttpClient client, Uri uri)
        {
            Stopwatch watch = Stopwatch.StartNew();
            long bytes = 0;
            using (HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    byte[] buffer = new byte[81920];
                    int read;
                    while (watch.Elapsed < TestDuration && (read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        bytes += read;
                    }
                }
            }
            return BitsPerSecond(bytes, watch.Elapsed);
        }

        private static async Task<long> MeasureUpload(HttpClient client, Uri uri)
        {
            byte[] payload = new byte[UploadSize];
            Random.Shared.NextBytes(payload);
            Stopwatch watch = Stopwatch.StartNew();
            using (HttpResponseMessage response = await client.PostAsync(uri, new ByteArrayContent(payload)))
            {
                response.EnsureSuccessStatusCode();
            }
            return BitsPerSecond(payload.Length, watch.Elapsed);
        }

        private static long BitsPerSecond(long bytes, TimeSpan elapsed)
        {
            return elapsed.TotalSeconds > 0 ? (long)(bytes * 8 / elapsed.TotalSeconds) : 0;
        }
    }
}
