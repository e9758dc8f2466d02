using System.IO;
using UnityEngine;
using Xunit;

public class StartupTests {
	[Fact]
	public void start_up_caches_the_packaged_bundle_and_opens_the_viewer () {
		Player.start ();
		Assert.True (Player.until (() => Application.loadedLevelName == "elsator_cinema"));
		Assert.Equal (File.ReadAllText (Path.Combine (Application.streamingAssetsPath, "bundle.txt")),
			File.ReadAllText (Path.Combine (Application.persistentDataPath, "bundle.txt")));
		Assert.Equal ("7e1b5a9c3d204f68", Core.get_instance ().package_hash);
	}
}
