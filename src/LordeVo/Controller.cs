/*
 * A settings dialog that loads the stored scan settings and the list of scanners on a background
 * thread, then writes the user's choices back when OK is clicked. The constructor starts LoadForm
 * on that thread. LoadForm disables the form while it runs, and it sends every control update
 * through Invoke. The devices array is kept in the same order as the list box items, so bt_Click
 * can turn the selected index back into a device ID before it saves and closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

using DravaTor;
using O2S.Components.PDF4NET;

namespace LordeVo
{
	public class Controller: Form
	{
		private UserSettings settings;
		/// <summary>
		/// Filled by LoadForm. Its index i matches list box item i, and bt_Click relies on that to
		/// look up the chosen scanner.
		/// </summary>
		private WiaDevice[] devices;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListBox lbDevices;
		private System.Windows.Forms.Label lblHandling;
		private System.Windows.Forms.ComboBox cbHandling;
		private System.Windows.Forms.Label lblLimit;
		private System.Windows.Forms.ComboBox cbLimit;
		private System.Windows.Forms.Label lblResolution;
		private System.Windows.Forms.ComboBox cbResolution;
		private System.Windows.Forms.Label lblQuality;
		private System.Windows.Forms.ComboBox cbQuality;
		private System.Windows.Forms.Label lblBrightness;
		private System.Windows.Forms.ComboBox cbBrightness;
		private System.Windows.Forms.Label lblContrast;
		private System.Windows.Forms.ComboBox cbContrast;
		private System.Windows.Forms.Label lblQueueDirectory;
		private System.Windows.Forms.TextBox tbQueueDirectory;
		private System.Windows.Forms.Button btnOK;

		//---------------------------------------------------------------------------------------------
		//----------------- constructor and destructor -----------------
		//---------------------------------------------------------------------------------------------

		public Controller()
		{
			InitializeComponent();

			Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("LordeVo.DravaTor.ico"));
			CenterToScreen();
			BringToFront();

			// Enumerating scanners happens off the UI thread, so the dialog can paint while it
			// waits. IsBackground lets the process end without waiting for this thread.
			new Thread(LoadForm) { IsBackground = true }.Start();
		}

		//-------------------------------------------------------------
		//----------------- Controller construction -----------------
		//-------------------------------------------------------------

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbDevices = new System.Windows.Forms.ListBox();
			this.lblHandling = new System.Windows.Forms.Label();
			this.cbHandling = new System.Windows.Forms.ComboBox();
			this.lblLimit = new System.Windows.Forms.Label();
			this.cbLimit = new System.Windows.Forms.ComboBox();
			this.lblResolution = new System.Windows.Forms.Label();
			this.cbResolution = new System.Windows.Forms.ComboBox();
			this.lblQuality = new System.Windows.Forms.Label();
			this.cbQuality = new System.Windows.Forms.ComboBox();
			this.lblBrightness = new System.Windows.Forms.Label();
			this.cbBrightness = new System.Windows.Forms.ComboBox();
			this.lblContrast = new System.Windows.Forms.Label();
			this.cbContrast = new System.Windows.Forms.ComboBox();
			this.lblQueueDirectory = new System.Windows.Forms.Label();
			this.tbQueueDirectory = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbDevices
			// 
			this.lbDevices.DisplayMember = "Name";
			this.lbDevices.Location = new System.Drawing.Point(8, 8);
			this.lbDevices.Name = "lbDevices";
			this.lbDevices.Size = new System.Drawing.Size(328, 56);
			this.lbDevices.TabIndex = 0;
			this.lbDevices.ValueMember = "Id";
			// 
			// lblHandling
			// 
			this.lblHandling.Location = new System.Drawing.Point(8, 80);
			this.lblHandling.Name = "lblHandling";
			this.lblHandling.Size = new System.Drawing.Size(80, 16);
			this.lblHandling.TabIndex = 1;
			this.lblHandling.Text = "Podavač";
			this.lblHandling.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbHandling
			// 
			this.cbHandling.Items.AddRange(new object[] {
            "Feeder",
            "FlatBed"});
			this.cbHandling.Location = new System.Drawing.Point(104, 80);
			this.cbHandling.Name = "cbHandling";
			this.cbHandling.Size = new System.Drawing.Size(72, 21);
			this.cbHandling.TabIndex = 2;
			// 
			// lblLimit
			// 
			this.lblLimit.Location = new System.Drawing.Point(192, 80);
			this.lblLimit.Name = "lblLimit";
			this.lblLimit.Size = new System.Drawing.Size(64, 16);
			this.lblLimit.TabIndex = 3;
			this.lblLimit.Text = "Limit";
			this.lblLimit.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbLimit
			// 
			this.cbLimit.Items.AddRange(new object[] {
            "20",
            "40",
            "60",
            "80",
            "100"});
			this.cbLimit.Location = new System.Drawing.Point(264, 80);
			this.cbLimit.Name = "cbLimit";
			this.cbLimit.Size = new System.Drawing.Size(72, 21);
			this.cbLimit.TabIndex = 4;
			// 
			// lblResolution
			// 
			this.lblResolution.Location = new System.Drawing.Point(8, 112);
			this.lblResolution.Name = "lblResolution";
			this.lblResolution.Size = new System.Drawing.Size(80, 16);
			this.lblResolution.TabIndex = 5;
			this.lblResolution.Text = "Rozlišení [DPI]";
			this.lblResolution.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbResolution
			// 
			this.cbResolution.Items.AddRange(new object[] {
            "100",
            "200",
            "300",
            "600",
            "1200"});
			this.cbResolution.Location = new System.Drawing.Point(104, 112);
			this.cbResolution.Name = "cbResolution";
			this.cbResolution.Size = new System.Drawing.Size(72, 21);
			this.cbResolution.TabIndex = 6;
			// 
			// lblQuality
			// 
			this.lblQuality.Location = new System.Drawing.Point(192, 112);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(64, 16);
			this.lblQuality.TabIndex = 7;
			this.lblQuality.Text = "Kvalita [%]";
			this.lblQuality.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbQuality
			// 
			this.cbQuality.Items.AddRange(new object[] {
            "100",
            "99",
            "75",
            "50",
            "25"});
			this.cbQuality.Location = new System.Drawing.Point(264, 112);
			this.cbQuality.Name = "cbQuality";
			this.cbQuality.Size = new System.Drawing.Size(72, 21);
			this.cbQuality.TabIndex = 8;
			// 
			// lblBrightness
			// 
			this.lblBrightness.Location = new System.Drawing.Point(8, 144);
			this.lblBrightness.Name = "lblBrightness";
			this.lblBrightness.Size = new System.Drawing.Size(80, 16);
			this.lblBrightness.TabIndex = 9;
			this.lblBrightness.Text = "Světelnost";
			this.lblBrightness.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbBrightness
			// 
			this.cbBrightness.Items.AddRange(new object[] {
            "-100",
            "-99",
            "-75",
            "-50",
            "-25",
            "0",
            "25",
            "50",
            "75",
            "99",
            "100"});
			this.cbBrightness.Location = new System.Drawing.Point(104, 144);
			this.cbBrightness.Name = "cbBrightness";
			this.cbBrightness.Size = new System.Drawing.Size(72, 21);
			this.cbBrightness.TabIndex = 10;
			// 
			// lblContrast
			// 
			this.lblContrast.Location = new System.Drawing.Point(192, 144);
			this.lblContrast.Name = "lblContrast";
			this.lblContrast.Size = new System.Drawing.Size(64, 16);
			this.lblContrast.TabIndex = 11;
			this.lblContrast.Text = "Kontrast";
			this.lblContrast.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbContrast
			// 
			this.cbContrast.Items.AddRange(new object[] {
            "-100",
            "-99",
            "-75",
            "-50",
            "-25",
            "0",
            "25",
            "50",
            "75",
            "99",
            "100"});
			this.cbContrast.Location = new System.Drawing.Point(264, 144);
			this.cbContrast.Name = "cbContrast";
			this.cbContrast.Size = new System.Drawing.Size(72, 21);
			this.cbContrast.TabIndex = 12;
			// 
			// lblQueueDirectory
			// 
			this.lblQueueDirectory.Location = new System.Drawing.Point(8, 176);
			this.lblQueueDirectory.Name = "lblQueueDirectory";
			this.lblQueueDirectory.Size = new System.Drawing.Size(90, 16);
			this.lblQueueDirectory.TabIndex = 13;
			this.lblQueueDirectory.Text = "Adresář";
			this.lblQueueDirectory.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// tbQueueDirectory
			// 
			this.tbQueueDirectory.Location = new System.Drawing.Point(104, 176);
			this.tbQueueDirectory.Name = "tbQueueDirectory";
			this.tbQueueDirectory.Size = new System.Drawing.Size(232, 20);
			this.tbQueueDirectory.TabIndex = 14;
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnOK.Location = new System.Drawing.Point(8, 206);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(328, 32);
			this.btnOK.TabIndex = 15;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.bt_Click);
			// 
			// Controller
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 246);
			this.Controls.Add(this.lbDevices);
			this.Controls.Add(this.lblHandling);
			this.Controls.Add(this.cbHandling);
			this.Controls.Add(this.lblLimit);
			this.Controls.Add(this.cbLimit);
			this.Controls.Add(this.lblResolution);
			this.Controls.Add(this.cbResolution);
			this.Controls.Add(this.lblQuality);
			this.Controls.Add(this.cbQuality);
			this.Controls.Add(this.lblBrightness);
			this.Controls.Add(this.cbBrightness);
			this.Controls.Add(this.lblContrast);
			this.Controls.Add(this.cbContrast);
			this.Controls.Add(this.lblQueueDirectory);
			this.Controls.Add(this.tbQueueDirectory);
			this.Controls.Add(this.btnOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Controller";
			this.Text = "Skenování do NET Genia";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		//-----------------------------------------------------------
		//----------------- Controller destruction -----------------
		//-----------------------------------------------------------

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing) if(components != null) components.Dispose();
			base.Dispose(disposing);
		}

		//-----------------------------------------------------------
		//----------------- Controller event handlers -----------------
		//-----------------------------------------------------------

		private void bt_Click(object sender, EventArgs e)
		{
			// With no selection (-1), settings.Device keeps its stored value.
			if(lbDevices.SelectedIndex != -1) settings.Device = devices[lbDevices.SelectedIndex].ID;
			settings.Handling = cbHandling.Text;
			// The combo boxes use the default editable style, so the text may be a value the user
			// typed rather than one of the listed items.
			settings.Limit = Parser.ToInt32(cbLimit.Text);
			settings.Resolution = Parser.ToInt32(cbResolution.Text);
			settings.Quality = Parser.ToInt32(cbQuality.Text);
			settings.Brightness = Parser.ToInt32(cbBrightness.Text);
			settings.Contrast = Parser.ToInt32(cbContrast.Text);
			settings.QueueDirectory = tbQueueDirectory.Text;

			// A non-null result is treated as a message for the user. The dialog closes either
			// way.
			String message = settings.Save();
			if(message != null) TopMostMessageBox.Show(message);

			Close();
		}

		//-------------------------------------------------------------
		//----------------- Controller service methods -----------------
		//-------------------------------------------------------------

		private void LoadForm()
		{
			// Every UI change in this method goes through Invoke because it runs on the worker
			// thread. The form stays disabled until the finally block, so OK can't be clicked
			// before settings and devices are filled.
			Invoke((MethodInvoker) delegate { Enabled = false; });

			try
			{
				settings = new UserSettings();

				Invoke((MethodInvoker) delegate {
					cbHandling.Text = settings.Handling;
					cbLimit.Text = settings.Limit.ToString();
					cbResolution.Text = settings.Resolution.ToString();
					cbQuality.Text = settings.Quality.ToString();
					cbBrightness.Text = settings.Brightness.ToString();
					cbContrast.Text = settings.Contrast.ToString();
					tbQueueDirectory.Text = settings.QueueDirectory;
				});

				Invoke((MethodInvoker) delegate
				{
					lbDevices.Items.Clear();
				});

				WiaController wiaController = new WiaController();
				// Only the enumeration runs outside Invoke. The control updates around it are
				// marshalled to the UI thread.
				this.devices = wiaController.GetScanners().ToArray();

				Invoke((MethodInvoker) delegate {
					// idx stays -1 when no scanner's ID matches the stored device, and then
					// nothing is selected. For example, with scanner IDs [A, B] and a stored
					// device B, idx becomes 1.
					int idx = -1;
					int i = 0;
					foreach(WiaDevice device in devices) {
						lbDevices.Items.Add(device.Name);
						if(device.ID == settings.Device) idx = i;
						i++;
					}
					if(idx != -1) lbDevices.SelectedIndex = idx;
				});

			}
			catch(Exception ex)
			{
				Invoke((MethodInvoker) delegate { TopMostMessageBox.Show("Během načítání nastavení a skenerů došlo k chybě! " + ex.Message); });
			}
			finally
			{
				// Runs after both success and failure, so the form is always re-enabled.
				Invoke((MethodInvoker) delegate { Enabled = true; });
			}
		}
	}
}
