using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using StandInDevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BulPlayer.Tests
{
    /// <summary>
    /// The stand-in phone with the app's data in a folder of its own, what the app prints, and an
    /// HTTP server on 127.0.0.1 that serves the playlists and a two-minute silent WAV file, under
    /// /slow/ two seconds late.
    /// </summary>
    static class TestPhone
    {
        public static readonly string Host;
        static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "bulplayer-tests-" + Guid.NewGuid());
        static readonly StringWriter Output = new StringWriter();
        static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        static int _seen;

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Console.SetOut(Output);

            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Host = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Serve("/list.json", "{\"title\": \"News\", \"channels\": [{\"name\": \"One\", \"uri\": \"http://" + Host + "/movies/clip.wav\"}]}");
            Serve("/empty.json", "{\"title\": \"Empty\"}");
            Serve("/array.json", "[{\"title\": \"News\"}]");
            Files["/movies/clip.wav"] = Wav(120);

            var server = new HttpListener();
            server.Prefixes.Add("http://" + Host + "/");
            server.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await server.GetContextAsync();
                    string path = context.Request.Url.AbsolutePath;
                    if (path.StartsWith("/slow/"))
                    {
                        await Task.Delay(2000);
                        path = path.Substring(5);
                    }
                    if (Files.TryGetValue(path, out byte[] body))
                    {
                        context.Response.ContentLength64 = body.Length;
                        _ = context.Response.OutputStream.WriteAsync(body, 0, body.Length).ContinueWith(t => context.Response.Close());
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                        context.Response.Close();
                    }
                }
            });
        }

        static void Serve(string path, string json) => Files[path] = Encoding.UTF8.GetBytes(json);

        static byte[] Wav(int seconds)
        {
            var wav = new MemoryStream();
            var writer = new BinaryWriter(wav);
            int samples = 8000 * seconds;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            foreach (int field in new[] { 16, 0x10001, 8000, 8000, 0x80001 })
            {
                writer.Write(field);
            }
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples);
            writer.Write(new byte[samples]);
            return wav.ToArray();
        }

        /// <summary>
        /// Starts the app with an empty store, no licence and the given rows.
        /// </summary>
        public static string Start(params (string Url, string Type, string Title)[] rows)
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
            var store = new UrlDbHelper();
            foreach (var row in rows)
            {
                store.AddPlaylist(row.Url, row.Type, row.Title);
            }
            Printed();
            // The home page posts its first load from a task, so it may land after the first screen.
            string loaded = rows.Length == 0 ? "You have no media source." : "row " + (rows.Length - 1) + ":";
            string screen = Phone.Start();
            return screen.Contains(loaded) ? screen : WaitFor(loaded);
        }

        public static string Run(string command) => Phone.Run(command);

        /// <summary>
        /// Waits a second at a time, at most a minute and a half, until the screen holds text.
        /// </summary>
        public static string WaitFor(string text)
        {
            string screen = Run("wait 1");
            for (int i = 0; i < 90 && !screen.Contains(text); i++)
            {
                screen = Run("wait 1");
            }
            return screen;
        }

        /// <summary>
        /// What the app and its stand-ins printed since the last call.
        /// </summary>
        public static string Printed()
        {
            string printed = Output.ToString().Substring(_seen);
            _seen += printed.Length;
            return printed;
        }
    }
}
