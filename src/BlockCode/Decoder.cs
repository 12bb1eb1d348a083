/*
 * Decodes a block code from image file bytes through the native plugin into a caller-supplied
 * buffer, using the grid size held in Encoder, and returns the decoded byte count.
 */
using System.Runtime.InteropServices;

namespace BlockCode
{
    public class Decoder
    {
		[DllImport (Plugin.Name)]
        private static extern uint bcProcessImageFile (System.IntPtr image_file_data, uint image_file_data_size, System.IntPtr out_data,
													   uint out_data_size, int code_width, int code_height);
		public static int DecodeImage(byte[] image_file_data, byte[] out_data)
        {
            // Both arrays are pinned so the garbage collector cannot move them while native code
            // holds their addresses; each handle is freed after the call.
            GCHandle handleFile = GCHandle.Alloc(image_file_data, GCHandleType.Pinned);
            GCHandle handleOut = GCHandle.Alloc(out_data, GCHandleType.Pinned);
            int decodedCount = (int)bcProcessImageFile(handleFile.AddrOfPinnedObject(), (uint)image_file_data.Length, handleOut.AddrOfPinnedObject(),
													   (uint)out_data.Length, Encoder.BlockCodeWidth, Encoder.BlockCodeHeight);
            // Caps the count reported by native code at the buffer length, so callers never index
            // past out_data.
            decodedCount = System.Math.Min(decodedCount, out_data.Length);
			handleFile.Free();
            handleOut.Free();
            return decodedCount;
        }
    }
}
