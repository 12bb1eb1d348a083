/*
 * Lets Unity code pick an image from the Android album through a Java bridge and copy its pixels
 * into a buffer the caller supplies. SelectImage stores the handler in shared static state,
 * creates the receiver GameObject once, and asks Java to load an image, naming that object and
 * PickedPhoto as the callback. When Java replies with JSON, PickedPhoto asks the handler for a big
 * enough buffer, has Java fill it, then calls either OnImageLoaded or OnImageLoadCancelled. A new
 * SelectImage call replaces the stored handler, so only the latest request gets the result.
 */
using System;
using UnityEngine;

public class NativeImagePicker : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Java is given these two names as its callback target, so the receiver object must keep
	/// exactly this name.
	/// </summary>
	private const string GAME_OBJECT_NAME = "PhotoPicker";
	private const string METHOD_NAME = "PickedPhoto";

	#endregion
	
	#region Variables

	private static GameObject nativeImageFromAlbumLoader = null;
	private static ImagePickingHandler currentHandler;

	#endregion
	
	#region Methods

	// Calls into Java to populate the passed in byte array with image data
	private static bool _CollectImageData(byte[] outBuffer)
	{
		bool succeeded = false;
		IntPtr arrayPtr = AndroidJNIHelper.ConvertToJNIArray( outBuffer );
		jvalue[] jValues = new jvalue[1];
		jValues[0].l = arrayPtr;
		using (AndroidJavaClass nativeImagePickerClass = new AndroidJavaClass("com.draletra.blocks.nativebridge.ImagePicker"))
		{
			IntPtr classIntPtr = nativeImagePickerClass.GetRawClass();
			IntPtr methodID = AndroidJNIHelper.GetMethodID(classIntPtr, "CollectImageData", "([B)Z", true);
			succeeded = AndroidJNI.CallStaticBooleanMethod(classIntPtr, methodID, jValues);
			// The JNI array is a separate copy, so Java's writes are read back here and copied
			// into outBuffer; skipping this leaves the caller's buffer unchanged.
			byte[] tmpArray = AndroidJNI.FromByteArray(arrayPtr);
			Buffer.BlockCopy(tmpArray, 0, outBuffer, 0, tmpArray.Length);
		}
		AndroidJNI.DeleteLocalRef(arrayPtr);
		return succeeded;
	}

	private static bool _LoadImageFromAlbum(string callbackGameObjectName, string callbackMethodName)
	{
		bool invokeSucceeded = false;
		AndroidJavaClass nativeImagePickerClass = new AndroidJavaClass("com.draletra.blocks.nativebridge.ImagePicker");
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayerClass?.GetStatic<AndroidJavaObject>("currentActivity");

		if ((null != nativeImagePickerClass) && (null != currentActivity))
		{
			invokeSucceeded = nativeImagePickerClass.CallStatic<bool>("LoadImageFromAlbum", currentActivity, callbackGameObjectName, callbackMethodName);
		}
		currentActivity?.Dispose();
		unityPlayerClass.Dispose();
		nativeImagePickerClass.Dispose();
		return invokeSucceeded;
	}
	
	public void PickedPhoto(string imageInfoJSON)
	{
		bool imageLoaded = false;

		if (currentHandler != null)
		{
			PhotoPickerPickedData pickedData = JsonUtility.FromJson<PhotoPickerPickedData>(imageInfoJSON);
			
			// Unparseable JSON or a size of zero or less falls through to the cancel callback.
			if ((null != pickedData) && (pickedData.size > 0))
			{
				// load native image
				byte[] rgbaData = null;
				currentHandler.GetBufferForImage(ref rgbaData, pickedData.size);
				// A larger buffer is accepted, e.g. 4096 bytes for a 4000-byte image.
				if ((null != rgbaData) && (rgbaData.Length >= pickedData.size))
				{
					// There is a byte buffer that can fit this image
					if (_CollectImageData(rgbaData))
					{
						imageLoaded = true;
					}

					// Load texture
					if (imageLoaded)
					{
						currentHandler.OnImageLoaded(pickedData.width, pickedData.height);
					}
				}
			}

			if (!imageLoaded)
			{
				currentHandler.OnImageLoadCancelled();
			}
		}
	}
	
	public static bool SelectImage(ImagePickingHandler onImageLoadedCallback)
	{
		bool success = false;

		// The receiver is made once and reused on later calls.
		if (nativeImageFromAlbumLoader == null)
		{
			nativeImageFromAlbumLoader = new GameObject(GAME_OBJECT_NAME, typeof(NativeImagePicker));
		}

		currentHandler = onImageLoadedCallback;
		success = _LoadImageFromAlbum(GAME_OBJECT_NAME, METHOD_NAME);
		return success;
	}



	#endregion

	#region Serialized Types

	[Serializable]
	public class PhotoPickerPickedData
	{
		public int width;
		public int height;
		public int size;
	}

	public interface ImagePickingHandler
	{
		/// <summary>
		/// The handler may allocate a new array or hand back one it reuses.
		/// </summary>
		void GetBufferForImage(ref byte[] buffer,
								int requiredBufferSize);

		void OnImageLoaded(int width,
							int height);
			
		void OnImageLoadCancelled();
	}

	#endregion
}
