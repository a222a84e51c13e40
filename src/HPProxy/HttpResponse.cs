using System;
using System.Collections;


namespace Com.HP.App.HPToolkit.HPProxy
{
	/// <summary>
	/// This class represents the properties of an HTTP response from a web-server
	/// it provides all of the header information about the content that was requested.
	/// This class also defines member variables that hold all of the
	/// status data. The client objects will in turn query these entities for the
	/// data.
	/// </summary>
	public class HttpResponse
	{
		// this table contains all of the HTTP name value header responses that
		// come back as a result of the request
		protected Hashtable _headers;
		// http response protocol version
		protected string _responseVersion;
		// http response code
		protected string _responseCode;
		// description of the response code
		protected string _responseCodeMessage;


		/// <summary>
		/// This HttpResponse object is instantiated with an array of headers
		/// that are the results of the request sent to the web-server
		/// </summary>
		/// <param name="headers">header name delimeted by a ':' and the
		/// corresponding header value as a string type</param>
		public HttpResponse(string[] headers)
		{
			// The table is created before parsing, so it exists even if parsing then throws.
			_headers = new Hashtable();
			this.AddHeaders(headers);
		}

		/// <summary>
		/// This method takes an array of header responses from a web-server
		/// and interpolates them into a hashtable format in name/value pairs
		/// </summary>
		/// <param name="headers"></param>
		/// <returns></returns>
		private void AddHeaders(string[] headers)
		{
			// the http response protocol version, response code, and response code message
			// come back in the first line in http content.
			string responseHeader = headers[0];
			string[] responseHeaderTokens = responseHeader.Split(new char[] {' '}, 3);
			_responseVersion = responseHeaderTokens[0];
			// A status line with no space has a single token, and this index throws.
			_responseCode = responseHeaderTokens[1];
			// response message is optional....
			if(responseHeaderTokens.Length > 2)
				_responseCodeMessage = responseHeaderTokens[2];
			
			// start at the next edge of the array
			for(int counter=1; counter < headers.Length; counter++)
			{
				// Only the first colon separates name and value, so values that contain colons
				// stay whole.
				int headerIndex = headers[counter].IndexOf(':');
				string headerKey = "";
				string headerValue = "";
				// set the variables if the header has a name and a key value pair.
				// Some servers do not adequately adhere to the HTTP specifications
				if(headerIndex != -1)
				{
					// Keys are stored upper-case, so GetHeaderValue needs an upper-case key, for
					// example "CONTENT-LENGTH".
					headerKey = headers[counter].Substring(0, headerIndex).ToUpper();
					headerValue = headers[counter].Substring(headerIndex + 1).Trim();
				}
				// this case is a server error
				else
				{
					// as a hack im just passing the name and having an empty value.
					headerKey = headers[counter];
				}
				// at least make sure that there actually is a key
				if(!headerKey.Equals(string.Empty))
					_headers[headerKey] = headerValue;
			}
		}

		/// <summary>
		/// This is a convenience method for retrieving all of the parsed
		/// headers into a hashtable
		/// </summary>
		/// <returns></returns>
		public Hashtable Headers
		{
			get { return _headers; }
		}

		/// <summary>
		/// This is a convenience method for retrieving all of the parsed
		/// headers into an unsorted collection of values
		/// </summary>
		/// <returns></returns>
		public ICollection HeaderValues
		{
			get { return _headers.Values; }
		}

		/// <summary>
		/// This methods returns the value for a specific header tag based on
		/// an index key. For example, the 'Content-Length' header value can be
		/// retrieved this way
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public string GetHeaderValue(string key)
		{
			// The lookup is case-sensitive and returns null for a missing key.
			return (string) _headers[key];
		}

		/// <summary>
		/// This retrieved the version of the HTTP response version which in most cases
		/// will be 1.0 or 1.1
		/// </summary>
		public string ResponseVersion
		{
			get { return _responseVersion; }
		}

		/// <summary>
		/// This retrieves the http response code. this string value will represent
		/// a simple code such as 400 or 200
		/// </summary>
		public string ResponseCode
		{
			get { return _responseCode; }
		}

		/// <summary>
		/// This method returns the human readbale response code message for the corresponding
		/// response code.
		/// </summary>
		public string ResponseCodeMessage
		{
			get { return _responseCodeMessage; }
		}
	}
}
