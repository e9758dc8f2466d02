/*
 * TestData builds bundle JSON from fragments and links it into a freshly reset DataManager.
 * BundleTests uses it to check the linking rules: media without a file are dropped and the rest
 * are ordered, renditions are picked, references are cleared or redirected, and home links and
 * template brandings are built. Other tests check how the cache and a fetched bundle are loaded
 * online and offline, and how CDN, streaming and download URLs are built. The full example is read
 * from the repository, with Lobby relabelled Old lobby, so a cached bundle can be told apart from
 * the served one.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Bundles for the linking rules: JSON written with ' for ".
static class TestData {
	/// <summary>
	/// This is the name of the served bundle under server_data/bundles and the prefix of viewing_id
	/// in the analytics tests.
	/// </summary>
	public const string hash = "7e1b5a9c3d204f68";
	/// <summary>
	/// This is the example tour's bundle as stored in the repository.
	/// </summary>
	public static string example => File.ReadAllText (Path.Combine (Player.repo, "examples", "data", "streaming", "bundle.txt"));
	/// <summary>
	/// This is the cached bundle that the loader reads at start and may overwrite after a fetch.
	/// </summary>
	public static string cache => Path.Combine (Application.persistentDataPath, "bundle.txt");

	/// <summary>
	/// Each argument is the inner text of a JSON array and is spliced in as written; an empty
	/// string gives an empty array. Every single quote becomes a double quote at the end, so no
	/// value may contain an apostrophe.
	/// </summary>
	public static string bundle (string medias = "", string files = "", string links = "", string brandings = "",
		string hotspots = "", string inputs = "", string questions = "", string mode = "Local") {
		return ("{'package_hash': 'h1', 'project': 'p1', 'mode': '" + mode + "', 'data': {'tasks': [], 'actions': [], 'folders': [], 'effects': [], "
			+ "'medias': [" + medias + "], 'files': [" + files + "], 'links': [" + links + "], 'brandings': [" + brandings + "], "
			+ "'hotspots': [" + hotspots + "], 'inputs': [" + inputs + "], 'questions': [" + questions + "]}}").Replace ('\'', '"');
	}

	// A program with its level tables loaded; before runs ahead of linking json.
	public static DataManager link (string json, Action<DataManager> before = null) {
		Player.reset ();
		// Core must exist before the callback runs, because callbacks such as the template test
		// edit template_levels that Core loads.
		Core.get_instance ();
		before?.Invoke (DataManager.get_instance ());
		// Linking reads the level tables, including any edits made by the callback.
		DataManager.get_instance ().init_customizes_with_bundle (json);
		return DataManager.get_instance ();
	}

	public static string[] ids<T> (System.Collections.Generic.IEnumerable<T> items) where T : ElsatorBase {
		// Null items map to null ids, so cleared references can be compared directly, as with the
		// inputs' destinations.
		return items.Select (i => i == null ? null : i._id).ToArray ();
	}
}

public class BundleTests {
	/// <summary>
	/// f is a video allowed to stream but not download. r360 and r180 are its renditions; r360 has
	/// the opposite flags, and r180 has none.
	/// </summary>
	const string files = "{'_id': 'f', 'element': 'video', 'streaming': true, 'download': false},"
		+ "{'_id': 'r360', 'parent': 'f', 'rendition_id': '360_hls', 'streaming': false, 'download': true},"
		+ "{'_id': 'r180', 'parent': 'f', 'rendition_id': '180_hls'}";
	/// <summary>
	/// m2 has no file and is listed between m3 and m1 out of order, so the test sees both dropping
	/// and sorting.
	/// </summary>
	const string medias = "{'_id': 'm3', 'order': 3, 'file': 'f', 'panoramic': '180'},"
		+ "{'_id': 'm1', 'order': 1, 'file': 'f'}, {'_id': 'm2', 'order': 2}";

	/// <summary>
	/// Only a dynamic bundle that is online replaces the cache; the other two rows keep the Old
	/// lobby text.
	/// </summary>
	[Theory]
	[InlineData (true, true)]
	[InlineData (true, false)]
	[InlineData (false, true)]
	public void load_the_tour_fetches_a_dynamic_bundle_and_falls_back_to_the_cache (bool dynamic, bool online) {
		Player.reset ();
		string old = TestData.example.Replace ("\"Lobby\"", "\"Old lobby\"");
		// Turning that enable flag off in the cached bundle makes the bundle not dynamic, so no
		// fetch replaces it.
		if (!dynamic) old = old.Replace ("\"enable\": true", "\"enable\": false");
		File.WriteAllText (TestData.cache, old);
		if (!online) Application.internetReachability = NetworkReachability.NotReachable;
		Engine.load_level ("elsator_awake");
		Assert.True (Player.until (() => Player.find ("canvas_download_or_streaming(Clone)") != null));
		// The home screen always comes from the cache first, whatever the later fetch brings.
		Assert.Equal ("Old lobby", DataManager.get_instance ().medias[0].label);
		string served = File.ReadAllText (Path.Combine (Player.server_data, "bundles", TestData.hash));
		// The wait gives the background fetch time to write the cache before it is compared.
		Player.wait (1);
		Assert.Equal (dynamic && online ? served : old, File.ReadAllText (TestData.cache));
	}

	[Theory]
	[InlineData (TestData.hash, "Lobby", false)]
	[InlineData ("missing", "Old lobby", true)]
	public void online_loader_caches_the_fetched_bundle_or_goes_offline_keeping_the_cache (string hash, string label, bool offline) {
		Player.reset ();
		Core.get_instance ();
		string old = TestData.example.Replace ("\"Lobby\"", "\"Old lobby\"");
		File.WriteAllText (TestData.cache, old);
		// With the served hash, the fetch succeeds and overwrites the cache. With missing, the
		// fetch fails, Core goes offline and the cache is kept.
		ElsatorBundle.update_with_using_cache (hash);
		Assert.True (Player.until (() => DataManager.get_instance ().ready_to_initialize));
		// Before init_customizes, the packaged bundle's media are linked in both cases.
		Assert.Equal ("packaged_media_1", DataManager.get_instance ().medias[0]._id);
		Assert.Equal (offline, Core.get_instance ().offline);
		Assert.Equal (offline, File.ReadAllText (TestData.cache) == old);
		ElsatorBundle.init_customizes ();
		// init_customizes then applies the fetched bundle when online, or the cache when offline,
		// which the label shows.
		Assert.Equal (label, DataManager.get_instance ().medias[0].label);
	}

	[Theory]
	[InlineData (true, "media_lobby")]
	[InlineData (false, "packaged_media_1")]
	public void offline_loader_links_the_cache_else_the_packaged_bundle_and_goes_home (bool cached, string first) {
		Player.reset ();
		Core.get_instance ();
		// Without this file the loader falls back to the packaged bundle.
		if (cached) File.WriteAllText (TestData.cache, TestData.example);
		Application.internetReachability = NetworkReachability.NotReachable;
		ElsatorBundle.update_with_using_cache ("any");
		Assert.Equal (first, DataManager.get_instance ().medias[0]._id);
		// Only the packaged fallback fires on_home itself; with a cache elsator_begin goes home.
		Assert.Equal (cached ? "" : "elsator_cinema", Application.loadedLevelName);
	}

	[Fact]
	public void link_the_bundle_resolves_the_example_tour () {
		Player.start ();
		Assert.True (Player.until (() => Application.loadedLevelName == "elsator_cinema"));
		var data = DataManager.get_instance ();
		Assert.Equal (new[] { "media_lobby", "media_garden", "media_clip" }, TestData.ids (data.medias));
		var link = data.links.First (l => l._id == "link_lobby_garden");
		// References resolve to the same media instances that the lists hold, not to copies.
		Assert.Same (data.medias[0], link.media);
		Assert.Same (data.medias[1], link.destination);
		Assert.Equal ("clip.srt", data.medias[2].subtitle_file.name);
		Assert.Same (data.medias[0], data.hotspots[0].media);
		Assert.Equal ("sign.png", data.hotspots[0].image.name);
		Assert.Same (data.medias[2], data.inputs[0].destination);
		// Each of the three media gets a home link, named with the media id and _home.
		Assert.Equal (3, data.links.Count (l => l._id.EndsWith ("_home")));
		Assert.Equal (new[] { "branding_home_download", "branding_auth" }, TestData.ids (data.before_brandings));
		Assert.Equal ("8b2d4e6f1a03", data.before_brandings[0].template_media.file.hash);
	}

	[Fact]
	public void media_without_file_are_dropped_the_rest_ordered_with_renditions_by_panoramic () {
		var data = TestData.link (TestData.bundle (medias, files));
		// m2 is dropped for lacking a file, and the rest follow their order values.
		Assert.Equal (new[] { "m1", "m3" }, TestData.ids (data.medias));
		var r360 = Assert.Single (data.medias[0].renditions);
		Assert.Equal ("r360", r360._id);
		// Renditions take the parent file's streaming and download flags, not their own.
		Assert.True (r360.streaming);
		Assert.False (r360.download);
		// m1 has no panoramic value and gets r360; m3 is 180 and gets r180.
		Assert.Equal ("r180", Assert.Single (data.medias[1].renditions)._id);
	}

	[Fact]
	public void references_to_dropped_media_are_cleared_and_missing_destinations_lead_to_the_next () {
		var data = TestData.link (TestData.bundle (medias, files,
			links: "{'_id': 'l_next', 'media': 'm1'}, {'_id': 'l_gone', 'media': 'm1', 'destination': 'm2'}, {'_id': 'l_in_gone', 'media': 'm2'}",
			hotspots: "{'_id': 'h', 'media': 'm2'}",
			inputs: "{'_id': 'i_next', 'media': 'm1'}, {'_id': 'i_last', 'media': 'm3'}",
			questions: "{'_id': 'q', 'media': 'm2'}"));
		ElsatorLink link (string id) => data.links.First (l => l._id == id);
		// A link with no destination leads to the next kept media, here m3 after m1.
		Assert.Equal ("m3", link ("l_next").destination._id);
		// A destination that was dropped is cleared, not redirected.
		Assert.Null (link ("l_gone").destination);
		// References held by objects placed in the dropped m2 are cleared too.
		Assert.Null (link ("l_in_gone").media);
		Assert.Null (data.hotspots[0].media);
		Assert.Null (data.questions[0].media);
		// An input on the last media has no next media, so its destination stays null.
		Assert.Equal (new[] { "m3", null }, TestData.ids (data.inputs.Select (i => i.destination)));
	}

	/// <summary>
	/// With no branding 76, or with it enabled, each kept media (m1 and m3) gets a home link.
	/// Disabling it removes both.
	/// </summary>
	[Theory]
	[InlineData ("", 2)]
	[InlineData ("{'_id': 'b', 'branding_level_id': 76, 'enable': true}", 2)]
	[InlineData ("{'_id': 'b', 'branding_level_id': 76, 'enable': false}", 0)]
	public void home_links_follow_branding_76 (string brandings, int home_links) {
		var data = TestData.link (TestData.bundle (medias, files, brandings: brandings));
		var homes = data.links.Where (l => l._id.EndsWith ("_home")).ToList ();
		Assert.Equal (home_links, homes.Count);
		// Each home link is attached to the media whose id it carries.
		Assert.All (homes, l => Assert.Same (data.medias.First (m => m._id + "_home" == l._id), l.media));
	}

	/// <summary>
	/// auth_gone is removed. child and background both have auth_a as parent, but only child is
	/// expected among its children.
	/// </summary>
	const string templates = "{'_id': 'home', 'branding_level_id': 15, 'template_level_id': 1, 'order': 5},"
		+ "{'_id': 'auth_b', 'branding_level_id': 50, 'template_level_id': 2, 'order': 2},"
		+ "{'_id': 'auth_a', 'branding_level_id': 50, 'template_level_id': 2, 'order': 1},"
		+ "{'_id': 'auth_gone', 'branding_level_id': 50, 'template_level_id': 2, 'order': 0, 'removed': true},"
		+ "{'_id': 'media_360', 'branding_level_id': 310, 'template_level_id': 1, 'file': 'f'},"
		+ "{'_id': 'child', 'branding_level_id': 296, 'parent': 'auth_a'},"
		+ "{'_id': 'background', 'branding_level_id': 62, 'parent': 'auth_a'}";

	/// <summary>
	/// Skipping home puts the home branding first despite its order of 5, then the auth brandings
	/// by order (auth_a 1, auth_b 2). Without skipping, home is left out.
	/// </summary>
	[Theory]
	[InlineData (true, "home,auth_a,auth_b")]
	[InlineData (false, "auth_a,auth_b")]
	public void template_brandings_home_first_by_order_with_template_media_when_home_is_skipped (bool skip_home, string expected) {
		var data = TestData.link (TestData.bundle (medias, files, brandings: templates),
			d => d.template_levels[0].app_3d = skip_home);
		Assert.Equal (expected.Split (','), TestData.ids (data.before_brandings));
		Assert.Equal (new[] { "child" }, TestData.ids (data.before_brandings.First (b => b._id == "auth_a").children));
		if (skip_home) {
			// When home is skipped, every before branding shares a template media named
			// template_media. Only the first one's template media carries file f.
			Assert.All (data.before_brandings, b => Assert.Equal ("template_media", b.template_media._id));
			Assert.Equal ("f", data.before_brandings[0].template_media.file._id);
			Assert.Null (data.before_brandings[1].template_media.file);
		} else {
			// Without skipping there is no template media, so the viewer is not opened during
			// brandings.
			Assert.All (data.before_brandings, b => Assert.Null (b.template_media));
		}
	}

	[Fact]
	public void missing_marker_icon_brandings_get_packaged_defaults () {
		var data = TestData.link (TestData.bundle (medias, files, brandings: "{'_id': 'own', 'branding_level_id': 123, 'file': 'f'}"));
		// Levels 122, 124 and 125 have no branding and receive packaged defaults named by file
		// hash, while level 123 keeps its own file f.
		Assert.Equal (new[] { "default_hotspot_icon", "f", "default_input_icon", "default_action_icon" },
			new[] { 122, 123, 124, 125 }.Select (id => ElsatorBranding.get (id)).Select (b => b.file._id == "f" ? "f" : b.file.hash));
		// A default is not added next to a branding that the bundle already gives.
		Assert.Single (data.brandings, b => b.branding_level_id == 123);
	}

	/// <summary>
	/// Local points at localhost:1337 and Development at the dev CDN. Production and any other mode
	/// use the production CDN.
	/// </summary>
	[Theory]
	[InlineData ("Local", "http://localhost:1337")]
	[InlineData ("Development", "http://dev-cdn.media.example")]
	[InlineData ("Production", "http://cdn.media.example")]
	[InlineData ("Other", "http://cdn.media.example")]
	public void cdn_follows_the_bundle_mode (string mode, string cdn) {
		TestData.link (TestData.bundle (medias, files, mode: mode));
		Assert.Equal (cdn, Core.get_instance ().get_cdn_url ());
		ElsatorBundle.bundle_hash = "h1";
		// The bundle URL is the CDN, then /bundles/ and the hash, followed by a query.
		Assert.StartsWith (cdn + "/bundles/h1?", ElsatorBundle.to_url ());
	}

	/// <summary>
	/// These two storage paths differ only in the bucket, which decides whether the dev or the
	/// production CDN is used.
	/// </summary>
	const string s3 = "https://s3.amazonaws.com/media-storage.vrbuilder/content/u1/clip.mp4";
	const string s3_dev = "https://s3.amazonaws.com/dev.media-storage.vrbuilder/content/u1/clip.mp4";

	/// <summary>
	/// For example, s3 with best moves content/u1/clip.mp4 to the CDN as
	/// movie/u1/clip/hls_12M_2048-1536.m3u8. 4k gives the same playlist as best, and safe gives
	/// hls_2M. original keeps the content path, and external returns the given URL.
	/// </summary>
	[Theory]
	[InlineData (s3, "best", "http://cdn.media.example/movie/u1/clip/hls_12M_2048-1536.m3u8")]
	[InlineData (s3_dev, "safe", "http://dev-cdn.media.example/movie/u1/clip/hls_2M.m3u8")]
	[InlineData (s3_dev, "4k", "http://dev-cdn.media.example/movie/u1/clip/hls_12M_2048-1536.m3u8")]
	[InlineData (s3, "original", "http://cdn.media.example/content/u1/clip.mp4")]
	[InlineData (s3, "external", "http://other.example/x.m3u8")]
	[InlineData ("http://localhost:1337/media/clip.mp4", "best", "http://localhost:1337/media/clip/hls_12M_2048-1536.m3u8")]
	[InlineData ("http://localhost:1337/media/clip", "safe", "http://localhost:1337/media/clip/hls_2M.m3u8")]
	public void streaming_paths_rewrite_storage_to_the_cdn (string contents, string rendition, string expected) {
		var file = new ElsatorFile { contents_path = contents };
		Assert.Equal (expected, file.get_streaming_path (rendition, "http://other.example/x.m3u8"));
	}

	[Theory]
	[InlineData (false, "", "http://dev-cdn.media.example/preview/u1/clip.jpg")]
	[InlineData (true, "", "http://cdn.media.example/content/u1/clip.mp4")]
	[InlineData (true, "external", "http://other.example/clip.mp4")]
	public void download_urls_are_the_cdn_preview_original_or_external (bool original, string resolution, string url) {
		// The preview is in the dev bucket while the contents are not, so each URL takes the CDN
		// matching its own storage.
		var file = new ElsatorFile { contents_path = s3, preview_path = "https://s3.amazonaws.com/dev.media-storage.vrbuilder/preview/u1/clip.jpg",
			external_download_url = "http://other.example/clip.mp4", resolution_video = resolution == "" ? "best" : resolution };
		// get_urls yields a single entry whose key is the URL: the preview unless original is
		// asked for, and the external download URL when the resolution is external.
		Assert.Equal (url, Assert.Single (file.get_urls (original)).Key);
	}
}
