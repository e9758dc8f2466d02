/*
 * Builds a form-encoded or JSON body, sends it as a POST through the shared HttpTask client, and
 * keeps the credential pair as shared state that each send reads when it starts. The async send
 * resumes off the main thread, so the result is handed to the callback through
 * parse_base.run_on_main_thread.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using simple_json;

/// <summary>
/// Lazily created singleton posting to the API address (Core.api_url + path). The callback gets
/// the response body, or null on any failure, on the main thread.
/// </summary>
public class ApiManager {
	protected static ApiManager instance = null;

	string credential_key = string.Empty;
	string credential_secret = string.Empty;

	private ApiManager () {
	}

	/// <summary>
	/// Credentials from the editor's QR code, sent with every later request.
	/// </summary>
	public void set_credential (string key, string secret) {
		credential_key = key;
		credential_secret = secret;
	}

	public void post (string path, Dictionary<string, string> fields, Action<string> on_result) {
		send (path, new FormUrlEncodedContent (fields), on_result);
	}

	public void post_object (string path, object payload, Action<string> on_result) {
		send (path, new StringContent (JsonFill.instance_to_json_string (payload), Encoding.UTF8, "application/json"), on_result);
	}

	async void send (string path, HttpContent content, Action<string> on_result) {
		string url = Core.get_instance ().api_url + path;
		string body = null;
		try {
			using (var request = new HttpRequestMessage (HttpMethod.Post, url)) {
				request.Content = content;
				// The header goes only once a non-empty key is set; the secret may be empty,
				// giving "key:" before Base64 encoding.
				if (credential_key != string.Empty) {
					request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue ("Basic",
						Convert.ToBase64String (Encoding.UTF8.GetBytes (credential_key + ":" + credential_secret)));
				}
				// ConfigureAwait(false) lets the code after the awaits run on a pool thread.
				using (var response = await HttpTask.client.SendAsync (request).ConfigureAwait (false)) {
					if (response.IsSuccessStatusCode) {
						body = await response.Content.ReadAsStringAsync ().ConfigureAwait (false);
					} else {
						Debug.Log ("ApiManager: " + url + " answered " + (int)response.StatusCode);
					}
				}
			}
		} catch (Exception e) {
			Debug.Log ("ApiManager: " + url + " failed: " + e.Message);
		}
		// body is still null here after a non-success status or an exception.
		if (on_result != null) {
			parse_base.run_on_main_thread (() => on_result (body));
		}
	}

	public static ApiManager get_instance () {
		if (instance == null) {
			instance = new ApiManager ();
		}
		return instance;
	}
}
