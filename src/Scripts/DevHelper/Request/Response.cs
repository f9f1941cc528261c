/*
 * Unwraps service replies. GetBody takes the body out of the envelope and decrypts it when the
 * header says so; CheckError turns that body into a numeric code, which GetErrorText labels.
 */
using System.Collections;

public class Response
{
	public static Hashtable GetBody(Hashtable response)
	{
		Hashtable body = null;

		if (response != null && response["header"] != null && response["body"] != null)
		{
			Hashtable header = (Hashtable)response["header"];
			
			EncryptionType encryption = EncryptionType.NoEncryption;
			
			if (header["enc"] != null)
			{
				// JSON numbers decode as double, so the value is cast to int before it becomes the
				// enum.
				encryption = (EncryptionType)((int)(double)header["enc"]);
			}
			
			bool decrypt = (encryption >= EncryptionType.ServerOnly);
			
			if (decrypt)
			{
				body = Request.DecryptBody((string)response["body"]);
			}
			else
			{
				body = (Hashtable)response["body"];
			}
		}

		return body;
	}

	/// <summary>
	/// Returns 0 for a normal body, the server's errcode for an "mferror" body, -1 for a null body
	/// and -2 when reading or parsing the fields throws.
	/// </summary>
	public static int CheckError(Hashtable recvBody)
	{
		try
		{
			if (recvBody != null)
			{
				if (((string)recvBody["_t"]) == "mferror")
				{
					Hashtable props = (Hashtable)recvBody["props"];
					return int.Parse((string)props["errcode"]);
				}
				else
				{
					return 0;
				}
			}

			return -1;
		}
		catch (System.Exception e)
		{
			DebugEx.LogWarning("Check Error: " + e.Message);
		}

		return -2;
	}

	public static string GetErrorText(int errorCode)
	{
		// Codes outside MFPErrorCode print as the bare number, so -2 becomes "-2 (-2)".
		return ((MFPErrorCode)errorCode).ToString() + " (" + errorCode + ")";
	}
}
