public static class InstanceUIExtension {
	/// <summary>
	/// Returns value, marking ui dirty when it differs from current.
	/// </summary>
	public static string SetWithDirtyCheck (this string current, string value, InstanceUI ui) {
		if (current != value && ui != null) {
			ui.dirty = true;
		}
		return value;
	}
}
