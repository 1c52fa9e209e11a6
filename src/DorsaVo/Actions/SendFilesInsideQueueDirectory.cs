/*
 * Uploads every file in the queue directory as attachments and removes the files once the upload
 * succeeds. It checks the file count against the room left in the form and reads each file into an
 * Attachment, retrying on failure. It then calls ImportXmlAspx with the whole list and deletes the
 * source files only if ContainsError is still false afterwards. Errors are passed to
 * sn.AppendError, and ShowErrors is called at the end.
 */
using DravaTor.C.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DorsaVo.Actions
{
    class SendFilesInsideQueueDirectory
    {
        public static void Go(string url)
        {
            List<DorsaVo.Attachment> attachments = new List<Attachment>();

            UserSettings us = new UserSettings();
            DorsaVo.NG sn = new NG(url);

            sn.ngefAspx_LordeVo_CreateTicket(null, null);

            try
            {
                string[] files = Directory.GetFiles(us.QueueDirectory);

                // An empty directory adds an error but does not return, so the limit check and an
                // empty loop still run.
                if (files.Length == 0)
                {
                    sn.AppendError("Adresář '" + us.QueueDirectory + "' s naskenovanými dokumenty je prázdný.");
                }

                // A positive form limit from sn takes precedence over the configured one. Example:
                // a limit of 20 with 18 files already in the form leaves room for 2, so 3 queued
                // files produce the message offering room for 2.
                int limit = sn.FilesLimitInsideForm > 0 ? sn.FilesLimitInsideForm : us.Limit;
                if (sn.FilesInsideForm + files.Length > limit)
                {
                    sn.AppendError("Adresář '" + us.QueueDirectory + "' s naskenovanými dokumenty obsahuje " + FormatDocuments(files.Length) + ", ve skenovacím formuláři je však místo pouze pro " + FormatDocuments(limit - sn.FilesInsideForm) + ". Odmažte z adresáře nadbytečné přílohy a proveďte vložení z adresáře znovu. Vymazané přílohy naskenujte do nového formuláře.");
                }
                else
                {
                    // Each file gets up to five attempts with a one-second pause between them, at
                    // most four seconds of waiting, and only the last failure is reported. A file
                    // that never loads is left out, and the remaining files are still read.
                    const int retries = 5;
                    foreach (string file in files)
                    {
                        for (int i = 0; i < retries; i++)
                        {
                            try
                            {
                                attachments.Add(new Attachment(file));
                                break;
                            }
                            catch (Exception ex)
                            {
                                if (i < retries - 1)
                                {
                                    Thread.Sleep(TimeSpan.FromSeconds(1));
                                }
                                else
                                {
                                    sn.AppendError("Během čtení naskenovaného dokumentu '" + file + "' došlo k chybě! " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sn.AppendError("Během čtení naskenovaných dokumentů z adresáře '" + us.QueueDirectory + "' došlo k chybě! " + ex.Message);
            }

            if (!sn.ContainsError)
            {
                sn.ImportXmlAspx(attachments);

                // Smazat úspěšně nahrané dokumenty
                if (!sn.ContainsError)
                {
                    foreach (Attachment attachment in attachments)
                    {
                        try
                        {
                            File.Delete(attachment.Path);
                            sn.Log("DELETE " + attachment.Path + " OK");
                        }
                        catch (Exception ex)
                        {
                            sn.AppendError("Během mazání naskenovaného dokumentu '" + attachment.Path + "' došlo k chybě! " + ex.Message);
                        }
                    }
                }
            }

            sn.ShowErrors();
        }

        /// <summary>
        /// Picks the Czech noun form for a count: 1 takes the singular, 2 to 4 the second form, and
        /// every other value, including 0 and negatives, the third; e.g. 3 gives "3 nové
        /// dokumenty".
        /// </summary>
        static string FormatDocuments(int value)
        {
            return value.ToString() + " " + (value == 1 ? "nový dokument" : ((value >= 2 && value <= 4) ? "nové dokumenty" : "nových dokumentů"));
        }
    }
}
