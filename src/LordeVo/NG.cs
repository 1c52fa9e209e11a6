/*
 * Parses a launch URI into a session id, ticket, server URL and file counts, then uploads
 * attachments to that server. ImportXmlAspx turns the attachments into DataSet XML, zips it and
 * posts it to candidate URLs from TryUrl, each first resolved by FinalUrl. The first successful
 * post leads to ngefAspx_LordeVo_CreateTicket with the URL used and the server's reply. Failures
 * are gathered in one shared StringBuilder by AppendError, tested by ContainsError and shown
 * together by ShowErrors.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.IO;

namespace LordeVo
{
	internal class NG
	{
		public string SessionId, Ticket, Url;

		/// <summary>
		/// Set only from a fourth launch segment such as 3/10; otherwise both stay 0.
		/// </summary>
		public int FilesInsideForm, FilesLimitInsideForm;
		
		public void ImportXmlAspx(List<Attachment> attachments)
		{
			DravaTor.L.N("STEP 2/2: ImportXml.aspx");
			
			if (attachments.Count == 0)
			{
				return;
			}
			
			using (DataSet ds = new DataSet()) {
                       using (DataTable dt = new DataTable()) {
                              dt.TableName = "files";
                              dt.Columns.Add("filename");
                              dt.Columns.Add("content", typeof(byte[]));

                              foreach (Attachment attachment in attachments)
                              {
                                     dt.Rows.Add(new object[] { attachment.FileName, attachment.ContentBytes });
                              }
                              ds.Tables.Add(dt);

                              // The DataSet name becomes the XML root element, so the session id
                              // travels inside the upload.
                              ds.DataSetName = SessionId;

                              string xmlPath = Path.GetTempFileName();
                              string zipPath = Path.GetTempFileName();
                              try {
                                     ds.WriteXml(xmlPath, XmlWriteMode.WriteSchema);
                                     DravaTor.Zip.ZipFiles(zipPath, new string[] { xmlPath }, false);
                              } catch (Exception ex) {
                                     // Both temp files are deleted here because the cleanup at the
                                     // end of the method is not reached on this path.
                                     AppendError("Během přípravy naskenovaných dokumentů došlo k chybě! " + ex.Message);
                                     DravaTor.Files.DeleteTryCatch(xmlPath);
                                     DravaTor.Files.DeleteTryCatch(zipPath);
                                     return;
                              }
                              
                              bool sent = false;
                              foreach (var url in TryUrl(Url, "ImportXml.aspx"))
                              {
                                     string requestUrl = url;
                                     try {
                                            // Each candidate is requested once first, so redirects
                                            // are followed and the upload goes to the final
                                            // address.
                                            requestUrl = FinalUrl(requestUrl);
                                            
                                            DravaTor.L.V("REQUEST/URL: " + requestUrl);

	                                        WebClient client = new WebClient();
	                                                
										 	String responseString = Encoding.UTF8.GetString(client.UploadFile(requestUrl, "POST", zipPath));
										 					
											DravaTor.L.V("RESPONSE: " + responseString);
											
											// The URL that accepted the upload and its response
											// text are passed on, so the ticket request goes to
											// the same server path.
											ngefAspx_LordeVo_CreateTicket(requestUrl, responseString);
											sent = true;
											break;
                                     } catch (Exception ex) {
                                            if (ex is WebException)
                                            {
                                                    var response = ((WebException)ex).Response as HttpWebResponse;
                                                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                                                    {
	                                                    // A 401 moves straight to the next candidate without
	                                                    // the half-second pause; other errors are logged and
	                                                    // then wait 500 ms. A generic error is recorded only
	                                                    // if no candidate succeeds.
	                                                    continue;
                                                    }
                                            }
                                            DravaTor.L.E("ImportXml", ex);
                                     }

                                     Thread.Sleep(500);
                              }

                              if (!sent) {
                                     AppendError("Během odesílání naskenovaných dokumentů došlo k chybě!");
                              }

                              DravaTor.Files.DeleteTryCatch(xmlPath);
                              DravaTor.Files.DeleteTryCatch(zipPath);
                       }
                }
		}
		
		/// <summary>
		/// Called without arguments, it starts from the parsed Url and sends no value; the reply is
		/// only logged.
		/// </summary>
		public void ngefAspx_LordeVo_CreateTicket(string originalUrl = null, string value = null)
		{
			DravaTor.L.N("STEP 1/2: ngef.aspx?LordeVo_CreateTicket");

			if (originalUrl == null)
			{
				originalUrl = Url;
			}
			
			foreach (var url in TryUrl(originalUrl, "ngef.aspx"))
			{
				string requestUrl = url;
				var responseString = "";
                try {
                    // Comma-joined query, e.g. with Ticket T1 and no value:
                    // .../ngef.aspx?LordeVo_CreateTicket,T1.
                    requestUrl = FinalUrl(requestUrl) + "?LordeVo_CreateTicket," + Ticket;
                    if (value != null) {
                    	requestUrl += "," + value;
                    }
                    
                    DravaTor.L.V("REQUEST/URL: " + requestUrl);
                    
                    using (WebResponse webResponse = WebRequest.Create(requestUrl).GetResponse()) {
						using (Stream responseStream = webResponse.GetResponseStream())
						{
							using (StreamReader streamReader = new StreamReader(responseStream, Encoding.Default))
							{
								responseString = streamReader.ReadToEnd().Trim();
							}
						}
                    }
                    DravaTor.L.V("RESPONSE: " + responseString);
                    break;
                } catch (Exception ex) {
                    if (ex is WebException)
                    {
                            var response = ((WebException)ex).Response as HttpWebResponse;
                            // As in the upload, a 401 moves on without pausing, other errors are
                            // logged before a 500 ms wait, and any response ends the search.
                            if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                    continue;
                            }
                    }
                    DravaTor.L.E("LordeVo_CreateTicket", ex);
                }

                Thread.Sleep(500);
			}
		}
		
		/// <summary>
		/// Error text shared by AppendError, ContainsError and ShowErrors; entries are separated by
		/// a blank line.
		/// </summary>
		StringBuilder sb = new StringBuilder();

		public NG(string url)
		{
			// This setting applies to the whole process, not only this instance, and allows only
			// TLS 1.2.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			
			string[] items = url.Remove(0, url.IndexOf(":")+1).Split(';');

			if (items.Length >= 3) {
				this.SessionId = items[0];
				this.Ticket = items[1];
				this.Url = items[2];
				
				if (items.Length >= 4) {
					string[] filesCountLimit = items[3].Split('/');
					this.FilesInsideForm = DravaTor.Parser.ToInt32(filesCountLimit[0]);
					// A single number without a slash leaves the limit at 0.
					this.FilesLimitInsideForm = filesCountLimit.Length == 2 ? DravaTor.Parser.ToInt32(filesCountLimit[1]) : 0;
				}
			}
		}

		public void AppendError(string value)
		{
			if (sb.Length != 0)
			{
				sb.Append("\r\n\r\n");
			}

			sb.Append(value);
		}

		public bool ContainsError
		{
			get {
				return sb.Length != 0;
			}
		}

		public void ShowErrors()
		{
			if (sb.Length != 0)
			{
				TopMostMessageBox.Show(sb.ToString());
			}
		}

		private static List<string> TryUrl(string url, string page)
		{
			var result = new List<string>();
			
			int index = url.LastIndexOf("/");
			if (index != -1)
			{
				url = url.Substring(0, index + 1) + page;
				result.Add(url);

				var found = false;
				var countTests = 10;
				for (int i = 0; i < countTests - 1; i++)
				{
					
					index = url.LastIndexOf("/(S(");
					if (index == -1)
					{
						index = url.LastIndexOf('/');
					}

					var urlBase = url.Substring(0, index);

					var end = url.Substring(index);

					if (i == 0 && urlBase.LastIndexOf('/') == (urlBase.IndexOf("//") + 1))
					{
						found = true;
					}

					string append = found ? "/dravator" : "2";
					if (urlBase.EndsWith(append))
					{
						url = urlBase.Substring(0, urlBase.Length - append.Length) + end;
					} else
					{
						url = urlBase + append + end;
					}
					
					result.Add(url);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Makes a full request only to learn the address reached after any redirects; the response
		/// body is not read.
		/// </summary>
		private static string FinalUrl(string url)
		{
			using (var resp = WebRequest.Create(url).GetResponse())
			{
				return resp.ResponseUri.ToString();
			}
		}

	}
}
