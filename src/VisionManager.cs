/*
 * Tracks which 30-degree grid cell the view points at, and raises a vision_grid_changed event only
 * when the cell key changes.
 */
using UnityEngine;

public class VisionManager {
	protected static VisionManager instance = null;

	public string last_key = "x0_y90";

	public int x_grid;
	public int y_grid = 90;

	private VisionManager(){}

	public void update(ElsatorMedia media, float x_degree, float y_degree) {

		x_grid = calc_grid (x_degree, false);
		y_grid = calc_grid (y_degree, true);

		var key = "x" + x_grid + "_" + "y" +y_grid;
		if (last_key != key) {
			last_key = key;
			EventManager.get_instance().execute("vision_grid_changed", new LoggingManager.LogData("vision_grid_changed", media, new LoggingManager.LogDataVision(last_key, x_grid, y_grid)));
		}
	}

	public int calc_grid(float v, bool positive) {
		int step = 30;

		// Adding half a step rounds to the nearest multiple of 30: 44 gives floor(59/30)*30=30,
		// and 46 gives 60. With positive set, -20 gives -30, which becomes 330.
		var m = v + step/2f;
		int grid = (int)(Mathf.Floor (m/step))*step;

		if (positive && grid < 0) {
			grid = 360 + grid;
		}

		return grid;
	}






	// Singleton stuff
	public static VisionManager get_instance() {
	
		if (instance == null) {
			instance = new VisionManager();
		}
		return instance;
	}
}
