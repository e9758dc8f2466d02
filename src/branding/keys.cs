namespace branding {
	/// <summary>
	/// Branding level ids of the viewer switches read with ElsatorBranding.get_bool.
	/// </summary>
	public static class keys {
		public const int resetCameraOnTap = 301;
		public const int forceVirtualReality = 302;
		public const int enableHeatmapCollection = 303;
		public const int enableVideoControlCanvas = 304;
		public const int showTrackalyzeRemindOverlay = 305;
	}
}
