/*
 * Empties the queue directory named in the user settings: each file in it is deleted one at a
 * time, each success is passed to sn.Log and each failure to sn.AppendError, and ShowErrors is
 * called on the same object at the end.
 */
using DravaTor.C.Zip;
using System;
using System.IO;

namespace DorsaVo.Actions
{
    class DeleteFilesInsideQueueDirectory
    {
        public static void Go(string url)
        {
            UserSettings us = new UserSettings();
            DorsaVo.NG sn = new NG(url);

            try
            {
                string[] files = Directory.GetFiles(us.QueueDirectory);
                foreach (string file in files)
                {
                    // A try around each file means one file that cannot be deleted does not stop
                    // the deletion of the rest.
                    try
                    {
                        File.Delete(file);
                        sn.Log("DELETE " + file + " OK");
                    }
                    catch (Exception ex)
                    {
                        sn.AppendError("Během mazání naskenovaného dokumentu '" + file + "' došlo k chybě! " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                sn.AppendError("Během čtení naskenovaných dokumentů z adresáře '" + us.QueueDirectory + "' došlo k chybě! " + ex.Message);
            }

            sn.ShowErrors();
        }
    }
}
