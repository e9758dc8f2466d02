// Test side of the host: starts the program as examples/Player does (its scene builder and its
// commands), with fresh program state, against the backend stand-in on localhost:1337 serving a
// copy of examples/data.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

public static class Player {
	public const string api = "http://localhost:1337/";
	public static readonly string repo = find_repo ();
	static readonly string root = Path.Combine (Path.GetTempPath (), "elsator-tests-" + Environment.ProcessId);
	// The backend's data folder: a copy of examples/data; what the program posts lands in received/.
	public static readonly string server_data = Path.Combine (root, "server");
	static IDisposable server;
	// The program's static fields as they were before it first ran.
	static (FieldInfo, object)[] initial;

	// The repository this file was compiled from.
	static string find_repo ([CallerFilePath] string here = "") {
		return Path.GetFullPath (Path.Combine (Path.GetDirectoryName (here), "..", ".."));
	}

	/// <summary>
	/// A program that never ran: engine objects gone, the program's statics back to their initial
	/// values, empty persistent folder, streaming assets of the example, nothing received yet.
	/// </summary>
	public static void reset () {
		// The previous run's HTTP tasks end first: their continuations reach the program's
		// singletons and persistent folder.
		var in_flight = (System.Collections.ICollection)typeof (HttpTask).GetField ("cancellations", BindingFlags.NonPublic | BindingFlags.Static).GetValue (null);
		var clock = System.Diagnostics.Stopwatch.StartNew ();
		while (in_flight.Count > 0 && clock.Elapsed.TotalSeconds < 5) Thread.Sleep (20);
		Thread.Sleep (100);
		Engine.reset ();
		if (initial == null) {
			initial = typeof (Core).Assembly.GetTypes ()
				.Where (t => !t.IsGenericTypeDefinition && t.GetCustomAttribute<CompilerGeneratedAttribute> () == null)
				.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where (f => !f.IsLiteral && !f.IsInitOnly)
				.Select (f => (f, f.GetValue (null))).ToArray ();
		}
		foreach (var (f, v) in initial) {
			// A collection starts again as a copy of its initial contents.
			var copy = v is System.Collections.IEnumerable && !(v is string) ? v.GetType ().GetConstructor (new[] { v.GetType () }) ?? v.GetType ().GetConstructors ().FirstOrDefault (c => c.GetParameters ().Length == 1 && c.GetParameters ()[0].ParameterType.IsAssignableFrom (v.GetType ())) : null;
			f.SetValue (null, copy != null ? copy.Invoke (new[] { v }) : v);
		}
		string run = Path.Combine (root, "run");
		for (int i = 0; Directory.Exists (run); i++) {
			try { Directory.Delete (run, true); } catch (IOException) when (i < 30) { Thread.Sleep (100); }
		}
		Application.persistentDataPath = Directory.CreateDirectory (Path.Combine (run, "persistent")).FullName;
		Application.streamingAssetsPath = Path.Combine (repo, "examples", "data", "streaming");
		Application.isEditor = false;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Application.platform = RuntimePlatform.LinuxPlayer;
		Engine.scene_builder = Scenes.build;
		Engine.log = Environment.GetEnvironmentVariable ("ELSATOR_TEST_LOG") is string l ? new StreamWriter (l, true) { AutoFlush = true } : TextWriter.Null;
		if (server == null) {
			copy (Path.Combine (repo, "examples", "data"), server_data);
			Directory.CreateDirectory (Path.Combine (server_data, "remote"));
			server = BackendServer.start (1337, server_data);
		}
		string received = Path.Combine (server_data, "received");
		if (Directory.Exists (received)) Directory.Delete (received, true);
	}

	static void copy (string from, string to) {
		Directory.CreateDirectory (to);
		foreach (var f in Directory.GetFiles (from)) File.Copy (f, Path.Combine (to, Path.GetFileName (f)), true);
		foreach (var d in Directory.GetDirectories (from)) copy (d, Path.Combine (to, Path.GetFileName (d)));
	}

	/// <summary>Fresh program started at scene (the host's first scene by default).</summary>
	public static void start (string scene = "elsator_awake") {
		reset ();
		Engine.load_level (scene);
		step ();
	}

	/// <summary>One frame of 1/30 s; a short real pause lets the program's HTTP tasks progress.</summary>
	public static void step () {
		Thread.Sleep (1);
		Engine.step (1f / 30f);
	}

	/// <summary>
	/// Steps frames until the condition holds, for at most seconds of engine time and of real time
	/// (the backend answers in real time).
	/// </summary>
	public static bool until (Func<bool> condition, float seconds = 15f) {
		float end = Engine.time + seconds;
		var clock = System.Diagnostics.Stopwatch.StartNew ();
		while (!condition ()) {
			if (Engine.time > end && clock.Elapsed.TotalSeconds > seconds) return false;
			step ();
		}
		return true;
	}

	public static void wait (float seconds) {
		until (() => false, seconds);
	}

	/// <summary>The host's commands (look, key, click, type, tree); wait steps frames here.</summary>
	public static void run (params string[] commands) {
		foreach (var c in commands) {
			if (c.StartsWith ("wait ")) wait (float.Parse (c.Substring (5), System.Globalization.CultureInfo.InvariantCulture));
			else Program.run (c);
		}
	}

	public static ElsatorMedia media (string id) {
		return DataManager.get_instance ().medias.First (m => m._id == id);
	}

	public static GameObject find (string name) {
		return Engine.all_objects ().FirstOrDefault (g => g.name == name && g.activeInHierarchy);
	}

	/// <summary>Texts of what the backend received under received/path.</summary>
	public static string[] received (string path) {
		string dir = Path.Combine (server_data, "received", path);
		return Directory.Exists (dir) ? Directory.GetFiles (dir, "*", SearchOption.AllDirectories).OrderBy (f => f).Select (File.ReadAllText).ToArray () : new string[0];
	}
}
