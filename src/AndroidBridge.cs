using UnityEngine;

public class AndroidBridge
{
	public static int TrackPlaySession()
	{
		AndroidJavaClass java_class = new AndroidJavaClass("com.sylanor.androidbridge.Bridge");
		int num = java_class.CallStatic<int>("TrackPlaySession", new object[0]);
		java_class.Dispose();
		Debug.Log("TrackPlaySession : " + num);
		return num;
	}

	public static int StopTrackPlaySession()
	{
		AndroidJavaClass java_class = new AndroidJavaClass("com.sylanor.androidbridge.Bridge");
		int num = java_class.CallStatic<int>("StopTrackPlaySession", new object[0]);
		java_class.Dispose();
		Debug.Log("StopTrackPlaySession : " + num);
		return num;
	}
}
