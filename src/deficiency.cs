/// <summary>
/// Branding level ids of the app's own settings.
/// </summary>
public static class deficiency {
	/// <summary>
	/// Its text replaces the root of the external media storage.
	/// </summary>
	public const int BRANDING_EXTERNAL_STORAGE_PATH = 306;
}
