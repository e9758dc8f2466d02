/// <summary>
/// View-model base; dirty is set when a synced value changes.
/// </summary>
public class InstanceUI {
	public bool dirty = false;
}
