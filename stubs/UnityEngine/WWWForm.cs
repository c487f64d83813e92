// Stand-in of the Unity engine: WWWForm (form fields sent url-encoded).
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder m_body = new StringBuilder();

		public void AddField(string _fieldName, string _value)
		{
			if (m_body.Length > 0) m_body.Append('&');
			m_body.Append(WebUtility.UrlEncode(_fieldName)).Append('=').Append(WebUtility.UrlEncode(_value ?? string.Empty));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(m_body.ToString()); } }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
