// Stands in for the Unity engine: WWW, a real HTTP request (GET, or POST with data) run in the background.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		// Cookies are sent only as the caller's headers give them; bodies are not unpacked.
		static readonly HttpClient sClient = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly string mUrl;
		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		readonly Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();
		byte[] mBytes = new byte[0];
		string mError;
		long mLength = -1;
		int mDownloaded;
		volatile bool mDone;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			mUrl = url;
			threadPriority = ThreadPriority.Normal;
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (DictionaryEntry h in headers)
				{
					string name = h.Key.ToString();
					string value = h.Value == null ? "" : h.Value.ToString();
					if (name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						if (request.Content != null)
						{
							request.Content.Headers.Remove(name);
							request.Content.Headers.TryAddWithoutValidation(name, value);
						}
					}
					else
					{
						request.Headers.Remove(name);
						request.Headers.TryAddWithoutValidation(name, value);
					}
				}
			}
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await sClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, mCancel.Token))
				{
					mResponseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						AddHeader(h);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						AddHeader(h);
					mLength = response.Content.Headers.ContentLength ?? -1;
					MemoryStream body = new MemoryStream();
					using (Stream stream = await response.Content.ReadAsStreamAsync(mCancel.Token))
					{
						byte[] buffer = new byte[16384];
						int read;
						while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, mCancel.Token)) > 0)
						{
							body.Write(buffer, 0, read);
							mDownloaded += read;
						}
					}
					mBytes = body.ToArray();
					if (!response.IsSuccessStatusCode)
						mError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				while (e.InnerException != null)
					e = e.InnerException;
				mError = e.Message;
			}
			finally
			{
				request.Dispose();
				mDone = true;
			}
		}

		// Keys in capitals, as the engine gives them; a header sent more than once keeps its last value.
		void AddHeader(KeyValuePair<string, IEnumerable<string>> header)
		{
			foreach (string value in header.Value)
				mResponseHeaders[header.Key.ToUpperInvariant()] = value;
		}

		public override bool keepWaiting
		{
			get { return !mDone; }
		}

		public bool isDone
		{
			get { return mDone; }
		}

		// Null while the request runs and when it succeeded.
		public string error
		{
			get { return mDone ? mError : null; }
		}

		public float progress
		{
			get
			{
				if (mDone)
					return 1f;
				return mLength > 0 ? Mathf.Clamp01((float)mDownloaded / mLength) : 0f;
			}
		}

		public int bytesDownloaded
		{
			get { return mDownloaded; }
		}

		public byte[] bytes
		{
			get { return mDone ? mBytes : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return mDone ? mResponseHeaders : new Dictionary<string, string>(); }
		}

		public string url
		{
			get { return mUrl; }
		}

		// Images are not decoded: a blank texture, new on each call as in the engine.
		public Texture2D texture
		{
			get { return new Texture2D(1, 1); }
		}

		// Kept for the caller; the request runs on the thread pool whatever its priority.
		public ThreadPriority threadPriority { get; set; }

		// Stops a request still running.
		public void Dispose()
		{
			mCancel.Cancel();
		}
	}
}
