/*
 * Wraps one HTTP call in its own GameObject. GetNewRequest creates it, and SetRequest and
 * SetAuthorization configure it. SendRequest then starts a coroutine that builds the headers,
 * waits on WWW, runs the success or failure callback and destroys the object. Foreground requests
 * also raise the static started and completed events around the wait.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obtebex.Remote {

	/// <summary>
	/// Sends one APIRequest to the game's API from its own GameObject, calls back on the frame
	/// loop and destroys its GameObject after.
	/// </summary>
	public class RemoteRequest : MonoBehaviour {

		public delegate void RequestEvent();
		public static event RequestEvent OnRequestStarted;
		public static event RequestEvent OnRequestCompleted;

		private const string defaultApiUrl = "http://127.0.0.1:5080/";

		private APIRequest request;
		private string authorization;

		public static string ApiUrl {
			get {
				string url = Environment.GetEnvironmentVariable("API_URL");
				// The trailing slash is trimmed because request urls start with one: a base ending
				// in a slash plus /challenge would give a double slash.
				return (string.IsNullOrEmpty(url) ? defaultApiUrl : url).TrimEnd('/');
			}
		}

		public static RemoteRequest GetNewRequest(string name) {
			GameObject go = new GameObject(name);
			return go.AddComponent<RemoteRequest>();
		}

		/// <summary>
		/// A request passed with inBackground false runs in the foreground.
		/// </summary>
		public void SetRequest(APIRequest request, bool inBackground = true) {
			this.request = request;
			request.isInBackground = request.isInBackground && inBackground;
		}

		public void SetAuthorization(string authorization) {
			this.authorization = authorization;
		}

		public void SendRequest() {
			StartCoroutine(Send());
		}

		private IEnumerator Send() {
			Dictionary<string, string> headers = new Dictionary<string, string>();
			if (!string.IsNullOrEmpty(authorization)) {
				headers.Add("Authorization", authorization);
			}

			byte[] payload = request.payload;
			if (request.method != HTTPMethod.GET) {
				headers.Add("Content-Type", "application/x-www-form-urlencoded");
				// WWW sends a GET when its data is null, so an empty body keeps this request a
				// POST.
				if (payload == null) {
					payload = new byte[0];
				}
			}
			// WWW sends only GET and POST.
			if (request.method == HTTPMethod.PUT) {
				headers.Add("X-HTTP-Method-Override", "PUT");
			}

			if (!request.isInBackground && OnRequestStarted != null) {
				OnRequestStarted();
			}

			WWW www = new WWW(ApiUrl + request.url, request.method == HTTPMethod.GET ? null : payload, headers);
			yield return www;

			if (!request.isInBackground && OnRequestCompleted != null) {
				OnRequestCompleted();
			}

			APIResponse response = new APIResponse { body = www.text };
			// Success depends only on WWW reporting no error. The failure callback still gets the
			// response body, which callers read for the error message.
			if (string.IsNullOrEmpty(www.error)) {
				if (request.successCallback != null) {
					request.successCallback(response, request.successCallbackArgs);
				}
			} else {
				Debug.Log("Request " + name + " failed : " + www.error);
				if (request.failureCallback != null) {
					request.failureCallback(response, request.failureCallbackArgs);
				}
			}

			// The object is destroyed only after the callback returns, so each object serves
			// exactly one request.
			Destroy(gameObject);
		}
	}
}
