/*
 * Grabs a centred rectangle of the current frame into a texture, shows it as a sprite preview that
 * tweens toward the share button, writes it as a PNG under the persistent data path, and, outside
 * the editor, shares it with a caption through an Android send intent. shareImage starts the
 * ShareScreenshot coroutine only while isProcessing is false, and the coroutine clears that flag
 * as its last step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ShareImage : MonoBehaviour {
	public Pack pack;
	public GameObject screen;
	public GameObject picture;
	public GameObject picture_tmp;
	public Transform buttonShare;
	/// <summary>
	/// Set true at the start of the coroutine and false at its end, so repeated taps during a
	/// capture start nothing.
	/// </summary>
	bool isProcessing = false;
	string content;
	string subject = "Check out this cool game!";
	public void shareImage(){
		if(!isProcessing){
			SoundManager.instance.SoundShareButton();
			picture_tmp.SetActive(true);
			AnalyticsManager.instance.Share();
			StartCoroutine(ShareScreenshot());
		}
	}
	IEnumerator	ShareScreenshot(){
		content = "I've just built my beautiful " + GameManager.instance.packName + " city in http://www.game-site.example";
		isProcessing = true;
		float ratioScreen = (float)Screen.width/(float)Screen.height;
		float scale = 1f;
		// Screens wider than 0.7 width-to-height use Const.IPAD_BOARD_SCALE; narrower screens keep
		// scale 1.
		if(ratioScreen > 0.7f){
			scale = Const.IPAD_BOARD_SCALE;
		}
		// Sizes come from a 1536-wide reference layout. Example: 1080x1920 gives scale 1, scaleX
		// 0.703125, so a 1037x1100 capture at x 21, y 451.
		float scaleX = Screen.width*scale/1536f;
		int captureW = (int)(1475 * scaleX);
		int captureH = (int)(1565 * scaleX);
		int captureX = (int)(Screen.width/2f - captureW / 2f);
		int captureY = (int)(Screen.height / 2f - (1445 * scaleX)/2f);
		Texture2D screenTexture = new Texture2D(captureW, captureH, TextureFormat.RGB24, true);
		Rect rec = new Rect(captureX, captureY, captureW, captureH);
		Time.timeScale = 0f;
		// ReadPixels must run after the frame has rendered, so the read waits for end of frame.
		yield return new WaitForEndOfFrame();
		Time.timeScale = 1.0f;
		screenTexture.ReadPixels(rec, 0, 0);
		screenTexture.Apply();
		Sprite sp = Sprite.Create(screenTexture, new Rect(0, 0, captureW, captureH), new Vector2(0.5f, 0.5f),scaleX);
		yield return new WaitForSeconds(0.7f);
		screen.SetActive(true);
		picture.GetComponent<SpriteRenderer>().sprite = sp;
		picture.SetActive(true);
		picture.transform.localPosition = new Vector2(0,53);
		picture_tmp.SetActive(false );
		// The completion handler frees the sprite and texture after the 0.4 s delay plus 0.5 s
		// tween, while the PNG encoding below runs immediately in the same frame.
		Go.to(picture.transform,0.5f,new GoTweenConfig().position(buttonShare.position).scale(0.05f).setDelay(0.4f)).setOnCompleteHandler((c)=>{
			screen.SetActive(false);
			picture.transform.localScale = new Vector2(1,1);
			picture.SetActive(false);
			Destroy(sp);
			Destroy(screenTexture);
		});
		byte[] dataToSave = screenTexture.EncodeToPNG();
		string destination = Path.Combine(Application.persistentDataPath,  "citylines-screenshot.png");
		Debug.Log(destination);
		System.IO.File.WriteAllBytes(destination, dataToSave);
		yield return new WaitForSeconds(1f);
		// In the editor the PNG is still saved, but no intent is sent.
		if (!Application.isEditor){
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse","file://" +destination);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"),  uriObject);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"),  content);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"),   subject);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"),   subject);
			intentObject.Call<AndroidJavaObject>("setType", "image/png");
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity",intentObject);
		}
		isProcessing =false;
	}
}
