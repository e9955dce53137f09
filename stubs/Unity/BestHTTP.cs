// Stand-in for the BestHTTP library: requests sent for real through HttpClient; a request is a
// yield instruction that waits until its response (null on a connection failure) is in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post }

	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public string DataAsText { get; internal set; }
	}

	public class HTTPRequest : CustomYieldInstruction
	{
		private static readonly HttpClient _client = new HttpClient();
		private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private volatile bool _done;

		public HTTPRequest(Uri uri, HTTPMethods method)
		{
			Uri = uri;
			MethodType = method;
		}

		private Uri Uri { get; }
		private HTTPMethods MethodType { get; }
		public byte[] RawData { get; set; }
		public HTTPResponse Response { get; private set; }
		public override bool keepWaiting => !_done;

		public void AddField(string name, string value) => _fields.Add(new KeyValuePair<string, string>(name, value));
		public void AddHeader(string name, string value) => _headers[name] = value;

		public HTTPRequest Send()
		{
			_done = false;
			Response = null;
			Task.Run(SendAsync);
			return this;
		}

		private async Task SendAsync()
		{
			try
			{
				var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
				if (RawData != null) message.Content = new ByteArrayContent(RawData);
				else if (_fields.Count > 0) message.Content = new FormUrlEncodedContent(_fields);
				foreach (var h in _headers)
				{
					if (h.Key.Equals("content-type", StringComparison.OrdinalIgnoreCase) && message.Content != null)
						message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
					else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				var reply = await _client.SendAsync(message);
				Response = new HTTPResponse { StatusCode = (int)reply.StatusCode, DataAsText = await reply.Content.ReadAsStringAsync() };
			}
			catch (Exception e)
			{
				Debug.LogWarning("HTTP request failed: " + e.Message);
			}
			_done = true;
		}
	}
}
