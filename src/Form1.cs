/*
 * Windows Forms front end that sends all image work to a native WSQ library through a wrapper
 * object created in the constructor. Open loads an image file through the library and shows it,
 * and Save writes the shown picture in the format chosen in the dialog. WSQ -> stream reads a WSQ
 * file into bytes and decodes it into an 8-bit raster, keeping its width, height, resolution and
 * comment in fields. Stream -> WSQ reads those fields, so its button stays disabled until a decode
 * has run. It rotates the raster 180 degrees, re-encodes it and writes a WSQ file. Generate Serial
 * Number shows the authorization controls, and Unlock passes the typed code to the library.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace wsq_demo
{
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Wrapper that every button handler calls for loading, saving, coding and unlocking.
		/// </summary>
		private WSQImageLibraryNativeMethodsMono32 WSQ_library_native_methods;

		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.PictureBox picture;
		private System.Windows.Forms.Button buttonStreamToWSQ;
		private System.Windows.Forms.Button buttonWSQtoStream;

		/// <summary>
		/// Native bitmap handle from the last load, whether through Open or WSQ -&gt; stream.
		/// </summary>
		private IntPtr bp;
		private Bitmap b;

		/// <summary>
		/// Raw WSQ bytes read from disk by WSQ -&gt; stream; they are both decoded to a raster and
		/// turned into a display bitmap.
		/// </summary>
		private byte[] input_data_stream;
		private byte[] input_data_stream2;
		/// <summary>
		/// Decoded raster, one byte per pixel and width*height bytes, stored row by row; Stream
		/// -&gt; WSQ reads it.
		/// </summary>
		private byte[] output_data_stream;
		private byte[] output_data_stream2;

		/// <summary>
		/// The decode fills width, height and ppi, and Stream -&gt; WSQ reads them back; ppi is set
		/// to a fixed value before encoding.
		/// </summary>
		private int width;
		private int height;
		private int ppi;
		private double bitrate;

		private System.Windows.Forms.TextBox textBoxAuthorizationCode;
		private System.Windows.Forms.TextBox textBoxSerialNumber;
		private System.Windows.Forms.Label labelAuthorizationCode;
		private System.Windows.Forms.Label labelSerialNumber;
		private System.Windows.Forms.Button buttonUnlockProgram;
		private System.Windows.Forms.Button buttonGenerateSerialNumber;

		[DllImport("WSQ_library.dll")]
		public static extern IntPtr _CreateBMPFromFile(string lpszFileName);

		[DllImport("WSQ_library.dll")]
		public static extern void _SaveBMPToFile(IntPtr hBitmap, string filename, Int32 filetype);

		[DllImport("WSQ_library.dll")]
		public static extern IntPtr _ConvertHBITMAPtoGrayScale256(IntPtr hBitmap);

		[DllImport("WSQ_library.dll")]
		public static extern void _SaveHBITMAPtoFileAsGrayScale256BMP(IntPtr hBitmap, string filename);

		[DllImport("WSQ_library.dll")]
		public static extern void _RegisterWSQ();

		[DllImport("WSQ_library.dll")]
		public static extern string _GenerateSerialNumber();

		[DllImport("WSQ_library.dll")]
		public static extern Int32 _UnlockWSQLibrary(string authorization_code);

		private System.ComponentModel.Container components = null;
		private string comment_text;

		public Form1()
		{
			InitializeComponent();
			// Created after the controls exist; the handlers all call it, so none can run before
			// this point.
			WSQ_library_native_methods = new WSQImageLibraryNativeMethodsMono32();
		}

		protected override void Dispose( bool disposing )
		{
			// components stays null unless something assigns it, so the check skips disposal in
			// that case.
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.buttonOpen = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.picture = new System.Windows.Forms.PictureBox();
			this.buttonStreamToWSQ = new System.Windows.Forms.Button();
			this.buttonWSQtoStream = new System.Windows.Forms.Button();
			this.textBoxAuthorizationCode = new System.Windows.Forms.TextBox();
			this.textBoxSerialNumber = new System.Windows.Forms.TextBox();
			this.labelAuthorizationCode = new System.Windows.Forms.Label();
			this.labelSerialNumber = new System.Windows.Forms.Label();
			this.buttonUnlockProgram = new System.Windows.Forms.Button();
			this.buttonGenerateSerialNumber = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonOpen
			// 
			this.buttonOpen.Location = new System.Drawing.Point(16, 312);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(104, 32);
			this.buttonOpen.TabIndex = 0;
			this.buttonOpen.Text = "&Open";
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.Enabled = false;
			this.buttonSave.Location = new System.Drawing.Point(128, 312);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(104, 32);
			this.buttonSave.TabIndex = 2;
			this.buttonSave.Text = "&Save";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// picture
			// 
			this.picture.Location = new System.Drawing.Point(16, 16);
			this.picture.Name = "picture";
			this.picture.TabIndex = 4;
			this.picture.TabStop = false;
			// 
			// buttonStreamToWSQ
			// 
			this.buttonStreamToWSQ.Enabled = false;
			this.buttonStreamToWSQ.Location = new System.Drawing.Point(128, 352);
			this.buttonStreamToWSQ.Name = "buttonStreamToWSQ";
			this.buttonStreamToWSQ.Size = new System.Drawing.Size(104, 32);
			this.buttonStreamToWSQ.TabIndex = 6;
			this.buttonStreamToWSQ.Text = "Stream -> WSQ";
			this.buttonStreamToWSQ.Click += new System.EventHandler(this.buttonStreamToWSQ_Click);
			// 
			// buttonWSQtoStream
			// 
			this.buttonWSQtoStream.Location = new System.Drawing.Point(16, 352);
			this.buttonWSQtoStream.Name = "buttonWSQtoStream";
			this.buttonWSQtoStream.Size = new System.Drawing.Size(104, 32);
			this.buttonWSQtoStream.TabIndex = 5;
			this.buttonWSQtoStream.Text = "WSQ -> stream";
			this.buttonWSQtoStream.Click += new System.EventHandler(this.buttonWSQtoStream_Click);
			// 
			// textBoxAuthorizationCode
			// 
			this.textBoxAuthorizationCode.Location = new System.Drawing.Point(16, 284);
			this.textBoxAuthorizationCode.Name = "textBoxAuthorizationCode";
			this.textBoxAuthorizationCode.Size = new System.Drawing.Size(336, 20);
			this.textBoxAuthorizationCode.TabIndex = 16;
			this.textBoxAuthorizationCode.Text = "";
			this.textBoxAuthorizationCode.Visible = false;
			// 
			// textBoxSerialNumber
			// 
			this.textBoxSerialNumber.Location = new System.Drawing.Point(16, 228);
			this.textBoxSerialNumber.Name = "textBoxSerialNumber";
			this.textBoxSerialNumber.Size = new System.Drawing.Size(336, 20);
			this.textBoxSerialNumber.TabIndex = 15;
			this.textBoxSerialNumber.Text = "";
			// 
			// labelAuthorizationCode
			// 
			this.labelAuthorizationCode.Location = new System.Drawing.Point(16, 260);
			this.labelAuthorizationCode.Name = "labelAuthorizationCode";
			this.labelAuthorizationCode.Size = new System.Drawing.Size(168, 16);
			this.labelAuthorizationCode.TabIndex = 14;
			this.labelAuthorizationCode.Text = "Authorization code";
			this.labelAuthorizationCode.Visible = false;
			// 
			// labelSerialNumber
			// 
			this.labelSerialNumber.Location = new System.Drawing.Point(16, 204);
			this.labelSerialNumber.Name = "labelSerialNumber";
			this.labelSerialNumber.Size = new System.Drawing.Size(168, 16);
			this.labelSerialNumber.TabIndex = 13;
			this.labelSerialNumber.Text = "Serial number";
			// 
			// buttonUnlockProgram
			// 
			this.buttonUnlockProgram.Enabled = false;
			this.buttonUnlockProgram.Location = new System.Drawing.Point(248, 352);
			this.buttonUnlockProgram.Name = "buttonUnlockProgram";
			this.buttonUnlockProgram.Size = new System.Drawing.Size(104, 32);
			this.buttonUnlockProgram.TabIndex = 12;
			this.buttonUnlockProgram.Text = "&Unlock Program";
			this.buttonUnlockProgram.Click += new System.EventHandler(this.buttonUnlockProgram_Click);
			// 
			// buttonGenerateSerialNumber
			// 
			this.buttonGenerateSerialNumber.Location = new System.Drawing.Point(248, 312);
			this.buttonGenerateSerialNumber.Name = "buttonGenerateSerialNumber";
			this.buttonGenerateSerialNumber.Size = new System.Drawing.Size(104, 32);
			this.buttonGenerateSerialNumber.TabIndex = 10;
			this.buttonGenerateSerialNumber.Text = "&Generate Serial Number";
			this.buttonGenerateSerialNumber.Click += new System.EventHandler(this.buttonGenerateSerialNumber_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 405);
			this.Controls.Add(this.textBoxAuthorizationCode);
			this.Controls.Add(this.textBoxSerialNumber);
			this.Controls.Add(this.labelAuthorizationCode);
			this.Controls.Add(this.labelSerialNumber);
			this.Controls.Add(this.buttonUnlockProgram);
			this.Controls.Add(this.buttonGenerateSerialNumber);
			this.Controls.Add(this.buttonStreamToWSQ);
			this.Controls.Add(this.buttonWSQtoStream);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonOpen);
			this.Controls.Add(this.picture);
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "WSQ Library Demo";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Windows Forms common dialogs such as OpenFileDialog need a single-threaded apartment on
		/// the UI thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The wrapper reports every failure in a GTK# dialog, which needs GTK# initialised.
			Gtk.Application.Init();
			Application.Run(new Form1());
		}

		private void buttonOpen_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "All images|*.wsq;*.bmp;*.tiff;*.tif;*.jpg;*.jp2;*.jpc;*.jpe;*.jpeg;*.png;*.gif;*.iff;*.ico;*.wmf;*.emf;*.jfif;*.rle;*.dib;*.win;*.vst;*.vda;*.tga;*.icb;*.fax;*.eps;*.pcx;*.pcc;*.scr; *.rpf;*.rla;*.sgi;*.rgba;*.rgb;*.bw;*.psd;*.pdd;*.ppm;*.pgm;*.pbm;*.cel;*.pic;*.pcd;*.cut;*.psp;|FBI Wavelet Scalar Quantization (*.wsq)|*.wsq|Windows bitmaps (*.bmp)|*.bmp|Macintosh TIFF images (*.tiff)|*.tiff|PC TIFF images (*.tif)|*.tif|JPG images (*.jpg)|*.jpg|JPEG-2000 Part-1 (*.jp2)|*.jp2|JPEG-2000 Code Stream (*.jpc)|*.jpc|JPE images (*.jpe)|*.jpe|JPEG images (*.jpeg)|*.jpeg|Portable network graphic images (*.png)|*.png|Compuserve Graphic Interchange Format(*.gif)|*gif|Paintshop Pro images (*.psp)|*.psp|JFIF images (*.jfif)|*.jfif|Run length encoded Windows bitmaps (*.rle)|*.rle|Device independant Windows bitmaps (*.dib)|*.dib|Truevision images (*.win)|*.win|Truevision images (*.vst)|*.vst|Truevision images (*.vda)|*.vda|Truevision images (*.tga)|*.tga|Truevision images (*.icb)|*.icb|GFI fax images (*.fax)|*.fax|Encapsulated Postscript images (*.eps)|*.eps|ZSoft Paintbrush images (*.pcx)|*.pcx|ZSoft Paintbrush images (*.pcc)|*.pcc|Word 5.x screen capture images (*.scr)|*.scr|Alias/Wavefront images (*.rpf)|*.rpf|Alias/Wavefront images (*.rla)|*.rla|SGI true color images (*.sgi)|*.sgi|SGI true color images with alpha (*.rgba)|*.rgba|SGI true color images (*.rgb)|*.rgb|SGI black/white images (*.bw)|*.bw|Photoshop images (*.psd)|*.psd|Photoshop images (*.pdd)|*.pdd|Portable pixel map images (*.ppm)|*.ppm|Portable gray map images (*.pgm)|*.pgm|Portable bitmap images (*.pbm)|*.pbm|Autodesk images (*.cel)|*.cel|Autodesk images (*.pic)|*.pic|Kodak Photo-CD images (*.pcd)|*.pcd|Dr. Halo images (*.cut)|*.cut|Amiga Bitmap Graphic (8 bits)|*.iff|Windows icons (*.ico)|*.ico|Windows metafiles (*.wmf)|*.wmf|Windows enhanced meta files (*.emf)|*.emf";
			dlg.FilterIndex = 1;

			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The library reads the file and returns a bitmap handle, which is kept in bp and
				// wrapped as a managed Bitmap for display.
				bp = WSQ_library_native_methods.pCreateBMPFromFile(dlg.FileName);
				b = System.Drawing.Image.FromHbitmap(bp);
				picture.Image = b;
				// Puts the picture box at the origin and sizes it to the image, so large images
				// can cover the other controls.
				picture.SetBounds(0, 0, picture.Image.Width, picture.Image.Height);

				// Save reads picture.Image, so it is enabled only once an image is shown.
				this.buttonSave.Enabled = true;
			}
		}

		private void buttonConvert_Click(object sender, System.EventArgs e)
		{
		}

		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "WSQ Files (*.wsq)|*.wsq|Windows BMP (*.bmp)|*.bmp|TIFF Files (*.tif)|*.tif|PNG Files (*.png)|*.png|JPEG Files (*.jpg)|*.jpg|Targa Files (*.tga)|*.tga|SGI Files (*.rgb)|*.rgb|JPEG-2000 Part-1 (*.jp2)|*.jp2|JPEG-2000 Code Stream (*.jpc)|*.jpc";
			dlg.FilterIndex = 1;

			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				Bitmap b1 = new Bitmap(picture.Image);
				// A copy of the shown image is turned into a GDI bitmap handle, since the native
				// save takes a handle, not a managed Bitmap.
				IntPtr hbmp = b1.GetHbitmap();
				// FilterIndex is 1-based and is passed as the file type, so its value follows the
				// filter order above: picking "PNG Files" passes 4 and picking WSQ passes 1.
				WSQ_library_native_methods.pSaveBMPToFile(hbmp, dlg.FileName, dlg.FilterIndex);
			}
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
		}

		private void buttonWSQtoStream_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "FBI Wavelet Scalar Quantization (*.wsq)|*.wsq";
			dlg.FilterIndex = 1;

			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// file size
				System.IO.FileInfo fileinfo = new System.IO.FileInfo(dlg.FileName);
				// The length is cast to int both for ReadBytes and for the decode and display
				// calls that follow.
				long file_length = fileinfo.Length;

				// open file
				System.IO.FileStream  fs = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				System.IO.BinaryReader br = new System.IO.BinaryReader(fs);

				// read file into memory stream
				input_data_stream = br.ReadBytes((int) file_length);

				// decompress WSQ memory stream
				// uncompressed image byte raster is stored to memory stream "output_data_stream"
				WSQ_library_native_methods.pWSQ_decode_stream(
					input_data_stream, (int) (file_length),
					out output_data_stream,
					out width, out height, out ppi, out comment_text
				);

				// convert original WSQ memory stream to BMP format
				bp = WSQ_library_native_methods.pCreateBMPFromWSQByteArray(input_data_stream, (int)file_length);

				// show converted image
				b = System.Drawing.Image.FromHbitmap(bp);
				// The displayed image comes from the second native call on the original bytes, not
				// from the raster in output_data_stream.
				picture.Image = b;
				picture.SetBounds(0, 0, picture.Image.Width, picture.Image.Height);

				// user helper
				MessageBox.Show("WSQ file was loaded into memory stream and decompressed into another memory stream.\nNow please press button \"stream -> WSQ\" to compress memory stream and save it to file.\nWSQ compressed byte array was converted to HBITMAP for showing on screen.");

				br.Close();
				fs.Close();
				// Enabled only after the decode has set the raster and its dimensions, which the
				// encode step needs.
				buttonStreamToWSQ.Enabled = true;
			}
		}

		private void buttonStreamToWSQ_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "WSQ Files (*.wsq)|*.wsq";
			dlg.FilterIndex = 1;

			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// These values replace the decoded ppi and comment, so the new file takes the
				// fixed settings instead of the source file's.
				bitrate = 0.75;
				ppi = 500;
				comment_text = "Ixvifen";

				// flip the raster upside down and left to right
				input_data_stream2 = new byte[width*height];
				int source_row, target_row, source_index, target_index, j, i;
				// Each pixel (j, i) moves to row height-j-1, column width-i-1, a 180-degree turn.
				// With width 3 and height 2, source index 0 (row 0, column 0) goes to 3*1 + 2 = 5,
				// and index 5 goes back to 0.
				for(j=0; j<height; j++)
				{
				    source_row = width * j;
					target_row = width * (height - j - 1);
					for(i=0; i<width; i++)
					{
						source_index = source_row + i;
						target_index = target_row + (width-i-1);
						input_data_stream2[target_index] = output_data_stream[source_index];
					}
				}

				// compress 8-bit memory stream input_data_stream2 (width x height raster, 1 byte = 1 pixel)
				// and store compressed stream to byte array output_data_stream2, and stream length to len
				int len;
				// The library builds the compressed bytes in output_data_stream2 and gives their
				// count in len.
				WSQ_library_native_methods.pWSQ_encode_stream(
					input_data_stream2, width, height, bitrate, ppi, comment_text,
					out output_data_stream2, out len
				);

				// FileMode.Create overwrites a file that already exists at the chosen path.
				System.IO.FileStream  fs = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create);
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);

				bw.Write(output_data_stream2);
				bw.Close();
				fs.Close();

				// user helper
				MessageBox.Show("Memory stream was compressed into another memory stream and saved to WSQ file.\nNow please press button \"Open\", select the saved file, open it and have a look at the\nresults of memory stream processing. The processed image is mirrored/flipped\n(UP<->DOWN and LEFT<->RIGHT).");
			}
		}

		private void buttonGenerateSerialNumber_Click(object sender, System.EventArgs e)
		{
			// The library returns a pointer to an ANSI string, which is converted to a managed
			// string before display.
			string generated_serial_number = Marshal.PtrToStringAnsi(WSQ_library_native_methods.pGenerateWSQLibrarySerialNumber());
			this.textBoxSerialNumber.Text = generated_serial_number;

			// The authorization controls show only after a serial number exists.
			this.textBoxAuthorizationCode.Visible = true;
			this.labelAuthorizationCode.Visible = true;
			this.buttonUnlockProgram.Enabled = true;
		}

		private void buttonUnlockProgram_Click(object sender, System.EventArgs e)
		{
			Int32 result = WSQ_library_native_methods.pUnlockWSQLibrary(textBoxAuthorizationCode.Text);
			// The library result counts as success only when it is exactly 1; any other value is
			// reported as an invalid code.
			if(result == 1)
				MessageBox.Show("Registration succeeded");
			else
				MessageBox.Show("Authorization code is invalid");
		}
	}
}
