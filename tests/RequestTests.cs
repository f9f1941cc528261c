/*
 * Tests the request library: one case builds a body with encryption on and reads it back with
 * Response.GetBody, the other sends replies with and without a body through both error checkers
 * and the error-text formatter. Tests share Request's static token and encryption flag, plus the
 * Request component the static constructor makes once, hence the serial run.
 */
using System.Collections;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// The request library's messages, encryption and error codes
public class RequestTests
{
	/// A request routine of the library, with its body added as a request adds it
	class BodyProbe : RequestRoutine
	{
		/// <summary>
		/// Entries go into sendBody before AddBody, so Params holds the message as a request would
		/// send it.
		/// </summary>
		public BodyProbe(Hashtable body) : base("BodyProbe", false, false, Request.SecurityToken)
		{
			foreach (DictionaryEntry entry in body)
			{
				sendBody.Add(entry.Key, entry.Value);
			}
			AddBody();
		}

		public Hashtable Params
		{
			get { return sendParams; }
		}
	}

	static RequestTests()
	{
		new GameObject("Request").AddComponent<Request>();
	}

	[Theory]
	[InlineData("u=7,s=0123456789abcdefXYZ")]
	[InlineData("u=7,s=short")]
	public void EncryptedBody_IsSentUnderEncAndDecryptedByGetBody(string token)
	{
		Request.SecurityToken = token;
		Request.USE_ENCRYPTION = true;
		Hashtable body = new Hashtable();
		body.Add("_t", "postEventReq");
		body.Add("aid", 31);
		string sent = JSON.JsonEncode(new BodyProbe(body).Params);
		Request.USE_ENCRYPTION = false;

		Hashtable message = (Hashtable)JSON.JsonDecode(sent);
		// Decoded JSON numbers are doubles, so enc and the int 31 come back as 3.0 and 31.0.
		Assert.Equal(3.0, ((Hashtable)message["header"])["enc"]);
		Assert.DoesNotContain("postEventReq", sent);
		Hashtable received = Response.GetBody(message);
		Assert.Equal("postEventReq", received["_t"]);
		Assert.Equal(31.0, received["aid"]);
	}

	[Theory]
	[InlineData("{\"_t\":\"mferror\",\"props\":{\"errcode\":\"4\"}}", 4, "MALFORMED (4)")]
	[InlineData("{\"_t\":\"mferror\"}", -2, "-2 (-2)")]
	[InlineData("{\"_t\":\"postEventResp\"}", 0, "NONE (0)")]
	[InlineData(null, -1, "-1 (-1)")]
	public void ErrorCode_OfAReply(string body, int code, string text)
	{
		// A null body omits the body key, giving -1; an mferror without props gives -2.
		Hashtable reply = (Hashtable)JSON.JsonDecode("{\"_t\":\"mfmessage\",\"header\":{\"_t\":\"mfheader\"}" + (body == null ? string.Empty : ",\"body\":" + body) + "}");

		Assert.Equal(code, Response.CheckError(Response.GetBody(reply)));
		Assert.Equal(code, Launcher.CheckError(reply));
		Assert.Equal(text, Response.GetErrorText(code));
	}
}
