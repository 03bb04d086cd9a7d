// Stands in for the HTTP library's request: sent through one shared HttpClient with the
// CookieJar's cookies; the callback runs on the main thread in a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

		public Uri uri;
		string method;
		public Response response;
		public Exception exception;
		public bool isDone;
		public long responseTime;
		public RequestState state = RequestState.Waiting;

		byte[] body;
		string contentType;

		public Request(string method, string url)
		{
			this.method = method.ToUpperInvariant();
			uri = new Uri(url, UriKind.RelativeOrAbsolute);
		}

		public Request(string method, string url, WWWForm form) : this(method, url)
		{
			body = form.data;
			contentType = form.headers["Content-Type"];
		}

		public Request(string method, string url, Hashtable data) : this(method, url)
		{
			body = Encoding.UTF8.GetBytes(JSON.JsonEncode(data));
			contentType = "application/json";
		}

		public void Send()
		{
			Send(null);
		}

		public void Send(Action<Request> callback)
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
			string cookies = uri.IsAbsoluteUri ? CookieJar.Instance.GetCookieHeader(uri) : "";
			if (cookies != "")
				message.Headers.Add("Cookie", cookies);
			if (body != null)
			{
				message.Content = new ByteArrayContent(body);
				message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
			}
			MainThread.BeginWork();
			Task.Run(async () => {
				Stopwatch timer = Stopwatch.StartNew();
				Response received = null;
				IEnumerable<string> setCookies = null;
				Exception error = null;
				try
				{
					using (HttpResponseMessage answer = await client.SendAsync(message))
					{
						received = new Response { request = this, status = (int)answer.StatusCode, bytes = await answer.Content.ReadAsByteArrayAsync() };
						answer.Headers.TryGetValues("Set-Cookie", out setCookies);
					}
				}
				catch (Exception e)
				{
					error = e;
				}
				long elapsed = timer.ElapsedMilliseconds;
				// Posted before EndWork, so a frame that waited for this request runs the callback.
				MainThread.Post(() => {
					if (setCookies != null)
						CookieJar.Instance.SetCookies(uri, setCookies);
					responseTime = elapsed;
					response = received;
					exception = error;
					state = RequestState.Done;
					isDone = true;
					if (callback != null)
						callback(this);
				});
				MainThread.EndWork();
			});
		}
	}
}
