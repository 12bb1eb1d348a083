/*
 * Saves PNG bytes to the device album on Android by calling a static Java method through JNI, and
 * returns that method's boolean result.
 */
using UnityEngine;
using System;

public static class NativeUtils {
	
	public static bool SavePngToAlbum (byte[] pngData)
	{
		bool saveSuccessful = false;

		IntPtr bytePointer = AndroidJNIHelper.ConvertToJNIArray(pngData);
		jvalue[] parameters = new jvalue[1];
		parameters[0].l = bytePointer;

		using (var NativeBridge = new AndroidJavaClass("com.draletra.blocks.nativebridge.NativeBridge")) {
			IntPtr sender = NativeBridge.GetRawClass();
			// The JNI signature ([B)Z takes a byte array and returns a boolean; the final true
			// marks the method as static.
			IntPtr toastMethodID = AndroidJNIHelper.GetMethodID(sender, "SavePngToAlbum", "([B)Z", true);
			
			saveSuccessful = AndroidJNI.CallStaticBooleanMethod(sender, toastMethodID, parameters);
		}
		// The local reference to the Java array built from pngData is released after the call,
		// whichever result it returned.
		AndroidJNI.DeleteLocalRef(bytePointer);

		return saveSuccessful;
	}

}
