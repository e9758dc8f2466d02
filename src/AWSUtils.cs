using UnityEngine;
using System;
using System.IO;
using System.Net.Http;

/// <summary>
/// Lazily created singleton uploading files to the S3 bucket: an HTTP PUT of the file to
/// <bucket>/<key>, at the API address in Local mode. Fire-and-forget.
/// </summary>
public class AWSUtils {
	protected static AWSUtils instance = null;

	public string bucket = string.Empty;

	private AWSUtils () {
	}

	public void init (string cognito_pool_id, string bucket) {
		this.bucket = bucket;
	}

	public string get_upload_url (string remote_key) {
		string key = remote_key.Replace ('\\', '/').TrimStart ('/');
		if (Core.get_instance ().is_local_mode ()) {
			return Core.get_instance ().api_url + bucket + "/" + key;
		}
		return "https://s3.amazonaws.com/" + bucket + "/" + key;
	}

	public async void upload (string local_path, string remote_key) {
		string url = get_upload_url (remote_key);
		try {
			byte[] bytes = await File.ReadAllBytesAsync (local_path).ConfigureAwait (false);
			using (var content = new ByteArrayContent (bytes))
			using (var response = await HttpTask.client.PutAsync (url, content).ConfigureAwait (false)) {
				Debug.Log ("AWSUtils.upload: " + url + " " + (int)response.StatusCode);
			}
		} catch (Exception e) {
			Debug.Log ("AWSUtils.upload failed: " + url + " " + e.Message);
		}
	}

	public static AWSUtils get_instance () {
		if (instance == null) {
			instance = new AWSUtils ();
		}
		return instance;
	}
}
