using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

/// A program of build/ run with Mono as a child process, its output read as it comes
public class Run : IDisposable
{
	/// <summary>
	/// build/ sits three folders above the test binaries.
	/// </summary>
	public static readonly string BuildDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../build"));

	private readonly Process process;
	private readonly StringBuilder output = new StringBuilder();
	private int expected;

	public Run(string exe, string arguments, int proxyPort)
	{
		// The exe is quoted so temp paths with spaces stay one argument. Arguments are passed as
		// they are.
		ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
		info.UseShellExecute = false;
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		// Every host the launcher names reaches the one portal through this proxy.
		info.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + proxyPort;
		process = Process.Start(info);
		// Lines arrive on another thread. The lock here and in Output keeps reads whole. At end of
		// stream Data is null, which adds an empty line.
		process.OutputDataReceived += (sender, line) => { lock (output) { output.AppendLine(line.Data); } };
		process.BeginOutputReadLine();
	}

	/// The portal stand-in on a free port, serving a copy of its content that a test may change
	public static Run Portal(out int port, out string content)
	{
		port = FreePort();
		content = Copy(Path.Combine(BuildDir, "portal/content"), NewFolder());
		Run portal = new Run(Path.Combine(BuildDir, "portal/Portal.exe"), port + " \"" + content + "\"", port);
		// Waits for the listener to start, so the launcher's first requests don't fail.
		portal.Expect("Portal on port");
		return portal;
	}

	/// The launcher, from the given folder, pointed at the portal's port
	public static Run Launcher(int portalPort, string folder, string arguments = "")
	{
		return new Run(Path.Combine(folder, "Launcher.exe"), arguments, portalPort);
	}

	/// A new folder with the launcher as built, not run yet
	public static string NewInstall()
	{
		string folder = NewFolder();
		foreach (string file in new string[] { "Launcher.exe", "Assembly-CSharp.dll", "UnityEngine.dll" })
		{
			File.Copy(Path.Combine(BuildDir, file), Path.Combine(folder, file));
		}
		// An empty Launcher_Data, so the first run has every listed file to fetch.
		Directory.CreateDirectory(Path.Combine(folder, "Launcher_Data"));
		return folder;
	}

	public static int FreePort()
	{
		// Port 0 lets the system pick. The listener stops at once, so the child can take the port,
		// and nothing listens there for the offline tests.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		return port;
	}

	public static string NewFolder()
	{
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dralato-" + Guid.NewGuid().ToString("N"))).FullName;
	}

	public static string Copy(string from, string to)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			// from must have no trailing separator, so that the cut-off part starts with one. Only
			// files are copied: empty folders are not.
			Directory.CreateDirectory(Path.GetDirectoryName(to + file.Substring(from.Length)));
			File.Copy(file, to + file.Substring(from.Length));
		}
		return to;
	}

	public string Output
	{
		get { lock (output) { return output.ToString(); } }
	}

	/// Waits until the text is printed after what the last Expect found
	public void Expect(string text, int seconds = 30)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// The search starts past the last match, so text seen before must be printed again to
		// count.
		while (Output.IndexOf(text, expected) < 0)
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "Not printed: " + text + "\n" + Output);
			Thread.Sleep(50);
		}
		expected = Output.IndexOf(text, expected) + text.Length;
	}

	public void Type(string line)
	{
		process.StandardInput.WriteLine(line);
	}

	/// Waits for the program to end by itself
	public string End()
	{
		// The timed wait does not wait for the redirected output. The untimed call after it waits
		// until all of it is read.
		Assert.True(process.WaitForExit(60000), "Still running:\n" + Output);
		process.WaitForExit();
		return Output;
	}

	public void Dispose()
	{
		if (!process.HasExited)
		{
			process.Kill();
		}
	}
}
