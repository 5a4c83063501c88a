/*
 * Wraps the native libWSQ_library.so in managed methods so a Gtk application can unlock the
 * library, read and save images, create bitmap handles, and encode or decode WSQ data. Each public
 * method turns its strings into zero-terminated UTF-8 bytes and makes one cdecl call. Calls that
 * return buffers have their native memory copied into a new managed array, sized from the returned
 * width, height or length. Any exception inside the call block is shown in a modal Gtk message box
 * and swallowed, so the caller sees only the return value. File name and bitmap handle checks run
 * before that block and throw to the caller instead. Native out pointers live in static fields
 * shared by every instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Gtk;
using System.Web;

namespace wsq_demo
{
	/// <summary>
	/// The methods are instance methods, but the dialog and every pointer field are static, so all
	/// instances read and overwrite the same values.
	/// </summary>
	internal class WSQImageLibraryNativeMethodsMono32
	{
		/// <summary>
		/// Reused by every catch block: each failure builds a new dialog here, runs it modally
		/// until the user closes it, then destroys it.
		/// </summary>
		private static MessageDialog message_box_dialog;

		//==============================================================================

		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr GenerateSerialNumber();

		//-----------------------------------------------------------------------------

		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int UnlockWSQLibrary(byte[] unlock_code);

		//-----------------------------------------------------------------------------

		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern void RegisterWSQ();

		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int ReadImageFromFile(byte[] lpszFileName, 
			[MarshalAs(UnmanagedType.I4)]out int width, 
			[MarshalAs(UnmanagedType.I4)]out int height,
			out IntPtr imageData_byte_array);

		/// <summary>
		/// Receives the address of the pixel buffer from ReadImageFromFile; pReadImageFromFile
		/// copies from it right after the call, so later reads through this field see whatever the
		/// last call left.
		/// </summary>
		static IntPtr imageData_byte_array_ptr = IntPtr.Zero;

		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr CreateBMPFromFile(byte[] lpszFileName);

		/// <summary>
		/// Shared by the three bitmap-creating methods; a failed call sets it to zero, so the caller
		/// never gets a bitmap that an earlier call left here.
		/// </summary>
		static IntPtr bitmap_ptr = IntPtr.Zero;
		
		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int SaveImageToFile(
			byte[] filename,
			[In()][MarshalAs(UnmanagedType.I4)]int filetype,
			[In()][MarshalAs(UnmanagedType.I4)]int image_width, 
			[In()][MarshalAs(UnmanagedType.I4)]int image_height,
			[In()]byte[] input_image);

		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int SaveBMPToFile(
			IntPtr hBitmap,
			byte[] filename,
			[MarshalAs(UnmanagedType.I4)]int filetype);
		
		//-----------------------------------------------------------------------------

		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr CreateBMPFromWSQByteArray(
			[In()]byte[] input_wsq_compressed_byte_array, 
			[In()][MarshalAs(UnmanagedType.I4)]int input_wsq_compressed_byte_array_length);

		/// <summary>
		/// Despite its position, this is the out pointer filled by WSQ_decode_stream, and
		/// pWSQ_decode_stream copies width times height bytes from it.
		/// </summary>
		static IntPtr wsq_decompressed_byte_array_ptr = IntPtr.Zero;
	
		//-----------------------------------------------------------------------------

		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int SaveWSQByteArrayToImageFile(
			[In()]byte[] input_wsq_compressed_byte_array, 
			[In()][MarshalAs(UnmanagedType.I4)]int input_wsq_compressed_byte_array_length,
			byte[] filename,
			[MarshalAs(UnmanagedType.I4)]int filetype);

		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern void SetShowFilePropertiesDialog(
			[MarshalAs(UnmanagedType.I4)]int file_properties_dialog);

		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int WSQ_decode_stream(
			[In()]byte[] input_wsq_compressed_byte_array, 
			[In()][MarshalAs(UnmanagedType.I4)]int input_wsq_compressed_byte_array_length, 
			out IntPtr output_decompressed_byte_array, 
			[MarshalAs(UnmanagedType.I4)]out int width, 
			[MarshalAs(UnmanagedType.I4)]out int height, 
			[MarshalAs(UnmanagedType.I4)]out int ppi,
			out IntPtr comment_text);

		/// <summary>
		/// Filled by WSQ_decode_stream with the address of the comment text, which
		/// pWSQ_decode_stream converts with PtrToStringAnsi.
		/// </summary>
		static IntPtr out_comment_text_ptr = IntPtr.Zero;

		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int WSQ_encode_stream(
			[In()]byte[] inputBuffer, 
			[In()][MarshalAs(UnmanagedType.I4)]int width, 
			[In()][MarshalAs(UnmanagedType.I4)]int height, 
			[In()][MarshalAs(UnmanagedType.R8)]double bitrate,
			[In()][MarshalAs(UnmanagedType.I4)]int ppi,
			[In()]byte[] commentText,
			out IntPtr output_compressed_byte_array,
			[MarshalAs(UnmanagedType.I4)]out int output_compressed_byte_array_length); 

		/// <summary>
		/// Filled by WSQ_encode_stream with the compressed buffer; the returned length tells
		/// pWSQ_encode_stream how many bytes to copy from it.
		/// </summary>
		static IntPtr wsq_compressed_byte_array_ptr = IntPtr.Zero;
		
		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr ConvertHBITMAPtoGrayScale256(IntPtr hBitmap);

		//-----------------------------------------------------------------------------
		
		[DllImport("libWSQ_library.so", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		static extern int SaveHBITMAPtoFileAsGrayScale256BMP(
			IntPtr hBitmap,
			byte[] filename);
		
		/// <summary>
		/// Holds the last pointer returned by GenerateSerialNumber and is what
		/// pGenerateWSQLibrarySerialNumber returns.
		/// </summary>
		static IntPtr serial_number_ptr = IntPtr.Zero;

		//==============================================================================

		private System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();

		/// <summary>
		/// The library reads strings as C strings, so the UTF-8 bytes get a terminating zero;
		/// a null string throws ArgumentNullException, as GetBytes does.
		/// </summary>
		private byte[] GetCStringBytes(string s)
		{
			// One byte more than the encoded length; a new array is all zeros, so the extra last
			// byte is the terminator. For example, "abc" gives 4 bytes ending in 0, and "é", two
			// bytes in UTF-8, gives 3.
			byte[] bytes = new byte[utf8.GetByteCount(s) + 1];
			// Writes the encoded characters from index 0, which leaves the final zero byte
			// untouched.
			utf8.GetBytes(s, 0, s.Length, bytes, 0);
			return bytes;
		}

		//==============================================================================

		public WSQImageLibraryNativeMethodsMono32()
		{
		
		}

		//==============================================================================

		public IntPtr pGenerateWSQLibrarySerialNumber()
		{
			// The raw pointer is returned without conversion; interpreting it is up to the caller.
			try
			{
				serial_number_ptr = GenerateSerialNumber();
			}
			catch(Exception ex)
			{
				// The message is HTML-encoded so that characters such as < and & in the exception
				// text are shown as written rather than read as markup.
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "GenerateWSQLibrarySerialNumber Exception: " + HttpUtility.HtmlEncode(ex.Message));
				// Run blocks until the dialog is closed, so the method returns only after the user
				// has seen the error.
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}

			return serial_number_ptr;
		}

		//-----------------------------------------------------------------------------

		public int pUnlockWSQLibrary(string unlock_code_string)
		{
			// Stays -1 if the native call throws, which lets callers tell a managed failure from
			// any code the library returns.
			int exit_code = -1;

			try
			{
				// Strings go to the library as UTF-8 bytes with a terminating zero.
				exit_code = UnlockWSQLibrary(GetCStringBytes(unlock_code_string));
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "UnlockWSQLibrary Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}

			return exit_code;
		}
		
		//-----------------------------------------------------------------------------

		public void pRegisterWSQ()
		{
			try
			{
				// No arguments and no result; a failure is visible only through the dialog below.
				RegisterWSQ();
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "RegisterWSQ Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}
		}
		
		//-----------------------------------------------------------------------------

		public int pReadImageFromFile(string FileName, out int width, out int height, out byte[] imageData_byte_array)
		{
			int exit_code = -1;
			
			// Out parameters must be set on every path, so the caller gets a one-byte placeholder
			// and zero sizes if the native call throws before filling them.
			imageData_byte_array = new byte[1];
			width = height = 0;
			
			try
			{
				// The library fills width and height, and the copy below uses those values to size
				// the buffer.
				exit_code = ReadImageFromFile(
					GetCStringBytes(FileName), 
					out width, 
					out height, 
					out imageData_byte_array_ptr);

				// Three bytes per pixel are copied, for example 640 by 480 gives 921600 bytes. The
				// copy runs whatever exit code the library returned.
				int image_size_byte_count = width * height * 3;

				// A new array replaces the placeholder before the copy, so if Marshal.Copy throws,
				// the caller gets an array of the full size but with unfilled content.
				imageData_byte_array = new byte[image_size_byte_count];
				Marshal.Copy(imageData_byte_array_ptr, imageData_byte_array, 0, image_size_byte_count);

			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "ReadImageFromFile Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}
		
			// If the call succeeded but the copy failed, this is the library's code, not -1.
			return exit_code;
		}
		
		
		//-----------------------------------------------------------------------------
		
		public IntPtr pCreateBMPFromFile(string FileName)
		{

			// These checks sit outside the try block, so bad names reach the caller as exceptions
			// instead of a dialog.
			if (FileName == null)
			{
				throw new ArgumentNullException ("FileName should be not null");
			}

			if (FileName.Length == 0)
			{
				throw new ArgumentException("Incorrect file name");
			}
			
			try
			{
				// The handle is kept in the shared bitmap_ptr and also returned, so the caller
				// keeps its own copy even after later calls overwrite the field.
				bitmap_ptr = CreateBMPFromFile(GetCStringBytes(FileName));
			}
			catch(Exception ex)
			{
				bitmap_ptr = IntPtr.Zero;
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "CreateBMPFromFile Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}
			
			return bitmap_ptr;
		}

		//-----------------------------------------------------------------------------
		
		public int pSaveImageToFile(string FileName, 
			[In()]int FileType,
			[In()]int image_width, 
			[In()]int image_height, 
			[In()]byte[] input_image)
		{
			// Stays -1 when the native call throws.
			int exit_code = -1;

			if (FileName == null)
			{
				throw new ArgumentNullException ("FileName should be not null");
			}

			if (FileName.Length == 0)
			{
				throw new ArgumentException("Incorrect file name");
			}
			
			try
			{
				// The library receives only the array and the stated dimensions, so the caller
				// must make them agree; FileType is passed through unchanged for the library to
				// interpret.
				exit_code = SaveImageToFile(GetCStringBytes(FileName),
					FileType,
					image_width, 
					image_height, 
					input_image);
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					ButtonsType.Close, "SaveImageToFile Exception: " + HttpUtility.HtmlEncode(ex.Message));
					message_box_dialog.Run();
					message_box_dialog.Destroy();
			}


			return exit_code;
		}
		

		//-----------------------------------------------------------------------------
		
		public int pSaveBMPToFile(IntPtr Bitmap, string FileName, int FileType)
		{
			int exit_code = -1;

			// A zero handle is rejected before any native call, and the exception goes to the
			// caller.
			if (Bitmap == IntPtr.Zero)
			{
				throw new ArgumentNullException ("Bitmap should be not null");
			}

			if (FileName == null)
			{
				throw new ArgumentNullException ("FileName should be not null");
			}

			if (FileName.Length == 0)
			{
				throw new ArgumentException("Incorrect file name");
			}
			
			try
			{
				// The handle is typically one returned by pCreateBMPFromFile,
				// pCreateBMPFromWSQByteArray or pConvertHBITMAPtoGrayScale256.
				exit_code = SaveBMPToFile(Bitmap, 
					GetCStringBytes(FileName),
					FileType);
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "SaveBMPToFile Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}

			return exit_code;
		}
		
		//-----------------------------------------------------------------------------
		
		public IntPtr pCreateBMPFromWSQByteArray(
			[In()]byte[] input_wsq_compressed_byte_array, 
			[In()]int input_wsq_compressed_byte_array_length)
		{			
			try
			{
				// The array and its length are passed separately and unchecked, so the library
				// reads as many bytes as the length argument states.
				bitmap_ptr = CreateBMPFromWSQByteArray(
					input_wsq_compressed_byte_array, 
					input_wsq_compressed_byte_array_length);	
			}
			catch(Exception ex)
			{
				// Cleared so that a failure returns zero rather than a handle left by an earlier
				// call.
				bitmap_ptr = IntPtr.Zero;
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "CreateBMPFromWSQByteArray Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}
			
			return bitmap_ptr;
		}

		//-----------------------------------------------------------------------------
		
		public int pSaveWSQByteArrayToImageFile(
			[In()]byte[] input_wsq_compressed_byte_array, 
			[In()]int input_wsq_compressed_byte_array_length,
			string FileName,
			int FileType)
		{
			int exit_code = -1;
			
			if (FileName == null)
			{
				throw new ArgumentNullException ("FileName should be not null");
			}
			
			if (FileName.Length == 0)
			{
				throw new ArgumentException("Incorrect file name");
			}
			
			try
			{
				// Decodes and writes in one native call; no image data comes back to managed code.
				exit_code = SaveWSQByteArrayToImageFile(
					input_wsq_compressed_byte_array, 
					input_wsq_compressed_byte_array_length,
					GetCStringBytes(FileName),
					FileType);
				
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "SaveWSQByteArrayToImageFile Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}
			
			return exit_code;
		}
		
		//-----------------------------------------------------------------------------

		public void pSetShowFilePropertiesDialog(int file_properties_dialog)
		{
			try
			{
				// The integer is passed through as-is; its meaning is set by the library, and
				// there is no result to check.
				SetShowFilePropertiesDialog(file_properties_dialog);
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "SetShowFilePropertiesDialog Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}
		}

		//-----------------------------------------------------------------------------
		
		public int pWSQ_decode_stream(
			[In()]byte[] input_wsq_compressed_byte_array, 
			[In()]int input_wsq_compressed_byte_array_length, 
			out byte[] output_decompressed_byte_array,
			out int width, 
			out int height, 
			out int ppi,
			out string comment_text)
		{
			int exit_code = -1;
			
			// Defaults cover the case where the native call throws before any out value is set.
			output_decompressed_byte_array = new byte[1];
			width = height = ppi = 0;
			comment_text = String.Empty;

			try
			{

				// Width, height and ppi come from the stream itself, not from the caller.
				exit_code = WSQ_decode_stream(
					input_wsq_compressed_byte_array, 
					input_wsq_compressed_byte_array_length, 
					out wsq_decompressed_byte_array_ptr, 
					out width, 
					out height, 
					out ppi,
					out out_comment_text_ptr);

				// A zero comment pointer gives null here, replacing the empty string set above.
				comment_text = Marshal.PtrToStringAnsi(out_comment_text_ptr);

				// One byte per pixel for decoded gray data, for example 500 by 400 gives 200000
				// bytes, unlike the three bytes per pixel used by pReadImageFromFile.
				int image_size_byte_count = width * height;

				output_decompressed_byte_array = new byte[image_size_byte_count];

				Marshal.Copy(wsq_decompressed_byte_array_ptr, output_decompressed_byte_array, 0, image_size_byte_count);
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "WSQ_decode_stream Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}

			return exit_code;
		}
		
		//-----------------------------------------------------------------------------

		public int pWSQ_encode_stream(byte[] inputBuffer, int width, int height, double bitrate,
			int ppi,
				string commentText,	
				out byte[] output_compressed_byte_array,
				out int output_compressed_byte_array_length)
		{
			int exit_code = -1;
			
			// The output array stays null, not a placeholder, when encoding fails.
			output_compressed_byte_array = null;
			output_compressed_byte_array_length = 0;
			
			try
			{
				// commentText must not be null, since GetCStringBytes throws on null and the dialog
				// then reports it as an encode failure.
				exit_code = WSQ_encode_stream(
					inputBuffer, width, height, bitrate, 
					ppi, GetCStringBytes(commentText), 
					out wsq_compressed_byte_array_ptr,
					out output_compressed_byte_array_length);
				
				// An empty result is treated as a failure: the exception is caught below, so the
				// caller gets a dialog, a null array, a zero length and the library's exit code.
				if (output_compressed_byte_array_length == 0)
				{
					throw new ArgumentException("output_compressed_byte_array_length == 0");
				}
				
				// Sized from the length the library reported, for example a 12000-byte result
				// yields a 12000-element array.
				output_compressed_byte_array = new byte[output_compressed_byte_array_length];
				
				Marshal.Copy(wsq_compressed_byte_array_ptr, output_compressed_byte_array, 0, output_compressed_byte_array_length);
				
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "WSQ_encode_stream Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}

			return exit_code;
		}
		
		//-----------------------------------------------------------------------------
		
		public IntPtr pConvertHBITMAPtoGrayScale256(IntPtr Bitmap)
		{
			try
			{
				// No zero-handle check is made here, unlike the save methods; the input handle is
				// passed straight to the library.
				bitmap_ptr = ConvertHBITMAPtoGrayScale256(Bitmap);
			}
			catch(Exception ex)
			{
				// A failure returns zero instead of the handle a previous create or convert call
				// stored.
				bitmap_ptr = IntPtr.Zero;
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "ConvertHBITMAPtoGrayScale256 Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}
			
			return bitmap_ptr;
		}
		
		//-----------------------------------------------------------------------------
		
		public int pSaveHBITMAPtoFileAsGrayScale256BMP(IntPtr Bitmap, string FileName)
		{
			int exit_code = -1;

			// Checks run in order (handle, then null name, then empty name), so the first problem
			// found is the one the caller sees.
			if (Bitmap == IntPtr.Zero)
			{
				throw new ArgumentNullException ("Bitmap should be not null");
			}

			if (FileName == null)
			{
				throw new ArgumentNullException ("FileName should be not null");
			}

			if (FileName.Length == 0)
			{
				throw new ArgumentException("Incorrect file name");
			}
			
			try
			{
				// This call takes no file type argument; the output format is fixed by the library
				// function itself.
				exit_code = SaveHBITMAPtoFileAsGrayScale256BMP(Bitmap, 
					GetCStringBytes(FileName));
			}
			catch(Exception ex)
			{
				message_box_dialog = new Gtk.MessageDialog
					(null, DialogFlags.DestroyWithParent, MessageType.Info, 
					 	ButtonsType.Close, "SaveHBITMAPtoFileAsGrayScale256BMP Exception: " + HttpUtility.HtmlEncode(ex.Message));
				message_box_dialog.Run();
				message_box_dialog.Destroy();
			}

			// -1 if the native call threw, otherwise the library's own code.
			return exit_code;
		}
		
		//-----------------------------------------------------------------------------
	}
}
