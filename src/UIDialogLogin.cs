/*
 * Login dialog that takes a display name and registers it through MultiplayerManager. OnClickOk
 * rejects an empty name, then shrinks the button's first child over 0.3 seconds and calls OnBack
 * when the tween ends. OnBack runs the Act callback, destroys the passed object and starts
 * registration. The continuation queues its follow-up on the main thread: success or a taken
 * username stores USERNAME and logs in, while any other failure clears USERNAME and reports a
 * timeout.
 */
using UnityEngine;
using System;
using Parse;
using UnityEngine.UI;

public class UIDialogLogin : MonoBehaviour {
	public Text message;
	public Text username;
	public InputField inputField;

	bool click;

	void Start(){
		inputField.Select ();
		inputField.ActivateInputField ();
		inputField.characterLimit = Const.PLAYERNAME_CHARACTERS_LIMIT;
	}

	public Action Act { set; get; }
	
	public void OnClickOk(GameObject go){
		// click blocks repeat presses while the animation and registration run; it is reset only
		// on the empty-name path.
		if(click) return;
		click = true;
		if(username.text == string.Empty){
			message.text = "Enter your name...";
			message.color = Color.red;
			click = false;
			return;
		}
		SoundManager.instance.SoundButton();

		Transform tr = go.transform.GetChild (0);
		Go.to (tr, 0.3f, new GoTweenConfig ().scale (0)).setOnCompleteHandler ((complete) => {
			OnBack(go);
		});
	}

	void OnBack(GameObject store){
		if (Act != null) {
			Act ();
		}
		Destroy (store);
		MultiplayerManager.instance.Register(username.text).ContinueWith(t =>{
			if (t.IsFaulted || t.IsCanceled) {
				bool usernameTaken = false;
				if (t.IsFaulted)
				foreach (Exception error in t.Exception.InnerExceptions) {
					ParseException parseError = (ParseException)error;
					MyDebug.LogI(parseError.Message + ":" + parseError.Code);
					if(parseError.Code == ParseException.ErrorCode.UsernameTaken){
						usernameTaken = true;
					}
					// Only the first inner exception is examined.
					break;
				}
				if(usernameTaken){
					MyDebug.LogI("Has Registered!");
					DoOnMainThread.instans.QueueOnMainThread(() => {
						PlayerPrefs.SetString("USERNAME", username.text);
						MultiplayerManager.instance.Login();
					});
					return;
				}
				else{
					MyDebug.LogI("Register failed!");
					DoOnMainThread.instans.QueueOnMainThread(() => {
						PlayerPrefs.SetString("USERNAME", string.Empty);
						Multiplayer.instance.TimedOut();
					});
				}
			}
			else{
				MyDebug.LogI("Register success!");
				DoOnMainThread.instans.QueueOnMainThread(() => {
					PlayerPrefs.SetString("USERNAME", username.text);
					MultiplayerManager.instance.Login();
				});
			}
		});
	}
}
