namespace ElsatorAPI {
	/// <summary>
	/// Nothing is used from this namespace; the type lets its using lines compile.
	/// </summary>
	internal static class namespace_holder {
	}
}
