/*
 * Owns the in-game HUD and the pause, complete and failed panels, and carries progress between
 * scenes through PlayerPrefs. Behaviour depends on the loaded scene index: scoped levels (2, 3, 5,
 * 7, 8, 10, 11) drive gun zoom from the slider and refresh the ammo text each frame, while levels
 * 1, 4, 6 and 9 freeze timeScale when a panel opens. Level 11 is split into parts tracked by the
 * CurrentLvl11 and MaxLvl11 keys. Finishing a level raises the unlock counters that MainMenu
 * reads, and LoadNextLevel picks the next scene or part.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {

	public GameObject BasicInput;
	public GameObject SnowMobileUI;
	public GameObject OnFootUI;
	public GameObject DriveMobUI;
	public GameObject ScopeZoomSlider;
	public GameObject ScopeTexture;
	public GameObject FireButton;
	public GameObject FPSInput;
	public GameObject InGameUI;
	public GameObject PauseUI;
	public GameObject LevelCompleteP;
	public GameObject LevelFailedP;
	/// <summary>
	/// Static, so it outlives scene loads; Start resets it to false for each new scene.
	/// </summary>
	public static bool isPause;
	public GameObject AmmoText;
	public GameObject Gun;
	public GameObject EnemyAlertedText;
	public GameObject HealthBar;
	public int currentLvl11Part;
	public int MaxLvl11Part;
	/// <summary>
	/// Indexed by part number minus one.
	/// </summary>
	public GameObject[] Level11Parts;

	// Use this for initialization
	void Start () {
		GssAdSdk.TenlogixAds.logScreen (Application.loadedLevelName);

		isPause = false;
		Time.timeScale = 1;


		if (Application.loadedLevel == 11) {
			MaxLvl11Part = PlayerPrefs.GetInt ("MaxLvl11", 1);
			currentLvl11Part = PlayerPrefs.GetInt ("CurrentLvl11", 1);
			Debug.Log ("Max Levels Unlocked" + MaxLvl11Part);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.loadedLevel == 2 || Application.loadedLevel == 3 || Application.loadedLevel == 5 || Application.loadedLevel == 7 || Application.loadedLevel == 8 || Application.loadedLevel == 10 || Application.loadedLevel == 11) {
			// The slider value is cast to int, which truncates: 2.7 becomes zoom 2.
			FPSInput.GetComponent<FPSInputController> ().gunHanddle.ZoomAdjust ((int)ScopeZoomSlider.GetComponent<Slider> ().value);
			// Shows rounds loaded over clip size, for example "5/10".
			this.AmmoText.GetComponent<Text>().text = this.Gun.GetComponent<Gun> ().AmmoIn + "/" + this.Gun.GetComponent<Gun> ().Clip;
		}		
	}


	public void ActivateLvl11Part(){
		// Part 1 activates element 0; currentLvl11Part must lie between 1 and the array length.
		Level11Parts [currentLvl11Part-1].SetActive (true);
	}

	public void ScopeToggle()
	{
		FPSInput.GetComponent<FPSInputController> ().gunHanddle.Zoom ();
		// The slider is shown or hidden together with the gun's zoom toggle, so both stay in step.
		if (ScopeZoomSlider.activeSelf == false) 
		{
			ScopeZoomSlider.SetActive (true);
		} else {
			ScopeZoomSlider.SetActive (false);
		}
	}

	public void Fire()
	{
		FPSInput.GetComponent<FPSInputController> ().gunHanddle.Shoot ();
	}

	public void ShowLevelComplete()
	{
		if ((Application.loadedLevel == 2 || Application.loadedLevel == 3 || Application.loadedLevel == 5 || Application.loadedLevel == 7 || Application.loadedLevel == 8 || Application.loadedLevel == 10 || Application.loadedLevel == 11) && ScopeZoomSlider.activeSelf) {
			// Only when scoped in: ScopeToggle flips both the gun zoom and the slider visibility.
			ScopeToggle ();
		}
		InGameUI.SetActive (false);
		Debug.Log ("UIDisable");
		LevelCompleteP.SetActive (true);
		isPause = true;
		// Only these levels stop time; in the others the scene keeps running behind the panel.
		if (Application.loadedLevel == 1 || Application.loadedLevel == 4 || Application.loadedLevel == 6 || Application.loadedLevel == 9) {
			Time.timeScale = 0;
		}
		if (Application.loadedLevel == 11) {
			// Raises the unlock only when the highest part is beaten: finishing part 2 with max 2
			// writes 3, while replaying part 1 with max 3 leaves it unchanged.
			if (currentLvl11Part >= MaxLvl11Part) {
				PlayerPrefs.SetInt ("MaxLvl11", (currentLvl11Part + 1));
			}
		} else
		{
			// Finishing scene 4 with LevelsUnlocked at 4 writes 5, so MainMenu then enables
			// buttons 0 to 4.
			if (PlayerPrefs.GetInt ("LevelsUnlocked") <= Application.loadedLevel) {
				PlayerPrefs.SetInt ("LevelsUnlocked", Application.loadedLevel + 1);
			}
		}
		GameObject.Find ("UnityAds").SendMessage ("ShowUnityVideo");
	}

	public void ShowLevelFailed()
	{
		// Same scope exit as in ShowLevelComplete, so the panel is not shown through the scope
		// view.
		if ((Application.loadedLevel == 2 || Application.loadedLevel == 3 || Application.loadedLevel == 5 || Application.loadedLevel == 7 || Application.loadedLevel == 8 || Application.loadedLevel == 10 || Application.loadedLevel == 11) && ScopeZoomSlider.activeSelf) {
			ScopeToggle ();
		}
		InGameUI.SetActive (false);
		LevelFailedP.SetActive (true);
		isPause = true;
		if (Application.loadedLevel == 1 || Application.loadedLevel == 4 || Application.loadedLevel == 6 || Application.loadedLevel == 9) {
			Time.timeScale = 0;
		}
		GameObject.Find ("UnityAds").SendMessage ("ShowUnityVideo");
	}

	public void EnemyAlertedShow()
	{
		EnemyAlertedText.SetActive (true);
	}

	public void PauseGame()
	{
		isPause = true;
		InGameUI.SetActive (false);
		PauseUI.SetActive (true);
		gameObject.GetComponent<AudioSource> ().Play ();
		if (Application.loadedLevel == 1 || Application.loadedLevel == 4 || Application.loadedLevel == 6 || Application.loadedLevel == 9) {
			Time.timeScale = 0;
		}
		AlternateAdCall.CallInterstitialAd ("Pause");
	}
	public void ResumeGame()
	{
		gameObject.GetComponent<AudioSource> ().Play ();
		isPause = false;
		InGameUI.SetActive (true);
		PauseUI.SetActive (false);
		if (Application.loadedLevel == 1 || Application.loadedLevel == 4 || Application.loadedLevel == 6 || Application.loadedLevel == 9) {
			// Time is restored only in the levels where PauseGame zeroed it.
			Time.timeScale = 1;
		}
	}
	public void Restart()
	{
		gameObject.GetComponent<AudioSource> ().Play ();
		// Reloads the same scene index; in level 11 CurrentLvl11 is unchanged, so the same part
		// replays.
		Application.LoadLevel (Application.loadedLevel);
	}
	public void BackToMM()
	{
		gameObject.GetComponent<AudioSource> ().Play ();
		Application.LoadLevel (0);
	}
	public void LoadNextLevel()
	{
		gameObject.GetComponent<AudioSource> ().Play ();

		// Level 10 leads into part 1 of level 11, and part 5 returns to scene 0. Otherwise the
		// next part is saved first, for example part 3 writes 4, so that GameManager.Start reads
		// it after scene 11 reloads.
		if (Application.loadedLevel == 10) {
			PlayerPrefs.SetInt ("CurrentLvl11",1);
			Application.LoadLevel (11);
		} else if (Application.loadedLevel == 11) {

			if (currentLvl11Part == 5) {
				Application.LoadLevel (0);
			} else {
				PlayerPrefs.SetInt ("CurrentLvl11", (currentLvl11Part + 1));
				Application.LoadLevel (11);
			}
		} else {
			Application.LoadLevel (Application.loadedLevel+1);

		}
	}
}
