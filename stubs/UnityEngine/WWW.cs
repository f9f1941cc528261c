// Stand-in for Unity's WWW: a real GET (or a form POST) over HTTP or file://, done in the background. Through the
// http_proxy setting of the environment where there is one.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private readonly string address;
		private readonly WebRequest request;
		private volatile bool done;
		private volatile float received;
		private string failure;
		private byte[] data = new byte[0];

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			address = url;
			request = WebRequest.Create(url);
			Thread thread = new Thread(() => Fetch(form));
			thread.IsBackground = true;
			thread.Start();
		}

		public bool isDone { get { return done; } }
		public float progress { get { return received; } }
		public string error { get { return failure; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public int size { get { return data.Length; } }
		public string url { get { return address; } }

		// No image decoding: a blank texture.
		public Texture2D texture { get { return new Texture2D(0, 0); } }

		public void Dispose()
		{
			request.Abort();
		}

		private void Fetch(WWWForm form)
		{
			try
			{
				if (form != null)
				{
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					using (Stream body = request.GetRequestStream())
					{
						body.Write(form.data, 0, form.data.Length);
					}
				}
				using (WebResponse response = request.GetResponse())
				using (Stream stream = response.GetResponseStream())
				{
					MemoryStream buffer = new MemoryStream();
					byte[] chunk = new byte[16384];
					int read;
					while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
					{
						buffer.Write(chunk, 0, read);
						if (response.ContentLength > 0)
						{
							received = (float)buffer.Length / response.ContentLength;
						}
					}
					data = buffer.ToArray();
				}
			}
			catch (Exception e)
			{
				HttpWebResponse response = e is WebException ? ((WebException)e).Response as HttpWebResponse : null;
				failure = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
			}
			received = 1;
			done = true;
		}
	}
}
