// The engine's host: builds the scenes in code, as the Unity inspector would set them, runs the
// frames and passes on the player's clicks, typed one a line on standard input.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Starts at the menu scene, then treats each line of standard input as one command until input
	/// ends.
	/// </summary>
	public static void Main ()
	{
		Start (0);
		string line;
		while ((line = Console.ReadLine ()) != null)
			Command (line);
	}

	// Registers the scene builder, loads the scene and starts it.
	public static void Start (int level)
	{
		// Must be set before LoadLevel, because Run calls the builder at the end of the frame that
		// sees the pending level.
		Application.sceneBuilder = Build;
		Application.LoadLevel (level);
		// Two frames, since 2/30 s at 30 frames a second is 2: the first ends by building the
		// scene, and the second gives its components Start and a first Update.
		Application.Run (2 / 30f);
	}

	// "<method> [number]" clicks, "wait <seconds>" runs the game, "show" prints the scene.
	public static void Command (string line)
	{
		var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		if (words[0] == "wait") {
			// Run rounds seconds times 30 to whole frames, so "wait 0.9" runs 27 frames and "wait
			// 0.01" runs none.
			Application.Run (float.Parse (words[1], CultureInfo.InvariantCulture));
			return;
		}
		if (words[0] == "show") {
			Show ();
			return;
		}
		// DeclaredOnly limits the search to methods the component's own class declares, so
		// inherited ones such as StartCoroutine never match a command.
		var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		// Takes the first active MonoBehaviour whose class declares the named public instance
		// method, in scene order and then component order.
		var target = Application.objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components).OfType<MonoBehaviour> ()
			.FirstOrDefault (c => c.GetType ().GetMethod (words[0], flags) != null);
		if (target == null) {
			Console.WriteLine ("No active component has " + words[0]);
			return;
		}
		var method = target.GetType ().GetMethod (words[0], flags);
		// Every parameter gets the same number from the second word, converted to its type, so
		// "SetImage 12" passes 12; without a parsable number each gets a default instance, which
		// is zero for numbers.
		var args = method.GetParameters ().Select (p => words.Length > 1 && double.TryParse (words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var n)
			? Convert.ChangeType (n, p.ParameterType) : Activator.CreateInstance (p.ParameterType)).ToArray ();
		// Coroutine methods get only the first argument and run at once up to their first yield;
		// other methods print any non-null result.
		if (method.ReturnType == typeof (IEnumerator))
			target.StartCoroutine (words[0], args.FirstOrDefault ());
		else if (method.Invoke (target, args) is object result)
			Console.WriteLine (result);
		// One frame after each click lets Updates see the change and, if the click asked for a
		// level, builds that scene at the end of this frame.
		Application.Run (1 / 30f);
	}

	static void Show ()
	{
		Console.WriteLine ($"Level {Application.loadedLevel}, timeScale {Time.timeScale}, PlayerPrefs: {string.Join (", ", PlayerPrefs.saved.Select (p => p.Key + "=" + p.Value))}");
		// Prints one line per active object: name, position, Euler angles, then a note for each
		// component kind listed below; other components add nothing.
		foreach (var o in Application.objects.Where (o => o.activeInHierarchy))
			Console.WriteLine (o.name + " " + o.transform.position + " turned " + o.transform.rotation.eulerAngles + string.Concat (o.components.Select (c => c switch {
				Text t => $" text \"{t.text}\"",
				Image i => $" image {i.sprite?.name ?? "blank"} fill {i.fillAmount:0.###}" + (i.GetComponent<CanvasRenderer> () is CanvasRenderer r ? $" alpha {r.GetAlpha ()}" : ""),
				Slider s => $" slider {s.value}",
				Button b => b.interactable ? " button on" : " button off",
				AudioSource a => a.plays > 0 ? $" sound played {a.plays}" : "",
				Gun g => $" gun {g.AmmoIn}/{g.Clip} zoom " + (g.isZoomed ? g.zoomLevel.ToString () : "off"),
				PainFade p => $" pain alpha {p.color.a:0.##}",
				WatchedBy w => w.watchedByPatrol.Count > 0 ? " watched by " + string.Join (", ", w.watchedByPatrol.Select (g => g.name)) : "",
				_ => ""
			})));
	}

	/// <summary>
	/// The GameObject constructor adds the object to Application.objects, so every object made here
	/// is in the scene unless removed.
	/// </summary>
	static GameObject Make (string name, GameObject parent = null, bool active = true)
	{
		var o = new GameObject (name, parent);
		o.SetActive (active);
		return o;
	}

	static T Add<T> (string name, GameObject parent = null, bool active = true) where T : Component, new() => Make (name, parent, active).AddComponent<T> ();

	public static void Build (int level)
	{
		if (level == 0) {
			var menu = Add<MainMenu> ("MainMenu");
			menu.gameObject.AddComponent<AudioSource> ();
			menu.MainPanel = Make ("MainPanel");
			menu.LevelsPanel = Make ("LevelsPanel", null, false);
			menu.AlphaPanel = Make ("AlphaPanel", null, false);
			menu.AlphaPanel.AddComponent<Image> ();
			menu.AlphaPanel.AddComponent<CanvasRenderer> ();
			menu.loading = Make ("Loading", null, false);
			// Eleven buttons, Level1Button to Level11Button, under LevelsPanel, so they are
			// inactive in the hierarchy until that panel is switched on.
			menu.LevelsButton = Enumerable.Range (1, 11).Select (i => Add<Button> ("Level" + i + "Button", menu.LevelsPanel).gameObject).ToArray ();
			// Level 1 is open from the start.
			menu.LevelsButton[0].GetComponent<Button> ().interactable = true;
			var select = Add<SetLevelImage> ("LevelImage", menu.LevelsPanel);
			select.levelsImage = select.gameObject.AddComponent<Image> ();
			select.gameObject.AddComponent<AudioSource> ();
			select.levelImage = Enumerable.Range (1, 15).Select (i => new Sprite { name = "Level" + i }).ToArray ();
			return;
		}
		var gm = Add<GameManager> ("GameManager");
		var ui = Add<UIController> ("UIController");
		ui.gameObject.AddComponent<AudioSource> ();
		gm.UIController = ui.gameObject;
		gm.gunShots = gm.gameObject.AddComponent<AudioSource> ();
		gm.playerDie = gm.gameObject.AddComponent<AudioSource> ();
		gm.painFadeColor = new Color (0.221f, 0f, 0f, 0.44f);
		gm.painTexture = new Texture2D ();
		// A prefab: Instantiate puts its copies into the scene.
		gm.painFadeObj = Make ("PainFade");
		gm.painFadeObj.AddComponent<AudioSource> ();
		gm.painFadeObj.AddComponent<PainFade> ();
		// Off the scene list it gets no Start or Update, and Find and Raycast miss it; copies from
		// Instantiate register themselves through the GameObject constructor.
		Application.objects.Remove (gm.painFadeObj);
		gm.player = Make ("Player");
		gm.player.transform.position = new Vector3 (0, 1, -10);
		ui.InGameUI = Make ("InGameUI");
		gm.objectiveText = Add<Text> ("ObjectiveText", ui.InGameUI).gameObject;
		ui.HealthBar = Add<Image> ("HealthBar", ui.InGameUI).gameObject;
		ui.AmmoText = Add<Text> ("AmmoText", ui.InGameUI).gameObject;
		ui.ScopeZoomSlider = Add<Slider> ("ScopeZoomSlider", ui.InGameUI, false).gameObject;
		ui.EnemyAlertedText = Add<Text> ("EnemyAlertedText", ui.InGameUI, false).gameObject;
		ui.EnemyAlertedText.GetComponent<Text> ().text = "Enemy alerted";
		ui.PauseUI = Make ("PauseUI", null, false);
		ui.LevelCompleteP = Make ("LevelCompleteP", null, false);
		ui.LevelFailedP = Make ("LevelFailedP", null, false);
		var gun = Add<Gun> ("Gun");
		gun.AmmoIn = 5;
		gun.Clip = 20;
		ui.Gun = gun.gameObject;
		ui.FPSInput = Make ("FPSInput");
		ui.FPSInput.AddComponent<FPSInputController> ().gunHanddle = gun;
		Add<UnityAdsVideo> ("UnityAds");
		// A 100 by 1 by 100 box centred half a unit down, so its top is at y 0, just under guards
		// standing at y 0.1.
		var ground = Add<Collider> ("Ground");
		ground.size = new Vector3 (100, 1, 100);
		ground.transform.position = new Vector3 (0, -0.5f, 0);
		var sentry = Guard ("Sentry", null, new Vector3 (8, 0.1f, 4));
		// Four corners of a 4 by 4 square, starting at the guard's own spot, given in this order.
		var guard = Guard ("Guard", null, new Vector3 (0, 0.1f, 0), new Vector3 (4, 0.1f, 0), new Vector3 (4, 0.1f, 4), new Vector3 (0, 0.1f, 4));
		guard.isPatrolWatching = true;
		guard.watchingWho = new[] { sentry.gameObject };
		guard.watchingWaypoint = 1;
		if (level == 11) {
			gm.EnemiesLeft = 3;
			gm.secondBase = Make ("SecondBase", null, false);
			// Five inactive parts, Lvl11Part1 to Lvl11Part5; index 2 is Lvl11Part3.
			ui.Level11Parts = Enumerable.Range (1, 5).Select (i => Make ("Lvl11Part" + i, null, false)).ToArray ();
			var blades = Add<HelicopterBlades> ("HelicopterBlades", ui.Level11Parts[2]);
			blades.y = 360;
			blades.gameObject.isStatic = true;
			// Parented to the third part, like its waypoints, so the runner and its route stay
			// inactive until that part is switched on.
			var runner = Guard ("EscapingGuard", ui.Level11Parts[2], new Vector3 (-10, 0.1f, 0), new Vector3 (-10, 0.1f, 3), new Vector3 (-10, 0.1f, 12));
			runner.allowEscape = true;
			runner.escapeWaypoint = 1;
		}
	}

	// A guard on the ground; with waypoints it roams them in a loop.
	static Enemy Guard (string name, GameObject parent, Vector3 position, params Vector3[] waypoints)
	{
		var o = Make (name, parent);
		o.transform.position = position;
		// A 1 by 0.2 by 1 box spanning y 0 to 0.2 for a guard at 0.1, so a downward ray from its
		// centre skips its own box, which holds the origin, and meets the ground top at y 0.
		o.AddComponent<CharacterController> ().size = new Vector3 (1, 0.2f, 1);
		o.AddComponent<DamageManager> ();
		o.AddComponent<Animation> ();
		o.AddComponent<WatchedBy> ();
		var enemy = o.AddComponent<Enemy> ();
		enemy.isRoam = waypoints.Length > 0;
		enemy.Waypoints = waypoints.Select ((p, i) => {
			var w = Make (name + "Waypoint" + i, parent);
			w.transform.position = p;
			return w;
		}).ToArray ();
		return enemy;
	}
}
