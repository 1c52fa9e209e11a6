/*
 * Runs the main form only in the process that acquires a named system-wide mutex, so a second copy
 * shows a notice and exits without opening a window.
 */
#region using

using System;
using System.Threading;
using System.Windows.Forms;

#endregion

namespace DorsaVo
{
    static class Program
	{
        #region Attributes

        static Mutex _instanceMutex = new Mutex(true, "{40173514-F603-43A5-A397-F64178FB3296}");

        #endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
            // With a zero timeout the call does not wait, so a second instance fails at once.
            if( _instanceMutex.WaitOne( TimeSpan.Zero, true ) ) 
            {
		        Application.EnableVisualStyles();
		        Application.SetCompatibleTextRenderingDefault(false);
		        Application.Run( new MainForm() );

                // This is reached only after the main form closes and Run returns.
                _instanceMutex.ReleaseMutex();
            }
            else 
            {
                MessageBox.Show ( "Aplikace pro skenování do systému Northwind je již spuštěna, a momentálně skenuje předchozí dokumenty. V případě zamrznutí skenování je nutné ručně najít a ukončit proces LordeVo.exe ve správci úloh na záložce Podrobnosti.", "LordeVo" );
            }
        }
    }
}
