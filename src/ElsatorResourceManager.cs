using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cache of textures loaded from Resources, so packaged images are decoded once.
/// </summary>
public class ElsatorResourceManager {

	protected static ElsatorResourceManager instance = null;

	Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D> ();

	private ElsatorResourceManager()
	{
	}

	/// <summary>
	/// Loads on a later frame (the engine loads resources on the main thread), then calls on_done,
	/// so a chain of preloads spreads over frames.
	/// </summary>
	public void cache_texture_async(string resource_path, System.Action on_done)
	{
		parse_base.run_on_main_thread (() => {
			load_texture (resource_path);
			on_done ();
		});
	}

	/// <summary>
	/// The cached texture, loaded on a miss; null when the resource is not a texture.
	/// </summary>
	public Texture2D load_texture(string resource_path)
	{
		Texture2D texture;
		if (!textures.TryGetValue (resource_path, out texture)) {
			texture = Resources.Load (resource_path) as Texture2D;
			if (texture != null) {
				textures [resource_path] = texture;
			}
		}
		return texture;
	}

	public static ElsatorResourceManager get_instance()
	{
		if (instance == null) {
			instance = new ElsatorResourceManager ();
		}
		return instance;
	}
}
