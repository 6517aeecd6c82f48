// Stands in for WWWKit, an outside HTTP helper library: WWWClient posts a form (fields, headers and
// files, multipart when a file is added) over the engine's WWW as a coroutine of its owner, then calls
// back on success, on error (WWW.error set: no answer, or a status of 400 and up) or when the time-out
// (real seconds, as the network is real) passes before the answer.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WWWKit
{
	public class WWWClient
	{
		public Action<WWW> successCallback;
		public Action<WWW> errorCallback;
		public Action timeoutCallback;
		public float timeout;

		readonly MonoBehaviour m_owner;
		readonly string m_url;
		readonly WWWForm m_form = new WWWForm();
		readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();

		public WWWClient(MonoBehaviour owner, string url)
		{
			m_owner = owner;
			m_url = url;
		}

		public void AddData(string key, string value) { m_form.AddField(key, value); }

		public void AddHeader(string name, string value) { m_headers[name] = value; }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_form.AddBinaryData(fieldName, contents, fileName, mimeType);
		}

		public void Request() { m_owner.StartCoroutine(Send()); }

		IEnumerator Send()
		{
			Dictionary<string, string> headers = m_form.headers;
			foreach (KeyValuePair<string, string> h in m_headers) headers[h.Key] = h.Value;
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			using (WWW www = new WWW(m_url, m_form.data, headers))
			{
				while (!www.isDone)
				{
					if (timeout > 0 && clock.Elapsed.TotalSeconds >= timeout)
					{
						if (timeoutCallback != null) timeoutCallback();
						yield break;
					}
					yield return null;
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					if (errorCallback != null) errorCallback(www);
				}
				else if (successCallback != null) successCallback(www);
			}
		}
	}
}
