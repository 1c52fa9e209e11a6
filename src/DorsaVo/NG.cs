using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using DravaTor;

namespace DorsaVo
{
    /// <summary>
    /// Talks to the web application named by the link "LordeVo:SESSION;TICKET;URL;N/LIMIT": asks its
    /// page ngef.aspx for the ticket, uploads to ImportXml.aspx and confirms the ticket with the
    /// answer. Errors are gathered and shown together in one message box.
    /// </summary>
    class NG
    {
        public string SessionId, Ticket, Url;

        /// <summary>
        /// The documents already in the scanning form and its limit; 0 where the link has none.
        /// </summary>
        public int FilesInsideForm, FilesLimitInsideForm;

        private StringBuilder errors = new StringBuilder();

        public NG(string url)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            string[] items = url.Remove(0, url.IndexOf(":") + 1).Split(';');
            if (items.Length >= 3)
            {
                SessionId = items[0];
                Ticket = items[1];
                Url = items[2];

                if (items.Length >= 4)
                {
                    string[] filesCountLimit = items[3].Split('/');
                    FilesInsideForm = Parser.ToInt32(filesCountLimit[0]);
                    FilesLimitInsideForm = filesCountLimit.Length == 2 ? Parser.ToInt32(filesCountLimit[1]) : 0;
                }
            }
        }

        public void Log(string value)
        {
            L.N(value);
        }

        public void AppendError(string value)
        {
            if (errors.Length != 0)
            {
                errors.Append("\r\n\r\n");
            }
            errors.Append(value);
        }

        public bool ContainsError
        {
            get { return errors.Length != 0; }
        }

        public void ShowErrors()
        {
            if (ContainsError)
            {
                TopMostMessageBox.Show(errors.ToString());
            }
        }

        /// <summary>
        /// Without a value it asks for the ticket at the link's address; with one it confirms the
        /// ticket beside the page that originalUrl names.
        /// </summary>
        public void ngefAspx_LordeVo_CreateTicket(string originalUrl = null, string value = null)
        {
            Log("STEP 1/2: ngef.aspx?LordeVo_CreateTicket");

            Request(originalUrl ?? Url, "ngef.aspx", "LordeVo_CreateTicket", requestUrl =>
            {
                requestUrl += "?LordeVo_CreateTicket," + Ticket + (value != null ? "," + value : "");
                L.V("REQUEST/URL: " + requestUrl);

                using (WebResponse webResponse = WebRequest.Create(requestUrl).GetResponse())
                using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.Default))
                {
                    L.V("RESPONSE: " + streamReader.ReadToEnd().Trim());
                }
            });
        }

        /// <summary>
        /// Uploads the attachments as a zip holding the DataSet XML of the table "files", named after
        /// the session, then confirms the ticket with the answer.
        /// </summary>
        public void ImportXmlAspx(List<Attachment> attachments)
        {
            Log("STEP 2/2: ImportXml.aspx");

            if (attachments.Count == 0)
            {
                return;
            }

            string xmlPath = Path.GetTempFileName();
            string zipPath = Path.GetTempFileName();
            try
            {
                using (DataSet ds = new DataSet(SessionId))
                {
                    DataTable dt = ds.Tables.Add("files");
                    dt.Columns.Add("filename");
                    dt.Columns.Add("content", typeof(byte[]));
                    foreach (Attachment attachment in attachments)
                    {
                        dt.Rows.Add(attachment.FileName, attachment.Content);
                    }
                    ds.WriteXml(xmlPath, XmlWriteMode.WriteSchema);
                }
                Files.ZipFile(zipPath, xmlPath);
            }
            catch (Exception ex)
            {
                AppendError("Během přípravy naskenovaných dokumentů došlo k chybě! " + ex.Message);
                Files.DeleteTryCatch(xmlPath);
                Files.DeleteTryCatch(zipPath);
                return;
            }

            bool sent = Request(Url, "ImportXml.aspx", "ImportXml", requestUrl =>
            {
                L.V("REQUEST/URL: " + requestUrl);
                string response = Encoding.UTF8.GetString(new WebClient().UploadFile(requestUrl, "POST", zipPath));
                L.V("RESPONSE: " + response);

                ngefAspx_LordeVo_CreateTicket(requestUrl, response);
            });
            if (!sent)
            {
                AppendError("Během odesílání naskenovaných dokumentů došlo k chybě!");
            }

            Files.DeleteTryCatch(xmlPath);
            Files.DeleteTryCatch(zipPath);
        }

        /// <summary>
        /// Sends to the final address of each variant of the page in turn until one answers: a
        /// variant refused with 401 is passed at once, after any other error the next is tried half
        /// a second later. False when none answered.
        /// </summary>
        private static bool Request(string url, string page, string name, Action<string> send)
        {
            foreach (string variant in TryUrl(url, page))
            {
                try
                {
                    send(FinalUrl(variant));
                    return true;
                }
                catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    L.E(name, ex);
                }

                Thread.Sleep(500);
            }
            return false;
        }

        /// <summary>
        /// The page beside the URL, then nine variants of its folder: with "2" added or taken away
        /// or, where the folder stands right under the host, "/dravator". A session part "/(S(...))"
        /// stays at the end.
        /// </summary>
        private static List<string> TryUrl(string url, string page)
        {
            List<string> result = new List<string>();

            int index = url.LastIndexOf("/");
            if (index == -1)
            {
                return result;
            }

            url = url.Substring(0, index + 1) + page;
            result.Add(url);

            bool found = false;
            for (int i = 0; i < 9; i++)
            {
                index = url.LastIndexOf("/(S(");
                if (index == -1)
                {
                    index = url.LastIndexOf('/');
                }

                string urlBase = url.Substring(0, index);
                string end = url.Substring(index);

                if (i == 0 && urlBase.LastIndexOf('/') == urlBase.IndexOf("//") + 1)
                {
                    found = true;
                }

                string append = found ? "/dravator" : "2";
                url = urlBase.EndsWith(append) ? urlBase.Substring(0, urlBase.Length - append.Length) + end : urlBase + append + end;
                result.Add(url);
            }

            return result;
        }

        private static string FinalUrl(string url)
        {
            using (WebResponse response = WebRequest.Create(url).GetResponse())
            {
                return response.ResponseUri.ToString();
            }
        }
    }
}
