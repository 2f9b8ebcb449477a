/*
 * Handles Parse push notifications and keeps the Parse installation matched to the device and the
 * signed-in user. Awake subscribes a handler that passes a push to an Android helper for display
 * when allowed, records PUSHTEST as "OK" or "NO", and sets MultiplayerManager's receivedPush flag.
 * Start runs a coroutine that reads the device time zone, waits three seconds and saves it if it
 * changed, then copies the user's userId onto the installation when the two differ.
 */
using UnityEngine;
using System.Collections;
using Parse;
using System.Collections.Generic;
using System;

public class ReceivedNotification : MonoBehaviour {
	private static EventHandler<ParsePushNotificationEventArgs> _notificationReceived;

	void Awake(){
		ParsePush.ParsePushNotificationReceived += (sender, args) =>{
			bool hasNotificationKey = false;

			foreach (var key in args.Payload.Keys)
			{
				// Only the "notify" key counts; any value other than the string "true" leaves the
				// flag false.
				if(key == "notify"){
					string notify = args.Payload[key] as string;
					if(notify == "true"){
						hasNotificationKey = true;
					}
					else
					{
						hasNotificationKey = false;
					}
				}
			}

			// A push is still forwarded without notify=true while APPPAUSE is "ON".
			if (PlayerPrefs.GetString("APPPAUSE") == "ON" || hasNotificationKey) {
					AndroidJavaClass helperClass = new AndroidJavaClass("com.parse.ParsePushUnityHelper");
					AndroidJavaClass classPlayer=new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
					AndroidJavaObject currentActivity=classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					helperClass.CallStatic("handleParsePushNotificationReceived", currentActivity , args.StringPayload);

					PlayerPrefs.SetString("PUSHTEST", "OK");
			}
			else {
				PlayerPrefs.SetString("PUSHTEST", "NO");
			}
			MultiplayerManager.instance.receivedPush = true;

		};     
	}
	void Start(){
		StartCoroutine(InstallationDevice());

		if (ParseUser.CurrentUser != null) {
			string userId = ParseUser.CurrentUser.Get<string>("userId");

			string installationUserId = null;
			
			ParseInstallation installation = ParseInstallation.CurrentInstallation;
			// installationUserId stays null when the key is absent, so a missing key counts as
			// different unless userId is null too.
			installation.TryGetValue("userId", out installationUserId);
			if (userId != installationUserId) {
				installation["userId"] = userId;
				installation.SaveAsync();
			}
		}
	}
//	Kiểm tra múi giờ
	IEnumerator InstallationDevice()
	{
		string timeZone = string.Empty;
		
		AndroidJNI.AttachCurrentThread();
		AndroidJavaClass androidClass = new AndroidJavaClass ("com.android.mysupport.Time");
		timeZone = androidClass.CallStatic<String>("getTimeZoneLocal");

		yield return new WaitForSeconds(3);
		
		ParseInstallation installation = ParseInstallation.CurrentInstallation;
		if (installation.TimeZone == null || !installation.TimeZone.Equals(timeZone)) {
			installation.TimeZone = timeZone;
			installation.SaveAsync();
		}
	}
}
