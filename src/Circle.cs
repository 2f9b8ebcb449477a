/*
 * A colored circle sprite that remembers its base scale so that later animations can pulse around
 * it. loadanimation tweens the circle to a target scale and, when asked, ends by choosing the game
 * state: a first-time tutorial or normal running. LoadanimationCompleLine then grows the circle by
 * a quarter and shrinks it back to that stored scale.
 */
using UnityEngine;
using Spine.Unity;


public class Circle : MonoBehaviour
{
	public int species;
	public Color color;
	public bool active;
	private float Cscale = 1;
	public void setColor(Color color)
	{
		this.color = color;
		GetComponent<SpriteRenderer>().color = color;
	}
	public void setScale(float scl)
	{
		transform.localScale = new Vector2(scl, scl);
		Cscale = scl;
	}

	/// <summary>
	/// Cscale is stored before the tween so that a later LoadanimationCompleLine pulses around this
	/// target; only the onfinish branch attaches the state-choosing handler.
	/// </summary>
	public void loadanimation(float delay, float scale, bool onfinish)
	{
		Cscale = scale;
		if(onfinish){
			Go.to( transform, 0.3f, new GoTweenConfig()
						.scale(scale,false)
						.setDelay(delay)
					).setOnCompleteHandler((c) => {
                       onfinishLoadCircle();
				    });
		}else{
			Go.to( transform, 0.3f, new GoTweenConfig()
						.scale(scale,false)
						.setDelay(delay)
					);
		}
		
	}

	/// <summary>
	/// With Cscale 0.8 the circle grows to 1.0 over TIME_LOAD_CIRCLE_FNL, then after a 0.2 s delay
	/// returns to 0.8 over the same time.
	/// </summary>
	public void LoadanimationCompleLine ()
	{
		Go.to( transform, Const.TIME_LOAD_CIRCLE_FNL, new GoTweenConfig()
						.scale(Cscale*1.25f,false)
					).setOnCompleteHandler((c) => {
                       Go.to( transform, Const.TIME_LOAD_CIRCLE_FNL, new GoTweenConfig()
						.scale(Cscale, false)
						.setDelay(0.2f)
					);
				    });
		
	}

	/// <summary>
	/// Levels without bridges show the plain tutorial once. Levels with bridges show the bridge
	/// tutorial once, which also sets TUTORIAL so that the plain one is skipped later.
	/// </summary>
	void onfinishLoadCircle(){
		if(PlayerPrefs.GetInt("TUTORIAL", 0) == 0 && !GameManager.instance.levelHasBridges){
			GameManager.instance.stateType = StateType.TUTORIAL;
            PlayerPrefs.SetInt("TUTORIAL", 1);
            PlayerPrefs.Save();
		}else if(PlayerPrefs.GetInt("TUTORIAL_BRIDGE", 0) == 0 && GameManager.instance.levelHasBridges){
			GameManager.instance.stateType = StateType.TUTORIAL;
            PlayerPrefs.SetInt("TUTORIAL_BRIDGE", 1);
            PlayerPrefs.SetInt("TUTORIAL", 1);
            PlayerPrefs.Save();
		}else {
			GameManager.instance.stateType = StateType.RUNNING;
		}
		// In multiplayer the timer starts whichever state was chosen above.
		if(GameManager.instance.playMode == PlayMode.MULTIPLAY){
			UIGameManager.instance.startTimer = true;
		}
	}
}
