using System;
using System.Text;
using System.Collections;
using System.Collections.Specialized;


namespace Com.HP.App.HPToolkit.HPProxy
{
	/// <summary>
	/// Builds the text of an HTTP request: a request line, optional Basic authorization, headers
	/// from a table, then the body.
	/// </summary>
	public class HttpRequest
	{
		// this is the delimiter defined for HTTP/1.1 specs
		private static readonly string CRLF = "\r\n";

		// this class represents an HTTP request that is sent to an HTTP server
		// the request headers are represented as name and value pairs
		protected Hashtable _headerTable;
		// when the request is generated, it is stored in this string for
		// possible retrieval via the Request property
		protected string _request;
		// the url for the request is needed so that it can be requested later
		protected string _url;
		// the following members define what will be sent in the HTTP request. They
		// must always be initalized otherwise its a bug in the code.
		protected MethodFilter _method;
		/// <summary>
		/// An enum field starts at its first member, so an unset version is Http1_0, not null.
		/// </summary>
		protected ProtocolFilter _protocolVersion;
		// a POST request needs a body and that is what this string represents
		protected string _body;
		// this property sets the users password
		protected string _password;

		/// <summary>
		/// RetrieveMethodString upper-cases these names, so each one must spell its HTTP verb
		/// exactly, for example Get becomes GET.
		/// </summary>
		public enum MethodFilter { Head, Get, Post, Put, Delete }
		public enum ProtocolFilter { Http1_0, Http1_1 }

		/// <summary>
		/// This constructor is used by its client's to instantiate Request objects
		/// that really are specializations of the Request object.
		/// </summary>
		protected HttpRequest()
		{
			// Every constructor chains to this one, so the header table is never null.
			_headerTable = new Hashtable();
		}
		
		/// <summary>
		/// This constructor specifically is for building HTTP requests
		/// that are request type 'GET'. For HTTP requests
		/// that are request type 'POST' use the special constructors.
		/// the protocol version is Http 1.1
		/// </summary>
		public HttpRequest(string url): this(url, MethodFilter.Get, ProtocolFilter.Http1_1)
		{
		}

		/// <summary>
		/// Constructor for HTTP request types that are not "POST"
		/// </summary>
		public HttpRequest(string url, MethodFilter method): this(url, method, ProtocolFilter.Http1_1)
		{
		}

		/// <summary>
		/// Constructor specifically for an http request type 'POST'. The body
		/// is built from the name value pairs of the collection.
		/// </summary>
		public HttpRequest(string url, NameValueCollection elements, bool encodeBodyValues): this(url, MethodFilter.Post, ProtocolFilter.Http1_1)
		{
			// Runs after the main constructor, so Method is already Post when the body is built.
			ProcessBody(elements, encodeBodyValues);
		}

		/// <summary>
		/// If the http request body has already been converted into one body
		/// as a string besides a collection of names and values, then use this constructor
		/// </summary>
		public HttpRequest(string url, string body): this(url, MethodFilter.Post, ProtocolFilter.Http1_1)
		{
			Body = body;
		}
		/// <summary>
		/// This constructor is the main constructor for the HTTP class. All the rest should
		/// call it
		/// </summary>
		public HttpRequest(string url, MethodFilter method, ProtocolFilter protocolVersion) : this()
		{
			// Set through the property so that a null url throws here.
			Url = url;
			Method = method;
			ProtocolVersion = protocolVersion;
		}

		/// <summary>
		/// This method gets the http request method type
		/// </summary>
		public MethodFilter Method
		{
			get { return _method; }
			set { _method = value; }
		}

		public string Url
		{
			get { return _url; }
			set
			{
				// you always need a url, to which an http request is made
				// if the value passed in happens to be null then throw an exception
				if(value == null)
					throw new NullReferenceException("Cannot assign null to the Url Property");
				
				_url = value;
			}
		}

		public ProtocolFilter ProtocolVersion
		{
			get { return _protocolVersion; }
			set { _protocolVersion = value; }
		}

		public string Password
		{
			set { _password = value; }
		}

		public string Request
		{
			get
			{
				// make sure the default headers are set
				AddHeaders(null);
				// now that a request has been made the string represents
				// the request being made by the client
				GenerateHttpRequest();
				// Rebuilt on each access, so later changes to the body or headers show up.
				return _request;
			}
		}

		/// <summary>
		/// Body only pertains to HTTP requests that carry data, such as Post requests.
		/// </summary>
		public string Body
		{
			get { return _body; }
			set { _body = value; }
		}

		/// <summary>
		/// This take a collect of header variables as strings taking in account
		/// that all http header requests can be made in simple key/value pairs
		/// each header that is being passed should be delimited by a :
		/// </summary>
		/// <param name="headers"></param>
		public void AddHeaders(string[] headers)
		{
			// if there are no headers, then set up the minimum accepted
			// this way the web server knows the kind of request being made
			// this function will take an array of headers and break them into
			// name value pairs by tokenizing them all by hte delimiter ":"
			// some headers have the information in the header itself delimited by
			// a ":". this is why the header contains more than one token.
			if ( headers == null )
			{
				// Keys are upper-cased by AddHeader, so a Host header the caller added, whatever its
				// case, is kept, and localhost is only the default.
				if ( !_headerTable.ContainsKey("HOST") )
					AddHeader("HOST", "localhost");
				AddHeader("USER-AGENT", HttpProxy.ProxyVersion);
				// this has to be defined again because the body may have changed since
				// the constructor was called
				if (Body == null)
					AddHeader("CONTENT-LENGTH", "0");
				else
					AddHeader("CONTENT-LENGTH", Encoding.UTF8.GetByteCount(Body).ToString());
			}
			else
			{
				// accomodate all headers that are being passed to this entity
				for(int counter=0; counter < headers.Length; counter++)
				{
					string header = headers[counter];
					// Splitting on every colon breaks values such as "Host:a:80" into several
					// tokens, which are rejoined below.
					string[] headerTokens = header.Split(new char[] {':'});
					string headerValue = string.Empty;
					// all headers do not come in name value pairs and sometimes
					// the value has delimiters. this will now take care of that little problem
					for(int index=1; index < headerTokens.Length; index++)
					{
						// Rejoining with ':' restores the value; "Host:a:80" gives name "Host" and
						// value "a:80".
						if(index == headerTokens.Length - 1)
							// do not add the extra ending ':' character
							headerValue += headerTokens[index];
						else
							headerValue += headerTokens[index] + ":";
					}
					// the first token has to be the header name, this is what we assume now
					AddHeader(headerTokens[0], headerValue);
				}
			}
		}

		/// <summary>
		/// This methods takes a header name and value pair. All HTTP requests
		/// can be boiled down to a simple name value string and should always
		/// be interpreted as such.
		/// </summary>
		/// <param name="headerName"></param>
		/// <param name="headerValue"></param>
		public void AddHeader(string headerName, string headerValue)
		{
			// Names are trimmed and upper-cased, so a header added twice in any case keeps only
			// the last value. Values are stored untrimmed.
			_headerTable[headerName.Trim().ToUpper()] = headerValue;
		}

		public Hashtable RequestHeaderTable
		{
			get { return _headerTable; }
		}

		/// <summary>
		/// This method makes an Http request in text represented by the
		/// String. Basically this takes all of the member
		/// elements that are in here and appends them to a StringBuilder object.
		/// </summary>
		protected void GenerateHttpRequest()
		{
			// these properties always have to have values. its considered a bug otherwise
			string method = RetrieveMethodString();
			string protocolVersion = RetrieveProtocolVerString();
			
			// all http requests originate with the first line stating the header protocol
			// version and the request type. this is where that happens.
			StringBuilder builder = new StringBuilder();
			builder.Append(method).Append(" ").Append(Url).Append(" ").Append(protocolVersion);

			// this is the right place for this
			if(_password != null)
			{
				// The user name is empty: only ":" plus the password is encoded.
				string encodedValue = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(":" + _password));
				builder.Append(CRLF).Append("Authorization").Append(":Basic ").Append(encodedValue);
			}

			// as well as the headers
			IDictionaryEnumerator enumerator = _headerTable.GetEnumerator();
			while(enumerator.MoveNext())
			{
				builder.Append(CRLF);
				// append the properly ordered name value pairs here
				string key = (string) enumerator.Key;
				string value = (string) enumerator.Value;
				// name value append...
				builder.Append(key).Append(":").Append(value);
			}
			// this is the last part of the appends for the headers
			// after headers appending is completed extra crlf have to be appended
			builder.Append(CRLF).Append(CRLF);
			
			// now the request body needs to go in here
			if(Method == MethodFilter.Post || Method == MethodFilter.Put || (Method == MethodFilter.Delete && Body != null))
				builder.Append(Body).Append(CRLF);
				
			// request string is built now store it
			_request = builder.ToString();
		}

		/// <summary>
		/// This method builds the body. separates the name value pairs in a delimited fashion to build the
		/// query string.
		/// </summary>
		protected void ProcessBody(NameValueCollection bodyElements, bool encode)
		{
			StringBuilder elements = new StringBuilder ();
			// process this collection into name value pairs in a delimited fashion
			for(int counter=0; counter < bodyElements.Count; counter++)
			{
				// grab a name
				string name = bodyElements.GetKey(counter);
				// grab the value for the name
				string value = bodyElements.Get(name);

				// encode the values if the caller requests
				if ( encode )
					value = UTF8Encoder.Encode(value);

				// set these elements in a string builder to append & to the
				// name value pairs for the request string
				elements.Append(name).Append("=").Append(value).Append("&");
			}
			// this adds an extra & and the end of the string
			// have to remove the extra element if it exists
			if(elements.Length > 0)
			{
				elements.Remove(elements.Length - 1, 1);
				Body = elements.ToString();
			}
		}

		/// <summary>
		/// This methods returns the text format for the specific method
		/// </summary>
		/// <returns></returns>
		protected string RetrieveMethodString()
		{
			// convert the enum to a string
			return _method.ToString().ToUpper();
		}

		protected string RetrieveProtocolVerString()
		{
			switch(ProtocolVersion)
			{
				case ProtocolFilter.Http1_0:
					return "HTTP/1.0";
				case ProtocolFilter.Http1_1:
					return "HTTP/1.1";
				// Reached only for a value outside the enum; the null then appears as nothing in
				// the request line.
				default:
					// This means the protocol version wasn't set.
					return null;
			}
		}
	}
}
