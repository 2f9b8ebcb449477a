/*
 * Resets the app badge number on Android through a static call on a Java helper class.
 */
using UnityEngine;

public class AndroidBadger {
	void Start () {
	}
	
	void Update () {
	}

	public static void ResetBadgeNumber(){
		using(AndroidJavaClass pluginClass = new AndroidJavaClass("com.parse.ParsePushUnityHelper")) {
			if(pluginClass != null) {
				pluginClass.CallStatic("ResetBadgeNumber");
			}
		}
	}
}
