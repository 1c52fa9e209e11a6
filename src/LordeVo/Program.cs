/*
 * Keeps one copy running: only the process that gains the named mutex runs MainForm, a later
 * launch just shows a message box, and exceptions go to L.E.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using DravaTor;

namespace LordeVo
{
   static class Program
   {
      private static Mutex _instanceMutex = new Mutex(true, "{40173514-F603-43A5-A397-F64178FB3296}");

      [STAThread]
      static void Main()
      {
         try
         {
            // A zero timeout makes this a non-blocking test; it returns false at once while
            // another process owns the mutex.
            if (_instanceMutex.WaitOne(TimeSpan.Zero, true))
            {
               Application.EnableVisualStyles();
               Application.SetCompatibleTextRenderingDefault(false);
               Application.Run(new MainForm());
               _instanceMutex.ReleaseMutex();
            }
            else
            {
               MessageBox.Show("Aplikace pro skenování do NET Genia je již spuštěna, a momentálně skenuje předchozí dokumenty. V případě zamrznutí skenování je nutné ručně najít a ukončit proces LordeVo.exe ve správci úloh na záložce Podrobnosti.", "LordeVo");
            }
         }
         catch (Exception ex)
         {
            L.E("Program", ex);
         }
      }
   }
}
