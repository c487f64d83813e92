// Stand-in of the Unity engine: WWW (real HTTP through HttpClient; complete on a frame after the answer arrived).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
		static int s_game;		// counts PlayerHost resets: an answer to a request of an earlier game leaves PendingIO alone

		static WWW() { PlayerHost.Resetting += () => Interlocked.Increment(ref s_game); }

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		Task<(byte[] bytes, string error)> m_task;
		int m_pending;		// 1 while the request counts in PlayerHost.PendingIO
		int m_game;
		bool m_done, m_disposed;
		byte[] m_bytes = new byte[0];
		string m_error;
		AssetBundle m_bundle;
		Texture2D m_texture;

		public WWW(string _url) : this(_url, (WWWForm)null) { }

		// a POST of the form's fields
		public WWW(string _url, WWWForm _form)
		{
			m_url = _url;
			Begin(() => Fetch(_form, null));
		}

		WWW(string _url, string _cacheFile)
		{
			m_url = _url;
			if (File.Exists(_cacheFile)) Begin(() => ReadCache(_cacheFile));
			else Begin(() => Fetch(null, _cacheFile));
		}

		// an asset bundle from the cache when that version is there, else downloaded and kept in the cache
		public static WWW LoadFromCacheOrDownload(string _url, int _version)
		{
			return new WWW(_url, Caching.PathOf(_url, _version));
		}

		public static string EscapeURL(string _s)
		{
			return WebUtility.UrlEncode(_s);
		}

		public override bool keepWaiting { get { return !isDone; } }

		public bool isDone { get { return m_done || m_disposed; } }

		public float progress { get { return isDone ? 1f : 0f; } }

		// null on success; "<status> <reason>" for an HTTP failure, the exception's text when no answer came
		public string error { get { return m_done ? m_error : null; } }

		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				int bom = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, bom, m_bytes.Length - bom);
			}
		}

		// a texture named after the URL (the size of a PNG's header, else 2 x 2)
		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					bool png = m_bytes.Length >= 24 && m_bytes[1] == 'P' && m_bytes[2] == 'N' && m_bytes[3] == 'G';
					m_texture = new Texture2D(png ? BigEndian(16) : 2, png ? BigEndian(20) : 2) { name = m_url };
				}
				return m_texture;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_bundle == null && m_done && m_error == null) m_bundle = AssetBundle.FromBytes(m_bytes, m_url);
				return m_bundle;
			}
		}

		public void Dispose()
		{
			if (m_disposed) return;
			m_disposed = true;
			m_cancel.Cancel();
			Release();
		}

		int BigEndian(int _at)
		{
			return m_bytes[_at] << 24 | m_bytes[_at + 1] << 16 | m_bytes[_at + 2] << 8 | m_bytes[_at + 3];
		}

		void Begin(Func<Task<(byte[], string)>> _work)
		{
			m_pending = 1;
			m_game = s_game;
			Interlocked.Increment(ref PlayerHost.PendingIO);
			m_task = Task.Run(_work);
			m_task.ContinueWith(_ => Release());
			PlayerHost.Later(Poll);
		}

		// decrements PendingIO once, when the answer arrived or the request was dropped
		void Release()
		{
			if (Interlocked.Exchange(ref m_pending, 0) == 1 && m_game == s_game) Interlocked.Decrement(ref PlayerHost.PendingIO);
		}

		// on a later frame: done once the answer is there
		void Poll()
		{
			if (m_disposed) return;
			if (!m_task.IsCompleted)
			{
				PlayerHost.Later(Poll);
				return;
			}
			(m_bytes, m_error) = m_task.Result;
			m_done = true;
		}

		static Task<(byte[], string)> ReadCache(string _file)
		{
			try { return Task.FromResult((File.ReadAllBytes(_file), (string)null)); }
			catch (Exception e) { return Task.FromResult((new byte[0], e.Message)); }
		}

		async Task<(byte[], string)> Fetch(WWWForm _form, string _cacheFile)
		{
			try
			{
				using (var req = new HttpRequestMessage(_form == null ? HttpMethod.Get : HttpMethod.Post, m_url))
				{
					if (_form != null)
					{
						req.Content = new ByteArrayContent(_form.data);
						foreach (var h in _form.headers) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					using (HttpResponseMessage res = await s_client.SendAsync(req, m_cancel.Token).ConfigureAwait(false))
					{
						byte[] body = await res.Content.ReadAsByteArrayAsync(m_cancel.Token).ConfigureAwait(false);
						if (!res.IsSuccessStatusCode) return (body, (int)res.StatusCode + " " + res.ReasonPhrase);
						if (_cacheFile != null)
						{
							Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
							File.WriteAllBytes(_cacheFile, body);
						}
						return (body, null);
					}
				}
			}
			catch (Exception e)
			{
				while (e.InnerException != null) e = e.InnerException;
				return (new byte[0], e.Message);
			}
		}
	}
}
