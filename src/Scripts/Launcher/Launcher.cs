/*
 * Downloads, verifies and starts a game from an Unity launcher window. Start works out the install
 * directory from the command line, then LauncherRoutine runs in order: CheckForLauncherUpdates
 * reads a server XML manifest for version, mirrors and background images; UpdateRoutine fetches
 * the platform update list and hands it to WebAssetList; LaunchDralato runs CheckAllFiles and
 * starts the game process. The static anErrorOcurred and customErrorMessage are written by these
 * routines and by WebAssetList, and read by the caller and ErrorDialog. launcherStep,
 * launcherUpdateState and webAssetList's progress and status drive what OnGUI draws each frame.
 * appPath must be set before any file path is built.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Xml;
using UnityEngine;

public class Launcher : MonoBehaviour {
	public enum DralatoErrorCode
	{
		NoUpdate,
		Error
	};
	/// <summary>
	/// Result of CheckForLauncherUpdates: LauncherRoutine switches on it, OnGUI picks its status
	/// text from it, and CheckAllFiles only checks that files exist while it is Error.
	/// </summary>
	public enum LauncherUpdateState
	{
		NoUpdate,
		PickingMirror,
		UpdateNeeded,
		Error
	};
	/// <summary>
	/// Stage whose status text OnGUI shows. LauncherRoutine moves it forward and LaunchDralato sets
	/// Done once the files pass.
	/// </summary>
	public enum LauncherStep
	{
		CheckingLauncherUpdate,
		CheckingContentUpdate,
		Done
	};
	
	/// <summary>
	/// Assigned in Awake. Skin, WebAsset and WebAssetList start coroutines or read settings through
	/// it, so a Launcher must have woken first.
	/// </summary>
	public static Launcher instance;
	public Texture2D logo;

	/// <summary>
	/// Element 0 must be assigned in the inspector: ResizeAndInitLoaderBackgroundsArray copies it
	/// into every other slot, and OnGUI indexes this array on every call.
	/// </summary>
	public Texture2D[] loaderBgs;
	/// <summary>
	/// Clickable area that is drawn only while the current background's name contains
	/// "installer_s1".
	/// </summary>
	public Rect dralatoButtonRect;
	string commandLineParameter = string.Empty;
	
	/// <summary>
	/// Parsed with System.Version and compared with the manifest's first version value, so it needs
	/// dotted numbers such as "1.2.0". It is also printed in the bottom-left corner.
	/// </summary>
	public string version;
	static string binName = "Dralato";				// Our game executable
	/// <summary>
	/// Directory that every update-list path is appended to, ending in a separator. Start stops
	/// with the error dialog if it stays empty.
	/// </summary>
	public static string appPath = string.Empty;
	static string mfpApiUrl = "http://www.game-portal.example/api/json/v1";
	/// <summary>
	/// Replaced by the fastest mirror in CheckForLauncherUpdates. WebURL ignores it while
	/// DebugEx.UseDebugURL is set.
	/// </summary>
	static string webURL = "http://static1.game-portal.example:9001";
	public static bool isWindows = false;
	public static bool isMacOS = false;
	
	/// <summary>
	/// Attempt cap shared by several loops: manifest fetches, update passes, launch passes and each
	/// file's downloads.
	/// </summary>
	public static int MAX_RETRIES = 20;
	
	public GUISkin skin;
	
	/// <summary>
	/// Base of all content URLs, so it follows WebURL once a mirror has been picked.
	/// </summary>
	public static string StandaloneURL{
		get { return WebURL + "/standalone"; }
	}
	
	public static string AssetsURL{
		get { return StandaloneURL + "/assets";}
	}
	
	/// <summary>
	/// Manifest read by CheckForLauncherUpdates. It comes from a local file under
	/// Application.dataPath when DebugEx.UseLocalManifest is set.
	/// </summary>
	public static string XmlUrl{
		get{
			if (DebugEx.UseLocalManifest)
			{
				return "file://" + Application.dataPath + "/manifest.xml";
			}
			return StandaloneURL + "/manifest.xml";
		}
	}
	
	public static string WebURL
	{
		get{
			if (DebugEx.UseDebugURL)
			{
				return "http://msa.game-portal.example:81";
			}
			return webURL;
		}
	}
	
	public static GUISkin Skin
	{
		get{ return instance.skin; }
	}
	
	private LauncherUpdateState launcherUpdateState;
	private LauncherStep launcherStep;
	private bool applicationStarted;
	/// <summary>
	/// Result of CheckAllFiles, read by LaunchDralato right after it finishes.
	/// </summary>
	private bool allFilesCheck;
	private WebAssetList webAssetList;
	
	/// <summary>
	/// Cap compared with the static WebAsset.updatingCount before WebAssetList starts another
	/// download.
	/// </summary>
	public int simultaneousDownloads = 10;
	/// <summary>
	/// Time of the last background switch, set by the LoaderBgIndex setter. Update picks a new
	/// image once changeImageTimer seconds have passed since then.
	/// </summary>
	private float bgImageUpdateTime;
	public float loadingBarBgHeight = 70;
	public float changeImageTimer = 8;
	
	/// <summary>
	/// Progress fraction shown on the bar. It eases toward the list's progress and never decreases.
	/// </summary>
	private float visibleRatio;
	/// <summary>
	/// Opacity of the previous background drawn over the current one. It is set to 1 on a switch
	/// and fades to 0 in OnGUI.
	/// </summary>
	private float currentBgAlpha;
	private int previousLoaderBgIndex;
	private int loaderBgIndex;
	
	public Color loadingBarColor;
	public Color loadingBarBGColor;
	public Color loadingBarBGBoxColor;
	
    void Awake()
    {
        // A second Launcher is only logged; it still replaces instance.
        if (instance) 
        {
            DebugEx.Log("There's already an instance of Launcher");
        }
		instance = this;
		// Set in Awake because Start and the static path properties read these flags, and Unity
		// runs Awake before Start.
		isWindows = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
		isMacOS = Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;
    }
	
	void Start() 
	{
		loaderBgIndex = 0;
		
		if (isWindows) 
		{
			foreach (string arg in Environment.GetCommandLineArgs()) 
			{
				if (arg.StartsWith("atmo://")) 
				{
					commandLineParameter = arg;
				}
			}
		}
		
		// Setup correct paths
		if (isMacOS) 
		{
			if (Application.isEditor) 
			{
				appPath = "./Test/Dralato.app/";
			} 
			else 
			{
				string[] args = Environment.GetCommandLineArgs();
				if (args.Length > 0) 
				{
					string app = args[0];
					// Cuts the launcher executable path just after ".app/". For example
					// "/Games/L.app/Contents/MacOS/L" gives "/Games/L.app/", so the game bundle is
					// expected inside the launcher bundle.
					appPath = app.Substring(0, app.IndexOf(".app") + ".app".Length + 1);
				}

				
			}
		} 
		else 
		{
			string[] args = Environment.GetCommandLineArgs();
			if (Application.isEditor) 
			{
				appPath = Application.dataPath + "/../Test/";
			} 
			else 
			{
				string app = args[0];
				if (args.Length > 0) 
				{
				// Turns "C:\Games\L.exe" into "C:\Games\L_Data\", the folder where the game
				// executable and content are looked for.
				appPath = app.Substring(0, app.IndexOf(".exe")) + "_Data" + Path.DirectorySeparatorChar;
				}
			}
		}

		// Server side stats
		if (!PlayerPrefs.HasKey("firstInstallerRun"))
		{
			// The flag is stored before the event is posted, so the first-install event is sent at
			// most once per machine even if the post fails.
			PlayerPrefs.SetInt("firstInstallerRun", 1);
			Hashtable e = new Hashtable();
			e.Add("uid", 2);
			e.Add("type", "firstInstall");
			e.Add("v1", SystemInfo.operatingSystem); // OS
			// Memory sizes are reported in MB and shown in GB. The shader level is divided by ten,
			// so 30 prints as 3.0.
			e.Add("v2", string.Format("[{0}][{1:0.0} GB RAM][{2} {3:0.0} GB SL {4:0.0}]", SystemInfo.processorType, SystemInfo.systemMemorySize/1024f, SystemInfo.graphicsDeviceName, SystemInfo.graphicsMemorySize/1024f, SystemInfo.graphicsShaderLevel/10f)); // SystemInfo
			e.Add("v3", 0);
			Request.PostEvent(e);
		}
		
		// Checked after the stats event, so that event is still sent when the path cannot be
		// found.
		if (string.IsNullOrEmpty(appPath))
		{
			DebugEx.Log("Application path is empty.");
			CreateErrorDialog();
			return;
		}
		
		StartCoroutine(LauncherRoutine());
	}
	
	void Update()
	{
		// Make sure the resolution is set
		if (Screen.width != 800 || Screen.height != 600 || Screen.fullScreen)
		{
			// Applied every frame, so the window snaps back to 800x600 windowed after any resize;
			// the OnGUI layout is built for that size.
			Screen.SetResolution(800, 600, false);
		}
		
		if (Time.realtimeSinceStartup - bgImageUpdateTime > changeImageTimer)
		{
			int imageIndex = UnityEngine.Random.Range(0, loaderBgs.Length);
			// Tries up to ten more draws to avoid both the current and the previous image. With
			// one or two images it can end on the current index; the setter then ignores it, the
			// timer is not reset, and the draw repeats next frame.
			for (int check = 0; (check < 10) && (LoaderBgIndex == imageIndex || previousLoaderBgIndex == imageIndex); check++)
			{
				imageIndex = UnityEngine.Random.Range(0, loaderBgs.Length);
			}
			LoaderBgIndex = imageIndex;
		}
	}

	/// <summary>
	/// Runs the whole launch sequence once. If the launcher is current, it tries up to MAX_RETRIES
	/// launch passes, each preceded by up to MAX_RETRIES content-update passes two seconds apart.
	/// It launches even after failed updates, because CheckAllFiles decides whether the files are
	/// good enough. A successful start quits the application and ends the loop through
	/// applicationStarted.
	/// </summary>
	IEnumerator LauncherRoutine()
	{
		launcherStep = LauncherStep.CheckingLauncherUpdate;
		launcherUpdateState = LauncherUpdateState.NoUpdate;
		
		yield return StartCoroutine(CheckForLauncherUpdates());
		
		switch (launcherUpdateState)
		{
			case LauncherUpdateState.NoUpdate:
				{				
						int launcherRetries = 0;
					while (launcherRetries < MAX_RETRIES && !applicationStarted)
					{

						int retries = 0;
						while(retries < MAX_RETRIES)
						{
							// This function will set the error var
							anErrorOcurred = false;
							launcherStep = LauncherStep.CheckingContentUpdate;
							yield return StartCoroutine(UpdateRoutine());
							if (anErrorOcurred)
							{
								DebugEx.Log("Retry #" + retries + "\nAn error ocurred. Retrying in 2 seconds.");
								yield return new WaitForSeconds(2);
							}
							else
							{
								break;
							}
							retries++;
						}
						
						if (anErrorOcurred)
						{
							DebugEx.Log("Updating assets failed. The game won't pass the verification.");
						}
						
						yield return StartCoroutine(LaunchDralato());
						launcherRetries++;
					}
					
					// Here the flag holds the outcome of the last LaunchDralato call, which sets
					// it on every launch failure.
					if(anErrorOcurred)
					{
						DebugEx.Log("Launching application failed.");
						customErrorMessage = "Dralato content could not be updated. Please check your internet connection and try again.";
						CreateErrorDialog();
					}
				}
				break;
			case LauncherUpdateState.UpdateNeeded:
				// The routine ends here. Only the dialog's button leads anywhere, to the download
				// page, and then quits.
				Popup.Create(this, UpdateNeededDialog, new Rect((Screen.width-300)*.5f, (Screen.height-150)*.5f, 300, 150), DialogBehaviour.checkCursorIfExists);
				break;
			// Offline mode: no content is downloaded, and CheckAllFiles accepts any listed file
			// that merely exists.
			case LauncherUpdateState.Error:
				{
					DebugEx.Log("Error retrieving launcher update state.");

					yield return StartCoroutine(LaunchDralato());
					if(anErrorOcurred)
					{
						DebugEx.Log("Launching application failed.");
						CreateErrorDialog();
					}
				}
				break;
		}
	}

	/// <summary>
	/// Here we check the files to see if everithing is okay after the download, or if we are are offline
	/// </summary>
	IEnumerator LaunchDralato()
	{
		// CheckAllFiles sets allFilesCheck and may already open the error dialog when the local
		// update list is missing.
		yield return StartCoroutine(CheckAllFiles());
		
		if(allFilesCheck)
		{
			launcherStep = LauncherStep.Done;
			// Waits one frame so OnGUI can show the "Install complete" label before the process
			// starts.
			yield return new WaitForEndOfFrame();
			
			string dralatoFile = string.Empty;
			
			if(string.IsNullOrEmpty(appPath))
			{
				DebugEx.Log("Application path is empty.");
				anErrorOcurred = true;
				yield break;
			}
			
			if (isWindows)
			{
				dralatoFile = appPath + binName + ".exe";
			}
			else if (isMacOS)
			{
				dralatoFile = appPath + binName + ".app/Contents/MacOS/Dralato";
			}
			
			if (System.IO.File.Exists(dralatoFile))
			{
				if (isMacOS)
				{
					Chmod("755", dralatoFile);
				}
				else
				{
					// Icacls only runs when DebugEx.IsDebug is set, so on other builds nothing
					// changes here.
					Icacls("MRXWD", "*S-1-1-0", appPath);
				}
				
				try
				{
					Process dralato = new Process();
					dralato.StartInfo.FileName = dralatoFile;
					dralato.StartInfo.Arguments = "standalone";
					if(!string.IsNullOrEmpty(commandLineParameter))
					{
						dralato.StartInfo.Arguments = string.Format("{0} {1}", dralato.StartInfo.Arguments, commandLineParameter);
					}
	            	applicationStarted = dralato.Start();
					
					if(applicationStarted)
					{
						// Quitting here, with applicationStarted true, also ends the retry loop in
						// LauncherRoutine.
						Application.Quit();
					}
					else
					{
						DebugEx.Log("Couldn't start dralato.");
						anErrorOcurred = true;
						yield break;
					}
				}
				catch(System.Exception ex)
				{
					DebugEx.Log("Exception: " + ex);
					anErrorOcurred = true;
					yield break;
				}
			}
			else
			{
				DebugEx.Log("File " + dralatoFile + " does not exist.");
				anErrorOcurred = true;
				yield break;
			}
		}
		else
		{
			DebugEx.Log("Not all files check.");
			anErrorOcurred = true;
			// ErrorDialog shows this text. The NoUpdate branch of LauncherRoutine replaces it
			// after its final failed pass.
			customErrorMessage = "Your installation of Dralato is incomplete or invalid.\nPlease make sure your internet connection is working and run the launcher again.";
			yield break;
		}
	}

	/// <summary>
	/// Remote name of the update list, with a leading slash for appending to StandaloneURL.
	/// UpdateListPath keeps the same name under Application.dataPath for the local copy.
	/// </summary>
	public static string UpdateListFileName
	{
		get
		{
			return isWindows ? "/updatelistStandaloneWindows.txt" : "/updatelistStandaloneOSXIntel.txt";
		}
	}

	public static string UpdateListPath
	{
		get
		{
			return Application.dataPath + (isWindows ? "/updatelistStandaloneWindows.txt" : "/updatelistStandaloneOSXIntel.txt");
		}
	}
	
	/// <summary>
	/// Platform folder inserted into every WebAsset URL that does not contain "AssetBundles".
	/// </summary>
	public static string ContentFolder
	{
		get
		{
			return isWindows ? "/windows" : "/macos";
		}
	}
	
	/// <summary>
	/// Fetches the platform update list and saves it locally, so CheckAllFiles and later offline
	/// runs read the same list. It then builds a new WebAssetList and waits for all of its
	/// downloads. Failures only set anErrorOcurred; the caller does the retrying.
	/// </summary>
	IEnumerator UpdateRoutine()
	{
		WWW www = new WWW(StandaloneURL + UpdateListFileName);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			try
			{
				// File.Create truncates an existing list, so the local copy always matches the
				// last successful fetch.
				FileStream fs = File.Create(UpdateListPath);
	            fs.Write(www.bytes, 0, www.bytes.Length);
	            fs.Close();
				fs.Dispose();
			}
			catch(System.Exception ex)
			{
				anErrorOcurred = true;
				DebugEx.Log("Cannot create file: " + UpdateListPath + " " + ex);
				yield break;
			}
			
			if (isMacOS)
			{
				Chmod("755", UpdateListPath);
			}
			
			// A new list is made on every pass, and OnGUI's bar and status follow whichever list
			// is current.
			webAssetList = new WebAssetList(www.text);
			www.Dispose();
			
			yield return StartCoroutine(webAssetList.Update());
		}
		else
		{
			anErrorOcurred = true;
			DebugEx.Log("WWW error: " + www.error);
		}
	}
	
	/// <summary>
	/// Checks every entry of the local update list against the install directory and sets
	/// allFilesCheck. A missing or unreadable list fails at once and opens the error dialog. In
	/// offline mode it stops at the first missing file. Otherwise it hashes every file and keeps
	/// going after failures, so each bad file is logged. Lines that do not parse are logged and
	/// skipped.
	/// </summary>
	IEnumerator CheckAllFiles()
	{
		StreamReader streamReader = null;
		
		if (File.Exists(UpdateListPath))
		{
			try
			{
				streamReader = File.OpenText(UpdateListPath);
			}
			catch(System.Exception ex)
			{
				allFilesCheck = false;
				DebugEx.Log("Exception: " + ex);
				CreateErrorDialog();
				yield break;
			}
		}
		else
		{
			allFilesCheck = false;
			CreateErrorDialog();
			yield break;
		}
		
		// The whole list is read into memory, so the file handle is closed before the slow hashing
		// loop starts.
		var sr = new StringReader(streamReader.ReadToEnd());
		streamReader.Close();
		allFilesCheck = true;
		
		float lastYieldTime = Time.realtimeSinceStartup;

		while( sr.Peek() > 0 )
		{
			// read a line from the "file"
			string line = sr.ReadLine();
		
			UpdateListEntry entry = UpdateListEntry.Parse(line);
	
			if (entry == null)
			{
				DebugEx.Log("Invalid format " + line);
			}
			else
			{
				string filePath = string.Empty;
				
				if(string.IsNullOrEmpty(appPath))
				{
					DebugEx.Log("Application path is empty.");
					CreateErrorDialog();
					allFilesCheck = false;
					break;
				}
				
				filePath = appPath + entry.directoryPath;
				filePath += entry.fileName;
				
				// Offline, only existence is checked; hashing is skipped.
				if(launcherUpdateState == LauncherUpdateState.Error)
				{
					if (File.Exists(filePath))
					{
						// if we didn't started or finished the download validating the existant files is a cheaper option.
					}
					else
					{
						allFilesCheck = false;
						DebugEx.Log("File does not exist: " + filePath);
						break;
					}
				}
				else
				{
					if(!File.Exists(filePath))
					{
						allFilesCheck = false;
						DebugEx.Log("Invalid file (does not exist): " + filePath);
					}
					
					if(!ValidateFile(filePath, entry.hash))
					{
						allFilesCheck = false;
						DebugEx.Log("Invalid file: " + filePath);
					}
				}
			}
			// Yields at most every half second, so hashing a long list does not freeze the window.
			if (Time.realtimeSinceStartup - lastYieldTime > 0.5f) 
			{
				lastYieldTime = Time.realtimeSinceStartup;
				yield return new WaitForEndOfFrame();
			}
		}
		sr.Close();
		sr.Dispose();
	}
	
	/// <summary>
	/// Downloads the manifest up to MAX_RETRIES times with no delay between tries; if every try
	/// fails the state becomes Error and the launcher goes offline. Each element that has
	/// attributes adds all its attribute values to a list under the element name. For example, two
	/// mirror elements with one url attribute each give "mirror" a list of two URLs. A launcher at
	/// or above the server version then picks a mirror and starts the image downloads; an older one
	/// becomes UpdateNeeded.
	/// </summary>
	IEnumerator CheckForLauncherUpdates()
	{
		string response = string.Empty;
		int retries = 0;
		while(retries < MAX_RETRIES)
		{
			WWW www = new WWW(XmlUrl);
			yield return www;
			if(string.IsNullOrEmpty(www.error))
			{
				response = www.text;
				www.Dispose();
				break;
			}
			else
			{
				DebugEx.Log("Retry #" + retries + "\nAn error ocurred looking for launcher updates.\n" + www.error);
				www.Dispose();
			}
			retries++;
		}
		
		if (string.IsNullOrEmpty(response))
		{
			DebugEx.Log("Launcher could not be updated");
			launcherUpdateState = LauncherUpdateState.Error;
		}
		else
		{	
			launcherUpdateState = LauncherUpdateState.NoUpdate;
			
			Hashtable serverHashtable = new Hashtable();
			using (XmlReader reader = XmlReader.Create(new StringReader(response)))
			{
				while(reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element && reader.HasAttributes)
					{
						string element = reader.Name;
						if (!serverHashtable.ContainsKey(element))
						{
							serverHashtable.Add(element, new List<string>());
						}
						while (reader.MoveToNextAttribute())
						{
							if (reader.HasValue)
							{
								(serverHashtable[element] as List<string>).Add(reader.Value);
							}							
						}
					}
				}
			}
			
			// Hashtable returns null for a missing key, so a manifest with no version element
			// leaves the state at NoUpdate and skips mirrors and images.
			List<string> versionList = serverHashtable["version"] as List<string>;
			if(versionList != null)
			{
				Version currentVersion = new Version(version);
				Version serverVersion = new Version(versionList[0]);
				
				// System.Version compares each part as a number, so 1.10 is newer than 1.2.
				if(currentVersion.CompareTo(serverVersion) >= 0)
				{
					List<string> mirrorList = serverHashtable["mirror"] as List<string>;
					if(mirrorList != null)
					{
						launcherUpdateState = LauncherUpdateState.PickingMirror;
						List<Ping> pingList = new List<Ping>();
						for(int i = 0; i < mirrorList.Count; i++)
						{
							string url = mirrorList[i];
							if(!url.Contains(":9001"))
							{
								url = url.Insert(url.Length - 1, ":9001");
							}
							Ping ping = new Ping(url);
							pingList.Add(ping);
							float pingTimeOut = Time.realtimeSinceStartup;
							
							// Mirrors are pinged one after another, each waited on for up to five
							// seconds. A ping that times out stays unfinished and sorts last.
							while(ping.isDone == false)
							{
								if (Time.realtimeSinceStartup - pingTimeOut > 5)//To make sure we don't spend too much time on slow mirrors
									break;	    
								yield return new WaitForEndOfFrame();
							}
						}
						pingList.Sort(PingComparer);
						// The ping's ip is the modified URL passed to its constructor, so the
						// winning mirror becomes the new content base.
						webURL = pingList[0].ip;
						DebugEx.Log("Set webURL to: " + WebURL);
					}
					
					List<string> imagesList = serverHashtable["image"] as List<string>;
					if(imagesList != null)
					{
						// Slot 0 keeps the preset image; every other slot holds a copy of it until
						// its download succeeds.
						ResizeAndInitLoaderBackgroundsArray(imagesList.Count + 1);	// An extra +1 for already initialized image

						// Start a download image routine for each new image
						for(int i = 0; i < imagesList.Count; i++)
						{
							// These downloads are not waited on, so content updating starts while
							// images are still arriving.
							StartCoroutine(DownloadBackgroundImage(i + 1, imagesList[i]));
						}
					}
					// Switches back from PickingMirror so LauncherRoutine takes the normal update
					// path.
					launcherUpdateState = LauncherUpdateState.NoUpdate;
				}
				else
				{
					launcherUpdateState = LauncherUpdateState.UpdateNeeded;
				}
			}
		}
	}
	
	void ResizeAndInitLoaderBackgroundsArray (int newSize)
	{
		// Array.Resize keeps the old elements, but the loop below overwrites every slot after 0,
		// including any extra images set in the inspector.
		Array.Resize<Texture2D>(ref loaderBgs, newSize);

		for(int i = 1; i < loaderBgs.Length; i++)
		{
			loaderBgs[i] = loaderBgs[0];
		}
	}
	
	/// <summary>
	/// Orders mirrors by finished pings first, then lower round-trip time. When both are equal,
	/// addresses containing "static1" come first.
	/// </summary>
	int PingComparer(Ping p1, Ping p2)
	{
		if(p1.isDone && !p2.isDone)
			return -1;
		if(!p1.isDone && p2.isDone)
			return 1;
		if(p1.time < p2.time)
			return -1;
		if(p1.time > p2.time)
			return 1;
		
		if(p1.ip.Contains("static1") && !p2.ip.Contains("static1"))
			return -1;
		if(!p1.ip.Contains("static1") && p2.ip.Contains("static1"))
			return 1;
		
		return 0;
	}
	
	/// <summary>
	/// Downloads one background into the given slot. The slot changes only on success with more
	/// than 1024 bytes, so a failed image leaves the copy of slot 0. The texture gets the file's
	/// name so OnGUI's "installer_s1" test can match it.
	/// </summary>
	IEnumerator DownloadBackgroundImage(int index, string imagename)
	{
		WWW www = null;
		if(DebugEx.UseLocalImages)
		{
			www = new WWW("file://" + Application.dataPath + "/GUI/"+ imagename);
		}
		else
		{
			www = new WWW(StandaloneURL + "/" + imagename);
		}
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			// Even the webServer can send you a file when requested so we check if it downloaded something usefull or it's a 404 message.
			if (www.size > 1024) // is it bigger than 1 kB?
			{
				loaderBgs[index] = www.texture;
				loaderBgs[index].name = Path.GetFileName(www.url);
			}
		}
	}
	
	/// <summary>
	/// Validates the file given with the md5 hash.
	/// Returns false if the hash is invalid or the file does not exist.
	/// Returns true if the hash is valid
	/// </summary>
	/// <param name="fileName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="md5Hash">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	static bool ValidateFile(string fileName, string md5Hash)
	{
		bool result = false;

		try 
		{
			if (File.Exists(fileName))  
			{   
				FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				MD5 md5 = new MD5CryptoServiceProvider();
				
				// The whole file is loaded into memory before hashing.
				byte[] fileBytes = new byte[(int)fs.Length];
				fs.Read(fileBytes, 0 , fileBytes.Length);
				
				byte[] recvHash = md5.ComputeHash(fileBytes);
				fs.Dispose();
				fs.Close();
				
				// The digest is Base64, not hex, so list hashes must be Base64 too: 16 MD5 bytes
				// give a 24-character string ending in "==". The comparison is case-sensitive.
				string strMyHash = Convert.ToBase64String(recvHash);
				result = string.Equals(strMyHash, md5Hash);
				if (!result)
				{
					DebugEx.Log("File: " + fileName + " has invalid hash. web: " + md5Hash + " - file: " + strMyHash);
				}
			}
		}
		catch (Exception ex)
		{
			DebugEx.Log("File: " + fileName + " Exception: " + ex);
		}
		return result;
	}

	public static void Chmod(string mode, string path) 
	{
		ProcessStartInfo start = new ProcessStartInfo();
		start.FileName = "chmod";
		// Wraps the path in quotes and escapes embedded quotes, so Chmod("755", "/a/b c") runs
		// chmod 755 "/a/b c". The process is not waited for.
		start.Arguments = string.Format("{0} \"{1}\"", mode, (path ?? string.Empty).Replace("\"", "\\\""));
		Process process = new Process();
		process.StartInfo = start;
		process.Start();
	}
	
	/// <summary>
	/// Grants the given rights to the given account on path recursively (/T), replacing its earlier
	/// grants (/grant:r). It runs hidden, is not waited for, and does nothing unless
	/// DebugEx.IsDebug is set.
	/// </summary>
	public static void Icacls(string mode, string ssid, string path) 
	{
		if (DebugEx.IsDebug)
		{
			ProcessStartInfo start = new ProcessStartInfo();
			start.FileName = "icacls";
			start.Arguments = string.Format("{0} /T /grant:r {1}:{2}", path, ssid, mode);
			start.UseShellExecute = true;
			start.CreateNoWindow = true;
			start.WindowStyle = ProcessWindowStyle.Hidden;
			Process process = new Process();
			process.StartInfo = start;
			process.Start();
		}
	}
	
	Hashtable CreateRequestHeader()
	{
		Hashtable header = new Hashtable();
		header.Add("_t", "mfheader");
		header.Add("debug", "true");
		return header;
	}
	
	System.Net.HttpWebRequest CreateMFPWebRequest(byte[] json)
	{
		System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(mfpApiUrl);
		
		webRequest.UserAgent = "Dralato Launcher";
		webRequest.Method = "POST";
		webRequest.ContentType = "application/x-www-form-urlencoded";
		webRequest.ContentLength = json.Length;
		
		Stream requestStream = webRequest.GetRequestStream();
		requestStream.Write(json, 0, json.Length);
		requestStream.Close();
		return webRequest;
	}
	
	/// <summary>
	/// Changes only when the value differs: it restarts the rotation timer, starts the fade from
	/// the old image and remembers that image as previous. Setting the same index leaves the timer
	/// running.
	/// </summary>
	private int LoaderBgIndex{
		get{return loaderBgIndex;}
		set{
			if(loaderBgIndex != value)
			{
				bgImageUpdateTime = Time.realtimeSinceStartup;
				currentBgAlpha = 1f;
				previousLoaderBgIndex = loaderBgIndex;
				loaderBgIndex = value;
			}
		}
	}
	
	/// <summary>
	/// Reads a response table. It returns the integer errcode from body.props when body._t is
	/// "mferror", 0 for any other body, and -1 when there is no body. A missing props table or a
	/// non-numeric or non-string code ends up in the catch and gives -2.
	/// </summary>
	public static int CheckError(Hashtable recvData)
	{
		Hashtable body = (recvData != null) ? (Hashtable)recvData["body"] : null;
		try
		{
			if(body != null)
			{
				if((string)body["_t"] == "mferror")
				{
					Hashtable props = (Hashtable)body["props"];
					return int.Parse((string)props["errcode"]);
				}
				else
				{
					return 0;	// if it's okay, it's NoUpdate
				}
			}
			else
			{
				return -1;
			}
		}
		catch(System.Exception ex)
		{
			DebugEx.Log("Check Error: " + ex.Message);
			return -2;
		}
	}

	/// <summary>
	/// Draws the whole window on each GUI event: background with crossfade, the optional link,
	/// arrows, the status line for the current step, the progress bar and the version.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = skin;
		
		Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
		
		// Uses WebAssetList's implicit bool, so a list not yet created counts as zero progress.
		float ratio = webAssetList ? webAssetList.Progress : 0;
		
		if (!float.IsNaN(ratio))
		{
			// Max keeps the bar from moving backwards, even when a retry pass builds a new list
			// that starts again from 0.
			visibleRatio = Mathf.Max(visibleRatio, Mathf.Lerp(visibleRatio, ratio, Time.deltaTime * 5));
		}

		// Background image
		GUI.DrawTexture(screenRect, loaderBgs[LoaderBgIndex], ScaleMode.ScaleAndCrop);
		
		if (currentBgAlpha > 0)
		{
			// Lerping toward -1 instead of 0 lets the alpha reach zero in finite time instead of
			// only approaching it.
			currentBgAlpha = Mathf.Lerp(currentBgAlpha, -1, Time.deltaTime * .5f);
			if (currentBgAlpha <= 0)
				currentBgAlpha = 0;
			GUI.color = new Color(1, 1, 1, currentBgAlpha);
			GUI.DrawTexture(screenRect, loaderBgs[previousLoaderBgIndex], ScaleMode.ScaleAndCrop);
			GUI.color = Color.white;
		}
		
		if (loaderBgs[LoaderBgIndex].name.Contains("installer_s1"))
		{
			if (!Popup.IsDrawingPopup && dralatoButtonRect.Contains(Cursor.Position))
			{
				Cursor.Show(CursorType.weblink);
			}
			if(GUI.Button(dralatoButtonRect, string.Empty, skin.GetStyle("dralatolink")))
			{
				Application.OpenURL("http://www.game-portal.example");
			}
		}
		// Arrow buttons
		Rect leftArrow = new Rect(10, (Screen.height - loadingBarBgHeight - 30)*0.5f, 30, 30);
		if (ArrowButton(leftArrow, skin.GetStyle("leftArrow")))
		{
			// Wraps left: from index 0, index becomes Length, so with three images 0 goes to 2,
			// then 1.
			int index = (LoaderBgIndex - 1 < 0 ? loaderBgs.Length : LoaderBgIndex );
			LoaderBgIndex = (index - 1) % loaderBgs.Length;
		}
		Rect rightArrow = new Rect(Screen.width - 10 - 30, (Screen.height - loadingBarBgHeight - 30)*0.5f, 30, 30);
		if (ArrowButton(rightArrow, skin.GetStyle("rightArrow")))
		{
			// Wraps right: with three images 2 goes to 0.
			LoaderBgIndex = (LoaderBgIndex + 1) % loaderBgs.Length;
		}
		 
		// Draw A background box so the text is readable no matter how weird the picked image is
		GUI.color = loadingBarBGBoxColor; 
		GUI.Box(new Rect(0, Screen.height - loadingBarBgHeight, Screen.width, loadingBarBgHeight), new GUIContent(), skin.GetStyle("LoadingBar"));
		GUI.color = Color.white;
		GUILayout.BeginArea(screenRect);
		GUILayout.FlexibleSpace();
		
			GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
			
			GUILayout.FlexibleSpace();
			switch (launcherStep)
			{
				case LauncherStep.CheckingLauncherUpdate:
					if (launcherUpdateState == LauncherUpdateState.PickingMirror)
					{
						GUILayout.Label("Picking the closest mirror.");
					}
					else if(launcherUpdateState == LauncherUpdateState.Error)
					{
						GUILayout.Label("Could not connect to server. Starting Offline Mode.");
					}
					else
					{
						GUILayout.Label("Checking for launcher updates.");
					}
					break;
				case LauncherStep.CheckingContentUpdate:
					if (webAssetList && !string.IsNullOrEmpty(webAssetList.Status))
					{
						GUILayout.Label(webAssetList.Status);
					}
					else
					{
						GUILayout.Label("Checking for new game content.");
					}
					break;
				case LauncherStep.Done:
					if (anErrorOcurred)
					{
						GUILayout.Label("An error downloading content ocurred...");
					}
					else
					{
						GUILayout.Label("Install complete. Launching game...");
					}
					break;
			}
			GUILayout.FlexibleSpace();

			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Space(50);
			Rect barReserved = GUILayoutUtility.GetRect(Screen.width - 100, 20, skin.GetStyle("LoadingBar"));
			GUILayout.Space(50);
			
			// The fill sits 2 pixels inside the bar and is clamped to its inner width. A 700-pixel
			// bar at ratio 0.5 gives a 348-pixel fill.
			Rect progressReserved = new Rect(barReserved.x + 2, barReserved.y + 2, Mathf.Clamp(visibleRatio * (barReserved.width - 4), 0, (barReserved.width - 4)), barReserved.height - 4);
			GUI.color = loadingBarBGColor;
			GUI.Box(barReserved, new GUIContent(), skin.GetStyle("LoadingBar")); 
			if (progressReserved.width > 0)
			{
				GUI.color = loadingBarColor;
				GUI.Box(progressReserved, new GUIContent(), skin.GetStyle("LoadingBar"));
			}
			GUI.color = Color.white;
			// The format multiplies by 100, so 0.456 shows as 46%. The value is capped at 0.99, so
			// 100% is never shown, and NaN shows 0%.
			GUI.Label(new Rect(barReserved.x + barReserved.width*.5f, barReserved.y, 50, barReserved.height), string.Format("{0:0%}", (float.IsNaN(visibleRatio) ? 0 : Mathf.Min(visibleRatio, 0.99f))), skin.GetStyle("percentLabel"));
			GUILayout.EndHorizontal();
			
			GUILayout.Space(20);
		GUILayout.EndArea();
		
		// Version
		GUILayout.BeginArea(screenRect);
		GUILayout.FlexibleSpace();
		
			GUILayout.BeginHorizontal();
			GUIStyle versionStyle = new GUIStyle(skin.GetStyle("label"));
			versionStyle.fontSize = 10;
			GUILayout.Label("v" + version + (DebugEx.IsDebug ? " DEV BUILD" : string.Empty), versionStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// ArrowButton that only shows the arrow when the mouse is hover the area of the screen in the X axis of the given Rect.
	/// It will check if the mouse is over so you don't need to check it with the function Contains. 
	/// Returns only true once when the mouse is over and clicked the button, otherwise returns false.
	/// </summary>
	/// <param name="area">
	/// A <see cref="Rect"/>
	/// </param>
	/// <param name="style">
	/// A <see cref="GUIStyle"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	bool ArrowButton(Rect area, GUIStyle style)
	{
		bool output = false;
		GUI.color = new Color(1, 1, 1, 0.5f);
		if (new Rect(area.x , 0, area.width, Screen.height).Contains(Event.current.mousePosition))
		{
			GUI.color = Color.white;
			output = Event.current.type == EventType.MouseDown && Event.current.button == 0; // Is the left mouse button?
		}
		GUI.Label(area, string.Empty, style);
		GUI.color = Color.white;
		
		return output;
	}
	
	/// <summary>
	/// CreateErrorDialog is reached from Start, CheckAllFiles and LauncherRoutine, possibly on
	/// several passes, and this flag keeps it to one popup.
	/// </summary>
	bool errorDialogCreated = false;
	
	/// <summary>
	/// Draw callback that Popup calls on each GUI pass. It returns Close only after QUIT has been
	/// pressed and the quit requested.
	/// </summary>
	private DialogAction ErrorDialog(Popup popup)
	{
		DialogAction action = DialogAction.None;
		
		Popup.DrawTitle(popup.area, "Oops!");
		
		Popup.BeginDialog(popup.area);
		GUIStyle labelStyle = skin.GetStyle("label");
		GUILayout.Label("An error occurred. " + customErrorMessage, labelStyle);
		GUILayout.BeginHorizontal();
		GUILayout.Label("Please visit", labelStyle);
		GUILayout.Space(2);
		if (GUILayout.Button("http://game-portal.example/help", skin.GetStyle("link")))
		{
			Application.OpenURL ("http://game-portal.example/help");
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Label("for troubleshooting support.", labelStyle);
		
		Popup.EndDialog();
		
		Popup.BeginDialogButtonArea(popup.area, true, true);
		if(GUILayout.Button("QUIT"))
		{
			action = DialogAction.Close;
			Application.Quit();
		}
		Popup.EndDialogButtonArea();
		
		return action;
	}
	
	private DialogAction UpdateNeededDialog(Popup popup)
	{
		DialogAction action = DialogAction.None;
		
		Popup.DrawTitle(popup.area, "Launcher Update Needed");
		
		Popup.BeginDialog(popup.area);
		GUILayout.Label("A new launcher update is available!");
		Popup.EndDialog();
		
		Popup.BeginDialogButtonArea(popup.area, true, true);
		if(GUILayout.Button("Get Latest Version"))
		{
			action = DialogAction.Close;
			Application.OpenURL("http://www.game-portal.example/download");
			Application.Quit();
		}
		Popup.EndDialogButtonArea();
		
		return action;
	}
	
    void CreateErrorDialog()
    {
    	if (errorDialogCreated) 
		{
            return;
        }
        Popup.Create(this, ErrorDialog, new Rect((Screen.width-300)*.5f, (Screen.height-200)*.5f, 300, 200), DialogBehaviour.checkCursorIfExists);
		
		errorDialogCreated = true;
    }
    
	/// <summary>
	/// Shared with WebAssetList, which ORs in any asset that gave up. Only LauncherRoutine clears
	/// it.
	/// </summary>
	public static bool anErrorOcurred = false;
	public static string customErrorMessage = string.Empty;
	
	/// <summary>
	/// One tab-separated update-list line: directory, file name, Base64 MD5, optional size in
	/// bytes. For example "Data/", "a.dat", a hash and "2048" give size 2048. The directory is
	/// joined straight to the file name, so a non-empty directory must end in a separator.
	/// </summary>
	public class UpdateListEntry
	{
		public string directoryPath, fileName, hash;
		public float size;
		
		/// <summary>
		/// Private so entries are only made through Parse.
		/// </summary>
		UpdateListEntry()
		{
		}
		
		public static UpdateListEntry Parse(string line)
		{
			string[] split = line.Split(new char[] { '\t' });
			
			if(split.Length < 3)
			{
				return null;
			}
			
			UpdateListEntry output = new UpdateListEntry();
			
			output.directoryPath = split[0];
			output.fileName = split[1];
			output.hash = split[2];
			// Splits on both separators, so "Data/../x" and "Data\..\x" are both rejected.
			if (Array.IndexOf((output.directoryPath + "/" + output.fileName).Split('/', '\\'), "..") >= 0)
			{
				return null; // climbs out of the application path
			}
			if(split.Length >= 4)
			{
				int intsize = 0;
				if(int.TryParse(split[3], out intsize))
				{
					output.size = intsize;
				}
				else
				{
					return null;
				}
			}
			else
			{
				// Without a size the entry counts as 1 MB when WebAssetList weights download
				// progress.
				const int megabyte = 1048576; // (1024 * 1024)
				output.size = 1 * megabyte; // 1 Mega
			}
			
			return output;
		}
	}
	
	/// <summary>
	/// One listed file. Update guards against running twice and keeps the static count used for the
	/// concurrency cap. UpdateInternal skips files whose hash already matches; otherwise it
	/// downloads, writes the file and checks the hash again. It retries up to MAX_RETRIES times, a
	/// second apart, and sets Error when every try fails.
	/// </summary>
	public class WebAsset
	{
		private string directoryPath, fileName, md5Hash;
		private float size, progress;
		private string error;
		private bool done;
		
		/// <summary>
		/// Counts running downloads across all assets. WebAssetList waits until it is back to 0.
		/// </summary>
		public static int updatingCount;
		private bool updating;
		
		public WebAsset(UpdateListEntry entry)
		{
			directoryPath = entry.directoryPath;
			fileName = entry.fileName;
			md5Hash = entry.hash;
			size = entry.size;
		}
		
		public string DirectoryPath
		{
			get{
				return directoryPath;
			}
		}
		
		public string FileName
		{
			get{
				return fileName;
			}
		}
		
		public float Size
		{
			get{
				return size;
			}
		}
		
		public string Error
		{
			get{
				return error;
			}
		}
		
		public float Progress
		{
			get{
				// Reports 1 once done, even if the last download progress was lower.
				return done ? 1 : progress;
			}
		}
		
		public bool Done
		{
			get{
				return done;
			}
		}
		
		public string AbsoluteDirectoryPath
		{
			get{
				return appPath + directoryPath;
			}
		}
		
		public string AbsoluteFilePath
		{
			get{
				return AbsoluteDirectoryPath + fileName;
			}
		}
		
		public string URL
		{
			get{
				// Only the file name is escaped, so "a b.dat" in "Data/" becomes
				// ".../standalone/windows/Data/a%20b.dat". Any URL containing "AssetBundles" is
				// redirected to the assets folder using the file name alone.
				string str = StandaloneURL + ContentFolder + "/" + directoryPath + EscapedFileName;
				if (str.Contains("AssetBundles")) 
				{
					str = AssetsURL + "/" + EscapedFileName;
				}
				return str;
			}
		}
		
		public string EscapedFileName
		{
			get
			{
				return Uri.EscapeDataString(fileName);
			}
		}
		
		public bool IsValid
		{
			get
			{
				return ValidateFile(AbsoluteFilePath, md5Hash);
			}
		}
		
		public IEnumerator Update()
		{
			if (!updating) 
			{
				updatingCount++;
				updating = true;
				yield return instance.StartCoroutine(UpdateInternal());
				updating = false;
				updatingCount--;
			}
		}
		
		IEnumerator UpdateInternal()
		{
			progress = 0;
			done = false;
			error = null;
			
			// A file that already matches its hash is finished without any network request.
			if (IsValid)
			{
				done = true;
				yield break;
			}
			yield return new WaitForEndOfFrame();
			
			int retries = 0;
			while (retries < MAX_RETRIES) 
			{
				WWW www = new WWW(URL);
				float lastProgressUpdate = Time.realtimeSinceStartup;
				// A download whose progress does not change for five seconds is abandoned. Since
				// it is not done, it takes the error branch and is retried.
				while (!www.isDone && string.IsNullOrEmpty(www.error))
				{
					float lastProgress = progress;
					progress = www.progress;
					
					if (progress != lastProgress)
					{
						lastProgressUpdate = Time.realtimeSinceStartup;
					}
					
					if (Time.realtimeSinceStartup - lastProgressUpdate > 5)
					{
						DebugEx.Log(FileName + " stuck detected while downloading.");
						break;
					}
					yield return new WaitForEndOfFrame();
				}
				
				if (www.isDone && string.IsNullOrEmpty(www.error)) 
				{
					try 
					{
						// Save the file
						progress = 1;
						if (!string.IsNullOrEmpty(AbsoluteDirectoryPath))
						{
							if (!Directory.Exists(AbsoluteDirectoryPath))
							{
								if (Launcher.isMacOS)
								{
									Directory.CreateDirectory(AbsoluteDirectoryPath);
									Chmod("755", AbsoluteDirectoryPath);
								}
								else
								{
									Directory.CreateDirectory(AbsoluteDirectoryPath);
								}
							}
							else if (Launcher.isMacOS)
							{
								Chmod("755", AbsoluteDirectoryPath);
							}
						}

						FileStream fs = File.Create(AbsoluteDirectoryPath + fileName);
						fs.Write(www.bytes, 0, www.bytes.Length);
						fs.Close();
						fs.Dispose();
						www.Dispose();

						if (Launcher.isMacOS)
						{
							Chmod("755", AbsoluteDirectoryPath + fileName);
						}
						
						// On a hash mismatch after saving, control falls through to the retry
						// delay and downloads again.
						if (IsValid) 
						{
							done = true;
							yield break;
						}
					}
					catch (Exception ex) 
					{
						progress = 0;
						DebugEx.Log("Retry #" + retries + "\nException: " + ex);
					}
				}
				else
				{
					progress = 0;
					DebugEx.Log("Retry #" + retries + "\n"+ URL +" had an error: " + www.error);
				}
				www.Dispose();
				
				// One-second pause between attempts, spent yielding frames so the GUI keeps
				// drawing.
				float nextRetryTime = Time.realtimeSinceStartup + 1;
				while (Time.realtimeSinceStartup < nextRetryTime) 
				{
					yield return new WaitForEndOfFrame();
				}
				retries++;
			}
			// Only reached after every attempt fails. WebAssetList turns this into anErrorOcurred.
			error = "Too many retries";
		}
	}
	

	
	/// <summary>
	/// Builds assets from the update-list text, then on Update hashes them all and queues the
	/// invalid ones. It starts queued downloads in order, at most one per frame and only while
	/// fewer than simultaneousDownloads are running. Each frame it recomputes byte-weighted
	/// progress and a status line until nothing is queued or running.
	/// </summary>
	public class WebAssetList
	{
		List<WebAsset> allAssets = new List<WebAsset>();
		List<WebAsset> existingAssets = new List<WebAsset>();
		List<WebAsset> toDownloadAssets = new List<WebAsset>();
		List<WebAsset> queuedAssets = new List<WebAsset>();
		
		string status = string.Empty;
		public string Status
		{
			get{
				return status;
			}
		}
		
		float progress;
		public float Progress
		{
			get{
				return progress;
			}
		}
		
		public WebAssetList(string data)
		{
			Parse(data);
		}
		
		/// <summary>
		/// A repeated directory and file pair keeps the first entry and logs the rest. The first
		/// line that fails to parse stops parsing, so later lines are dropped.
		/// </summary>
		void Parse(string data)
		{
			List<WebAsset> newAssets = new List<WebAsset>();
			StringReader reader = new StringReader(data);
			while(reader.Peek() > 0)
			{
				string line = reader.ReadLine();
				
				UpdateListEntry updateListEntry = UpdateListEntry.Parse(line);
				if (updateListEntry != null)
				{
					WebAsset newAsset = new WebAsset(updateListEntry);
					bool add = true;
					foreach (WebAsset asset in newAssets)
					{
						if (newAsset.DirectoryPath == asset.DirectoryPath && newAsset.FileName == asset.FileName)
						{
							add = false;
							break;
						}
					}
					if (!add)
					{
						DebugEx.Log("Asset " + newAsset.FileName + " is already in the list.");
					}
					else
					{
						newAssets.Add(newAsset); 
					}
				}
				else
				{
					DebugEx.Log("Invalid format " + line);
					break;
				}
			}
			reader.Close();
			reader.Dispose();
			allAssets.AddRange(newAssets);
		}
		
		bool updating;
		public IEnumerator Update()
		{
			if (updating) 
			{
				DebugEx.Log("WebAssetList already updating");
				yield break;
			}
			updating = true;
			
			yield return instance.StartCoroutine(UpdateInternal());
			
			updating = false;
		}
		
		IEnumerator UpdateInternal() 
		{
			// Cleared so a second Update reclassifies every asset from scratch.
			existingAssets.Clear();
			toDownloadAssets.Clear();
			queuedAssets.Clear();
			
			float lastYieldTime = Time.realtimeSinceStartup;
			foreach (WebAsset wa in allAssets)
			{
				if (wa.IsValid)
				{
					existingAssets.Add(wa);
				}
				else
				{
					toDownloadAssets.Add(wa);
					queuedAssets.Add(wa);
				}
				if (Time.realtimeSinceStartup - lastYieldTime > 0.5f) 
				{
					lastYieldTime = Time.realtimeSinceStartup;
					yield return new WaitForEndOfFrame();
				}
			}
			
			status = string.Empty;
			progress = 0;
			
			// Waits on the static count, so downloads started by any other asset also keep this
			// loop going.
			while (queuedAssets.Count > 0 || WebAsset.updatingCount > 0) 
			{
				if (queuedAssets.Count > 0 && WebAsset.updatingCount < instance.simultaneousDownloads)
				{
					WebAsset wa = queuedAssets[0];
					queuedAssets.RemoveAt(0);
					instance.StartCoroutine(wa.Update());
					yield return new WaitForEndOfFrame();
				}
				
				
				float totalBytes = 0;
				float downloadedBytes = 0;
				foreach (WebAsset wa in toDownloadAssets)
				{
					totalBytes += wa.Size;
					// Progress is weighted by size: with 1 MB done and 3 MB half done, it is (1 +
					// 1.5) / 4 = 0.625.
					downloadedBytes += wa.Progress * wa.Size;
					// OR only ever sets the flag, so one failed asset marks the whole pass as
					// failed.
					anErrorOcurred |= !string.IsNullOrEmpty(wa.Error);
				}
				
				progress = totalBytes > 0 ? downloadedBytes / totalBytes : 0;
				const float megabyte = 1048576.0f;
				status = string.Format("Downloading updated content {0:0.0} of {1:0.0} Mb.", downloadedBytes / megabyte, totalBytes / megabyte);
				yield return new WaitForEndOfFrame();
			}
			
			// Set to 1 after the loop even when some assets gave up; anErrorOcurred carries the
			// failure instead.
			progress = 1;
			status = "Done. Checking updated content."; 
		}
		
		/// <summary>
		/// Lets callers write "if (list)" as a null check.
		/// </summary>
		public static implicit operator bool (WebAssetList list)
		{
			return list != null;
		}
	}
}
