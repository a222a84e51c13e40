using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Text;

namespace Com.HP.App.HPToolkit.HPProxy
{
    /// <summary>
    /// Contract for sending one raw HTTP request over a caller-supplied stream. After each
    /// DoRequest the properties hold the parsed response, the body bytes, the raw text of the
    /// exchange and any failure message.
    /// </summary>
    public interface IHttpProxy
    {
        event DataWriteEventHandler DataWrite;
        event DataReadEventHandler DataRead;
    
        HttpProxyReturnValue DoRequest(Stream connection, string request);

        string Request { get; }
        HttpResponse Response { get; }

        byte[] ResponseData { get; }

        string RawResponse { get; }

        string Location { get; }

        string ReadExceptionMsg { get; }

        string WriteExceptionMsg { get; }
    }

    public delegate void DataWriteEventHandler(object sender, ConnectionEventArgs e);
    public delegate void DataReadEventHandler(object sender, ConnectionEventArgs e);

    /// <summary>
    /// Success and SuccessClose both mean a complete response was read. The two exception values
    /// tell the caller which of ReadExceptionMsg or WriteExceptionMsg is filled.
    /// </summary>
    public enum HttpProxyReturnValue
    {
        Success,
        SuccessClose,
        WriteException,
        ReadException,
    }

    /// <summary>
    /// Handles the task of sending an HttpRequest as well as receiving and 
    /// parsing the HttpResponse.
    /// </summary>
    public class HttpProxy : IHttpProxy
    {
        /// <summary>
        /// flags of actions that may be defined for a
        /// given response byte stream
        /// </summary>
        private static readonly short ACTION_CHUNKED = 0x01;
        private static readonly short ACTION_CONTENT_LENGTH = 0x02;
        private static readonly short ACTION_CLOSE_CONNECTION = 0x04;
        private static readonly short ACTION_LOCATION = 0x08;
        private static readonly string _proxyVersion = "hp Proxy/3.0";

        /// <summary>
        /// The InputStream object for reading from the Printer
        /// </summary>
        protected Stream _streams;

        protected String _theRequest;
        /// <summary>
        /// Flag to indicate if we are using HTTP/1.0
        /// </summary>
        protected Boolean _bHttp1_0;

        protected Boolean _connectionClosed;

        protected string _requestMethod;

        protected string _requestURL;

        /// <summary>
        /// The current character encoding for the request/response
        /// </summary>
        protected Encoding _charEncoding;

        /// <summary>
        /// reason if read failed
        /// </summary>
        protected String _readExceptionMsg;

        /// <summary>
        /// reason if write failed
        /// </summary>
        protected String _writeExceptionMsg;

        protected String _request;

        protected HttpResponse _response;

        protected StringBuilder _rawResponse;

        protected byte[] _responseData;

        /// <summary>
        /// Actions defined by the response headers; if
        /// multiple actions are possible, an "or" of the 
        /// type of action is stored in this variable
        /// </summary>
        protected int _actionResult;

        /// <summary>
        /// Number of bytes to read if the Response Header Content-Length
        /// option found.
        /// </summary>
        protected int _contentLengthValue;

        /// <summary>
        /// Value of "Location" header if present - used for redirection
        /// </summary>
        protected string _location;

        public event DataWriteEventHandler DataWrite;

        public event DataReadEventHandler DataRead;

        public HttpProxy()
        {

            // initialize the Charactoer Encoding to UTF8
            _charEncoding = System.Text.Encoding.UTF8;
        }

        #region Properties
        public static string ProxyVersion
        {
            get { return _proxyVersion; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Runs one request/response exchange and resets the per-call state first. Only
        /// WriteException and ReadException become return codes. Anything else, such as a malformed
        /// request line or a non-numeric Content-Length, propagates to the caller after the finally
        /// block runs.
        /// </summary>
        public HttpProxyReturnValue DoRequest(Stream connection, string request)
        {
            HttpProxyReturnValue retVal = HttpProxyReturnValue.Success;

            // initialize state for DoRequest
            _connectionClosed = false;
            _readExceptionMsg = null;
            _writeExceptionMsg = null;

            // _rawResponse is recreated on every call, so RawResponse only ever holds the latest
            // exchange.
            _request = request;
            _rawResponse = new StringBuilder();


            // attempt to do the request...
            ConnectionEventArgs evt = null;
            try
            {
                _responseData = HandleHttpRequest(connection, request);
                evt = new ConnectionEventArgs(true);
                // SuccessClose means the exchange succeeded but the response carried "Connection:
                // close", so the caller should not reuse the connection.
                if (_connectionClosed)
                    retVal = HttpProxyReturnValue.SuccessClose;
            }
            catch (WriteException w)
            {
                System.Console.WriteLine("Failed in HTTPPROXY WriteException");
                evt = new ConnectionEventArgs(false);
                _writeExceptionMsg = String.Format("Write exception occurred: {0}\r\n{1}", w.ExceptionInside.Message, w.ExceptionInside.StackTrace);
                retVal = HttpProxyReturnValue.WriteException;
            }
            catch (ReadException r)
            {
                System.Console.WriteLine("Failed in HTTPPROXY ReadException");
                evt = new ConnectionEventArgs(false);
                _readExceptionMsg = String.Format("Read exception occurred: {0}\r\n{1}", r.ExceptionInside.Message, r.ExceptionInside.StackTrace);
                retVal = HttpProxyReturnValue.ReadException;
            }
            finally
            {
                // These events are raised from the finally block, so they fire on success and on
                // failure. If an exception other than the two caught types escapes, evt is still
                // null here, so handlers must accept a null argument. On non-file streams
                // SendHttpRequest has already raised DataWrite once, so it fires twice per call.
                if (DataWrite != null)
                {
                    DataWrite(this, evt);
                }

                if (DataRead != null)
                {
                    DataRead(this, evt);
                }
            }

            return retVal;
        }

        // interface properties
        public string Request
        {
            get { return _request; }
        }

        public HttpResponse Response
        {
            get { return _response; }
        }

        public byte[] ResponseData
        {
            get { return _responseData; }
        }

        public string RawResponse
        {
            get { return _rawResponse.ToString(); }
        }

        public string Location
        {
            get { return _location; }
        }

        public string ReadExceptionMsg
        {
            get { return _readExceptionMsg; }
        }
        public string WriteExceptionMsg
        {
            get { return _writeExceptionMsg; }
        }
        #endregion


        #region Protected Methods

        /// <summary>
        /// The order matters: InitProxy must parse the request line before ReceiveHttpResponse,
        /// because the HEAD check depends on the stored method.
        /// </summary>
        protected byte[] HandleHttpRequest(Stream connection, string request)
        {

            // initialize everything
            InitProxy(connection, request);

            // send the request
            SendHttpRequest(request);

            // receive the response
            return ReceiveHttpResponse();
        }

        #region Pre-request Initialization Methods
        /// <summary>
        /// Initialize the proxy variables and connection object.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="request"></param>
        protected void InitProxy(Stream connection, string request)
        {

            // reset action flags
            _actionResult = 0;

            // reset content length
            _contentLengthValue = -1;

            // reset the redirect target
            _location = null;

            // files (or a missing connection) are used as they are; any other stream
            // gets my own buffered stream wrapped around it that I know I can set initial conditions on.
            FileStream fs = connection as FileStream;
            // A FileStream, or a null connection, is used as it is. Any other stream is wrapped in
            // a BufferedStream, so the byte-by-byte header and chunk-size reads are served from
            // memory instead of one device call per byte.
            if (fs != null || connection == null)
            {
                _streams = connection;
            }
            else
            {
                _streams = new BufferedStream(connection);
            }          
                
            // Break apart the request
            PickApartRequest(request);

            // Default to UTF8 for starters until we know better.
            SetCharacterEncoding(System.Text.Encoding.UTF8);

        }

        #region Proxy Pre-Command Methods

        /// <summary>
        /// The request must start with a CRLF-terminated line of at least three space-separated
        /// fields, for example "GET /DevMgmt/x.xml HTTP/1.1\r\n", which gives the method GET, the
        /// URL /DevMgmt/x.xml and the version HTTP/1.1. Without a CRLF, IndexOf returns -1 and
        /// Substring throws. With fewer than three fields the indexing throws. Neither exception is
        /// a ReadException or WriteException.
        /// </summary>
        protected void PickApartRequest(string request)
        {

            // Analyze the request command line.
            // Get our first line that is GET/PUT .....
            String requestLine = request.Substring(0, request.IndexOf("\r\n"));

            // get the request method
            String[] strs = requestLine.Split(" ".ToCharArray());
            SetRequestMethod(strs[0]);
            SetRequestURL(strs[1]);

            string httpVersion = strs[2];
            // set an internal flag if we are HTTP 1.0
            SetHttp1_0(httpVersion.Equals("HTTP/1.0", StringComparison.OrdinalIgnoreCase));

            // set our request member field
            SetRequest(request);
        }

        protected void SetRequestMethod(string method)
        {
            _requestMethod = method;
        }

        protected string GetRequestMethod()
        {
            return _requestMethod;
        }

        protected void SetRequestURL(string URL)
        {
            _requestURL = URL;
        }

        protected void SetHttp1_0(Boolean isVersion1_0)
        {
            _bHttp1_0 = isVersion1_0;
        }

        protected void SetRequest(String request)
        {
            _theRequest = request;
        }

        /// <summary>
        /// The new encoding is applied only when one is already set. The constructor always sets
        /// UTF-8, so in practice every call replaces it.
        /// </summary>
        protected void SetCharacterEncoding(Encoding charEncoding)
        {
            if (_charEncoding != null)
              _charEncoding = charEncoding;
        }
        #endregion


        #endregion

        #region Methods to Write the HTTP Request
        /// <summary>
        /// Take the request as passed into DoRequest and pass it along to the Printer.
        /// 
        /// Call after we successfully open the connection to the printer.
        /// </summary>
        /// <param name="request"></param>
        protected void SendHttpRequest(string request)
        {
            // I know files do not need to be flushed (and they are exceptions)
            FileStream f = _streams as FileStream;
            // Requests are never written to a FileStream. For a file connection only the response
            // is read.
            if (f == null)
            {
                // get the 8-bit representation of the request string, and send it along
                // The byte count sent comes from the UTF-8 encoding, not from the string length. A
                // request with non-ASCII text therefore sends more bytes than it has characters.
                Byte[] data = System.Text.Encoding.UTF8.GetBytes(request);

                // the stream needs to know how many 8-bit bytes there are.
                int sendBytes = data.Length;

                ConnectionEventArgs evt = null;

                try
                {
                    _streams.Write(data, 0, sendBytes);
                    _streams.Flush();
                    evt = new ConnectionEventArgs(true);
                }
                catch (Exception e)
                {
                    evt = new ConnectionEventArgs(false);
                    // The original exception is kept in WriteException.ExceptionInside, which
                    // DoRequest formats into WriteExceptionMsg.
                    throw new WriteException(e);
                }
                finally
                {
                    if (DataWrite != null)
                    {
                        DataWrite(this, evt);
                    }
                }
            }
        }
        #endregion



        #region Methods to Receive the HTTP Response
        /// <summary>
        /// Receive the HTTP/1.0 response by
        ///   Reading in the Header response until crlfcrlf
        ///   
        /// </summary>
        /// <returns>The body of the response.</returns>
        protected byte[] ReceiveHttpResponse()
        {
            // read the response header and decode it according to what the proxy
            string[] headerResponse = ReadHttpResponseHeaders();

            _response = new HttpResponse(headerResponse);

            // Analyze the response header for any predefined actions such as 
            // "Content-Length = 1234"
            AnalyzeHttpResponseHeaders();

            byte[] bodyResponse;

            // Printers will send NO content when doing a HEAD!
            if (GetRequestMethod().Equals("HEAD"))
            {
                bodyResponse = System.Text.Encoding.UTF8.GetBytes("HEAD request, no content");
            }
            else
            {
                bodyResponse = ReadHttpResponseBody();
            }

            return bodyResponse;
        }

        #region Read Header Methods

        /// <summary>
        /// Reads the header one byte at a time and maps each byte straight to a char, up to the
        /// blank line that ends it. Both "\r\n\r\n" and "\r\n\n" are accepted as the end. The check
        /// fires when 1999 bytes are stored, so the header may be at most 1998 bytes, or a
        /// ReadException is thrown. End of stream (-1) is stored like any other byte, so a
        /// connection that closes mid-header only stops at that limit.
        /// </summary>
        private String[] ReadHttpResponseHeaders()
        {
            int MAX_BUFFER_CHARS = 2000;
            
            // read in as many 8-bit bytes as possible, and convert each one to an ASCII character
            char[] responseArray = new char[MAX_BUFFER_CHARS];
            int numRead = 0;
            Boolean done = false;
            char cr = '\r';
            char nl = '\n';

            while (!done)
            {
                
                int intch  = 0;

                try
                {
                    intch = _streams.ReadByte();
                }
                catch (Exception e)
                {
                    throw new ReadException(e);
                }

                if (numRead == MAX_BUFFER_CHARS - 1)
                {
                    // buffer full, createString
                    Exception e = new Exception("HttpProxy.ReadHttpResponseHeaders(): reached limit of header character buffer");

                    throw new ReadException(e);
                }

                responseArray[numRead] = (char)intch;
                numRead++;

                done = numRead >= 4 &&
                    (responseArray[numRead-4] == cr &&
                        responseArray[numRead-3] == nl &&
                        responseArray[numRead-2] == cr &&
                        responseArray[numRead-1] == nl);

                if (!done)
                {
                    done = numRead >= 4 &&
                         (responseArray[numRead-3] == cr &&
                             responseArray[numRead-2] == nl && 
                             responseArray[numRead-1] == nl);
                }
            }

            // Convert what we just read into a string
            string responseString = new string(responseArray, 0, numRead);
            // The header text is added to the raw copy before the CRs are removed, so RawResponse
            // keeps the bytes exactly as received.
            _rawResponse.Append(responseString);

            // Pick it/us apart
            responseString = responseString.Replace("\r", string.Empty);
            // Removing CR first leaves LF as the only separator. Split then yields one entry per
            // header line, plus empty entries at the end from the blank line.
            String[] tokens = responseString.Split(Environment.NewLine.ToCharArray());

            return tokens;
        }

        /// <summary>
        /// analyzes the headers of the response header
        ///   sets appropriateflags.
        /// </summary>
        private void AnalyzeHttpResponseHeaders()
        {
            TestResponseHeaderForContentLength();
            TestResponseHeaderForTransferEncoding();

            TestResponseHeaderForLocation();

            _connectionClosed = TestResponseHeaderForConnectionClose();

        }

        private bool TestResponseHeaderForContentLength()
        {
            // if the content length is in the header, then we need to record
            // the length, so we know when to stop listening when reading the body
            // of the response
            string contLength = _response.GetHeaderValue("CONTENT-LENGTH");

            if (contLength != null)
            {
                // has the content length
                _contentLengthValue = Convert.ToInt32(contLength);
                SetHeaderFlags(ACTION_CONTENT_LENGTH);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Under a Turkish culture the header name is looked up in its dotted-capital-I form. If
        /// the chunked value is not found under that name, the name with a '-' replacing its first
        /// character is tried as well. Only the exact value "chunked", in any case, sets the flag.
        /// </summary>
        private bool TestResponseHeaderForTransferEncoding()
        {
            // Stupid Turkish I!!!!!!!!!!!!!!!!!
            // It turns out the Turkish locale is adding another unknown character
            // to the equals that causes lower and upper case equals to fail.
            //   -<unknown quote character>ransfer-encoding
            // instead of just Transfer-encoding or TRANSFER-ENCODING
            //
            // Change the Turkish locale to English and the functionality works, but
            // no client would expect us to change locale just to run our printer...
            //
            // Doing a string comparison with the language or toLower or TOUpper does not help
            // either because setting the locale to Turkish overrides those calls if called
            // from the string referenced directly.
            String Turkish_Equiv_of_TRANSFER_ENCODING = "TRANSFER-ENCODİNG";
            String English_Equiv_of_TRANSFER_ENCODING = "TRANSFER-ENCODING";

            String computed_TRANSFER_ENCODING;

          //  EVA-48475  Telugu script displayed blank in IOP page on Turkish OS for web services like SendPrintTicket
          // In turkish locale, there is no support for upper case i (I) and lower case i (i)
          // so if we are in turkish language, use this new computed_TRANSFER_ENCODING, else use the 
          // regular English_Equiv_of_TRANSFER_ENCODING
     
            string language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
          
            if (language.ToLower().StartsWith("tr"))
                computed_TRANSFER_ENCODING = Turkish_Equiv_of_TRANSFER_ENCODING;
            else
                computed_TRANSFER_ENCODING = English_Equiv_of_TRANSFER_ENCODING;

            String transferEncoding = _response.GetHeaderValue(computed_TRANSFER_ENCODING);

            // Transfer encoding may be chunked, another reason to call quits...
            if (transferEncoding != null && transferEncoding.ToUpper().Equals("CHUNKED"))
            {
                SetHeaderFlags(ACTION_CHUNKED);
                return true;
            }

            // try the header name with its first character mangled as described above...
            transferEncoding = _response.GetHeaderValue("-RANSFER-ENCODING");
            if (transferEncoding != null && transferEncoding.ToUpper().Equals("CHUNKED"))
            {
                SetHeaderFlags(ACTION_CHUNKED);
                return true;
            }

            return false;
        }

        private bool TestResponseHeaderForLocation()
        {
            // attempt to find the location header
            String loc = _response.GetHeaderValue("LOCATION");

            if (loc != null)
            {
                _location = loc;
                SetHeaderFlags(ACTION_LOCATION);
                return true;
            }

            return false;
        }

        private bool TestResponseHeaderForConnectionClose()
        {
            // read the response header and decode it according to what the proxy
            String conClose = _response.GetHeaderValue("CONNECTION");

            // Only an exact "close" value, in any case, counts. A list value such as "keep-alive,
            // close" does not.
            if (conClose != null && conClose.ToUpper().Equals("CLOSE"))
            {
                SetHeaderFlags(ACTION_CLOSE_CONNECTION);
                return true;
            }

            return false;
        }

        private void SetHeaderFlags(int flag)
        {
            // Flags accumulate with OR, and _actionResult is reset only in InitProxy, so flags
            // from one response never leak into the next.
            _actionResult |= flag;
        }
        #endregion

        #region Read Body Methods

        /// <summary>
        /// Chunked encoding takes precedence over Content-Length when both are present. If neither
        /// is present, nothing is read and the result is null.
        /// </summary>
        protected byte[] ReadHttpResponseBody()
        {
            byte[] respBody = null;

            // need to read all the information in the body.
            if (IsActionChunked())
            {
                // must read chunked information
                respBody = ReadChunkedResponseBody(true);
            }
            else if (IsActionContentLength())
            {
                // read in the body using the info from the content length	
                try
                {
                    // A length of zero or less yields an empty body without touching the stream.
                    if (_contentLengthValue > 0)
                    {
                        // read in the bytes of the response into respBody
                        respBody = ReadBodyBytes(_contentLengthValue);
                    }
                    else
                    {
                        respBody = new byte[0];
                    }
                }
                catch (Exception e)
                {
                    throw new ReadException(e);
                }

                if (respBody.Length < _contentLengthValue)
                {
                    throw new ReadException(new Exception("HttpProxy.ReadHttpResponseBody(): connection ended inside the body"));
                }

                // read our concatenation of header & body into our string that stores everything
                _rawResponse.Append(System.Text.Encoding.UTF8.GetString(respBody));
            }

            return respBody;
        }

        /// <summary>
        /// Reads chunks until a zero-size chunk arrives and concatenates them. Each chunk copies
        /// everything gathered so far, so the cost grows with the square of the chunk count. If the
        /// first chunk size is 0, the result is null rather than an empty array.
        /// </summary>
        private byte[] ReadChunkedResponseBody(Boolean bConversion)
        {
            byte[] body = null;
            byte[] buf = null;
            byte[] temp = null;
            int tempIndex = 0;
            int chunksize;

            // read result till chunking size "0"
            while ((chunksize = ReadChunkSize()) != 0)
            {

                // read result data
                int currRead = 0;

                try
                {
                    buf = ReadBodyBytes(chunksize);
                    currRead = buf.Length;
                }
                catch (Exception e)
                {
                    throw new ReadException(e);
                }

                // A short read means the stream ended inside a chunk, because ReadBodyBytes only
                // stops early when Read returns 0.
                if (currRead < chunksize)
                {
                    throw new ReadException(new Exception("HttpProxy.ReadChunkedResponseBody(): connection ended inside a chunk"));
                }

                /*
                 * merge read byte arrays
                 */
                temp = new byte[tempIndex + currRead];

                // copy previous result if exists
                if (body != null)
                {
                    System.Array.Copy(body, 0, temp, 0, tempIndex);
                }

                System.Array.Copy(buf, 0, temp, tempIndex, currRead);

                body = temp;
                tempIndex = body.Length;

                // *VERY* VERY* VERY* Important!!!
                // Convert the byte[] into unicode with UTF-8
                //  http://www.unicode.org/unicode/faq/utf_bom.html#utf8-4
                _rawResponse.Append(System.Text.Encoding.UTF8.GetString(buf));
            }

            return temp;
        }

        /// <summary>
        /// Reads one hex size line, such as "1A\r\n", which gives 26. A bare "\r\n" is skipped,
        /// which consumes the CRLF that ends the previous chunk's data. The line, including its
        /// CRLF, must fit in 10 chars, or the array index throws. A size with a ";" extension fails
        /// the hex parse.
        /// </summary>
        private int ReadChunkSize()
        {
            int MAX_CHAR_SIZE = 10;
            char[] sizeLineChars = new char[MAX_CHAR_SIZE];
            int sizeLineLength = 0;
            Boolean done = false;
            char cr = '\r';
            char nl = '\n';

            while (!done)
            {

                int intch = 0;

                try
                {
                    intch = _streams.ReadByte();
                }
                catch (Exception e)
                {
                    throw new ReadException(e);
                }

                if (intch == -1)
                {
                    throw new ReadException(new Exception("HttpProxy.ReadChunkSize(): connection ended before the last chunk"));
                }

                sizeLineChars[sizeLineLength] = (char)intch;
                sizeLineLength++;

                done = sizeLineLength >= 2 &&
                    (sizeLineChars[sizeLineLength-2] == cr &&
                        sizeLineChars[sizeLineLength-1] == nl);

                if (done)
                {
                    if (sizeLineLength == 2)
                    {
                        // this RECEIVED a newline, so we really aren't done
                        done = false;
                        sizeLineLength = 0;
                        sizeLineChars = new char[MAX_CHAR_SIZE];
                    }
                }
            }

            // save our bytes read off to our read mech
            _rawResponse.Append(sizeLineChars, 0, sizeLineLength);

            // build the string from the chars read
            string s = new string(sizeLineChars, 0, sizeLineLength - 2);
            s = s.Trim();

            // get the hex value of the string
            int chunkSize = Convert.ToInt32(s, 16);

            // Convert.ToInt32 with base 16 accepts up to 8 hex digits and wraps values with the
            // top bit set. For example, "FFFFFFFF" gives -1, which is rejected here.
            if (chunkSize < 0)
            {
                throw new ReadException(new Exception("HttpProxy.ReadChunkSize(): invalid chunk size"));
            }

            // Fix for the chunking size of 0
            if (chunkSize == 0)
            {
                // need to read \r\n
                try
                {
                    int chr_cr;
                    int chr_nl;

                    chr_cr = _streams.ReadByte();
                    chr_nl = _streams.ReadByte();

                    // save our bytes read off to our read mech
                    _rawResponse.Append((char)chr_cr);
                    _rawResponse.Append((char)chr_nl);

                }
                catch (Exception e)
                {
                    throw new ReadException(e);
                }
            }

            return chunkSize;
        }

        /// <summary>
        /// Reads up to length bytes in blocks of at most 8192. For example, 20000 bytes needs at
        /// least the reads 8192, 8192 and 3616. The loop stops early when Read returns 0, so the
        /// result can be shorter than length, and callers must check its size.
        /// </summary>
        private byte[] ReadBodyBytes(int length)
        {
            const int BLOCK_SIZE = 8192;
            byte[] block = new byte[Math.Min(length, BLOCK_SIZE)];
            using (MemoryStream body = new MemoryStream())
            {
                int remaining = length;
                int bytesRecvd;
                while (remaining > 0 &&
                       (bytesRecvd = _streams.Read(block, 0, Math.Min(remaining, block.Length))) > 0)
                {
                    body.Write(block, 0, bytesRecvd);
                    remaining -= bytesRecvd;
                }
                return body.ToArray();
            }
        }

        protected Boolean IsActionContentLength()
        {
            return (_actionResult & ACTION_CONTENT_LENGTH) == ACTION_CONTENT_LENGTH;
        }

        protected Boolean IsActionChunked()
        {
            return (_actionResult & ACTION_CHUNKED) == ACTION_CHUNKED;
        }

        /// <summary>
        /// Was the request an HTTP/1.0 or HTTP/1.1 request.
        /// </summary>
        protected Boolean IsHttp1_0()
        {
            return _bHttp1_0;
        }
        #endregion
        #endregion

        #endregion

    }

    /// <summary>
    /// The cause is held in ExceptionInside, not InnerException, and Message is the default text.
    /// Callers have to read ExceptionInside to see the real failure.
    /// </summary>
    internal class WriteException : Exception
    {
        Exception _e;
        public WriteException(Exception e)
        {
            _e = e;
        }
        public Exception ExceptionInside
        {
            get { return _e; }
        }
    }

    /// <summary>
    /// Same shape as WriteException. DoRequest reports it through ReadExceptionMsg and
    /// HttpProxyReturnValue.ReadException.
    /// </summary>
    internal class ReadException : Exception
    {
        Exception _e;
        public ReadException(Exception e)
        {
            _e = e;
        }
        public Exception ExceptionInside
        {
            get { return _e; }
        }
    }

}
