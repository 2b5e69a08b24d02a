/*
 * Sets up a level-11 mission part from the saved "CurrentLvl11" value, and runs the timed enemy
 * attack that drains the player's health bar. StartAttack is a self-restarting coroutine: each
 * cycle plays gunfire, waits, cuts the UIController's health bar, spawns a pain overlay and calls
 * Die once the bar is empty. LevelComplete and LevelFailed share the isEnd flag, so only the first
 * of them to run stops the attack and, two seconds later, asks UIController to show its panel.
 * StartAttack restarts itself by name, so StopCoroutine with the same string ends the loop.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

   public int EnemiesLeft;
	public int EnemiesKilled;
	public GameObject UIController;
	public Color painFadeColor;
	public GameObject painFadeObj;
	public Texture2D painTexture;
	public AudioSource gunShots;
	public AudioSource playerDie;
	public bool isEnemyAttacking;
	/// <summary>
	/// Set per part in Start: false for parts 1 and 2, true for parts 3 to 5.
	/// </summary>
	public bool alertLevelFailed;
	public GameObject player;
	public Vector3 spawnPos;
	public Quaternion spawnAngle;
	public GameObject secondBase;
	public GameObject objectiveText;
	public int currentLvl11Part;
	/// <summary>
	/// Latches after the first LevelComplete or LevelFailed call, so a later call does nothing and
	/// the player never sees both panels.
	/// </summary>
	public bool isEnd;
	private Color PainColor = new Color (0.221f, 0f, 0f, 0.44f);

	// Use this for initialization
	void Start () 
	{
		// With no saved key the default 1 is used, so a fresh save starts at part 1.
		currentLvl11Part = PlayerPrefs.GetInt ("CurrentLvl11", 1);
		// The part checks are separate ifs, but the part holds a single value, so at most one
		// block runs.
		if (Application.loadedLevel == 11 && currentLvl11Part == 1) 
		{
			alertLevelFailed = false;
			EnemiesLeft = 3;
			objectiveText.GetComponent<Text> ().text = "Snipe the soldiers patrolling on the Watch Tower . Don't miss hit , it will alert the enemies on the base";
			Debug.Log ("Level 11 Part 1 ");
		}
		if (Application.loadedLevel == 11 && currentLvl11Part == 2) 
		{
			alertLevelFailed = false;
			EnemiesLeft = 3;
			objectiveText.GetComponent<Text> ().text = "Snipe the enemies near Watch Tower , be careful one Soldier is on Watch Tower & can see others";
			Debug.Log ("Level 11 Part 2 ");
		}
		if (Application.loadedLevel == 11 && currentLvl11Part == 3) 
		{
			alertLevelFailed = true;
			EnemiesLeft = 2;
			objectiveText.GetComponent<Text> ().text = "Snipe the Soldier without alerting anyone before he gets into the helicopter, be careful another Soldier is watching him";
			Debug.Log ("Level 11 Part 3 ");
		}
		if (Application.loadedLevel == 11 && currentLvl11Part == 4) 
		{
			alertLevelFailed = true;
			// Parts 4 and 5 turn on the second base and move the player to a fixed pose; only the
			// yaw of spawnAngle is set.
			secondBase.SetActive (true);
			spawnPos = new Vector3 (57.32f,44.55f,-17.1f);
			spawnAngle.eulerAngles = new Vector3 (0f,125f,0f);
			player.transform.position = spawnPos;
			player.transform.rotation = spawnAngle;
			objectiveText.GetComponent<Text> ().text = "Snipe the three soldiers without alerting them , Mission will fail if someone has seen you killing";
			Debug.Log ("Level 11 Part 4 ");
		}
		if (Application.loadedLevel == 11 && PlayerPrefs.GetInt ("CurrentLvl11") == 5) 
		{
			alertLevelFailed = true;
			EnemiesLeft = 2;
			secondBase.SetActive (true);
			spawnPos = new Vector3 (87.465f,1.408f,1.312f);
			spawnAngle.eulerAngles = new Vector3 (0f,94f,0f);
			player.transform.position = spawnPos;
			player.transform.rotation = spawnAngle;
			objectiveText.GetComponent<Text> ().text = "Snipe soldier through walking inside the first floor of building behind tank & other is in brown camp";
			Debug.Log ("Level 11 Part 5 ");
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public IEnumerator LevelComplete()
	{
		if (isEnd == false) {
			isEnd = true;
			// The attack loop is stopped before the delay so no further damage lands while the
			// panel is pending.
			StopCoroutine ("StartAttack");
			yield return new WaitForSeconds (2);
			UIController.GetComponent<UIController> ().ShowLevelComplete ();
		}
	}

	public IEnumerator LevelFailed(){
		if (isEnd == false) {
			isEnd = true;
			StopCoroutine ("StartAttack");
			Debug.Log ("LevelFailed");
			yield return new WaitForSeconds (2);
			UIController.GetComponent<UIController> ().ShowLevelFailed ();
		}
	}

	public IEnumerator StartAttack()
	{
		gunShots.Play ();
		yield return new WaitForSeconds (2);
		// Each hit removes 5 to 10 percent of a full bar; Image clamps fillAmount to 0..1, so 0.07
		// left minus 0.08 gives 0 and leads to Die.
		UIController.GetComponent<UIController> ().HealthBar.GetComponent<Image>().fillAmount -= Random.Range (0.05f, 0.1f);
		ApplyDammage ();
		if(UIController.GetComponent<UIController>().HealthBar.GetComponent<Image>().fillAmount == 0)
		{
			Die ();
		}
		// A cycle takes about four seconds: two before the hit and two before the coroutine starts
		// itself again by name.
		yield return  new WaitForSeconds (2);
		StartCoroutine ("StartAttack");
	}

	public void ApplyDammage()
	{
		// Each hit creates a new overlay instance that plays its own sound.
		GameObject gameObj = (GameObject)Instantiate (painFadeObj);
		gameObj.GetComponent<AudioSource> ().Play ();
		gameObj.GetComponent<PainFade> ().FadeIn (painFadeColor, painTexture, 5);
	}

	/// <summary>
	/// Starts the failure sequence; LevelFailed's isEnd guard stops a repeat call from showing the
	/// panel twice.
	/// </summary>
	public void Die(){
		playerDie.Play ();
		StartCoroutine ("LevelFailed");
		StopCoroutine ("StartAttack");
	}

}
