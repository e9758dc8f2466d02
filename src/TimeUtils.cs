using UnityEngine;

/// <summary>
/// Milliseconds on the engine clock (Time.time), which the player advances frame by frame in
/// real time, so timings follow the frames and video playback. Never 0, which callers read as
/// "not started".
/// </summary>
public static class TimeUtils {
	public static int now_in_milliseconds () {
		return 1 + (int)(Time.time * 1000f);
	}

	public static int elapsed_in_milliseconds (int since) {
		return now_in_milliseconds () - since;
	}
}
