/*
 * Shows a standard message box owned by a throwaway 1×1 form that is made topmost, so the dialog
 * opens above other windows; the shorter overloads supply the title "DalreVik" and a single OK
 * button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LordeVo
{
   public class TopMostMessageBox
   {
      public static DialogResult Show(string message)
      {
         return Show(message, "DalreVik", MessageBoxButtons.OK);
      }

      public static DialogResult Show(string message, string title)
      {
         return Show(message, title, MessageBoxButtons.OK);
      }

      public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
      {
         Form topmostForm = new Form();
         topmostForm.Size = new Size(1, 1);
         topmostForm.StartPosition = FormStartPosition.Manual;
         Rectangle screenBounds = SystemInformation.VirtualScreen;
         topmostForm.Location = new Point(screenBounds.Bottom + 10, screenBounds.Right + 10);
         topmostForm.Show();
         topmostForm.Focus();
         topmostForm.BringToFront();
         // The owner form is topmost and owns the dialog, so the message box stays in front of
         // other windows.
         topmostForm.TopMost = true;
         DialogResult result = MessageBox.Show(topmostForm, message, title, buttons);
         topmostForm.Dispose();
         return result;
      }
   }
}
