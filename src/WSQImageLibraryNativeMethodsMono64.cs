/*
 * Wraps the functions of the native 64-bit WSQ image library, loaded from libWSQ_library64.so, for
 * a Gtk application on Mono. Each public method converts managed arguments, such as
 * zero-terminated UTF-8 file names, calls one native import, and copies any native output buffer
 * into a managed array. Native pointers are kept in static fields, so every instance shares them
 * and each call overwrites the previous value. Exceptions inside a call are caught and shown in a
 * modal Gtk error dialog, and the method returns its default result. Argument checks run before
 * the try block, so those exceptions reach the caller.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Gtk;
using System.Web;

namespace wsq_demo
{
	/// <summary>
	/// List of WSQImageLibrary method signatures.
	/// </summary>
    class WSQImageLibraryNativeMethodsMono64
    {
        /// <summary>
        /// The native buffers and handles returned by the library are kept here between the native
        /// call and the copy into managed memory. Being static, they are shared by all instances
        /// and hold only the result of the most recent call.
        /// </summary>
        private static IntPtr wsq_decompressed_byte_array_ptr = IntPtr.Zero;
        private static IntPtr out_comment_text_ptr = IntPtr.Zero;
        private static IntPtr wsq_compressed_byte_array_ptr = IntPtr.Zero;
        private static IntPtr bitmap_ptr = IntPtr.Zero;
        private static IntPtr serial_number_ptr = IntPtr.Zero;
        private static IntPtr imageData_byte_array_ptr = IntPtr.Zero;
        /// <summary>
        /// The dialog is replaced on every caught exception. Each use runs it modally and destroys
        /// it before the method returns.
        /// </summary>
        private static MessageDialog message_box_dialog;

        /// <summary>
        /// All imports use Cdecl and pass file names as UTF-8 byte arrays with a terminating zero,
        /// from GetCStringBytes, rather than as marshalled strings.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GenerateSerialNumber();

        /// <summary>
        /// The unlock code goes in as a zero-terminated byte array. The 64-bit result is passed
        /// back to the caller unchanged by pUnlockWSQLibrary.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern long UnlockWSQLibrary(byte[] unlock_code);

        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterWSQ();

        /// <summary>
        /// Width and height come back as 64-bit values. The pixel data comes back as a native
        /// pointer, which pReadImageFromFile copies at 3 bytes per pixel.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int ReadImageFromFile(byte[] lpszFileName, [MarshalAs(UnmanagedType.I8)] out long width, [MarshalAs(UnmanagedType.I8)] out long height,
            out IntPtr imageData_byte_array);

        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateBMPFromFile(byte[] lpszFileName);

        /// <summary>
        /// File type, width and height are marshalled as 64-bit integers. The managed pixel array
        /// is passed in directly, without a copy through a native pointer.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveImageToFile(byte[] filename, [In][MarshalAs(UnmanagedType.I8)] long filetype, [In][MarshalAs(UnmanagedType.I8)] long image_width,
            [In][MarshalAs(UnmanagedType.I8)] long image_height, [In]byte[] input_image);

        /// <summary>
        /// The bitmap goes in as an opaque handle from one of the bitmap-returning imports below.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveBMPToFile(IntPtr hBitmap, byte[] filename, [MarshalAs(UnmanagedType.I8)] long filetype);

        /// <summary>
        /// The byte length is a separate argument, so the library reads exactly the count it is
        /// given.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateBMPFromWSQByteArray([In]byte[] input_wsq_compressed_byte_array, [In][MarshalAs(UnmanagedType.I8)] long input_wsq_compressed_byte_array_length);

        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveWSQByteArrayToImageFile([In]byte[] input_wsq_compressed_byte_array, [In][MarshalAs(UnmanagedType.I8)] long input_wsq_compressed_byte_array_length,
            byte[] filename, [MarshalAs(UnmanagedType.I8)] long filetype);

        /// <summary>
        /// The flag is a 64-bit integer. pSetShowFilePropertiesDialog widens its int argument to
        /// fit it.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetShowFilePropertiesDialog([MarshalAs(UnmanagedType.I8)] long file_properties_dialog);

        /// <summary>
        /// The decoded pixels and the comment text are both returned as native pointers.
        /// pWSQ_decode_stream reads the pixels as one byte per pixel.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WSQ_decode_stream([In]byte[] input_wsq_compressed_byte_array, [In][MarshalAs(UnmanagedType.I8)] long input_wsq_compressed_byte_array_length,
            out IntPtr output_decompressed_byte_array, [MarshalAs(UnmanagedType.I8)] out long width, [MarshalAs(UnmanagedType.I8)] out long height,
            [MarshalAs(UnmanagedType.I8)] out long ppi, out IntPtr comment_text);

        /// <summary>
        /// Unlike the other sizes in this class, the output length is a 32-bit int. The bitrate is
        /// passed as a double.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WSQ_encode_stream([In]byte[] inputBuffer, [In][MarshalAs(UnmanagedType.I8)] long width, [In][MarshalAs(UnmanagedType.I8)] long height,
            [In][MarshalAs(UnmanagedType.R8)] double bitrate, [In][MarshalAs(UnmanagedType.I8)] long ppi, [In]byte[] commentText, out IntPtr output_compressed_byte_array,
            [MarshalAs(UnmanagedType.I4)] out int output_compressed_byte_array_length);

        /// <summary>
        /// This returns a new bitmap handle, which the wrapper passes back unchanged.
        /// </summary>
        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr ConvertHBITMAPtoGrayScale256(IntPtr hBitmap);

        [DllImport("libWSQ_library64.so", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveHBITMAPtoFileAsGrayScale256BMP(IntPtr hBitmap, byte[] filename);

        /// <summary>
        /// This shared encoder is used only by GetCStringBytes to turn strings into bytes.
        /// </summary>
        private UTF8Encoding utf8 = new UTF8Encoding();

        /// <summary>
        /// The library reads strings as C strings, so the UTF-8 bytes get a terminating zero;
        /// a null string throws ArgumentNullException, as GetBytes does.
        /// </summary>
        private byte[] GetCStringBytes(string s)
        {
            // The extra byte holds the terminator, and new arrays start zeroed. For example, "abc"
            // needs 3 bytes plus 1, giving 4, while "é" needs 2 UTF-8 bytes plus 1, giving 3.
            byte[] bytes = new byte[utf8.GetByteCount(s) + 1];
            // Only the encoded characters are written, so the last byte stays 0.
            utf8.GetBytes(s, 0, s.Length, bytes, 0);
            return bytes;
        }
		
		/// <summary>
		/// This constructor does no setup. The runtime loads the native library on the first call
		/// to any import.
		/// </summary>
		public WSQImageLibraryNativeMethodsMono64()
		{
		}

		#region Public Methods

		/// <summary>
		/// Generates a serial number of the WSQ library for your device.
		/// </summary>
        public IntPtr pGenerateWSQLibrarySerialNumber()
        {
            // If the native call throws, the static field is not reset. The method then returns
            // the handle from an earlier successful call, or IntPtr.Zero if there was none.
            try
            {
                serial_number_ptr = GenerateSerialNumber();
            }
            catch (Exception exc)
            {
                // HtmlEncode escapes characters such as <, > and & in the exception message before
                // it becomes the dialog text. With a null parent, Run blocks until OK is pressed.
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "GenerateWSQLibrarySerialNumber Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return serial_number_ptr;
        }

        public long pUnlockWSQLibrary(string unlock_code_string)
        {
            // The value -1 is returned only when the native call or the string conversion throws.
            // Otherwise the library's own code is returned.
            long ret_code = -1;

            try
            {
                ret_code = UnlockWSQLibrary(GetCStringBytes(unlock_code_string));
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "UnlockWSQLibrary Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }

        public void pRegisterWSQ()
        {
            try
            {
                RegisterWSQ();
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "RegisterWSQ Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }
        }

        public int pReadImageFromFile(string FileName, out long width, out long height, out byte[] imageData_byte_array)
        {
            // These defaults give the out parameters a value when an exception skips the copy: -1,
            // a 1-byte array, and zero width and height.
            int ret_code = -1;
            imageData_byte_array = new Byte[1];
            width = height = 0;

            try
            {
                // The copy below runs after this call whatever ret_code holds. It uses the width
                // and height the library wrote.
                ret_code = ReadImageFromFile(GetCStringBytes(FileName), out width, out height, out imageData_byte_array_ptr);
                // The size is three bytes per pixel, so 640 by 480 gives 921600 bytes. A product
                // beyond the int range wraps in the cast, and a negative length then throws on
                // allocation, which the catch reports.
                int arraylength = (int)(width * height * 3);
                imageData_byte_array = new byte[arraylength];
                Marshal.Copy(imageData_byte_array_ptr, imageData_byte_array, 0, arraylength);
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "ReadImageFromFile Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }
		/// <summary>
		/// Loads a bitmap as an HBITMAP from a disk file.
		/// </summary>
		/// <param name="FileName">This is the BMP file that, if successful, contains the bitmap image that was loaded.</param>
        public IntPtr pCreateBMPFromFile(string FileName)
        {
            // These checks sit outside the try block, so the argument exceptions reach the caller
            // instead of the dialog.
            if (FileName == null)
            {
                throw new ArgumentNullException("FileName should be not null");
            }
            else if (FileName.Length == 0)
            {
                throw new ArgumentException("Incorrect file name");
            }

            try
            {
                bitmap_ptr = CreateBMPFromFile(GetCStringBytes(FileName));
            }
            catch (Exception exc)
            {
                bitmap_ptr = IntPtr.Zero;
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "CreateBMPFromFile Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            // If the native call throws, IntPtr.Zero is returned, not a bitmap from an earlier call.
            return bitmap_ptr;
        }

        /// <summary>
        /// The dimensions and file type pass through unchanged. Only FileName is checked;
        /// input_image goes to the library as given.
        /// </summary>
        public int pSaveImageToFile(string FileName, [In] long FileType, [In]long image_width, [In]long image_height, [In]byte[] input_image)
        {
            int ret_code = -1;

            if (FileName == null)
            {
                throw new ArgumentNullException("FileName should be not null");
            }
            else if (FileName.Length == 0)
            {
                throw new ArgumentException("Incorrect file name");
            }

            try
            {
                // The return code comes straight from the library. The value -1 appears only when
                // an exception is caught.
                ret_code = SaveImageToFile(GetCStringBytes(FileName), FileType, image_width, image_height, input_image);
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "SaveImageToFile Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }

        /// <summary>
        /// The int FileType is widened to the 64-bit parameter of the import.
        /// </summary>
        public int pSaveBMPToFile(IntPtr Bitmap, string FileName, int FileType)
        {
            int ret_code = -1;

            // The handle is checked first, so a zero handle with a null name reports the handle.
            // These exceptions are thrown before the try block.
            if (Bitmap == IntPtr.Zero)
            {
                throw new ArgumentNullException("Bitmap should be not null");
            }
            else if (FileName == null)
            {
                throw new ArgumentNullException("FileName should be not null");
            }
            else if (FileName.Length == 0)
            {
                throw new ArgumentException("Incorrect file name");
            }

            try
            {
                ret_code = SaveBMPToFile(Bitmap, GetCStringBytes(FileName), FileType);
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "SaveBMPToFile Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }

        /// <summary>
        /// The array and length go to the library as given, and the length is not compared with the
        /// array's Length. The returned handle also replaces the shared bitmap_ptr.
        /// </summary>
        public IntPtr pCreateBMPFromWSQByteArray([In]byte[] input_wsq_compressed_byte_array, [In]long input_wsq_compressed_byte_array_length)
        {
            try
            {
                bitmap_ptr = CreateBMPFromWSQByteArray(input_wsq_compressed_byte_array, input_wsq_compressed_byte_array_length);
            }
            catch (Exception exc)
            {
                bitmap_ptr = IntPtr.Zero;
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "CreateBMPFromWSQByteArray Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            // On an exception this returns IntPtr.Zero.
            return bitmap_ptr;
        }
		/// <summary>
		/// Accepts WSQ encoded byte array and decodes and saves it to a image file (.png, .jpg, .bmp),
		/// depending on users choice.
		/// </summary>
        public int pSaveWSQByteArrayToImageFile([In]byte[] input_wsq_compressed_byte_array, [In]long input_wsq_compressed_byte_array_length, string FileName, long FileType)
        {
            // FileType selects the output format in the library. This method only validates
            // FileName before passing everything through.
            int ret_code = -1;

            if (FileName == null)
            {
                throw new ArgumentNullException("FileName should be not null");
            }
            else if (FileName.Length == 0)
            {
                throw new ArgumentException("Incorrect file name");
            }

            try
            {
                // The length argument is passed separately and is not derived from the array.
                ret_code = SaveWSQByteArrayToImageFile(input_wsq_compressed_byte_array, input_wsq_compressed_byte_array_length, GetCStringBytes(FileName), FileType);
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "SaveWSQByteArrayToImageFile Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }
		/// <summary>
		/// Shows/Hides a pop-up message box for informational and error messages.
		/// </summary>
		/// <param name="file_properties_dialog">TRUE or FALSE.</param>
        public void pSetShowFilePropertiesDialog(int file_properties_dialog)
        {
            // The int argument is widened to the 64-bit parameter.
            try
            {
                SetShowFilePropertiesDialog(file_properties_dialog);
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "SetShowFilePropertiesDialog Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }
        }
		/// <summary>
		/// Decodes WSQ (compressed) array.
		/// </summary>
		/// <returns>Returns an integer. If zero, then decoder completed successfully, otherwise
		/// it aborted.</returns>
        public int pWSQ_decode_stream([In]byte[] input_wsq_compressed_byte_array, [In]long input_wsq_compressed_byte_array_length,
            out byte[] output_decompressed_byte_array, out long width, out long height, out long ppi, out string comment_text)
        {
            int ret_code = -1;

            // These defaults are what the caller receives if an exception occurs before
            // assignment: a 1-byte array, zero sizes and an empty comment.
            output_decompressed_byte_array = new Byte[1];
            width = height = ppi = 0;
            comment_text = String.Empty;

            try
            {
                // The native call writes width, height and ppi straight into the caller's out
                // parameters. They stay set even if a later step throws.
                ret_code = WSQ_decode_stream(input_wsq_compressed_byte_array, input_wsq_compressed_byte_array_length, out wsq_decompressed_byte_array_ptr,
                    out width, out height, out ppi, out out_comment_text_ptr);
                // Marshal.PtrToStringAnsi returns null for IntPtr.Zero. In that case comment_text
                // ends up null rather than String.Empty.
                comment_text = Marshal.PtrToStringAnsi(out_comment_text_ptr);
                // Decoded output is one byte per pixel, so a 500 by 500 image gives 250000 bytes.
                long bufferlength = width * height;
                output_decompressed_byte_array = new byte[bufferlength];
                // Marshal.Copy takes an int count, so the long length is cast here.
                Marshal.Copy(wsq_decompressed_byte_array_ptr, output_decompressed_byte_array, 0, (int)bufferlength);
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "WSQ_decode_stream Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }
		/// <summary>
		/// Encodes raw image byte array into WSQ (compressed) byte array.
		/// </summary>
		/// <returns>Returns an integer. If zero, then encoder completed successfully, otherwise
		/// it aborted.</returns>
        public int pWSQ_encode_stream(byte[] inputBuffer, long width, long height, double bitrate, long ppi, string commentText,
            out byte[] output_compressed_byte_array, out int output_compressed_byte_array_length)
        {
            // The value -1 is returned only when an exception comes before the native call assigns
            // ret_code.
            int ret_code = -1;

            // A null output array tells the caller that no compressed data was copied.
            output_compressed_byte_array = null;
            output_compressed_byte_array_length = 0;

            try
            {
                // A null commentText makes GetCStringBytes throw ArgumentNullException before the
                // native call. The catch then shows it in the dialog and -1 is returned.
                ret_code = WSQ_encode_stream(inputBuffer, width, height, bitrate, ppi, GetCStringBytes(commentText), out wsq_compressed_byte_array_ptr,
                    out output_compressed_byte_array_length);

                // A zero length is raised as an exception so the dialog reports it. ret_code
                // already holds the library's value at this point, so that value is still
                // returned, with the output array left null.
                if (output_compressed_byte_array_length == 0)
                    throw new ArgumentException("output_compressed_byte_array_length == 0");

                // The array is sized from the 32-bit length the library wrote, and the copy uses
                // that same count.
                output_compressed_byte_array = new byte[output_compressed_byte_array_length];
                Marshal.Copy(wsq_compressed_byte_array_ptr, output_compressed_byte_array, 0, output_compressed_byte_array_length);
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "WSQ_encode_stream Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }
		/// <summary>
		/// Converts HBITMAP to 256 Gray Scale HBITMAP.
		/// </summary>
		/// <returns>Returns an 256 Gray Scale HBITMAP.</returns>
        public IntPtr pConvertHBITMAPtoGrayScale256(IntPtr Bitmap)
        {
            // The input handle is passed on without a check. The result replaces the shared
            // bitmap_ptr.
            try
            {
                bitmap_ptr = ConvertHBITMAPtoGrayScale256(Bitmap);
            }
            catch (Exception exc)
            {
                bitmap_ptr = IntPtr.Zero;
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "ConvertHBITMAPtoGrayScale256 Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            // On an exception IntPtr.Zero is returned.
            return bitmap_ptr;
        }
		/// <summary>
		/// Saves HBITMAP to a file as 256 Gray Scale BMP.
		/// </summary>
        public int pSaveHBITMAPtoFileAsGrayScale256BMP(IntPtr Bitmap, String FileName)
        {
            // The handle and name checks below match those in pSaveBMPToFile and throw before the
            // native call.
            int ret_code = -1;

            if (Bitmap == IntPtr.Zero)
            {
                throw new ArgumentNullException("Bitmap should be not null");
            }
            else if (FileName == null)
            {
                throw new ArgumentNullException("FileName should be not null");
            }
            else if (FileName.Length == 0)
            {
                throw new ArgumentException("Incorrect file name");
            }

            try
            {
                // The file name is converted to a zero-terminated UTF-8 byte array. The library's
                // result code is returned as is.
                ret_code = SaveHBITMAPtoFileAsGrayScale256BMP(Bitmap, GetCStringBytes(FileName));
            }
            catch (Exception exc)
            {
                message_box_dialog = new MessageDialog(null, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.Ok, "SaveHBITMAPtoFileAsGrayScale256BMP Exception: " + HttpUtility.HtmlEncode(exc.Message));
                message_box_dialog.Run();
                message_box_dialog.Destroy();
            }

            return ret_code;
        }
		#endregion //Public Methods
    }
}
