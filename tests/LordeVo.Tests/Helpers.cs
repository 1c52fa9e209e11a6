using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace LordeVo.Tests
{
    /// <summary>
    /// The stand-in scanners of WIA_SCANNERS: ScanA holds a sheet of 400 x 600 pixels and one of
    /// 600 x 400, ScanB one of 300 x 300 and then one that jams.
    /// </summary>
    static class Scanners
    {
        public static readonly string Folder;

        static Scanners()
        {
            Folder = Temp.Folder();
            Sheet(Path.Combine(Folder, "ScanA"), "1.png", 400, 600);
            Sheet(Path.Combine(Folder, "ScanA"), "2.png", 600, 400);
            Sheet(Path.Combine(Folder, "ScanB"), "1.png", 300, 300);
            File.WriteAllText(Path.Combine(Folder, "ScanB", "2.png"), "no image");
            Environment.SetEnvironmentVariable("WIA_SCANNERS", Folder);
        }

        /// <summary>
        /// Makes the scanners and points this process's WIA at them.
        /// </summary>
        public static void Use()
        {
        }

        public static string[] Sizes(IEnumerable<Image> images)
        {
            return images.Select(image => image.Width + "x" + image.Height).ToArray();
        }

        static void Sheet(string folder, string name, int width, int height)
        {
            Directory.CreateDirectory(folder);
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                bitmap.Save(Path.Combine(folder, name), ImageFormat.Png);
            }
        }
    }

    /// <summary>
    /// Folders under one root, which the next run deletes first.
    /// </summary>
    static class Temp
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "LordeVo.Tests");

        static Temp()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }

        public static string Folder()
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>
    /// A built program copied into a temporary folder of its own, run there under Mono.
    /// </summary>
    class Installed
    {
        public readonly string Folder = Temp.Folder();
        public readonly string Exe;

        public Installed(string program)
        {
            string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "LordeVo.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));

            string build = Path.Combine(root, "src", program, "bin", configuration, "net48");
            foreach (string file in Directory.GetFiles(build))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            }
            Exe = Path.Combine(Folder, program + ".exe");
        }

        /// <summary>
        /// Settings null: the first start, with no settings file yet. The queue folder holds a
        /// small file of each name.
        /// </summary>
        public Installed(string program, string settingsFile, string settings, params string[] queue) : this(program)
        {
            if (settings != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(PathOf(settingsFile)));
                File.WriteAllText(PathOf(settingsFile), settings);
            }
            Directory.CreateDirectory(PathOf("Queue"));
            foreach (string name in queue)
            {
                File.WriteAllText(PathOf("Queue/" + name), "content of " + name);
            }
        }

        public string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        /// <summary>
        /// Runs "/scan link"; true when the program ends by itself. A message box never ends, so
        /// a run that is still going when wait says so is killed and gives false.
        /// </summary>
        public bool Scan(string link, Func<bool> wait)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Exe + "\" /scan \"" + link + "\"") { UseShellExecute = false, WorkingDirectory = Folder };
            start.EnvironmentVariables["WIA_SCANNERS"] = Scanners.Folder;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = PathOf("registry");

            using (Process process = Process.Start(start))
            {
                while (!process.HasExited && !wait())
                {
                    Thread.Sleep(200);
                }
                if (process.WaitForExit(3000)) return true;

                process.Kill();
                return false;
            }
        }

        public bool Scan(string link)
        {
            DateTime end = DateTime.Now.AddSeconds(90);
            return Scan(link, () => DateTime.Now > end);
        }
    }

    /// <summary>
    /// The stand-in web application, on a free port of 127.0.0.1.
    /// </summary>
    class WebApp : IDisposable
    {
        public readonly string Received = Temp.Folder();
        public readonly string Url;
        readonly Process process;

        public WebApp()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            string prefix = "http://127.0.0.1:" + port + "/app/";
            Url = prefix + "Default.aspx";
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebApp.exe");
            process = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + prefix + " \"" + Received + "\"") { UseShellExecute = false, RedirectStandardOutput = true } };
            ManualResetEvent listening = new ManualResetEvent(false);
            process.OutputDataReceived += (sender, e) => listening.Set();
            process.Start();
            process.BeginOutputReadLine();
            listening.WaitOne(30000);
        }

        public string Tickets
        {
            get
            {
                string path = Path.Combine(Received, "tickets.txt");
                return File.Exists(path) ? File.ReadAllText(path) : "";
            }
        }

        /// <summary>
        /// For a run that ends at a message box: true a few seconds after the ticket was asked for.
        /// </summary>
        public Func<bool> AfterTicket(string ticket)
        {
            DateTime? asked = null;
            return () =>
            {
                if (asked == null && Tickets.Contains("LordeVo_CreateTicket," + ticket)) asked = DateTime.Now;
                return asked != null && DateTime.Now > asked.Value.AddSeconds(4);
            };
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    static class Pdf
    {
        /// <summary>
        /// One A4 page an image, each drawn at the top left with the matrix given ("width 0 0
        /// height", in points).
        /// </summary>
        public static void AssertPages(string path, params string[] images)
        {
            PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            Assert.Equal(images.Length, document.PageCount);
            for (int i = 0; i < images.Length; i++)
            {
                PdfPage page = document.Pages[i];
                Assert.Equal(new[] { 595, 842 }, new[] { (int)page.Width.Point, (int)page.Height.Point });
                string content = System.Text.Encoding.ASCII.GetString(page.Contents.Elements.GetDictionary(0).Stream.UnfilteredValue);
                Assert.Contains(images[i] + " 0 " + (842 - int.Parse(images[i].Split(' ')[3])), content);
            }
        }
    }
}
