using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace LordeVo.Tests
{
    /// <summary>
    /// The /scan jobs of LordeVo.exe and DorsaVo.exe, each run under Mono from a copy of its own,
    /// against the stand-in scanners and the stand-in web application.
    /// </summary>
    public class JobsTests
    {
        /// <summary>
        /// Each theory runs once per program, and the link scheme stays "LordeVo:" for both.
        /// </summary>
        public static readonly TheoryData<string> Programs = new TheoryData<string> { "LordeVo", "DorsaVo" };

        /// <summary>
        /// LordeVo keeps its settings under Config/, while DorsaVo keeps them beside its exe; the
        /// import test reads the file back from this same path.
        /// </summary>
        static string SettingsFile(string program)
        {
            return program == "LordeVo" ? "Config/LordeVo.ini" : "LordeVo.ini";
        }

        /// <summary>
        /// The first-start tests pass null settings. Each queue name becomes a file in the Queue
        /// folder whose content is "content of " plus the name.
        /// </summary>
        static Installed WithSettings(string program, string settings, params string[] queue)
        {
            return new Installed(program, SettingsFile(program), settings, queue);
        }

        [Theory, MemberData(nameof(Programs))]
        public void ScanPutsEverySheetOnAnA4PageUploadsItAndConfirmsTheTicket(string program)
        {
            // ScanA's feeder holds two sheets of 400x600 and 600x400 pixels, so one PDF with two
            // pages is expected.
            Installed installed = WithSettings(program, "Device: ScanA\nResolution: 100\n");
            using (WebApp web = new WebApp())
            {
                Assert.True(installed.Scan("LordeVo:S1;T1;" + web.Url + ";0/20"));

                // There are two ticket calls for T1, and the second carries 1, the one PDF
                // uploaded. The second page is the landscape 600x400 sheet, which at 100 DPI is
                // 432 x 288 points.
                Assert.Equal("LordeVo_CreateTicket,T1\nLordeVo_CreateTicket,T1,1\n", web.Tickets);
                // At 100 DPI: 400 x 600 pixels are 288 x 432 points.
                Pdf.AssertPages(Path.Combine(web.Received, "S1", "01.pdf"), "288 0 0 432", "432 0 0 288");
            }
        }

        [Theory, MemberData(nameof(Programs))]
        public void ScanWithoutASavedScannerShowsItsMessage(string program)
        {
            // There is no Device line, so the run cannot scan and the eight-second deadline ends
            // it.
            Installed installed = WithSettings(program, "Limit: 20\n");
            using (WebApp web = new WebApp())
            {
                DateTime end = DateTime.Now.AddSeconds(8);
                Assert.False(installed.Scan("LordeVo:S1;T1;" + web.Url + ";0/20", () => DateTime.Now > end));

                // An empty ticket log shows the run stopped before any ticket call.
                Assert.Equal("", web.Tickets);
            }
        }

        [Theory, MemberData(nameof(Programs))]
        public void QueueSendsEveryFileThenDeletesThem(string program)
        {
            Installed installed = WithSettings(program, "Device: ScanA\n", "a.pdf", "b.jpg");
            // Where no server answers, the run ends at its message once the last of the ten
            // addresses has failed, and the files stay.
            string log = installed.PathOf("Log.txt");
            DateTime end = DateTime.Now.AddSeconds(90);
            // The wait stops at 90 seconds or when the log holds exactly ten " E ImportXml "
            // entries. Because && binds tighter than ||, the deadline alone is enough.
            Assert.False(installed.Scan("LordeVo:S2;T2;http://127.0.0.1:9/app/Default.aspx;0/20;queue", () => DateTime.Now > end || File.Exists(log) && Regex.Matches(File.ReadAllText(log), " E ImportXml ").Count == 10));
            // Both files are still queued after the failed run.
            Assert.Equal(2, Directory.GetFiles(installed.PathOf("Queue")).Length);

            using (WebApp web = new WebApp())
            {
                Assert.True(installed.Scan("LordeVo:S2;T2;" + web.Url + ";0/20;queue"));

                string received = Path.Combine(web.Received, "S2");
                // The names are sorted because the upload order isn't asserted.
                Assert.Equal(new[] { "a.pdf", "b.jpg" }, Directory.GetFiles(received).Select(Path.GetFileName).OrderBy(name => name));
                Assert.Equal("content of b.jpg", File.ReadAllText(Path.Combine(received, "b.jpg")));
                Assert.Empty(Directory.GetFiles(installed.PathOf("Queue")));
                // Contains is used because the log holds other ticket lines; the count 2 matches
                // the two files sent.
                Assert.Contains("LordeVo_CreateTicket,T2,2\n", web.Tickets);
            }
        }

        [Theory, MemberData(nameof(Programs))]
        public void QueueSendsNothingWhenTheFormOrTheSavedLimitHasNoRoom(string program)
        {
            // The form's limit: 3 of 4 taken. Without one, the saved limit: 1 taken of 2.
            Installed installed = WithSettings(program, "Device: ScanA\nLimit: 2\n", "a.pdf", "b.jpg");
            using (WebApp web = new WebApp())
            {
                // With 3 of 4 taken, one slot is left for two queued files, so nothing is sent;
                // AfterTicket ends the wait.
                Assert.False(installed.Scan("LordeVo:S2;T2;" + web.Url + ";3/4;queue", web.AfterTicket("T2")));
                // "1" has no limit part, so the saved Limit 2 applies, and 1 taken leaves one slot
                // for two files.
                Assert.False(installed.Scan("LordeVo:S2;T3;" + web.Url + ";1;queue", web.AfterTicket("T3")));

                // There is no S2 folder at the server, so neither run uploaded anything.
                Assert.False(Directory.Exists(Path.Combine(web.Received, "S2")));
                Assert.Equal(2, Directory.GetFiles(installed.PathOf("Queue")).Length);
            }
        }

        [Theory, MemberData(nameof(Programs))]
        public void QueueShowsItsMessageWhenTheFolderIsEmpty(string program)
        {
            Installed installed = WithSettings(program, "Device: ScanA\n");
            using (WebApp web = new WebApp())
            {
                // The Queue folder is empty, so the run fails and AfterTicket(T2) ends the wait.
                Assert.False(installed.Scan("LordeVo:S2;T2;" + web.Url + ";0/20;queue", web.AfterTicket("T2")));

                Assert.False(Directory.Exists(Path.Combine(web.Received, "S2")));
            }
        }

        [Theory, MemberData(nameof(Programs))]
        public void DeleteQueueEmptiesTheFolder(string program)
        {
            Installed installed = WithSettings(program, "Device: ScanA\n", "a.pdf", "b.jpg");

            // deletequeue needs no server: the run returns true even though the address doesn't
            // answer.
            Assert.True(installed.Scan("LordeVo:S2;T2;http://127.0.0.1:9/app/Default.aspx;0/20;deletequeue"));

            Assert.Empty(Directory.GetFiles(installed.PathOf("Queue")));
        }

        [Theory, MemberData(nameof(Programs))]
        public void FirstStartRegistersTheLinkScheme(string program)
        {
            Installed installed = WithSettings(program, null);

            // This link has no N/LIMIT part before its command.
            Assert.True(installed.Scan("LordeVo:S2;T2;http://127.0.0.1:9/app/Default.aspx;deletequeue"));

            XElement command = XElement.Load(installed.PathOf("registry/ClassesRoot/lordevo/shell/open/command/values.xml"));
            // The registry is read from a values.xml under the installed folder; the command
            // quotes the exe, /scan and the link placeholder %1.
            Assert.Equal("\"" + installed.Exe + "\" \"/scan\" \"%1\"", command.Element("value").Value);
        }

        [Theory, MemberData(nameof(Programs))]
        public void FirstStartImportsTheOldSettingsFilesAndDeletesThem(string program)
        {
            Installed installed = WithSettings(program, null);
            File.WriteAllText(installed.PathOf("Device.txt"), "ScanB");
            File.WriteAllText(installed.PathOf("Handling.txt"), "FlatBed");
            File.WriteAllText(installed.PathOf("Resolution.txt"), "300");
            // A quality of 99 was a contrast written to the wrong file.
            File.WriteAllText(installed.PathOf("Quality.txt"), "99");
            File.WriteAllText(installed.PathOf("Contrast.txt"), "-25");

            Assert.True(installed.Scan("LordeVo:S2;T2;http://127.0.0.1:9/app/Default.aspx;deletequeue"));

            // There is no Limit file, so Limit is 20. Quality falls back to 50 and Brightness to
            // -99, their defaults, and QueueDirectory is the installed Queue folder.
            Assert.Equal(new[] { "Device: ScanB", "Handling: FlatBed", "Limit: 20", "Resolution: 300", "Quality: 50", "Brightness: -99", "Contrast: -25", "QueueDirectory: " + installed.PathOf("Queue") }, File.ReadAllLines(installed.PathOf(SettingsFile(program))));
            // Only Log.txt may remain among the .txt files, so each old settings file has been
            // deleted.
            Assert.DoesNotContain(Directory.GetFiles(installed.Folder, "*.txt"), path => !path.EndsWith("Log.txt"));
        }
    }
}
