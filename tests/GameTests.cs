/*
 * Drives the game through Host exactly as standard input would, then checks scene objects,
 * PlayerPrefs and captured console output. The UnityEngine classes keep the scene, coroutines,
 * time and saved prefs in static fields, so tests run one at a time, and each calls Start before
 * any click, which clears the prefs and loads a fresh scene. Do sends each line to Host.Command,
 * so every click also runs one frame and every wait runs whole frames at 30 a second.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test plays the scenes that the example builds, clicking as the example does.
public class GameTests
{
	readonly StringWriter output = new StringWriter ();

	/// <summary>
	/// Captures everything printed during this test, including Host output, so asserts can search
	/// it; xUnit builds a new instance for each test.
	/// </summary>
	public GameTests () => Console.SetOut (output);

	static void Start (int level, params (string key, int value)[] prefs)
	{
		// Cleared before the scene loads so no earlier test's progress leaks in; Time.timeScale is
		// not reset here.
		PlayerPrefs.saved.Clear ();
		foreach (var p in prefs)
			PlayerPrefs.SetInt (p.key, p.value);
		Host.Start (level);
	}

	static void Do (params string[] lines)
	{
		foreach (var line in lines)
			Host.Command (line);
	}

	/// <summary>
	/// Searches all objects, active or not, and throws when none has a T.
	/// </summary>
	static T Get<T> () where T : class => Application.objects.SelectMany (o => o.components).OfType<T> ().First ();

	static Enemy Guard (string name) => Application.objects.First (o => o.name == name).GetComponent<Enemy> ();

	[Fact]
	public void MenuStartResetsTimeAndEnablesUnlockedLevels ()
	{
		// Set to 0 first so the assert below checks that starting the menu puts it back to 1.
		Time.timeScale = 0;
		Start (0, ("LevelsUnlocked", 3));
		var menu = Get<MainMenu> ();
		Assert.Equal (1, Time.timeScale);
		Assert.Contains ("logScreen MainMenu", output.ToString ());
		// With three levels unlocked, the first three buttons are expected on and the fourth off.
		Assert.Equal (new[] { true, true, true, false }, menu.LevelsButton.Take (4).Select (b => b.GetComponent<Button> ().interactable));
		Assert.Equal (0, menu.AlphaPanel.GetComponent<CanvasRenderer> ().GetAlpha ());
	}

	[Fact]
	public void PlayButtonAndBackFadeBetweenThePanels ()
	{
		Start (0);
		var menu = Get<MainMenu> ();
		// 0.9 s is 27 frames and the added 0.2 s six more, bracketing the expected panel swap at
		// about one second after the click.
		Do ("PlayButton", "wait 0.9");
		Assert.True (menu.MainPanel.activeSelf);
		Do ("wait 0.2");
		Assert.True (menu.LevelsPanel.activeSelf && !menu.MainPanel.activeSelf && menu.AlphaPanel.activeSelf);
		Do ("wait 1");
		Assert.False (menu.AlphaPanel.activeSelf);
		Do ("BackToMM", "wait 1.1");
		Assert.True (menu.MainPanel.activeSelf && !menu.LevelsPanel.activeSelf);
		Do ("wait 1");
		Assert.False (menu.AlphaPanel.activeSelf);
	}

	[Fact]
	public void LoadLevelShowsLoadingAndLoadsTheSceneAfterOneSecond ()
	{
		Start (0);
		var menu = Get<MainMenu> ();
		// The argument 4 reaches LoadLevel through Host's number parsing; the scene is expected to
		// change only after about a second.
		Do ("LoadLevel 4", "wait 0.9");
		Assert.Equal (1, menu.GetComponent<AudioSource> ().plays);
		Assert.Equal (0, Application.loadedLevel);
		Do ("wait 0.2");
		Assert.True (menu.loading.activeSelf);
		Assert.Equal (4, Application.loadedLevel);
		Assert.NotNull (GameObject.Find ("GameManager"));
	}

	[Fact]
	public void MoreAndRateOpenTheStore ()
	{
		Start (0);
		Do ("More", "Rate");
		Assert.Equal (2, Get<MainMenu> ().GetComponent<AudioSource> ().plays);
		Assert.Contains ("Open URL: https://play.google.com/store/apps/developer?id=", output.ToString ());
		Assert.Contains ("Open URL: https://play.google.com/store/apps/details?id=", output.ToString ());
	}

	[Fact]
	public void LevelSelectShowsTheImageAndStoresTheStage ()
	{
		Start (0);
		Do ("PlayButton", "wait 1.1", "SetImage 12", "PlayAudio");
		var select = Get<SetLevelImage> ();
		Assert.Same (select.levelImage[11], select.levelsImage.sprite);
		Assert.Equal (12, select.levelToLoad);
		Assert.Equal (2, PlayerPrefs.GetInt ("CurrentLvl11"));
		Assert.NotNull (select.GetComponent<AudioSource> ().clip);
		Assert.Equal (1, select.GetComponent<AudioSource> ().plays);
	}

	[Fact]
	public void FinalMissionStagesSetUpTheirObjectives ()
	{
		// Per stage: enemies left, whether an alert fails the level, whether the second base is
		// on, and the player's x.
		var expected = new[] { (3, false, false, 0f), (3, false, false, 0f), (2, true, false, 0f), (3, true, true, 57.32f), (2, true, true, 87.465f) };
		// Starting with the empty string makes an unset or repeated objective text fail the Add
		// check.
		var texts = new System.Collections.Generic.HashSet<string> { "" };
		for (int stage = 1; stage <= 5; stage++) {
			Start (11, ("CurrentLvl11", stage));
			var gm = Get<GameManager> ();
			Assert.Equal (expected[stage - 1], (gm.EnemiesLeft, gm.alertLevelFailed, gm.secondBase.activeSelf, gm.player.transform.position.x));
			Assert.Contains ("Level 11 Part " + stage, output.ToString ());
			Assert.True (texts.Add (gm.objectiveText.GetComponent<Text> ().text));
		}
		Assert.Equal (94f, Get<GameManager> ().player.transform.rotation.eulerAngles.y);
	}

	[Fact]
	public void EnemyAttackHitsEveryFourSecondsUntilThePlayerDies ()
	{
		Start (1);
		var gm = Get<GameManager> ();
		var health = Get<UIController> ().HealthBar.GetComponent<Image> ();
		Do ("StartAttack", "wait 2");
		// One hit within the first 2 seconds is expected to take between 5 and 10 hundredths off
		// the bar.
		Assert.InRange (health.fillAmount, 0.9f, 0.95f);
		var fade = Get<PainFade> ();
		Assert.Same (gm.painTexture, fade.texture);
		Assert.Equal (1, fade.GetComponent<AudioSource> ().plays);
		Do ("wait 4");
		// After 4 more seconds, a second hit and a second gun sound are expected, one every four
		// seconds.
		Assert.InRange (health.fillAmount, 0.8f, 0.9f);
		Assert.Equal (2, gm.gunShots.plays);
		// Low enough that the next hit should empty the bar; fillAmount clamps to 0, so the assert
		// expects exactly 0.
		health.fillAmount = 0.05f;
		Do ("wait 4");
		Assert.False (fade.gameObject.activeSelf);
		Assert.Equal (0, health.fillAmount);
		Assert.Equal (1, gm.playerDie.plays);
		Do ("wait 2");
		Assert.True (Get<UIController> ().LevelFailedP.activeSelf);
	}

	[Fact]
	public void LevelCompleteShowsThePanelAndSavesProgress ()
	{
		Start (1);
		var ui = Get<UIController> ();
		Do ("LevelComplete", "wait 1.9");
		Assert.False (ui.LevelCompleteP.activeSelf);
		Do ("wait 0.2");
		Assert.True (ui.LevelCompleteP.activeSelf && !ui.InGameUI.activeSelf && UIController.isPause);
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (2, PlayerPrefs.GetInt ("LevelsUnlocked"));
		Assert.Contains ("ShowUnityVideo", output.ToString ());
	}

	[Fact]
	public void LevelFailedShowsThePanelWithoutProgress ()
	{
		Start (4);
		var ui = Get<UIController> ();
		Do ("LevelFailed", "wait 2");
		Assert.True (ui.LevelFailedP.activeSelf && !ui.InGameUI.activeSelf && UIController.isPause);
		Assert.Equal (0, Time.timeScale);
		Assert.Empty (PlayerPrefs.saved);
		Assert.Contains ("ShowUnityVideo", output.ToString ());
	}

	[Fact]
	public void ScopeHudZoomsFiresAndShowsAmmo ()
	{
		Start (2);
		var ui = Get<UIController> ();
		var gun = Get<Gun> ();
		Do ("ScopeToggle");
		Assert.True (gun.isZoomed && ui.ScopeZoomSlider.activeSelf);
		// Set directly on the slider; the asserts expect a zoom level of 3 from 3.7, and one of
		// the 5 loaded rounds spent, giving 4/20.
		ui.ScopeZoomSlider.GetComponent<Slider> ().value = 3.7f;
		Do ("Fire", "wait 0.1");
		Assert.Equal (3, gun.zoomLevel);
		Assert.Equal ("4/20", ui.AmmoText.GetComponent<Text> ().text);
		Do ("ScopeToggle");
		Assert.False (gun.isZoomed || ui.ScopeZoomSlider.activeSelf);
	}

	[Fact]
	public void PauseAndResumeSwapThePanels ()
	{
		Start (1);
		var ui = Get<UIController> ();
		Do ("PauseGame");
		Assert.True (UIController.isPause && ui.PauseUI.activeSelf && !ui.InGameUI.activeSelf);
		Assert.Equal (0, Time.timeScale);
		Assert.Contains ("interstitial Pause", output.ToString ());
		Do ("ResumeGame");
		Assert.True (!UIController.isPause && !ui.PauseUI.activeSelf && ui.InGameUI.activeSelf);
		Assert.Equal (1, Time.timeScale);
	}

	[Fact]
	public void RestartMenuAndNextLevelLoadTheRightScenes ()
	{
		Start (10);
		// From level 10, the next level is expected to be 11 at stage 1; the short wait lets the
		// new scene start.
		Do ("LoadNextLevel", "wait 0.1");
		Assert.Equal ((11, 1), (Application.loadedLevel, PlayerPrefs.GetInt ("CurrentLvl11")));
		Do ("LoadNextLevel", "wait 0.1");
		Assert.Equal ((11, 2), (Application.loadedLevel, PlayerPrefs.GetInt ("CurrentLvl11")));
		Start (11, ("CurrentLvl11", 5));
		// No wait: the frame run by the click itself already loads the menu.
		Do ("LoadNextLevel");
		Assert.Equal (0, Application.loadedLevel);
		Start (3);
		Do ("LoadNextLevel", "wait 0.1");
		Assert.Equal (4, Application.loadedLevel);
		var gm = Get<GameManager> ();
		Do ("Restart");
		Assert.Equal (4, Application.loadedLevel);
		Assert.NotSame (gm, Get<GameManager> ());
		Do ("wait 0.1", "BackToMM");
		Assert.Equal (0, Application.loadedLevel);
	}

	[Fact]
	public void ActivateLvl11PartSwitchesOnTheCurrentStage ()
	{
		Start (11, ("CurrentLvl11", 2));
		Do ("ActivateLvl11Part");
		// Only the current stage's part, index 1 for stage 2, is expected to be on.
		Assert.Equal (new[] { false, true, false, false, false }, Get<UIController> ().Level11Parts.Select (p => p.activeSelf));
	}

	[Fact]
	public void EnemyAlertedShowShowsTheText ()
	{
		Start (5);
		Do ("EnemyAlertedShow");
		Assert.True (Get<UIController> ().EnemyAlertedText.activeSelf);
	}

	[Fact]
	public void PatrolLoopsItsWaypointsAndWatchesOnce ()
	{
		Start (1);
		var guard = Guard ("Guard");
		var watched = Guard ("Sentry").GetComponent<WatchedBy> ();
		Do ("wait 1.5");
		Assert.Equal (1, guard.currentWaypoint);
		Assert.Equal ("Run", guard.GetComponent<Animation> ().playing);
		// The sentry's list is expected to hold the guard while it watches, and to be empty again
		// after.
		Assert.Equal (new[] { guard.gameObject }, watched.watchedByPatrol);
		Do ("wait 1.2");
		Assert.Equal (2, guard.currentWaypoint);
		Assert.Empty (watched.watchedByPatrol);
		Assert.True (guard.GetComponent<WatchedBy> ().allowWatchedBy);
		Do ("wait 1.2");
		Assert.Equal (0, guard.currentWaypoint);
		// The guard stands at y 0.1 over the ground, so a ground check is expected to pass; raised
		// to y 5, it should fail.
		Assert.True (guard.GroundChecking ());
		guard.transform.position = new Vector3 (0, 5, 0);
		Assert.False (guard.GroundChecking ());
	}

	[Fact]
	public void EscapingGuardFailsTheLevelOnce ()
	{
		Start (11, ("CurrentLvl11", 3));
		Do ("ActivateLvl11Part", "wait 0.8");
		Assert.DoesNotContain ("LevelFailed", output.ToString ());
		Do ("wait 0.2");
		Assert.False (Guard ("EscapingGuard").allowEscape);
		Do ("wait 4");
		// Counts printed lines equal to LevelFailed, so failing the level twice would break this
		// test.
		Assert.Single (output.ToString ().Split ('\n'), l => l.Trim () == "LevelFailed");
		Assert.True (Get<UIController> ().LevelFailedP.activeSelf);
	}

	[Fact]
	public void HelicopterBladesSpinInStageThreeOnly ()
	{
		for (int stage = 2; stage <= 3; stage++) {
			Start (11, ("CurrentLvl11", stage));
			// Switched on by hand so the blades run; only stage 3 is expected to spin them and
			// clear isStatic.
			Get<UIController> ().Level11Parts[2].SetActive (true);
			var blades = Get<HelicopterBlades> ().gameObject;
			Do ("wait 0.5");
			Assert.Equal (stage == 3, blades.transform.rotation.eulerAngles.y > 0 && !blades.isStatic);
		}
	}

	[Fact]
	public void OnlyScopeScenesToggleTheScopeAndOnlyScenes1469FreezeTime ()
	{
		for (int level = 1; level <= 11; level++) {
			// For these levels the asserts expect time to keep running after pause and the end
			// panels, and the gun to end unzoomed; for the rest, time stops and the scope toggle
			// leaves the gun zoomed.
			bool scope = new[] { 2, 3, 5, 7, 8, 10, 11 }.Contains (level);
			Start (level);
			Do ("PauseGame");
			Assert.Equal (scope ? 1 : 0, Time.timeScale);
			Do ("ResumeGame", "ScopeToggle", "ShowLevelComplete");
			Assert.Equal ((!scope, scope ? 1 : 0), (Get<Gun> ().isZoomed, Time.timeScale));
			Start (level);
			Do ("ScopeToggle", "ShowLevelFailed");
			Assert.Equal ((!scope, scope ? 1 : 0), (Get<Gun> ().isZoomed, Time.timeScale));
		}
	}

	[Fact]
	public void ProgressNeverGoesDown ()
	{
		// Completing level 2 with 5 already unlocked must not lower the count.
		Start (2, ("LevelsUnlocked", 5));
		Do ("ShowLevelComplete");
		Assert.Equal (5, PlayerPrefs.GetInt ("LevelsUnlocked"));
		Start (11, ("CurrentLvl11", 2), ("MaxLvl11", 4));
		Do ("ShowLevelComplete");
		Assert.Equal (4, PlayerPrefs.GetInt ("MaxLvl11"));
		// Completing stage 4 with a best of 4 raises it to 5, and level 11 is expected not to
		// touch LevelsUnlocked.
		Start (11, ("CurrentLvl11", 4), ("MaxLvl11", 4));
		Do ("ShowLevelComplete");
		Assert.Equal (5, PlayerPrefs.GetInt ("MaxLvl11"));
		Assert.False (PlayerPrefs.saved.ContainsKey ("LevelsUnlocked"));
	}

	[Fact]
	public void EndingTheLevelShowsOnePanelAndStopsTheAttack ()
	{
		Start (1);
		var ui = Get<UIController> ();
		// The complete click comes first, so the later fail click and the rest of the attack are
		// expected to have no effect.
		Do ("StartAttack", "wait 1", "LevelComplete", "LevelFailed", "wait 6");
		Assert.True (ui.LevelCompleteP.activeSelf && !ui.LevelFailedP.activeSelf);
		Assert.Equal (1, ui.HealthBar.GetComponent<Image> ().fillAmount);
		Assert.Equal (1, Get<GameManager> ().gunShots.plays);
	}
}
