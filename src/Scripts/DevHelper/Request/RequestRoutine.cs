/*
 * Base coroutine for service requests. It keeps the message envelope in sendParams, with a header
 * built from the security token and a body that subclasses fill in. Subclasses add fields to
 * sendBody, then call AddBody to place it under "body", encrypted or not, before they encode
 * sendParams. Reset rebuilds the envelope for reuse, and CleanUp disposes any WWW still held.
 */
using UnityEngine;
using System.Collections;

public class RequestRoutine : CoroutineEx
{
	protected WWW wwwRequest;

	protected Hashtable sendParams;
	protected Hashtable sendBody;

	protected WWWForm paramsForm;

	protected string jsonParams = string.Empty;
	protected string lastError = string.Empty;

	protected string securityToken = string.Empty;

	/// <summary>
	/// Takes effect only when the header has "enc", which needs a non-empty token and
	/// Request.USE_ENCRYPTION.
	/// </summary>
	protected EncryptionType encryption = EncryptionType.FullEncryption;

	public RequestRoutine(string name, bool isStoppeable, bool isExclusive, string securityToken)
		: base(name, isStoppeable, isExclusive)
	{
		this.securityToken = securityToken;

		sendParams = new Hashtable();
		sendBody = new Hashtable();

		sendParams.Add("_t", "mfmessage");
		sendParams.Add("header", CreateRequestHeader(securityToken));
	}

	protected Hashtable CreateRequestHeader(string token)
	{
		Hashtable header = new Hashtable();

		header.Add("_t", "mfheader");
		header.Add("debug", "true");

		if (!string.IsNullOrEmpty(token))
		{
			header.Add("auth", token);

			if (Request.USE_ENCRYPTION)
			{
				// The mode is sent as its enum number, for example 3 for FullEncryption.
				header.Add("enc", (int)encryption);
			}
		}

		return header;
	}

	protected void AddBody()
	{
		// Removing the old body first lets AddBody run again after sendBody changes, since
		// Hashtable.Add throws on an existing key.
		if (sendParams.Contains("body"))
		{
			sendParams.Remove("body");
		}

		Hashtable header = (Hashtable)sendParams["header"];

		bool encrypt = false;

		if (header != null && header["enc"] != null)
		{
			// ServerOnly still sends a plain body; Response.GetBody decrypts only replies marked
			// ServerOnly or FullEncryption.
			encrypt = (encryption == EncryptionType.ClientOnly ||
				       encryption == EncryptionType.FullEncryption);
		}

		if (encrypt)
		{
			string encryptBody = Request.EncryptBody(sendBody);
			sendParams.Add("body", encryptBody);
		}
		else
		{
			sendParams.Add("body", sendBody);
		}
	}

	public void Reset()
	{
		lastError = jsonParams = string.Empty;

		sendBody.Clear();
		sendParams.Clear();

		sendParams.Add("_t", "mfmessage");
		// The header is rebuilt from the token captured at construction, not from the current
		// Request.SecurityToken.
		sendParams.Add("header", CreateRequestHeader(securityToken));
	}

	public override void CleanUp()
	{
		if (wwwRequest != null)
		{
			wwwRequest.Dispose();
		}
	}
}
