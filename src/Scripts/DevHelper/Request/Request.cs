/*
 * Holds the networking settings for the whole process behind static accessors, backed by a single
 * MonoBehaviour instance: service and asset URLs, the security, beta and session tokens, and the
 * AES cipher for message bodies. Awake registers that instance and fills the URLs for the chosen
 * site, so every static getter except SecurityToken needs Awake to have run first. Setting
 * SecurityToken rebuilds the cipher from a key mixed with part of the token. EncryptBody and
 * DecryptBody then use that cipher together with JSON. Request routines send through NewWWW, and
 * PostEvent starts an event request.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using Dralato.Encryption;

public class Request : MonoBehaviour
{
	public enum DefaultSite
	{
		development,
		staging,
		production,
		norvezoImac,
		norvezoMacbook,
		fennotroPC
	};

	public const float RETRY_TIME      = 2f;
	public const int   MAX_RETRIES     = 3;
	public const int   CLIENT_VERSION  = 1;
	public const int   APPLICATION_ID  = 31;

	/// <summary>
	/// Base key: its 16 bytes are XORed with the session part of the token in GetPassKey.
	/// </summary>
	private const string PASS_KEY = "PASS_KEY_16BYTES";

	private static AES aes;
	private static byte[] aesPublicKey;

	/// <summary>
	/// RequestRoutine reads this while building a header; when it is false, no "enc" field is sent
	/// and bodies go out as plain JSON.
	/// </summary>
	public static bool USE_ENCRYPTION = false;

	public delegate void RequestCallback();
	public delegate void RequestParamCallback(params object[] pars);
	public delegate void RequestPingCallback(long timeStamp);

	public delegate void MeasureCallback(float totalTime, object container);

	public DefaultSite defaultSite = DefaultSite.production;

	private static Request instance = null;

	private string serviceUrl = string.Empty;
	private string assetsUrl = string.Empty;
	private string imageAssetsUrl = string.Empty;
	private string mapAssetsUrl = string.Empty;
	private string avatarAssetsUrl = string.Empty;
	private string mailboxUrl = string.Empty;
	private string friendsUrl = string.Empty;

	private string securityToken = string.Empty;
	private string betaKey = string.Empty;
	private string sessionToken = string.Empty;

	public static AES Aes
	{
		get {
			return aes;
		}
	}

	public static WWW NewWWW(string url)
	{
		return NewWWW(url, null);
	}

	/// <summary>
	/// A null form makes a GET request and a form makes a POST.
	/// </summary>
	public static WWW NewWWW(string url, WWWForm form)
	{
		if (form != null)
		{
			return new WWW(url, form);
		}
		
		return new WWW(url);
	}

	void Awake()
	{
		// A second instance logs an error and the first registration stays, so the second
		// instance's defaultSite has no effect.
		if (instance != null)
		{
			DebugEx.LogError("There can be only one Request instance!", this);
			return;
		}

		instance = this;

		// Sites with no case here, such as staging, leave every URL empty, and PostEventRequest
		// then sends nothing.
		switch (defaultSite)
		{
		case DefaultSite.development:
			ServiceURL = "http://dev-api.example:8080/api/json/v1";
			assetsUrl = "http://dev-api.example:8080/asset/stream";
			imageAssetsUrl = "http://dev-media.example:9000/image";
			mapAssetsUrl = "http://dev-media.example:9000/map";
			break;

		case DefaultSite.production:
			ServiceURL = "http://www.game.example/api/json/v1";
			assetsUrl = "http://www.game.example/game/asset/stream";
			break;

		case DefaultSite.norvezoImac:
			ServiceURL = "http://192.168.1.109:80/game/api/json/v1";
			assetsUrl = "http://192.168.1.109:80/game/asset/stream";
			break;

		case DefaultSite.norvezoMacbook:
			ServiceURL = "http://192.168.1.121:8080/game/api/json/v1";
			assetsUrl = "http://192.168.1.121:8080/game/asset/stream";
			break;

		case DefaultSite.fennotroPC:
			ServiceURL = "http://192.168.1.100/api/json/v1";
			assetsUrl = "http://192.168.1.100/asset/stream";
			break;
		}
	}

	public static Request Instance
	{
		get {
			return instance;
		}
	}

	public static string SecurityToken
	{
		get {
			// Unlike the other getters, this one returns empty when no instance exists instead of
			// dereferencing null.
			return instance ? instance.securityToken : string.Empty;
		}
		set {
			DebugEx.Log("securityToken set");
			instance.securityToken = value;

			// An empty token leaves the earlier cipher in place, because InitializeEncryption only
			// logs in that case.
			InitializeEncryption();
		}
	}

	public static string BetaKey
	{
		get { 
			return instance.betaKey;
		}
		set {
			DebugEx.Log("betaKey set");
			instance.betaKey = value;
		}
	}

	public static string SessionToken
	{
		get {
			return instance.sessionToken;
		}
		set {
			instance.sessionToken = value;
		}
	}

	public static string ServiceURL
	{
		get {
			return instance.serviceUrl;
		}
		set {
			DebugEx.Log("Request.ServiceURL=" + value);
			instance.serviceUrl = value;
		}
	}
	
	public static string AssetsURL
	{
		get {
			return instance.assetsUrl;
		}
		set {
			DebugEx.Log("assetsUrl=" + value);
			instance.assetsUrl = value;
		}
	}

	public static string ImageAssetsURL
	{
		get {
			return instance.imageAssetsUrl;
		}
		set {
			DebugEx.Log("imageAssetsUrl=" + value);
			instance.imageAssetsUrl = value;
		}
	}

	public static string MapAssetsURL
	{
		get {
			return instance.mapAssetsUrl;
		}
		set {
			DebugEx.Log("mapAssetsUrl=" + value);
			instance.mapAssetsUrl = value;
		}
	}

	public static string AvatarAssetsURL
	{
		get {
			return instance.avatarAssetsUrl;
		}
		set {
			DebugEx.Log("avatarAssetsUrl=" + value);
			instance.avatarAssetsUrl = value;
		}
	}

	public static string MailboxURL
	{
		get {
			return instance.mailboxUrl;
		}
		set {
			DebugEx.Log("mailboxUrl=" + value);
			instance.mailboxUrl = value;
		}
	}
	
	public static string FriendsURL
	{
		get {
			return instance.friendsUrl;
		}
		set {
			DebugEx.Log("friendsUrl=" + value);
			instance.friendsUrl = value;
		}
	}

	public static void InitializeEncryption()
	{
		DebugEx.Log("* Initializing Rquest Encryption...");

		if (!string.IsNullOrEmpty(instance.securityToken))
		{
			aes = new AES(GetPassKey());
		}
		else
		{
			DebugEx.Log("Request Encryption Initialization failed: invalid token");
		}
	}

	/// <summary>
	/// Builds the 16-byte key by XORing the PASS_KEY bytes with 16 bytes taken from the "s=" part
	/// of the token. For the token "a=1,s=abc", the part "s=abc" gives "abc", which is padded to
	/// "abc0123456789ABCDEF" and cut to "abc0123456789ABC".
	/// </summary>
	private static byte[] GetPassKey()
	{
		byte[] key = System.Text.Encoding.UTF8.GetBytes(PASS_KEY);

		byte[] sessionKey = null;
		string[] tokens = instance.securityToken.Split(',');

		for (int i = 0; i < tokens.Length; ++i)
		{
			// Any part containing "s=" matches, yet its first two characters are always stripped,
			// so the part must start with "s="; when several parts match, the last one wins.
			if (tokens[i].Contains("s="))
			{
				string temp = tokens[i].Substring(2);

				if (temp.Length < 16)
				{
					temp += "0123456789ABCDEF";
				}

				sessionKey = System.Text.Encoding.UTF8.GetBytes(temp.Substring(0, 16));
			}
		}

		if (sessionKey == null)
		{
			// With no matching part, the padding string alone serves as the session key.
			sessionKey = System.Text.Encoding.UTF8.GetBytes("0123456789ABCDEF");
		}

		for(int i = 0; i < 16; i++)
		{
			key[i] = (byte)(key[i] ^ sessionKey[i]);
		}

		return key;
	}

	public static string EncryptBody(Hashtable body)
	{
		return Aes.Cipher(JSON.JsonEncode(body));
	}

	public static Hashtable DecryptBody(string encBody)
	{
		return (Hashtable)JSON.JsonDecode(Aes.InvCipher(encBody));
	}

	public static void PostEvent(Hashtable eventTable)
	{
		if (instance == null)
		{
			DebugEx.LogError("Request instance is null in PostEvent");
			return;
		}

		// No callbacks are passed, so the only sign of a failure is the log.
		Coroutiner.Start(new PostEventRequest(eventTable, null, null));
	}

	/// <summary>
	/// Logs two times: up to the first download progress and up to completion. Only the total goes
	/// to measure_cb.
	/// </summary>
	private static IEnumerator MeasureResponse(WWW www, string label, 
	                                           MeasureCallback measure_cb,
	                                           object container)
	{
		if (www == null) yield break;

		float startTime = Time.realtimeSinceStartup;

		while (www.progress <= 0.0f)
		{
			yield return new WaitForEndOfFrame();
		}

		float endTime = Time.realtimeSinceStartup;

		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
		}

		float totalTime = Time.realtimeSinceStartup - startTime;

		if (measure_cb != null)
		{
			measure_cb(totalTime, container);
		}

		DebugEx.Log("* " + label + " RESPONSE TIME: " + (endTime - startTime).ToString() +
			        ", TOTAL DOWNLOAD TIME: " + totalTime.ToString()); 
	}
}
