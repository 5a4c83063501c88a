/*
 * Tests that drive the wrapper instance Form1 itself holds through opening and saving images,
 * encoding and decoding WSQ streams, refusing unreadable input, and the serial-number and unlock
 * controls. xUnit builds a new test class instance for each test, so the constructor gives each
 * test a fresh form and an empty random temp folder, and Dispose removes both. Test images come
 * from MakeImage, and AssertSamePixels checks what the library returns either exactly or against
 * gray levels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace wsq_demo.Tests
{
	/// <summary>
	/// Form1 and its wrapper, as the program joins them, on images made here. No test may reach a
	/// wrapper catch block: its modal GTK dialog would hang the run.
	/// </summary>
	public class Form1Tests : IDisposable
	{
		private readonly Form1 form = new Form1();
		private readonly WSQImageLibraryNativeMethodsMono32 wrapper;
		private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public Form1Tests()
		{
			// The wrapper is taken from Form1's private field, so the tests call the same object
			// the form uses; a renamed field makes GetField return null and the constructor throw.
			wrapper = (WSQImageLibraryNativeMethodsMono32)Field("WSQ_library_native_methods");
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			form.Dispose();
			Directory.Delete(folder, true);
		}

		private object Field(string name)
		{
			return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static Bitmap MakeImage()
		{
			// Red rises with x (0 to 200) and green with y (0 to 180), so every pixel differs and
			// a swapped row or column fails the comparison.
			Bitmap image = new Bitmap(6, 4);
			for (int y = 0; y < 4; y++)
				for (int x = 0; x < 6; x++)
					image.SetPixel(x, y, Color.FromArgb(40 * x, 60 * y, 200));
			return image;
		}

		private static void AssertSamePixels(Bitmap expected, Bitmap actual, bool gray)
		{
			Assert.Equal(expected.Size, actual.Size);
			for (int y = 0; y < expected.Height; y++)
				for (int x = 0; x < expected.Width; x++)
				{
					Color e = expected.GetPixel(x, y);
					// Integer luma with weights per thousand; adding 500 rounds to nearest. Pixel
					// (1,1) = (40,60,200): 11960+35220+22800+500 = 70480, /1000 = 70.
					int level = (299 * e.R + 587 * e.G + 114 * e.B + 500) / 1000;
					Assert.Equal(gray ? Color.FromArgb(level, level, level).ToArgb() : e.ToArgb(), actual.GetPixel(x, y).ToArgb());
				}
		}

		[Fact]
		public void OpenShowsTheImageFromAPathOf16Bytes()
		{
			// The library once read a name of 16 UTF-8 bytes on past its unterminated array.
			string previous = Environment.CurrentDirectory;
			// A relative name resolves against the current directory, which is process-wide, so
			// finally restores it even when an assertion fails.
			Environment.CurrentDirectory = folder;
			try
			{
				using (Bitmap image = MakeImage())
				{
					image.Save("sixteen_byte.png", System.Drawing.Imaging.ImageFormat.Png);
					using (Bitmap shown = Image.FromHbitmap(wrapper.pCreateBMPFromFile("sixteen_byte.png")))
						AssertSamePixels(image, shown, false);
				}
			}
			finally
			{
				Environment.CurrentDirectory = previous;
			}
		}

		[Fact]
		public void SaveWritesTheFilterIndexTypeThatOpenReadsBack()
		{
			using (Bitmap image = MakeImage())
			{
				// Form1's Save: a new Bitmap of the shown image, its handle and the FilterIndex.
				string png = Path.Combine(folder, "saved.png"), wsq = Path.Combine(folder, "saved.wsq");
				// Each save gets its own Bitmap copy and handle. FilterIndex 4 must produce a real
				// PNG (checked below), and 1 a WSQ file that reads back gray.
				Assert.Equal(0, wrapper.pSaveBMPToFile(new Bitmap(image).GetHbitmap(), png, 4));
				Assert.Equal(0, wrapper.pSaveBMPToFile(new Bitmap(image).GetHbitmap(), wsq, 1));
				using (Image written = Image.FromFile(png))
					Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, written.RawFormat);
				using (Bitmap opened = Image.FromHbitmap(wrapper.pCreateBMPFromFile(png)))
					AssertSamePixels(image, opened, false);
				using (Bitmap opened = Image.FromHbitmap(wrapper.pCreateBMPFromFile(wsq)))
					AssertSamePixels(image, opened, true);
			}
		}

		[Fact]
		public void StreamToWsqWritesARasterThatWsqToStreamDecodes()
		{
			// One byte per pixel, row by row, values 0 to 230 in steps of 10.
			byte[] raster = new byte[6 * 4];
			for (int i = 0; i < raster.Length; i++)
				raster[i] = (byte)(10 * i);
			byte[] encoded;
			int length;
			// The 500 and the comment string are asserted again after decoding, so both must
			// survive the round trip.
			Assert.Equal(0, wrapper.pWSQ_encode_stream(raster, 6, 4, 0.75, 500, "Ixvifen", out encoded, out length));
			string path = Path.Combine(folder, "stream.wsq");
			File.WriteAllBytes(path, encoded);

			byte[] input = File.ReadAllBytes(path), decoded;
			int width, height, ppi;
			string comment;
			Assert.Equal(0, wrapper.pWSQ_decode_stream(input, input.Length, out decoded, out width, out height, out ppi, out comment));
			// Exact equality: this raster must come back unchanged, not merely close.
			Assert.Equal(raster, decoded);
			Assert.Equal(new[] { 6, 4, 500 }, new[] { width, height, ppi });
			Assert.Equal("Ixvifen", comment);
			using (Bitmap shown = Image.FromHbitmap(wrapper.pCreateBMPFromWSQByteArray(input, input.Length)))
			using (Bitmap opened = Image.FromHbitmap(wrapper.pCreateBMPFromFile(path)))
				for (int i = 0; i < raster.Length; i++)
				{
					// Raster index i is pixel (i % 6, i / 6); i = 7 is (1,1) with level 70.
					Assert.Equal(Color.FromArgb(raster[i], raster[i], raster[i]).ToArgb(), shown.GetPixel(i % 6, i / 6).ToArgb());
					Assert.Equal(Color.FromArgb(raster[i], raster[i], raster[i]).ToArgb(), opened.GetPixel(i % 6, i / 6).ToArgb());
				}
		}

		[Fact]
		public void ImagesTheLibraryCannotReadGiveNoBitmap()
		{
			byte[] encoded;
			int length;
			wrapper.pWSQ_encode_stream(new byte[4], 2, 2, 0.75, 500, "", out encoded, out length);
			// Dropping the last byte gives a stream that ends early.
			byte[] truncated = new byte[length - 1];
			Array.Copy(encoded, truncated, truncated.Length);
			byte[] real_wsq = { 0xFF, 0xA0, 0xFF, 0xA8, 0x00, 0x02, 0x00, 0x00, 0xFF, 0xA4, 0x00, 0x3A, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
			string text = Path.Combine(folder, "text.png");
			File.WriteAllText(text, "not an image");

			// Each of the three inputs must come back as IntPtr.Zero, not as a bitmap handle.
			Assert.Equal(IntPtr.Zero, wrapper.pCreateBMPFromWSQByteArray(truncated, truncated.Length));
			Assert.Equal(IntPtr.Zero, wrapper.pCreateBMPFromWSQByteArray(real_wsq, real_wsq.Length));
			Assert.Equal(IntPtr.Zero, wrapper.pCreateBMPFromFile(text));
		}

		[Fact]
		public void GenerateSerialNumberFillsTheFieldAndOffersUnlock()
		{
			// A child control's Visible reads false while its form is hidden, so the form must be
			// shown before the check below.
			form.Show();
			typeof(Form1).GetMethod("buttonGenerateSerialNumber_Click", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(form, new object[] { null, EventArgs.Empty });

			string serial = ((TextBox)Field("textBoxSerialNumber")).Text;
			Assert.NotEmpty(serial);
			// Compared with a second library call, so the serial must be the same on repeated
			// calls.
			Assert.Equal(Marshal.PtrToStringAnsi(wrapper.pGenerateWSQLibrarySerialNumber()), serial);
			Assert.True(((TextBox)Field("textBoxAuthorizationCode")).Visible);
			Assert.True(((Button)Field("buttonUnlockProgram")).Enabled);
		}

		[Fact]
		public void UnlockRefusesACode()
		{
			// Form1 reports anything but 1 as "Authorization code is invalid".
			Assert.Equal(0, wrapper.pUnlockWSQLibrary("ABCD-EFGH-1234-5678"));
		}
	}
}
