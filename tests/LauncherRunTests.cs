using System;
using System.IO;
using System.Linq;
using Xunit;

/// A launcher installed by its first run (with an atmo:// argument) against the portal stand-in, which stays up
public class FirstInstall : IDisposable
{
	public readonly Run Portal;
	public readonly int Port;
	public readonly string Content, Folder, Output, PortalOutput;

	public FirstInstall()
	{
		Portal = Run.Portal(out Port, out Content);
		Folder = Run.NewInstall();
		using (Run launcher = Run.Launcher(Port, Folder, "atmo://game/42"))
		{
			Output = launcher.End();
		}
		// Taken once here so it holds only the first run's requests, while the live Portal.Output
		// keeps growing as other tests launch against the same portal.
		PortalOutput = Portal.Output;
	}

	public void Dispose()
	{
		// xUnit calls this after the class's last test, ending the shared portal.
		Portal.Dispose();
	}
}

/// The launcher run as a user runs it, against the portal and game stand-ins
public class LauncherRunTests : IClassFixture<FirstInstall>
{
	private readonly FirstInstall installed;

	public LauncherRunTests(FirstInstall installed)
	{
		this.installed = installed;
	}

	[Fact]
	public void FirstRun_KeepsTheWindowAndStartsTheGameWithTheAtmoArgument()
	{
		Assert.Contains("[resolution] 800x600 windowed", installed.Output);
		Assert.Contains("[Dralato] started with: standalone atmo://game/42", installed.Output);
	}

	[Fact]
	public void FirstRun_ShowsEachStepInTurn()
	{
		// Each step is searched from where the previous one was found, so the test fails when a
		// step appears only earlier in the output than the step before it.
		int at = 0;
		foreach (string step in new string[] { "[screen] installer_s1 | Checking for launcher updates. | 0% | v1.0.0", "Picking the closest mirror.",
			"Set webURL to: http://static1.game-portal.example:9001/", "Downloading updated content", "Install complete. Launching game..." })
		{
			at = installed.Output.IndexOf(step, at);
			Assert.True(at >= 0, step + " not in turn:\n" + installed.Output);
		}
	}

	[Fact]
	public void FirstRun_PostsOneFirstInstallEventWithTheSystem()
	{
		string[] events = installed.PortalOutput.Split('\n').Where(line => line.StartsWith("[event]")).ToArray();

		Assert.Single(events);
		Assert.Contains("\"type\":\"firstInstall\"", events[0]);
		Assert.Contains("\"v1\":\"" + Environment.OSVersion + "\"", events[0]);
	}

	[Fact]
	public void FirstRun_InstallsEveryFileOfTheUpdateList()
	{
		string windows = Path.Combine(installed.Content, "windows");
		foreach (string file in Directory.GetFiles(windows, "*", SearchOption.AllDirectories))
		{
			// The relative path keeps its leading separator from Substring, so it joins straight
			// onto Launcher_Data; each installed file must match the server's byte for byte.
			Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(installed.Folder + "/Launcher_Data" + file.Substring(windows.Length)));
		}
		// Asset bundles come through the assets path, which the portal maps to
		// windows/AssetBundles.
		Assert.Contains("GET /standalone/assets/world.unity3d 200", installed.PortalOutput);
	}

	[Fact]
	public void SecondRun_PostsNoEventDownloadsNothingAndStartsTheGame()
	{
		// xUnit runs one class's tests one at a time, so the output after this prefix is this
		// run's requests only.
		string portalBefore = installed.Portal.Output;
		using (Run launcher = Run.Launcher(installed.Port, Run.Copy(installed.Folder, Run.NewFolder())))
		{
			Assert.Contains("[Dralato] started with: standalone", launcher.End());
		}
		string requests = installed.Portal.Output.Substring(portalBefore.Length);
		Assert.DoesNotContain("[event]", requests);
		// A second run on a complete install fetches no listed file and posts no event.
		Assert.DoesNotContain("/windows/", requests);
		Assert.DoesNotContain("/assets/", requests);
	}

	[Fact]
	public void FileChangedByHand_IsTheOnlyOneDownloadedAgain()
	{
		string folder = Run.Copy(installed.Folder, Run.NewFolder());
		string changed = Path.Combine(folder, "Launcher_Data/Data/level1.dat");
		// Appending text changes the file's hash, so it no longer matches its line in the update
		// list.
		File.AppendAllText(changed, "changed");
		string portalBefore = installed.Portal.Output;
		using (Run launcher = Run.Launcher(installed.Port, folder))
		{
			Assert.Contains("[Dralato] started with: standalone", launcher.End());
		}
		// The portal prints each request as method, path and status; only the download lines are
		// kept.
		string downloads = string.Join("\n", installed.Portal.Output.Substring(portalBefore.Length).Split('\n').Where(line => line.Contains("/windows/") || line.Contains("/assets/")));
		Assert.Equal("GET /standalone/windows/Data/level1.dat 200", downloads.Trim());
		// After the run the changed file holds the server's bytes again.
		Assert.Equal(File.ReadAllBytes(Path.Combine(installed.Content, "windows/Data/level1.dat")), File.ReadAllBytes(changed));
	}

	[Fact]
	public void NewerLauncherOnTheServer_AsksForTheUpdate()
	{
		int port;
		string content;
		using (Run portal = Run.Portal(out port, out content))
		{
			string manifest = Path.Combine(content, "manifest.xml");
			// Raises this portal's manifest version above the scene's 1.0.0; the shared portal is
			// left alone, so the other tests still see no newer launcher.
			File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("1.0.0", "1.0.1"));
			using (Run launcher = Run.Launcher(port, Run.NewInstall()))
			{
				launcher.Expect("Launcher Update Needed");
				launcher.Expect("[Get Latest Version]");
				launcher.Type("Get Latest Version");
				launcher.Expect("[OpenURL] http://www.game-portal.example/download");
				launcher.End();
			}
			// Nothing is downloaded while a launcher update is needed.
			Assert.DoesNotContain("/windows/", portal.Output);
		}
	}

	[Fact]
	public void Backgrounds_ChangeOverTime_StepWithTheArrows_AndLinkToThePortal()
	{
		int port;
		string content;
		using (Run portal = Run.Portal(out port, out content))
		{
			File.Delete(Path.Combine(content, "windows/Dralato.exe"));	// the game can't start: the launcher stays up
			using (Run launcher = Run.Launcher(port, Run.NewInstall()))
			{
				// A screen line lists what OnGUI drew, in drawing order, and is printed only when
				// it changes.
				launcher.Expect("[screen] installer_s2.png | installer_s1 |");
				// A point near the left edge of the 800 by 600 window swaps the two backgrounds;
				// the click at 770 near the right edge swaps them back.
				launcher.Type("click 20 250");
				launcher.Expect("[screen] installer_s1 | installer_s2.png |", 2);
				// 400,160 lies inside the scene's button rect at 300,150 sized 200 by 100, since
				// 300 ≤ 400 < 500 and 150 ≤ 160 < 250, so the click opens the portal page.
				launcher.Type("click 400 160");
				launcher.Expect("[OpenURL] http://www.game-portal.example", 2);
				launcher.Type("click 770 250");
				launcher.Expect("[screen] installer_s2.png | installer_s1 |", 2);
				// Without the game file the launcher ends in the error dialog, and its QUIT button
				// ends the run.
				launcher.Expect("Oops!");
				launcher.Expect("[QUIT]");
				launcher.Type("QUIT");
				launcher.End();
			}
		}
	}

	[Fact]
	public void Offline_StartsTheGameWhenTheListedFilesExist()
	{
		string folder = Run.Copy(installed.Folder, Run.NewFolder());
		File.AppendAllText(Path.Combine(folder, "Launcher_Data/Data/level1.dat"), "changed");
		// Run.FreePort leaves the launcher no portal to reach; the changed level1.dat still lets
		// the game start, so offline only the listed files' presence matters.
		using (Run launcher = Run.Launcher(Run.FreePort(), folder))
		{
			launcher.Expect("Could not connect to server. Starting Offline Mode.");
			launcher.Expect("[Dralato] started with: standalone");
			launcher.End();
		}
	}

	[Theory]
	[InlineData("Launcher_Data/Data/level1.dat")]
	[InlineData("Launcher_Data")]
	public void Offline_WithoutAListedFile_ShowsTheErrorDialogUntilQuit(string removed)
	{
		string folder = Run.Copy(installed.Folder, Run.NewFolder());
		// File.Exists is false for a directory, so the Launcher_Data case removes the whole tree.
		if (File.Exists(Path.Combine(folder, removed)))
		{
			File.Delete(Path.Combine(folder, removed));
		}
		else
		{
			Directory.Delete(Path.Combine(folder, removed), true);
		}
		using (Run launcher = Run.Launcher(Run.FreePort(), folder))
		{
			launcher.Expect("Oops!");
			// The error dialog shows a help link button and a QUIT button, and the game is never
			// started.
			launcher.Expect("[http://game-portal.example/help]");
			launcher.Expect("[QUIT]");
			launcher.Type("QUIT");
			Assert.DoesNotContain("[Dralato]", launcher.End());
		}
	}
}
