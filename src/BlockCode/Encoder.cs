/*
 * Turns bytes into a block code image through the native plugin. Callers size the encoded data,
 * encode it into pixels, work out image dimensions, and then format those pixels into the final
 * image, which is flipped vertically. The static dimensions are shared state: Decoder reads
 * BlockCodeWidth and BlockCodeHeight when decoding.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace BlockCode
{
    public class Encoder {

        /// <summary>
        /// Pixels per block side, passed to native code as pixel_size and ppe.
        /// </summary>
        public static uint				BlockSize				= 6;
        public static int				BlockCodeImageWidth		= 534;  // Encoder base image dimensions.
        public static int				BlockCodeImageHeight	= 168;
        public static int				BlockCodeWidth			= 88;
        public static int				BlockCodeHeight			= 27;
        
        [DllImport (Plugin.Name)]
        private static extern uint bcCalculateEncodedDataSize (uint source_size);

        [DllImport (Plugin.Name)]
        private static extern void bcEncodeData (System.IntPtr source, uint source_size, System.IntPtr out_pixels);

        [DllImport (Plugin.Name)]
        private static extern bool bcCalculateImageDimensions(uint encoded_size, ref uint width, ref uint height, uint pixel_size, int desired_width, int desired_height);

        [DllImport (Plugin.Name)]
        private static extern void bcFormatPixels (System.IntPtr in_pix, uint in_len, uint width, uint height, uint ppe, System.IntPtr pixs);

		public static int GetTotalBlockDataSize()
		{
			// Grid capacity minus three cells: (168 / 6 - 2) * (534 / 6 - 1) - 3 = 26 * 88 - 3 =
			// 2285 blocks.
			return (BlockCodeImageHeight / (int)BlockSize - 2) * (BlockCodeImageWidth / (int)BlockSize - 1) - 3;
		}

		public static Vector2i GetBlockCodeSize()
		{
			// Same grid as GetTotalBlockDataSize without the three-cell deduction: (534 / 6 - 1,
			// 168 / 6 - 2) gives (88, 26).
			return new Vector2i(BlockCodeImageWidth / (int)BlockSize - 1, BlockCodeImageHeight / (int)BlockSize - 2);
		}

		public static int CalculatedEncodedDataSize(int source_data_size)
        {
            uint ret = bcCalculateEncodedDataSize ((uint)source_data_size);
            return (int)ret;
        }

        /// <summary>
        /// Native code writes the encoded pixels into encodedDataBuffer, so that array must be
        /// large enough for the output; both arrays stay pinned only for the duration of the call.
        /// </summary>
        public static void Encode(byte[] source, Color32[] encodedDataBuffer)
        {
            GCHandle handleEncodedData = GCHandle.Alloc(encodedDataBuffer, GCHandleType.Pinned);
            GCHandle handleSrc = GCHandle.Alloc(source, GCHandleType.Pinned);
            bcEncodeData(handleSrc.AddrOfPinnedObject(), (uint)source.Length, handleEncodedData.AddrOfPinnedObject());
            handleEncodedData.Free();
            handleSrc.Free();
		}

		/// <summary>
		/// Passing -1 leaves each desired dimension to native code. width and height are copied out
		/// even when native code reports the result as invalid.
		/// </summary>
		public static bool CalculateRequiredImageSize(int encodedDataSize, out int width, out int height, int desiredWidth = -1, int desiredHeight = -1)
        {
			uint imageWidth = 0;
			uint imageHeight = 0;
			bool isValid = bcCalculateImageDimensions((uint)encodedDataSize, ref imageWidth, ref imageHeight, BlockSize, desiredWidth, desiredHeight);
			width = (int)imageWidth;
			height = (int)imageHeight;
            return isValid;
        }

		/// <summary>
		/// Swaps row y with row height - 1 - y until the two meet, turning the image upside down;
		/// with height 3, rows 0 and 2 swap and row 1 stays.
		/// </summary>
		static void InPlaceFlipImage(Color32[] imageData, int width, int height)
		{
			for (int y1 = 0, y2 = height - 1; y1 < y2; ++y1, --y2)
			{
				var beginOffset = y1 * width;
				var endOffset = y2 * width;
				for (int x = 0; x < width; ++x)
				{
					var temp = imageData[endOffset + x];
					imageData[endOffset + x] = imageData[beginOffset + x];
					imageData[beginOffset + x] = temp;
				}
			}
		}

        public static void CreateImageData(Color32[] encodedData, Color32[] imageData, int width, int height)
        {
            GCHandle handleSrc = GCHandle.Alloc(encodedData, GCHandleType.Pinned);
            GCHandle handleDest = GCHandle.Alloc(imageData, GCHandleType.Pinned);
            bcFormatPixels(handleSrc.AddrOfPinnedObject(), (uint)encodedData.Length, (uint)width, (uint)height, BlockSize, handleDest.AddrOfPinnedObject());
			handleSrc.Free();
			handleDest.Free();
			// The flip runs in managed code after the handles are freed, so the pixels native code
			// formatted end up with their rows in reverse order.
			InPlaceFlipImage(imageData, width, height);
		}
	}
}
