// Stand-in for Unity's WWW: a real HTTP GET through System.Net.Http (or a local file read for
// file:// addresses and plain paths), running in the background; a coroutine that yields it
// goes on once it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient();

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;

		public WWW(string url)
		{
			m_Url = url;
			Task.Run(() => Fetch(url));
		}

		async Task Fetch(string url)
		{
			try
			{
				Uri uri;
				if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
				{
					using (HttpResponseMessage resp = await s_Http.GetAsync(uri))
					{
						m_Bytes = await resp.Content.ReadAsByteArrayAsync();
						if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
				else if (uri != null && uri.IsFile)
					m_Bytes = await File.ReadAllBytesAsync(uri.LocalPath);
				else
					m_Error = "<url> malformed";
			}
			catch (Exception e)
			{
				m_Error = e is HttpRequestException || e is IOException || e is UnauthorizedAccessException
					? e.Message : e.GetType().Name + ": " + e.Message;
				m_Bytes = null;
			}
			m_Done = true;
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		public override bool keepWaiting { get { return !m_Done; } }
		// Null while running and when it went well.
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return System.Text.Encoding.UTF8.GetString(b, bom, b.Length - bom);
			}
		}

		public void Dispose() { m_Bytes = null; }
	}
}
