using UnityEngine;
using System;

using UnityEngine.UI;

public class ElsatorDialogDownload : ElsatorDialog {
	public int total_size;

	public ElsatorDialogDownload () {
	}

	public ElsatorDialogDownload(float u, float v, GameObject parent) :
	base(u,v,parent) {

	}

	/// <summary>
	/// This hides the base open rather than overriding it, so a call through a ElsatorDialog
	/// reference runs the empty base method. The dialog opens only while hidden, so a second call
	/// updates the callbacks but not the text.
	/// </summary>
	public new void  open(CacheFileRequest request, Action on_next, Action on_cancel) {
		this.total_size = request.total;
		this.on_next = on_next;
		this.on_cancel = on_cancel;
		if (this.opened != null && !this.opened.activeSelf) {
			this.opened.SetActive (true);
			if (this.text != null) {
				// Converts bytes to MB with one decimal. Example: 5,767,168 gives "5.5". The first
				// division is integer, then a float.
				this.text.text = ElsatorBranding.get_text (88).Replace ("{{total_download_size}}", (this.total_size / 1024 / 1024f).ToString ("0.0"));
			}
		}
	}

	public override void on_yes(){
		// Carrier-network permission is recorded before the next callback runs.
		Core.get_instance ().cache_file_manager.accept_career_network ();
		base.on_yes ();
	}

	public override void on_no(){
		base.on_no ();
	}
}
