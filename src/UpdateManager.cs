/*
 * Checks for a newer build when the scene starts. It fetches the remote Parse config and compares
 * a required build number against the local one. The update dialog is created only when the local
 * build is lower. Every config key has the platform prefix "Android_". The forced-update flag from
 * the config is handed on to UpdateDialog.ShowDialog.
 */
using System;
using UnityEngine;
using System.Net.NetworkInformation;
using Parse;

public class UpdateManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		MyDebug.LogI("Check for update");
		ParseConfig.GetAsync().ContinueWith (t => {

			ParseConfig config;

			if (t.IsFaulted) {
				// If fetching fails, the config already cached on the device is used, so the check
				// still runs when offline.
				config = ParseConfig.CurrentConfig;
				MyDebug.LogI("Loading local config");
			} else {
				config = t.Result;
			}

			MyDebug.LogI("Finished loading config");
			
			// The build number is stored as a string and parsed to an int, so the comparison is
			// numeric.
			int current_buildnumber = Int32.Parse(Version.strBuildNumber);
			
			MyDebug.LogI("current_buildnumber:" + current_buildnumber);
			
			String platform = "Android_";
			
			var update_force = config.Get<Boolean>(platform + "update_force");
			var update_buildnumber = config.Get<int>(platform + "update_buildnumber");
			var update_message = config.Get<String>(platform + "update_message");
			var update_buttoncancel = config.Get<String>(platform + "update_buttoncancel");
			var update_buttonok = config.Get<String>(platform + "update_buttonok");
			var update_title = config.Get<String>(platform + "update_title");
			
			if(current_buildnumber < update_buildnumber){
				
				// Update
				
				DoOnMainThread.instans.QueueOnMainThread ( () => {

					GameObject updateDialog =  (GameObject) Instantiate(Resources.Load("dialog/UIDialogUpdate"));
                
					updateDialog.transform.SetParent(this.transform,false);
					UpdateDialog updateController = updateDialog.GetComponent<UpdateDialog>();
                
					updateController.ShowDialog(update_title, update_message, update_buttonok, update_buttoncancel, update_force);
				});
			}
		});
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}

public static class Version
{
	
	public static String strVersionNumber = "2.2";
	
	public static String strBuildNumber = "16060304";
}
