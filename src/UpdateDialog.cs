using UnityEngine;
using UnityEngine.UI;

public class UpdateDialog : MonoBehaviour
{
	public Text title, message;
	
	public GameObject buttonUpdate, buttonCancel;
	
	public Text btnUpdateText, btnCancelText;
	
	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void ShowDialog(string title, string message, string button_ok_text, string button_cancel_text, bool isForceUpdate){
		
		this.title.text = title;
		this.message.text = message;
		
		btnUpdateText.text = button_ok_text;
		btnCancelText.text = button_cancel_text;
		
		// A forced update hides Cancel, and the store button leaves the dialog up, so there is no way past it.
		if (isForceUpdate) {
			buttonCancel.SetActive (false);

			var buttonUpdateRect = buttonUpdate.GetComponent<RectTransform>();
			
			// Moving the anchors and pivot to bottom-centre and zeroing x centres the lone Update
			// button while keeping its height.
			buttonUpdateRect.anchorMin = new Vector2(0.5f, 0f);
			buttonUpdateRect.anchorMax = new Vector2(0.5f, 0f);
			buttonUpdateRect.pivot = new Vector2(0.5f, 0f);
			buttonUpdateRect.anchoredPosition = new Vector2(0, buttonUpdateRect.anchoredPosition.y);
		}
	} 
	
	public void OnUpdateClick(){
		SoundManager.instance.SoundButton ();
		Application.OpenURL("market://details?id=com.tornelin.citylines2");
		if (buttonCancel.activeSelf)
			Destroy (gameObject);
	}
	
	public void OnCancelClick(){
		SoundManager.instance.SoundButton ();
		Destroy (gameObject);
	}
}
