using System.Windows.Forms;
using System.Drawing;

namespace DorsaVo
{
	/// <summary>
	/// Message box appears on top of the other windows in the class Show() methods.
	/// </summary>
	/// <remarks>Demonstrates how to pass owner window with method MessageBox.Show in order
	/// to force topmost window behavior on that method</remarks>
	public class TopMostMessageBox
	{
		/// <summary>
		/// Show the message box with a specified text
		/// </summary>
		/// <param name="message">Text to show</param>
		/// <returns></returns>
		public static DialogResult Show(string message)
		{            
		    // The window title defaults to "LordeVo".
		    return Show(message,"LordeVo",MessageBoxButtons.OK);
		}

		/// <summary>
		/// Show the message box with a specified text and title
		/// </summary>
		/// <param name="message">Text to show</param>
		/// <param name="title">Title to show</param>
		/// <returns></returns>
		public static DialogResult Show(string message, string title)
		{
		    return Show(message,title,MessageBoxButtons.OK);
		}
		
		/// <summary>
		/// Show the message box with a specified text, title and buttons
		/// </summary>
		/// <param name="message">Text to show</param>
		/// <param name="title">Title to show</param>
		/// <param name="buttons">Buttons to show</param>
		/// <returns></returns>
		public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
		{
			// Create a host form that is a TopMost window which will be the parent of the message box.
			Form topmostForm = new Form();
			// We do not want anyone to see our host form so we make it tiny and place it off screen
			topmostForm.Size = new Size(1,1);
			// Manual start position is needed, otherwise Location would be ignored.
			topmostForm.StartPosition=FormStartPosition.Manual;
			// VirtualScreen spans all monitors, so coordinates past its edges keep the host form
			// off every display.
			System.Drawing.Rectangle rect=SystemInformation.VirtualScreen;
			topmostForm.Location=new Point(rect.Bottom+10,rect.Right+10);
			// The host form must be shown before it can own the message box.
			topmostForm.Show();
			// Activate the form.
			topmostForm.Focus();
			// Bringing the form forward first helps the message box open in front of other
			// applications.
			topmostForm.BringToFront();
			// Make it the topmost window
			topmostForm.TopMost = true;
			// Finally show the message box
			DialogResult result = MessageBox.Show(topmostForm, message, title, buttons);
			// The host form is disposed after the user closes the box, so no hidden window
			// remains.
			topmostForm.Dispose();
			return result;
		}
	}
}
