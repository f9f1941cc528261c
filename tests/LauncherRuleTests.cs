using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// The rules the launcher rests on: the update list's lines and the order of the mirrors
public class LauncherRuleTests
{
	[Fact]
	public void UpdateListLine_NeedsDirectoryFileAndHashInsideTheAppPath_SizeIsOptional()
	{
		// The fields are directory, file name, hash and size, and the size comes back as a float,
		// 2048f here.
		Launcher.UpdateListEntry entry = Launcher.UpdateListEntry.Parse("Data/\tlevel1.dat\tq1w2e3==\t2048");

		Assert.Equal(new object[] { "Data/", "level1.dat", "q1w2e3==", 2048f }, new object[] { entry.directoryPath, entry.fileName, entry.hash, entry.size });
		// Without a fourth field the size defaults to 1048576; a non-numeric size or fewer than
		// three fields gives null.
		Assert.Equal(1048576f, Launcher.UpdateListEntry.Parse("\tDralato.exe\tq1w2e3==").size);
		Assert.Null(Launcher.UpdateListEntry.Parse("Data/\tlevel1.dat\tq1w2e3==\tbig"));
		Assert.Null(Launcher.UpdateListEntry.Parse("Data/\tlevel1.dat"));
		// A directory or file name that climbs out of the app folder with .. is refused, with
		// either slash.
		Assert.Null(Launcher.UpdateListEntry.Parse("../\tlevel1.dat\tq1w2e3=="));
		Assert.Null(Launcher.UpdateListEntry.Parse("Data/\t..\\..\\level1.dat\tq1w2e3=="));
	}

	[Fact]
	public void UpdateList_KeepsTheFirstOfEachFile_AndEndsAtAnInvalidLine()
	{
		// Five lines give two assets: the second Data/a.dat (h2) is dropped as a repeat, and the
		// line broken ends the list, so c.dat after it is not kept.
		Launcher.WebAssetList list = new Launcher.WebAssetList("Data/\ta.dat\th1\nData/\ta.dat\th2\n\tb.dat\th3\nbroken\n\tc.dat\th4\n");
		List<Launcher.WebAsset> assets = (List<Launcher.WebAsset>)typeof(Launcher.WebAssetList).GetField("allAssets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);

		Assert.Equal(new string[] { "Data/a.dat", "b.dat" }, assets.Select(asset => asset.DirectoryPath + asset.FileName));
	}

	[Fact]
	public void Mirrors_TheAnsweredFirst_ThenStatic1()
	{
		Launcher launcher = new GameObject("Launcher").AddComponent<Launcher>();
		Comparison<Ping> order = (Comparison<Ping>)Delegate.CreateDelegate(typeof(Comparison<Ping>), launcher, "PingComparer");
		Ping answered = new Ping("127.0.0.1");
		List<Ping> mirrors = new List<Ping> { new Ping("http://static2.game-portal.example:9001/"), new Ping("http://static1.game-portal.example:9001/"), answered };
		// Waits at most five seconds for the loopback reply; the sort runs either way.
		SpinWait.SpinUntil(() => answered.isDone, 5000);

		mirrors.Sort(order);

		Assert.Equal(new string[] { "127.0.0.1", "http://static1.game-portal.example:9001/", "http://static2.game-portal.example:9001/" }, mirrors.Select(mirror => mirror.ip));
	}
}
