// Stand-in for the web application that the client talks to, which can't be had here: its pages
// ngef.aspx and ImportXml.aspx, on HttpListener. Start: mono WebApp.exe PREFIX FOLDER, e.g.
// mono WebApp.exe http://127.0.0.1:8085/app/ /tmp/received
//
// GET ngef.aspx?LordeVo_CreateTicket,TICKET[,VALUE] appends the query to FOLDER/tickets.txt; a POST
// to ImportXml.aspx takes the uploaded zip, reads the DataSet XML inside, saves each row of its
// table "files" as FOLDER/DATASETNAME/filename and answers with the number saved. A plain GET of
// either page answers empty, as the client reads each page first to learn its final address. It
// prints a line for each request.
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace WebApp
{
    static class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Listening on " + args[0] + ", saving into " + args[1]);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string answer;
                try
                {
                    answer = Answer(context.Request, context.Response, args[1]);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    answer = ex.Message;
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " -> " + context.Response.StatusCode + " " + answer);

                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string Answer(HttpListenerRequest request, HttpListenerResponse response, string folder)
        {
            string page = Path.GetFileName(request.Url.AbsolutePath);
            string query = Uri.UnescapeDataString(request.Url.Query.TrimStart('?'));

            if (page == "ngef.aspx" && query.StartsWith("LordeVo_CreateTicket,"))
            {
                File.AppendAllText(Path.Combine(folder, "tickets.txt"), query + Environment.NewLine);
                return "OK";
            }
            if (page == "ImportXml.aspx" && request.HttpMethod == "POST")
            {
                return Import(Upload(request), folder).ToString();
            }
            if (page != "ngef.aspx" && page != "ImportXml.aspx")
            {
                response.StatusCode = 404;
            }
            return "";
        }

        /// <summary>
        /// The one file of a multipart/form-data body, as WebClient.UploadFile sends it.
        /// </summary>
        static byte[] Upload(HttpListenerRequest request)
        {
            MemoryStream stream = new MemoryStream();
            request.InputStream.CopyTo(stream);
            byte[] body = stream.ToArray();

            string boundary = request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9).Trim('"');
            int start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
            int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), start);

            byte[] file = new byte[end - start];
            Array.Copy(body, start, file, 0, file.Length);
            return file;
        }

        static int IndexOf(byte[] data, byte[] value, int from)
        {
            for (int i = from; i <= data.Length - value.Length; i++)
            {
                int j = 0;
                while (j < value.Length && data[i + j] == value[j]) j++;
                if (j == value.Length) return i;
            }
            throw new InvalidDataException("The upload is not multipart/form-data.");
        }

        static int Import(byte[] zip, string folder)
        {
            using (ZipInputStream zipStream = new ZipInputStream(new MemoryStream(zip)))
            using (DataSet ds = new DataSet())
            {
                zipStream.GetNextEntry();
                ds.ReadXml(zipStream);

                string target = Path.Combine(folder, ds.DataSetName);
                Directory.CreateDirectory(target);
                foreach (DataRow row in ds.Tables["files"].Rows)
                {
                    File.WriteAllBytes(Path.Combine(target, (string)row["filename"]), (byte[])row["content"]);
                }
                return ds.Tables["files"].Rows.Count;
            }
        }
    }
}
