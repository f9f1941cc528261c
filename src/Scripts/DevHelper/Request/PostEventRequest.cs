/*
 * Sends one event to the service as a coroutine, retries on transport errors and then reports
 * through optional callbacks. The constructor only stores the event table and the callbacks. Run
 * stamps the table with type, application id and timestamp, nests it in the body, and lets the
 * base class wrap it, encrypting it if the header asks for that. It then posts the result as a
 * form field. A reply that carries a server error code also ends the retries, but it leaves
 * lastError set, so only a reply with no error reaches OnSuccess.
 */
using UnityEngine;
using System.Collections;

public class PostEventRequest : RequestRoutine
{
	private Hashtable eventTable;

	private event Request.RequestParamCallback OnSuccess;
	private event Request.RequestCallback OnError;

	public PostEventRequest(Hashtable eventTable,
		                    Request.RequestParamCallback success_cb,
							Request.RequestCallback error_cb)
		: base(typeof(PostEventRequest).ToString(), false, false, Request.SecurityToken)
	{
		this.eventTable = eventTable;

		OnSuccess = success_cb;
		OnError = error_cb;
	}

	public override IEnumerator Run()
	{
		sendBody.Add("_t", "postEventReq");

		// The caller's table is changed in place, so passing a table that already holds these keys
		// makes Hashtable.Add throw.
		eventTable.Add("_t", "event");
		eventTable.Add("aid", Request.APPLICATION_ID);
		eventTable.Add("timestamp", DateUtils.CurrentTimestamp);

		sendBody.Add("event", eventTable);
		AddBody();

		if (sendParams.Count > 0 && Request.ServiceURL != string.Empty)
		{
			jsonParams = JSON.JsonEncode(sendParams);
			paramsForm = new WWWForm();
			paramsForm.AddField("json", jsonParams);

			// With MAX_RETRIES at 3, three transport failures in a row leave lastError holding the
			// third failure's text, and OnError is called.
			for (int retries = 0; retries < Request.MAX_RETRIES; ++retries)
			{
				DebugEx.Log("POST EVENT REQUEST: " + jsonParams);
				Measurable measurable = new Measurable("postEventReq");

				wwwRequest = Request.NewWWW(Request.ServiceURL, paramsForm);

				while (!wwwRequest.isDone)
				{
					yield return new WaitForEndOfFrame();
				}

				if (wwwRequest.error == null || wwwRequest.error == string.Empty)
				{
					measurable.Stop();

					DebugEx.Log("POST EVENT RESPONSE: " + wwwRequest.text);

					// The reply envelope is decoded first; GetBody then decrypts the body if the
					// reply header marks it as encrypted.
					Hashtable recvResponse = (Hashtable)JSON.JsonDecode(wwwRequest.text);
					Hashtable recvBody = Response.GetBody(recvResponse);

					int retVal = Response.CheckError(recvBody);

					if (retVal == 0)
					{
						lastError = string.Empty;
					}
					else
					{
						lastError = "Send PostEvent failed!!  Error: " + Response.GetErrorText(retVal);
						DebugEx.LogWarning(lastError);
					}

					wwwRequest.Dispose();

					break;
				}
				else
				{
					// Failed, but lets retry
					lastError = "Error sending PostEvent. Retry #" + retries +
								", Error: " + wwwRequest.error;

					DebugEx.Log(lastError);

					// Waits RETRY_TIME in real time, which Time.timeScale does not affect, even
					// after the last failed attempt.
					float endTime = Time.realtimeSinceStartup + Request.RETRY_TIME;

					while (Time.realtimeSinceStartup < endTime)
					{
						yield return new WaitForEndOfFrame();
					}

					wwwRequest.Dispose();
				}
			}
		}

		if (lastError == string.Empty)
		{
			if (OnSuccess != null)
			{
				OnSuccess();
			}
		}
		else
		{
			DebugEx.LogError(lastError);

			if (OnError != null)
			{
				OnError();
			}
		}

		Finished();
	}
}
