/*
 * Each method calls a static int-returning Java method on an Android bridge class, disposes the
 * class handle, logs the result and returns it to the caller.
 */
using UnityEngine;

public class AndroidBridge
{
	public static int TrackPlaySession()
	{
		AndroidJavaClass java_class = new AndroidJavaClass("com.sylanor.androidbridge.Bridge");
		int result = java_class.CallStatic<int>("TrackPlaySession", new object[0]);
		// Disposing right after the call releases the Java class reference, since a new one is
		// created on every call.
		java_class.Dispose();
		Debug.Log("TrackPlaySession : " + result);
		return result;
	}

	public static int StopTrackPlaySession()
	{
		AndroidJavaClass java_class = new AndroidJavaClass("com.sylanor.androidbridge.Bridge");
		int result = java_class.CallStatic<int>("StopTrackPlaySession", new object[0]);
		java_class.Dispose();
		Debug.Log("StopTrackPlaySession : " + result);
		return result;
	}
}
