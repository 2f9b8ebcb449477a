/*
 * Plays the game's music and sound effects through three AudioSources: efxSource for effects that
 * replace each other, efxSourceTmp for overlapping one-shots, and musicSource for background
 * music. A duplicate instance destroys itself, so the first one stays reachable through instance.
 * Sound and music settings from PlayerPrefs are applied as volumes, so muted sources keep playing
 * silently.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance = null;
	public AudioSource efxSource;
	public AudioSource efxSourceTmp;
	public AudioSource musicSource;

	public float volum = 2f;
	public float lowPitchRange = 0.95f;
	public float highPitchRange = 1.05f;

	// Sound for Level complete
	public AudioClip flower_finish;
	public AudioClip river_finish;
	public AudioClip road_finish;
	public AudioClip train_finish;
	public AudioClip tree_finish;

	public AudioClip level_complete;
	public AudioClip button;
	public AudioClip star_2;
	public AudioClip star_3;
	public AudioClip matrix_chosen;
	public AudioClip wheel_spin;
	public AudioClip game_win;
	public AudioClip game_lose;
	public AudioClip matrix_win;
	public AudioClip matrix_lose;
	public AudioClip citylines_bgm_multiplayer;
	public AudioClip bgm_Pisa;
	public AudioClip bgm_DaNang;
	public AudioClip bgm_Hanoi;
	public AudioClip bgm_MenuVsSaigon;
	public AudioClip bgm_NewYork;
	public AudioClip bgm_Rio;
	public AudioClip bgm_Sydney;
	public AudioClip bgm_Tokyo;
	public AudioClip bgm_London;
	public AudioClip bgm_Paris;
	public AudioClip bgm_xmas;
	public AudioClip bgm_Kid;
	public AudioClip bgm_Amsterdam;
	public AudioClip bgm_Moscow;
    public AudioClip land_appear;
    public AudioClip share_audio;

	void Awake ()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			GameObject.Destroy (gameObject);
		}
	}

	void Start ()
	{
		// A missing key counts as ON, so sound and music start enabled on first launch.
		if (PlayerPrefs.GetString ("SOUND", "ON") == "ON") { // load save sound
			this.SoundEffectOn ();
		} else {
			this.SoundEffectOff ();
		}
		if (PlayerPrefs.GetString ("MUSIC", "ON") == "ON") { // load save sound background
			this.SoundBackGroundOn ();
		} else {
			this.SoundBackGroundOff ();
		}
		// Starts the menu track; since muting sets volume to 0, it plays even when music is off.
		this.PlayBGMusic (bgm_MenuVsSaigon);
	}

	public void PlaySingle (AudioClip clip)
	{
		// Swapping the clip on the shared source stops whatever effect it was playing, unlike the
		// PlayOneShot methods.
		efxSource.clip = clip;
		efxSource.Play ();
	}

	public void PlayBGMusic (AudioClip clip)
	{
		// Returning early keeps a track that is already assigned from restarting at the beginning.
		if (musicSource.clip == clip) { // music đang chạy == music muốn chạy thì thu bỏ luôn
			return;
		}
		musicSource.clip = clip;
		musicSource.Play ();
	}

	public void soundBackGroundPlay ()
	{
		if (!musicSource.isPlaying) {
			musicSource.Play ();
		}
		
	}

	public void soundBackGroundStop ()
	{
		if (musicSource.isPlaying) {
			musicSource.Stop ();
		}
		
	}

	public void SoundEffectOn ()
	{
		// Both effect sources change together, so button one-shots follow the same setting.
		efxSource.volume = 1;
		efxSourceTmp.volume = 1;
	}

	public void SoundEffectOff ()
	{
		efxSource.volume = 0;
		efxSourceTmp.volume = 0;
	}

	public void SoundBackGroundOn ()
	{
		musicSource.volume = 1;
	}

	public void SoundBackGroundOff ()
	{
		musicSource.volume = 0;
	}

	public void SoundBackGroundPause ()
	{
		musicSource.Pause ();
	}

	public void SoundBackGroundResume ()
	{
		musicSource.UnPause ();
	}

	public void soundFinishLine (int index)
	{
		// Maps a terrain constant to its finish clip; desert, rock, wood and both wall types share
		// land_appear, and an unknown index plays nothing.
		switch (index) {
		case Const.TERRAIN_STREET:
			this.PlaySingle (road_finish);
			break;
		case Const.TERRAIN_RAILWAY:
			this.PlaySingle (train_finish);
			break;
		case Const.TERRAIN_FLOWER:
			this.PlaySingle (flower_finish);
			break;
		case Const.TERRAIN_DESERT:
		case Const.TERRAIN_ROCK:
		case Const.TERRAIN_WOOD:
		case Const.TERRAIN_WALL1:
		case Const.TERRAIN_WALL2:
			this.PlaySingle (land_appear);
			break;
		case Const.TERRAIN_WATER:
			this.PlaySingle (river_finish);
			break;
		case Const.TERRAIN_TREE:
			this.PlaySingle (tree_finish);
			break;
		default :
			break;
		}
	}

	public void soundLoadStar (int starIndex)
	{
		// Plays only stars the player earned: with star 2, index 2 plays star_2 and index 3
		// returns early; index 1 or below matches no clip.
		if (GameManager.instance.star < starIndex) {
			return;
		}
		if (starIndex == 2) { // count star and play sound
			this.PlaySingle (star_2);
		} else if (starIndex == 3) {
			this.PlaySingle (star_3);
		}
	}

	public void soundLand_appear(){
		this.PlaySingle (land_appear);
	}

	public void loadAllSound ()
	{
		this.PlaySingle (level_complete);
	}

	public void SoundButton ()
	{
		// PlayOneShot on the second source lets button clicks overlap an effect on efxSource
		// without cutting it off.
		efxSourceTmp.PlayOneShot (this.button);
	}
	
	public void SoundWheelSpine ()
	{
		efxSource.PlayOneShot (this.wheel_spin);
	}

	public void SoundMatrixChoose ()
	{
		this.PlaySingle (matrix_chosen);
	}

    public void SoundShareButton(){
        this.PlaySingle(share_audio);
    }

	public void loadSoundOneshot (AudioClip aud)
	{
		this.efxSourceTmp.PlayOneShot (aud);
	}
    
}
