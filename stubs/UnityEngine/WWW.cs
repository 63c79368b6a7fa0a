// Part of the stand-in for the Unity engine: WWW (real HTTP with HttpClient) and WWWForm.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	/// <summary>
	/// One HTTP request, started at once and run in the background: GET when there is no body,
	/// else POST with the body and the headers. A coroutine's `yield return www` resumes once it is done.
	/// </summary>
	public sealed class WWW {
		static readonly HttpClient client = new HttpClient();

		readonly Task m_Task;
		byte[] m_Bytes;
		string m_Error;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			m_Task = Task.Run(() => Send(url, postData, headers));
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers) {
			try {
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) {
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				if (headers != null) {
					foreach (var header in headers) {
						if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) {
							if (request.Content != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
						} else if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null) {
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false)) {
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
				}
			} catch (Exception e) {
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		internal bool isDone { get { return m_Task.IsCompleted; } }

		/// <summary>The body as UTF-8 text (the body of an error reply too); empty until done.</summary>
		public string text {
			get { return isDone && m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : ""; }
		}

		/// <summary>Null when done with a 2xx status; else like "404 Not Found", or the network failure.</summary>
		public string error {
			get { return isDone ? m_Error : null; }
		}

		/// <summary>The downloaded bytes go into the texture (its size read from a PNG or JPEG header).</summary>
		public void LoadImageIntoTexture(Texture2D texture) {
			if (isDone && m_Bytes != null && m_Error == null) texture.LoadImage(m_Bytes);
		}
	}

	public sealed class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i) {
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>The fields, form-encoded ("a=1&amp;b=2").</summary>
		public byte[] data {
			get {
				var body = new StringBuilder();
				foreach (var pair in fields) {
					if (body.Length > 0) body.Append('&');
					body.Append(WebUtility.UrlEncode(pair.Key)).Append("=").Append(WebUtility.UrlEncode(pair.Value));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}
	}
}
