// The console host: plays Unity's part. It builds the scene, runs the player loop at 50 frames a
// second and turns typed commands into touches, ground contact, pickups and button presses.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	const float FrameTime = 0.02f;

	public static int Main(string[] args)
	{
		// Invariant culture makes number parsing and the printed pitch and hours use a dot on any
		// machine, for this thread and for new ones.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string prefs = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "game.prefs";
		string xml = Path.Combine(AppContext.BaseDirectory, "Constants.xml");
		var lanes = Path_Manager.LANETYPE.MULTI;
		bool editor = false, testMode = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--editor") { editor = true; continue; }
			if (args[i] == "--test-mode") { testMode = true; continue; }
			// A value flag given as the last argument has nothing to read, so parsing stops there;
			// an unknown word elsewhere is skipped.
			if (i + 1 >= args.Length) break;
			if (args[i] == "--prefs") prefs = args[++i];
			else if (args[i] == "--xml") xml = args[++i];
			else if (args[i] == "--lanes") lanes = (Path_Manager.LANETYPE)Enum.Parse(typeof(Path_Manager.LANETYPE), args[++i]);
			else if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
		}
		PlayerPrefs.FilePath = prefs;
		AudioSource.onPlay = (source, clip) => Console.WriteLine("sound " + (clip != null ? clip.name : source.name) + " pitch " + source.pitch.ToString("0.00"));
		Scene.Build(xml, lanes, testMode);
		Ground.Setup();
		if (editor) Console.WriteLine("editing the scene");
		else Play();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// At most two parts are kept, the command and the rest of the line, so "button
			// Part_0/mainSetup My Label" passes "Part_0/mainSetup My Label" as arg.
			string[] w = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			string arg = w.Length > 1 ? w[1].Trim() : "";
			if (w[0] == "quit") break;
			try { Command(w[0], arg); }
			catch (Exception e) { Console.WriteLine("EXCEPTION in command " + line + ": " + e); }
		}
		return 0;
	}

	static void Play()
	{
		Engine.Load();
		Run(0.1f);
		Console.WriteLine("ready");
	}

	static void Run(float seconds)
	{
		if (!Application.isPlaying) return;
		// Whole frames of 0.02 s: wait 1 runs 50 steps, and a wait shorter than half a frame runs
		// none.
		for (int n = Mathf.RoundToInt(seconds / FrameTime); n > 0; n--) Engine.Step(FrameTime);
	}

	static void Command(string cmd, string arg)
	{
		switch (cmd)
		{
			case "wait": Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "touch": Touch(true); break;
			case "release": Touch(false); break;
			case "air": Ground.Jump(); break;
			case "ground": Ground.Land(false, 0); break;
			// The number indexes the bodies in the order Ground added them: 0 is the player, then
			// the AI cars in Scene.aiCars order.
			case "crash": Ground.Land(true, arg == "" ? 0 : int.Parse(arg)); break;
			case "hit": Ground.Hit(arg); break;
			case "click": Click(arg); break;
			case "scroll": Scroll(int.Parse(arg)); break;
			case "ads": Custom_Advertisment.adsAvailable = arg == "on"; Console.WriteLine("ads " + arg); break;
			case "skipvideo": Custom_Advertisment.skipNextVideo = true; break;
			case "pause": Engine.Pause(true); Console.WriteLine("paused"); break;
			case "resume": Engine.Pause(false); Console.WriteLine("resumed"); break;
			case "hud": Hud.Print(); break;
			case "hours": Hours(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "show": Hud.Show(Find(arg)); break;
			case "button": Press(arg); break;
			case "play": if (!Application.isPlaying) Play(); break;
			default: Console.WriteLine("unknown command " + cmd); break;
		}
		// This extra frame follows every command, unknown ones and wait included.
		Run(FrameTime);
	}

	// A finger on the screen lands on the topmost panel, or else on the full-screen touch detector.
	static void Touch(bool down)
	{
		UIButton detector = Doozy_Manager.instance.touch_Detector;
		// Only a press is stopped by an open panel; a release still reaches the detector, so its
		// held state can clear.
		GameObject panel = Engine.All.FirstOrDefault(g => g.CompareTag("Panel") && g.activeInHierarchy);
		if (down && panel != null) { Console.WriteLine("touch lands on " + panel.name); return; }
		if (!detector.gameObject.activeInHierarchy) { Console.WriteLine("touch detector is off"); return; }
		if (down) detector.OnPointerDown.Invoke();
		else detector.OnPointerUp.Invoke();
	}

	// A button is pressed when it is shown and no panel lies over it.
	static void Click(string name)
	{
		// Popups are searched from the last shown, so the newest one offering that action gets the
		// press.
		MNPopup popup = MNPopup.shown.LastOrDefault(p => p.actions.Any(a => a.Key == name));
		if (popup != null) { popup.Press(name); Console.WriteLine("pressed " + name + " on \"" + popup.title + "\""); return; }
		GameObject g = Engine.All.FirstOrDefault(o => o.name == name && o.activeInHierarchy && (o.GetComponent<Button>() != null || o.GetComponent<UIButton>() != null));
		if (g == null) { Console.WriteLine("no button " + name + " on screen"); return; }
		// The last active panel in Engine.All counts as the top one; the button must be that panel
		// or lie under it.
		GameObject top = Engine.All.LastOrDefault(o => o.CompareTag("Panel") && o.activeInHierarchy);
		bool inside = false;
		for (Transform t = g.transform; t != null && !inside; t = t.parent) inside = top != null && t.gameObject == top;
		if (top != null && !inside) { Console.WriteLine(name + " is under " + top.name); return; }
		Console.WriteLine("clicked " + name);
		// A Unity Button is clicked when present, even if the object also has a UIButton.
		if (g.GetComponent<Button>() is Button b) b.onClick.Invoke();
		else g.GetComponent<UIButton>().SendButtonClick();
	}

	// An object by its path from a root object, such as Part_0/mainSetup/Hover_Set.
	static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		// A missing root throws from First, and a missing child leaves t null so the next step
		// throws; the main loop prints either.
		Transform t = Engine.All.First(g => g.transform.parent == null && g.name == names[0]).transform;
		foreach (string n in names.Skip(1)) t = t.Find(n);
		return t.gameObject;
	}

	// An inspector button (Odin's [Button]) of a script on the object: "button PATH Label".
	static void Press(string arg)
	{
		// Without a space IndexOf gives -1 and Substring throws, so the label is required.
		int split = arg.IndexOf(' ');
		GameObject g = Find(arg.Substring(0, split));
		string label = arg.Substring(split + 1);
		// Every script's instance methods, public or not, are checked; the first whose Button
		// attribute name matches the label runs with no arguments.
		foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
			foreach (var m in b.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				if (m.GetCustomAttributes(typeof(Sirenix.OdinInspector.ButtonAttribute), true).FirstOrDefault() is Sirenix.OdinInspector.ButtonAttribute a && a.Name == label)
				{
					Console.WriteLine("pressed " + label + " on " + g.name);
					m.Invoke(b, null);
					return;
				}
		Console.WriteLine("no button " + label + " on " + g.name);
	}

	// The phone's clock moves on: the saved install time goes that many hours back, as the gifts
	// count from it; the gift button looks at it when the game starts.
	static void Hours(float hours)
	{
		Gift_Manager gifts = Gift_Manager.instance;
		// Moving the install time back by the hours makes the elapsed time since install that much
		// longer; it is also saved as its ToBinary value.
		gifts.appInstallTime = gifts.appInstallTime.AddHours(-hours);
		PlayerPrefs.SetString("appInstallTime", gifts.appInstallTime.ToBinary().ToString());
		Console.WriteLine("installed " + (DateTime.Now - gifts.appInstallTime).TotalHours.ToString("0") + " hours ago");
	}

	// Drags the shop by whole cells, as a swipe that settles on a vehicle.
	static void Scroll(int cells)
	{
		UIScrollView view = Characters_cls.instance.shop_scrollView;
		if (!view.gameObject.activeInHierarchy) { Console.WriteLine("the shop is closed"); return; }
		float width = view.GetComponent<UIGrid>().cellWidth;
		int shown = Scene.shopItems.Count(i => i.activeSelf);
		// With cells 200 wide and the view at x = -400 the car sits at cell 2; scroll 3 with four
		// shown items clamps to cell 3, at x = -600.
		int at = Mathf.Clamp(Mathf.RoundToInt(-view.transform.localPosition.x / width) + cells, 0, shown - 1);
		view.transform.localPosition = new Vector3(-at * width, 0f, 0f);
		Console.WriteLine("scrolled to cell " + at);
	}
}
