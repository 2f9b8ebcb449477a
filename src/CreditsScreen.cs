using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the credits upward and resets once the panel has moved past its own height.
/// </summary>
public class CreditsScreen : MonoBehaviour {
	public Text versionText;
	public GameObject credits;
	public bool Pause=false;
	
	public float speed = 1.0f;
	
	public float offset = 100.0f;
	
	void Start() 
	{
		init();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!Pause)
			transform.position += Vector3.up * speed * Time.deltaTime;
	}
	
	void FixedUpdate()
	{
		// After half its height has scrolled, this activates and unpauses the credits object.
		if (transform.position.y  > GetComponent<RectTransform>().rect.height/2 )
		{
			credits.GetComponent<CreditsScreen>().Pause=false;
			credits.SetActive(true);
		}
		
		if (transform.position.y  > GetComponent<RectTransform>().rect.height )
		{
			reset();
		}

	}
	
	// the transform was prev placed in a wrong place (this one was a quick hack to make it work on the new Android res )
	// it should be placed in a position that wouldn't require aditional math distance to check by
	public void init()
	{
		if (Pause)
			gameObject.SetActive(false);
		else 
			gameObject.SetActive(true);
		
		float quickHack = 0;
		float height = GetComponent<RectTransform>().rect.height;
		float parentHeight = transform.parent.GetComponent<RectTransform>().rect.height;
		
		Vector3 pos = transform.position;
		// Parents taller than 2048 have the start position shifted up by the extra height, so a
		// 2400-high parent shifts it by 352.
		if (parentHeight > 2048)
			quickHack = parentHeight -2048;		
		
		// Starts the panel below the parent, half of both heights plus offset under the centre.
		pos.y = -((height+ parentHeight)/2 + offset - quickHack);
		transform.position = pos;
		versionText.text = "Version: " + Version.strVersionNumber + " (" + Version.strBuildNumber + ")";
	}
	
	private void reset()
	{
		float quickHack = 0;
		float height = GetComponent<RectTransform>().rect.height;
		float parentHeight = transform.parent.GetComponent<RectTransform>().rect.height;
		
		Vector3 pos = transform.position;
		if (parentHeight > 2048)
			quickHack = parentHeight -2048;		
		
		pos.y = -((height+ parentHeight)/2 + offset- quickHack);
		transform.position = pos;
		
		
		// Pausing and deactivating stops the scroll until init runs again.
		Pause = true;
		gameObject.SetActive(false);
	}
}
