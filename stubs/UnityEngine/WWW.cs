// Part of the engine stand-in (UnityEngine is not rebuilt here): WWW and WWWForm, real HTTP through
// HttpClient. The request counts as work in flight (MainThread) and its result is handed to the
// main thread, so a coroutine waiting on it resumes in a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// WWWForm builds a url-encoded body, or a multipart one once binary data is added; WWW sends
	/// it as a POST, or as a GET without a form, and fills bytes, error and isDone when the reply
	/// arrives.
	/// </summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public byte[] data { get { return Content().ReadAsByteArrayAsync().Result; } }
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", Content().Headers.ContentType.ToString() } }; }
		}

		internal HttpContent Content()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields);
			MultipartFormDataContent multipart = new MultipartFormDataContent("StandInFormBoundary");
			foreach (KeyValuePair<string, string> f in fields)
				multipart.Add(new StringContent(f.Value), f.Key);
			foreach (Tuple<string, byte[], string, string> f in files)
			{
				ByteArrayContent part = new ByteArrayContent(f.Item2);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4);
				multipart.Add(part, f.Item1, f.Item3);
			}
			return multipart;
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		public string url { get; private set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		/// <summary>
		/// This is only 0 before completion and 1 after it, unlike Unity, which reports fractional
		/// download progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
			}
			catch (Exception e)
			{
				Finish(null, e.Message);
				return;
			}
			if (form != null)
				request.Content = form.Content();
			MainThread.BeginWork();
			client.SendAsync(request).ContinueWith(async sent =>
			{
				byte[] body = null;
				string failure = null;
				try
				{
					HttpResponseMessage response = sent.Result;
					body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					failure = (e.InnerException ?? e).Message;
				}
				MainThread.Post(() => Finish(body, failure));
				MainThread.EndWork();
			});
		}

		void Finish(byte[] body, string failure)
		{
			bytes = body ?? new byte[0];
			error = failure;
			isDone = true;
		}

		/// <summary>
		/// The version is ignored and nothing is cached, unlike Unity, which caches by version;
		/// this only downloads.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2) { name = url };
				tex.LoadImage(bytes);
				return tex;
			}
		}

		// The bundle's contents are not loaded: its main asset is a blank one (an AudioClip when the
		// URL names audio, else a GameObject outside the scene).
		AssetBundle bundle;
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle != null || !isDone || error != null)
					return bundle;
				Object main = url.IndexOf("audio", StringComparison.OrdinalIgnoreCase) >= 0 ? new AudioClip() : (Object)GameObject.Prefab(url);
				main.name = url;
				return bundle = new AssetBundle { name = url, mainAsset = main };
			}
		}
	}
}
