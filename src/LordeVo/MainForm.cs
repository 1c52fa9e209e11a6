/*
 * Entry form whose constructor does all the work while the window stays hidden. On first run, when
 * there is no config file, it registers the "LordeVo" URI scheme, with the executable path and
 * /scan as the handler. This needs admin rights unless the scheme already exists. With "/scan
 * <arg>", the argument picks one of three jobs: upload the queue directory, clear it, or scan
 * pages from the configured device into an A4 PDF. Errors are collected on the NG object and shown
 * at the end. Without that argument it opens the Controller settings dialog. Exit and
 * MainForm_Load share two flags so that closing works even before the form has loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DravaTor;
using O2S.Components.PDF4NET;

namespace LordeVo
{
	public class MainForm: Form
	{
		private const string ScanArg = "/scan";

		/// <summary>
		/// _initialized is set by Load. _exit records that Exit ran earlier, so Load can close the
		/// form then.
		/// </summary>
		private Boolean _initialized = false;
		private Boolean _exit = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblText;

		//------------------------------------------------------------
		//----------------- constructor and destructor -----------------
		//------------------------------------------------------------

		public MainForm()
		{
			InitializeComponent();

			Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("LordeVo.DravaTor.ico"));
			Hide();
			String[] commandLineArgs = Environment.GetCommandLineArgs();
			L.N(String.Join(",", commandLineArgs));

			if(!File.Exists(UserSettings.ConfigPath))
			{
				AppUriSchemeManager appUriSchemeManager = new AppUriSchemeManager();

				Boolean isUriSchemeRegistered = false;
				// A failed lookup counts as not registered, so a non-admin user is refused.
				try { isUriSchemeRegistered = appUriSchemeManager.IsUriSchemeRegistered("LordeVo"); } catch {}

				if(!isUriSchemeRegistered && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
				{
					TopMostMessageBox.Show("První spuštění aplikace musí být provedeno administrátorem.\r\n\r\nSpusťte prosím aplikaci v administrátorském účtu nebo s administrátorkým oprávněním.");
					Exit();
					return;
				}

				// commandLineArgs[0] is the running executable's path. It is registered together
				// with ScanArg.
				AppUriSchemeManager.AppUriScheme appUriScheme = new AppUriSchemeManager.AppUriScheme("LordeVo", "Skenování do NET Genia", commandLineArgs[0], ScanArg);
				appUriSchemeManager.RegisterUriScheme(appUriScheme);
			}

			//---------------------------------------
			//----------------- /scan ---------------
			//---------------------------------------

			if(commandLineArgs.Length > 2 && commandLineArgs[1] == ScanArg)
			{
				UserSettings settings = new UserSettings();

				String arg = commandLineArgs[2];
				String argL = arg.ToLower();

				NG ng = new NG(arg);

				// The job is chosen by the suffix of the lowercased argument. An argument ending
				// in "deletequeue" does not match ";queue", because the character before "queue"
				// there is 'e', not ';'.
				if(argL.EndsWith(";queue"))
				{
					List<Attachment> attachments = new List<Attachment>();
					ng.ngefAspx_LordeVo_CreateTicket(null, null);

					try
					{
						String[] paths = Directory.GetFiles(settings.QueueDirectory);

						// An empty directory records an error, but the code goes on. The limit
						// check then passes with zero files, and ContainsError blocks the upload.
						if(paths.Length == 0)
						{
							ng.AppendError("Adresář '" + settings.QueueDirectory + "' s naskenovanými dokumenty je prázdný.");
						}

						// The form's own limit wins when it is positive. Otherwise settings.Limit
						// applies. Example: 15 files already in the form, a limit of 20 and 8
						// queued files gives 23 > 20, and the message reports room for 5.
						int limitInsideForm = ng.FilesLimitInsideForm > 0 ? ng.FilesLimitInsideForm : settings.Limit;
						if(ng.FilesInsideForm + paths.Length > limitInsideForm)
						{
							ng.AppendError("Adresář '" + settings.QueueDirectory + "' s naskenovanými dokumenty obsahuje " + FormatDocuments(paths.Length) + ", ve skenovacím formuláři je však místo pouze pro " + FormatDocuments(limitInsideForm - ng.FilesInsideForm) + ". Odmažte z adresáře nadbytečné přílohy a proveďte vložení z adresáře znovu. Vymazané přílohy naskenujte do nového formuláře.");
						}
						else
						{
							int maxTrial = 5;
							foreach(String path in paths)
							{
								// A read that throws is retried after a 1 s pause. Only the fifth
								// failure is recorded, so a file can wait up to 4 s in total.
								for(int i = 0; i <= maxTrial - 1; i++)
								{
									try
									{
										attachments.Add(new Attachment(path));
										break;
									}
									catch(Exception ex)
									{
										if(i < maxTrial - 1) Thread.Sleep(1000); //sleep 1s
										else ng.AppendError("Během čtení naskenovaného dokumentu '" + path + "' došlo k chybě! " + ex.Message);
									}
								}
							}
						}
					}
					catch(Exception ex)
					{
						ng.AppendError("Během čtení naskenovaných dokumentů z adresáře '" + settings.QueueDirectory + "' došlo k chybě! " + ex.Message);
					}

					// Files are deleted only after ImportXmlAspx leaves no error, so a failed
					// upload keeps the queue intact.
					if(!ng.ContainsError)
					{
						ng.ImportXmlAspx(attachments);

						if(!ng.ContainsError)
						{
							foreach(Attachment attachment in attachments)
							{
								try
								{
									L.N("DELETE " + attachment.Path);
									File.Delete(attachment.Path);
								}
								catch(Exception ex)
								{
									ng.AppendError("Během mazání naskenovaného dokumentu '" + attachment.Path + "' došlo k chybě! " + ex.Message);
									L.E("DELETE " + attachment.Path, ex);
								}
							}
						}
					}
				}
				else if(argL.EndsWith("deletequeue"))
				{
					try
					{
						// Each file's delete failure is recorded separately, and the loop moves on
						// to the next file.
						foreach(String path in Directory.GetFiles(settings.QueueDirectory))
						{
							try
							{
								L.N("DELETE " + path);
								File.Delete(path);
							}
							catch(Exception ex)
							{
								ng.AppendError("Během mazání naskenovaného dokumentu '" + path + "' došlo k chybě! " + ex.Message);
								L.E("DELETE " + path, ex);
							}
						}
					}
					catch(Exception ex)
					{
						ng.AppendError("Během čtení naskenovaných dokumentů z adresáře '" + settings.QueueDirectory + "' došlo k chybě! " + ex.Message);
					}
				}
				else if(!String.IsNullOrWhiteSpace(settings.Device))
				{
					PDFDocument document = new PDFDocument();
					document.PageSize = O2S.Components.PDF4NET.PageSize.A4;
					ng.ngefAspx_LordeVo_CreateTicket(null, null);

					try
					{
						// Only the exact string "Feeder" selects the feeder. Any other value scans
						// from the flatbed.
						List<Image> images = new WiaController().ScanImages(settings.Device, settings.Resolution, settings.Brightness, settings.Contrast, settings.Handling == "Feeder" ? WiaController.Handling.Feeder : WiaController.Handling.FlatBed);
						if(images.Count == 0)
						{
							throw new ApplicationException("Skener nevrátil žádné obrázky.");
						}

						PDFMMLogicalUnit unit = new PDFMMLogicalUnit();
						foreach(Image image in images)
						{
							Image img = null;
							// At quality 100 the scan is used as is. Otherwise it is re-encoded as
							// JPEG. ChangeQuality may hand back the same instance, so the original
							// is disposed only when a new image came back.
							if(settings.Quality == 100)
							{
								img = image;
							}
							else
							{
								img = ChangeQuality(image, settings.Quality);
								if(img != image) image.Dispose();
							}

							// Physical size in mm is pixels / DPI * 25.4, then converted to PDF
							// units. For example, 2480 px at 300 DPI is about 210 mm.
							float width = unit.ToPDFUnitX(img.Width / img.HorizontalResolution * 25.4f);
							float height = unit.ToPDFUnitY(img.Height / img.VerticalResolution * 25.4f);

							// A4 is 210 × 297 mm.
							float maxWidth = unit.ToPDFUnitX(210);
							float maxHeight = unit.ToPDFUnitY(297);

							// Scaling keeps the aspect ratio. An image too big on one side is
							// fitted to that side. When both sides are too big, the larger ratio
							// decides. Example: 300×400 mm gives ratios 1.43 and 1.35, so the
							// width becomes 210 and the height 210*400/300 = 280. Smaller images
							// keep their natural size and are drawn at the top-left corner.
							if(width > maxWidth && height <= maxHeight)
							{
								height = maxWidth * height / width;
								width = maxWidth;
							}
							else if(height > maxHeight && width <= maxWidth)
							{
								width = maxHeight * width / height;
								height = maxHeight;
							}
							else if(width > maxWidth && height > maxHeight)
							{
								if(width / maxWidth > height / maxHeight)
								{
									height = maxWidth * height / width;
									width = maxWidth;
								}
								else
								{
									width = maxHeight * width / height;
									height = maxHeight;
								}
							}

							document.Pages.Add().Canvas.DrawImage(img, 0, 0, width, height);
							img.Dispose();
						}
					}
					catch(Exception ex)
					{
						// A NullReferenceException is reported as a cancelled scan. Any other
						// exception's own message is shown.
						ng.AppendError("Během stahování naskenovaných dokumentů z ovladače skeneru došlo k chybě! " + (ex is NullReferenceException ? "Skenování bylo stornováno." : ex.Message));
					}

					if(!ng.ContainsError)
					{
						// The whole PDF is sent as a single in-memory attachment named "01.pdf".
						MemoryStream ms = new MemoryStream();
						document.SaveToStream(ms);

						List<Attachment> attachments = new List<Attachment>();
						attachments.Add(new Attachment("01.pdf", ms.ToArray()));

						ng.ImportXmlAspx(attachments);
					}
				}
				else
				{
					TopMostMessageBox.Show("Skener není nastaven. Spusťte prosím aplikaci LordeVo a vyberte požadovaný skener.");
				}

				// Runs for all three /scan jobs, and Exit follows.
				ng.ShowErrors();
			}
			else
			{
				using(Controller controller = new Controller())
				{
					controller.ShowDialog();
				}
			}

			Exit();
		}

		//------------------------------------------------------------------
		//----------------- MainForm construction and destruction -----------------
		//------------------------------------------------------------------

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblText
			// 
			this.lblText.AutoSize = true;
			this.lblText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblText.Location = new System.Drawing.Point(82, 30);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(150, 20);
			this.lblText.TabIndex = 0;
			this.lblText.Text = "Probíhá skenování...";
			this.lblText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(309, 81);
			this.Controls.Add(this.lblText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "MainForm";
			this.Text = "Skenování do NET Genia";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		//------------------------------------------------------------
		//----------------- MainForm event handlers -----------------
		//------------------------------------------------------------

		private void MainForm_Load(object sender, EventArgs e)
		{
			// Exit may already have run inside the constructor, before the form existed to close.
			// Load finishes that pending close.
			if(_exit) Close();
			_initialized = true;
		}

		//------------------------------------------------------------
		//----------------- MainForm control methods -----------------
		//------------------------------------------------------------

		private void Exit()
		{
			_exit = true;
			if(_initialized) Close();
		}

		//-----------------------------------------------------------
		//----------------- MainForm service methods -----------------
		//-----------------------------------------------------------

		private static String FormatDocuments(Int32 value)
		{
			// Czech plural forms: 1, then 2–4, then everything else, including 0 and 5+. For
			// example, 3 gives "3 nové dokumenty".
			return value.ToString() + " " + (value == 1 ? "nový dokument" : (value >= 2 && value <= 4 ? "nové dokumenty" : "nových dokumentů"));
		}

		/// <summary>
		/// Encodes the image as JPEG at the given quality (0–100) and decodes it back. If no JPEG
		/// codec is found, it returns the input instance unchanged. The caller owns and disposes
		/// the result.
		/// </summary>
		private static Image ChangeQuality(Image image, Int32 quality)
		{
			ImageCodecInfo imageCodecInfo = null;
			foreach(ImageCodecInfo decoder in ImageCodecInfo.GetImageDecoders())
			{
				if(decoder.FormatID == ImageFormat.Jpeg.Guid)
				{
					imageCodecInfo = decoder;
					break;
				}
			}
			if(imageCodecInfo == null) return image;

			EncoderParameters encoderParameters = new EncoderParameters(1);
			encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);

			// The stream stays open because GDI+ needs it for as long as the Bitmap decoded from
			// it lives.
			MemoryStream stream = new MemoryStream();
			image.Save(stream, imageCodecInfo, encoderParameters);
			// The position is rewound to 0 so that decoding starts at the beginning of the JPEG
			// that was just written.
			stream.Seek(0, SeekOrigin.Begin);

			// Mono's encoder writes no resolution into the JPEG, so the source's is kept.
			Bitmap result = (Bitmap)Image.FromStream(stream);
			result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			return result;
		}
	}
}
