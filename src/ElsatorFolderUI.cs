/*
 * Keeps a folder's list-entry text in step with its ElsatorFolder. The updated flag caches the
 * result, so later sync calls do nothing until the entry is dirty or a sync is forced.
 */
using UnityEngine;

public class ElsatorFolderUI : InstanceUI {

	public bool updated = false;
	
	public string name_text = string.Empty;
	public string thumbnail_rawimage = string.Empty;
	
	public void sync(ElsatorFolder instance, bool force_dirty = false) {
		
		if(dirty || force_dirty) {
			updated = false;
		}
		
		if(updated) return;
				
		// With list labels disabled the name is set to empty, so no stale label stays on screen.
		if(Core.get_instance().enable_label_in_list) {
			this.name_text = this.name_text.SetWithDirtyCheck(instance.label, this);
		}
		else {
			this.name_text = this.name_text.SetWithDirtyCheck(string.Empty, this);	
		}
		
		updated = true;
	}
}
