using System;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;

namespace DorsaVo
{
    /// <summary>
    /// Hidden start form: on the first start (no LordeVo.ini yet) it registers the link scheme
    /// "LordeVo:", then runs the job that the /scan link names and closes. DorsaVo has no settings
    /// window: without /scan it only closes.
    /// </summary>
    public class MainForm : Form
    {
        private const string ScanArg = "/scan";

        public MainForm()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();

            if (!File.Exists(UserSettings.ConfigPath))
            {
                AppUriSchemeManager appUriSchemeManager = new AppUriSchemeManager();

                bool isUriSchemeRegistered = false;
                try { isUriSchemeRegistered = appUriSchemeManager.IsUriSchemeRegistered("LordeVo"); } catch { }

                if (!isUriSchemeRegistered && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    TopMostMessageBox.Show("První spuštění aplikace musí být provedeno administrátorem.\r\n\r\nSpusťte prosím aplikaci v administrátorském účtu nebo s administrátorkým oprávněním.");
                    return;
                }

                appUriSchemeManager.RegisterUriScheme(new AppUriSchemeManager.AppUriScheme("LordeVo", "Skenování do systému Northwind", commandLineArgs[0], ScanArg));
            }

            if (commandLineArgs.Length > 2 && commandLineArgs[1] == ScanArg)
            {
                string url = commandLineArgs[2];
                string urlL = url.ToLower();

                if (urlL.EndsWith(";queue"))
                {
                    Actions.SendFilesInsideQueueDirectory.Go(url);
                }
                else if (urlL.EndsWith("deletequeue"))
                {
                    Actions.DeleteFilesInsideQueueDirectory.Go(url);
                }
                else
                {
                    Actions.Scan.Go(url);
                }
            }
        }

        /// <summary>
        /// The job has run in the constructor, so the form closes before it is ever shown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Close();
        }
    }
}
