// Stand-in for Unity's Ping: an ICMP echo in the background. Done with its time in ms when answered; a ping that
// gets no answer (or is given something other than an address) is never done, and its time stays -1.
using System.Threading;

namespace UnityEngine
{
	public class Ping
	{
		private readonly string address;
		private volatile bool done;
		private int milliseconds = -1;

		public Ping(string address)
		{
			this.address = address;
			Thread thread = new Thread(Send);
			thread.IsBackground = true;
			thread.Start();
		}

		public bool isDone { get { return done; } }
		public int time { get { return milliseconds; } }
		public string ip { get { return address; } }

		private void Send()
		{
			try
			{
				System.Net.NetworkInformation.PingReply reply = new System.Net.NetworkInformation.Ping().Send(address, 5000);
				if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
				{
					milliseconds = (int)reply.RoundtripTime;
					done = true;
				}
			}
			catch (System.Exception)
			{
			}
		}
	}
}
