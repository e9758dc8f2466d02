/*
 * Drives the player through start-up and checks the scene it lands on, the cached bundle and the
 * package hash, then checks which scene follows the awake scene when a splash branding is added.
 * Each theory case resets the player, writes an edited bundle to the cache and loads the awake
 * scene again.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartupTests {
	[Fact]
	public void start_up_caches_the_packaged_bundle_and_opens_the_viewer () {
		Player.start ();
		Assert.True (Player.until (() => Application.loadedLevelName == "elsator_cinema"));
		// The dynamic fetch rewrites the cache on a worker thread and may end after the viewer opens.
		Assert.True (Player.until (() => DataManager.get_instance ().ready_to_initialize));
		// Once the data manager is ready, the persistent copy of the bundle must match the
		// packaged copy in streaming assets byte for byte as text.
		Assert.Equal (File.ReadAllText (Path.Combine (Application.streamingAssetsPath, "bundle.txt")),
			File.ReadAllText (Path.Combine (Application.persistentDataPath, "bundle.txt")));
		Assert.Equal ("7e1b5a9c3d204f68", Core.get_instance ().package_hash);
	}

	[Theory]
	[InlineData ("video", false, "elsator_splash_movie")]
	[InlineData ("video", true, "elsator_begin")]
	[InlineData ("image", false, "elsator_begin")]
	public void splash_video_of_branding_82_opens_first_outside_the_editor (string element, bool editor, string scene) {
		Player.reset ();
		Application.isEditor = editor;
		// Single quotes keep the JSON fragment free of escapes and become double quotes on the
		// next line; the trailing comma lets it sit before the first existing branding. For
		// element "video" the file is file_clip, otherwise file_lobby.
		string splash = "{'_id': 'splash', 'branding_level_id': 82, 'file': 'file_" + (element == "video" ? "clip" : "lobby") + "'},";
		File.WriteAllText (TestData.cache, TestData.example.Replace ("\"brandings\": [", "\"brandings\": [" + splash.Replace ('\'', '"')));
		Engine.load_level ("elsator_awake");
		// Waits up to 5 for any scene change away from the awake scene, so the next line sees the
		// first scene opened.
		Assert.True (Player.until (() => Application.loadedLevelName != "elsator_awake", 5));
		Assert.Equal (scene, Application.loadedLevelName);
	}
}
