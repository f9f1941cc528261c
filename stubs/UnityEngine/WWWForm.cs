// Stand-in for Unity's WWWForm: fields sent url-encoded.
using System;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			fields.Append(fields.Length > 0 ? "&" : string.Empty);
			fields.Append(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(fields.ToString()); }
		}
	}
}
