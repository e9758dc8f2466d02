// The host stands in for the engine's player loop and scene files: it sets the player's paths,
// builds each scene's objects as its scene file would (Scenes.cs), loads the first scene and steps
// frames in real time, forwarding commands read from standard input, one a line:
//   look YAW PITCH   turn the head, in degrees: yaw to the right of forward, pitch up
//                    (a link at offset ratios x,y sits at yaw 3.6*x, pitch 1.8*(y-50))
//   wait SECONDS     keep stepping frames that long before the next command
//   key NAME         a key (KeyCode name, e.g. escape) pressed during the next frame
//   button           the VR controller's button (Daydream click, Gear VR) pressed during the next frame
//   click LABEL      the GUI button with that label (may be empty) pressed in the next OnGUI pass
//   type NAME TEXT   set the text of the Text on the active object NAME
//   send OBJECT METHOD [ARG]  a message from the device side to the active object OBJECT, as
//                    a native plug-in sends it (e.g. a scanned QR code, a thumbnail's path)
//   open PATH        a file opened from another app: the device's pending intent path
//   tree             print the active objects with the texts and textures of their enabled parts
//                    (after a line '== tree: SCENE, frame N, T s')
//   quit             (end of input quits too, once the current wait is over)
// Options: --scene NAME (first scene, default elsator_awake), --data PATH (persistent data,
// default <temp>/elsator-player/persistent), --streaming PATH (streaming assets, default
// examples/data/streaming of this repository), --fps N (default 30), --editor (run as in the
// editor), --network wifi|carrier|none (the device's network, default wifi), --android (run as on
// an Android phone). `-platform NAME` is left to
// the program, which reads it from the process arguments.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	static float wait_until;
	static readonly Dictionary<string, NetworkReachability> networks = new Dictionary<string, NetworkReachability> {
		{ "wifi", NetworkReachability.ReachableViaLocalAreaNetwork },
		{ "carrier", NetworkReachability.ReachableViaCarrierDataNetwork },
		{ "none", NetworkReachability.NotReachable } };

	static int Main (string[] args) {
		string scene = "elsator_awake", data = null, streaming = null;
		float fps = 30f;
		for (int i = 0; i < args.Length; i++) {
			string a = args[i], v = i + 1 < args.Length ? args[i + 1] : null;
			if (a == "-platform") { i++; continue; }
			if (a == "--editor") { Application.isEditor = true; continue; }
			if (a == "--android") { Application.platform = RuntimePlatform.Android; continue; }
			if (v == null || !a.StartsWith ("--")) return usage ("unexpected argument " + a);
			i++;
			if (a == "--scene") scene = v;
			else if (a == "--data") data = v;
			else if (a == "--streaming") streaming = v;
			else if (a == "--network" && networks.ContainsKey (v)) Application.internetReachability = networks[v];
			else if (a == "--fps" && float.TryParse (v, NumberStyles.Float, CultureInfo.InvariantCulture, out fps) && fps > 0) { }
			else return usage ("unknown option " + a + " " + v);
		}

		Application.persistentDataPath = Path.GetFullPath (data ?? Path.Combine (Path.GetTempPath (), "elsator-player", "persistent"));
		Directory.CreateDirectory (Application.persistentDataPath);
		streaming = streaming ?? find_up (Directory.GetCurrentDirectory ()) ?? find_up (AppContext.BaseDirectory);
		if (streaming == null) return usage ("examples/data/streaming not found; give --streaming PATH");
		Application.streamingAssetsPath = Path.GetFullPath (streaming);
		Engine.scene_builder = Scenes.build;

		var input = new BlockingCollection<string> ();
		new Thread (() => {
			try { string line; while ((line = Console.In.ReadLine ()) != null) input.Add (line); }
			finally { input.CompleteAdding (); }
		}) { IsBackground = true, Name = "stdin" }.Start ();

		Engine.load_level (scene);
		float dt = 1f / fps;
		var clock = Stopwatch.StartNew ();
		double due = 0;
		bool quit = false;
		while (!quit && !Application.quit_requested) {
			string line;
			while (!quit && Engine.time >= wait_until && input.TryTake (out line)) quit = !run (line);
			if (quit || (input.IsCompleted && Engine.time >= wait_until)) break;
			Engine.step (dt);
			// Real time: sleep until the next frame is due; after a long stall, go on from now.
			due += dt;
			double ahead = due - clock.Elapsed.TotalSeconds;
			if (ahead > 0) Thread.Sleep (TimeSpan.FromSeconds (ahead));
			else if (ahead < -0.5) due = clock.Elapsed.TotalSeconds;
		}
		if (!Application.quit_requested) Application.Quit ();
		return 0;
	}

	static int usage (string why) {
		Console.Error.WriteLine ("[host] " + why);
		Console.Error.WriteLine ("usage: Player [--scene NAME] [--data PATH] [--streaming PATH] [--fps N] [--editor] [--network wifi|carrier|none] [--android] [-platform NAME] < commands");
		return 2;
	}

	// examples/data/streaming in dir or one of its parents.
	static string find_up (string dir) {
		for (var d = new DirectoryInfo (dir); d != null; d = d.Parent) {
			string p = Path.Combine (d.FullName, "examples", "data", "streaming");
			if (Directory.Exists (p)) return p;
		}
		return null;
	}

	// One command; false to quit.
	public static bool run (string line) {
		line = line.Trim ();
		string[] w = line.Split (new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith ("#")) return true;
		string rest = line.Substring (w[0].Length).Trim ();
		float a, b;
		switch (w[0]) {
		case "look":
			if (w.Length == 3 && num (w[1], out a) && num (w[2], out b)) { look (a, b); return true; }
			break;
		case "wait":
			if (w.Length == 2 && num (w[1], out a)) { wait_until = Engine.time + a; return true; }
			break;
		case "key":
			KeyCode key;
			if (w.Length == 2 && Enum.TryParse (w[1], true, out key)) { Engine.press_key (key); return true; }
			break;
		case "button":
			Engine.press_button ();
			return true;
		case "click":
			Engine.click (rest);
			return true;
		case "type":
			if (w.Length >= 2) { type (w[1], w.Length == 3 ? w[2] : ""); return true; }
			break;
		case "send":
			string[] m = line.Split (new[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
			var target = m.Length >= 3 ? GameObject.Find (m[1]) : null;
			if (target != null) { target.SendMessage (m[2], m.Length == 4 ? m[3] : null, SendMessageOptions.DontRequireReceiver); return true; }
			break;
		case "open":
			if (rest != "") { AndroidJavaObject.intent_path = rest; return true; }
			break;
		case "tree":
			Console.Out.Write ("== tree: " + Application.loadedLevelName + ", frame " + Engine.frame_count
				+ ", " + Engine.time.ToString ("0.00", CultureInfo.InvariantCulture) + " s\n" + Engine.tree ());
			Console.Out.Flush ();
			return true;
		case "quit":
			return false;
		}
		Console.Error.WriteLine ("[host] bad command: " + line);
		return true;
	}

	static bool num (string s, out float v) => float.TryParse (s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

	// The head the controller uses (head_object), else the Elravex head, else the main camera; an
	// enabled Elravex head follows its tracker (gyro_head or ekf_head), so the tracker is turned.
	static void look (float yaw, float pitch) {
		Transform head = null;
		foreach (var g in Engine.all_objects ()) {
			var c = g.GetComponent<elsator_base> ();
			if (c != null && c.head_object != null && c.head_object.activeInHierarchy) head = c.head_object.transform;
			var h = g.GetComponent<ElravexHead> ();
			if (head == null && h != null && g.activeInHierarchy) head = h.transform;
		}
		if (head == null && Camera.main != null) head = Camera.main.transform;
		if (head == null) { Console.Error.WriteLine ("[host] look: no head in this scene"); return; }
		var eh = head.GetComponent<ElravexHead> ();
		if (eh != null && eh.enabled && eh.target != null) head = eh.target;
		head.rotation = Quaternion.Euler (-pitch, yaw, 0f);
	}

	static void type (string name, string text) {
		var g = GameObject.Find (name);
		var t = g != null ? g.GetComponent<Text> () : null;
		if (t == null) Console.Error.WriteLine ("[host] type: no active object " + name + " with a Text");
		else t.text = text;
	}
}
