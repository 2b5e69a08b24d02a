/*
 * Drives the main menu: at start it enables as many level buttons as the saved LevelsUnlocked
 * count and hides the fade overlay. Play and Back swap between the main and level-select panels
 * behind a two-second fade through AlphaPanel. Choosing a level plays the click sound, waits a
 * second, shows the loading object and loads that scene index.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
	public float MaxLevelsUnlocked;
	public GameObject[] LevelsButton;
	public GameObject MainPanel;
	public GameObject LevelsPanel;
	public GameObject AlphaPanel;
	public GameObject loading;
	public AudioClip getReady;
	// Use this for initialization
	void Start () {
		// Gameplay scenes can leave timeScale at 0 (UIController freezes some levels that way),
		// and the WaitForSeconds calls here would then never finish.
		Time.timeScale = 1;
		GssAdSdk.TenlogixAds.logScreen ("MainMenu");

		// A missing key reads as 0, so no buttons unlock; a value of 3 enables buttons 0 to 2.
		// LevelsButton must have at least that many entries.
		MaxLevelsUnlocked = PlayerPrefs.GetInt("LevelsUnlocked");
		Debug.Log (MaxLevelsUnlocked);
		for (int i = 0; i < MaxLevelsUnlocked; i++) {
			LevelsButton[i].GetComponent<Button>().interactable = true;
		}
		// Starts the overlay fully transparent so the first fade runs from 0 to 1.
		AlphaPanel.GetComponent<CanvasRenderer> ().SetAlpha (0f);
	}

	public void LoadLevel(int no){
		gameObject.GetComponent<AudioSource> ().Play ();
		// Started by name with the scene index as its argument.
		StartCoroutine ("LoadLevelDelay", no);
	}

	public IEnumerator LoadLevelDelay(int level){

		yield return  new WaitForSeconds(1);
		loading.SetActive (true);
		Application.LoadLevel (level);
	}

	public IEnumerator FadeToLS(){
		AlphaPanel.SetActive (true);
		// Fades the overlay in over one second, ignoring timeScale.
		AlphaPanel.GetComponent<Image> ().CrossFadeAlpha (1f, 1f, true);
		yield return new WaitForSeconds (1);
		// The panels are swapped while the overlay covers the screen, so the player never sees the
		// switch.
		LevelsPanel.SetActive (true);
		MainPanel.SetActive (false);
		AlphaPanel.GetComponent<Image> ().CrossFadeAlpha (0, 1f, true);
		yield return new WaitForSeconds (1);
		AlphaPanel.SetActive (false);
		// Alpha is reset to 0 so the next fade starts transparent again.
		AlphaPanel.GetComponent<CanvasRenderer> ().SetAlpha (0f);
	}

	/// <summary>
	/// Mirror of FadeToLS that returns from level select to the main panel.
	/// </summary>
	public IEnumerator FadeToMM(){
		AlphaPanel.SetActive (true);
		AlphaPanel.GetComponent<Image> ().CrossFadeAlpha (1f, 1f, true);
		yield return new WaitForSeconds (1);
		LevelsPanel.SetActive (false);
		MainPanel.SetActive (true);
		AlphaPanel.GetComponent<Image> ().CrossFadeAlpha (0, 1f, true);
		yield return new WaitForSeconds (1);
		AlphaPanel.SetActive (false);
		AlphaPanel.GetComponent<CanvasRenderer> ().SetAlpha (0f);
	}
	// Update is called once per frame
	void Update () {	
	}

	public void PlayButton(){
		gameObject.GetComponent<AudioSource> ().Play ();
		StartCoroutine ("FadeToLS");
	}

	public void More()
	{
		gameObject.GetComponent<AudioSource> ().Play ();
		Application.OpenURL ("https://play.google.com/store/apps/developer?id=Example+Studio");
	}

	public void Rate(){
		gameObject.GetComponent<AudioSource> ().Play ();
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.game");
	}

	public void BackToMM(){
		gameObject.GetComponent<AudioSource> ().Play ();
		StartCoroutine ("FadeToMM");
	}
}
