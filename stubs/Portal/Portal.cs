// Stand-in for the game portal's servers (web, content mirror and API hosts): one HTTP server for every host,
// reached through http_proxy. Portal.exe PORT [CONTENT_FOLDER] (the content folder beside it by default):
//   GET /standalone/updatelistStandaloneWindows.txt   made on each request from the files under windows/
//   GET /standalone/assets/FILE                        windows/AssetBundles/FILE
//   GET /standalone/PATH                               PATH in the content folder (manifest, images, windows/...)
//   POST /api/json/v1                                  prints the event of the "json" form field and answers an
//                                                      mfmessage, or an mferror with errcode 4 when it has no event
// "//" in paths is read as "/"; 404 for what the content lacks. Each request is printed.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

public class Portal
{
	static void Main(string[] args)
	{
		string content = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content"));
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://*:" + args[0] + "/");
		listener.Start();
		Console.WriteLine("Portal on port " + args[0] + ", content from " + content);

		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try
			{
				Answer(context, content);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
			context.Response.Close();
		}
	}

	static void Answer(HttpListenerContext context, string content)
	{
		string path = context.Request.Url.AbsolutePath;
		while (path.Contains("//"))
		{
			path = path.Replace("//", "/");
		}

		byte[] answer = null;
		if (context.Request.HttpMethod == "POST" && path == "/api/json/v1")
		{
			answer = Encoding.UTF8.GetBytes(PostEvent(new StreamReader(context.Request.InputStream).ReadToEnd()));
		}
		else if (path == "/standalone/updatelistStandaloneWindows.txt")
		{
			answer = Encoding.UTF8.GetBytes(UpdateList(Path.Combine(content, "windows")));
		}
		else if (path.StartsWith("/standalone/"))
		{
			string file = Uri.UnescapeDataString(path.Substring("/standalone/".Length));
			if (file.StartsWith("assets/"))
			{
				file = "windows/AssetBundles/" + file.Substring("assets/".Length);
			}
			file = Path.Combine(content, file);
			answer = File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		context.Response.StatusCode = answer == null ? 404 : 200;
		Console.WriteLine(context.Request.HttpMethod + " " + path + " " + context.Response.StatusCode);
		if (answer != null)
		{
			context.Response.ContentLength64 = answer.Length;
			context.Response.OutputStream.Write(answer, 0, answer.Length);
		}
	}

	/// A line a file: directory (with a trailing "/", empty at the top), name, MD5 in base64, size
	static string UpdateList(string folder)
	{
		StringBuilder list = new StringBuilder();
		string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files)
		{
			string directory = Path.GetDirectoryName(file).Substring(folder.Length).Replace('\\', '/').Trim('/');
			byte[] bytes = File.ReadAllBytes(file);
			list.Append(directory + (directory.Length > 0 ? "/" : string.Empty) + "\t" + Path.GetFileName(file) + "\t");
			list.Append(Convert.ToBase64String(MD5.Create().ComputeHash(bytes)) + "\t" + bytes.Length + "\n");
		}
		return list.ToString();
	}

	static string PostEvent(string form)
	{
		Hashtable message = null;
		foreach (string field in form.Split('&'))
		{
			if (field.StartsWith("json="))
			{
				message = JSON.JsonDecode(WebUtility.UrlDecode(field.Substring("json=".Length))) as Hashtable;
			}
		}
		Hashtable body = message != null ? message["body"] as Hashtable : null;

		Hashtable reply = new Hashtable();
		Hashtable replyBody = new Hashtable();
		if (body != null && body["event"] != null)
		{
			Console.WriteLine("[event] " + JSON.JsonEncode(body["event"]));
			replyBody.Add("_t", "postEventResp");
		}
		else
		{
			Hashtable props = new Hashtable();
			props.Add("errcode", ((int)MFPErrorCode.MALFORMED).ToString());
			replyBody.Add("_t", "mferror");
			replyBody.Add("props", props);
		}
		Hashtable header = new Hashtable();
		header.Add("_t", "mfheader");
		reply.Add("_t", "mfmessage");
		reply.Add("header", header);
		reply.Add("body", replyBody);
		return JSON.JsonEncode(reply);
	}
}
