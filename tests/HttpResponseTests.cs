/*
 * Parses an HTTP status line and header lines from an array of lines, and reads the headers back
 * by upper-case name.
 */
using Com.HP.App.HPToolkit.HPProxy;
using Xunit;

namespace Com.HP.App.HPToolkit.Tests
{
    public class HttpResponseTests
    {
        [Fact]
        public void StatusLineAndHeadersAreParsed()
        {
            // The message "Not Found" keeps its space, and the value of Location keeps its own
            // colons.
            HttpResponse response = new HttpResponse(new[] { "HTTP/1.1 404 Not Found", "Content-Type: text/xml", "Location: http://h:8080/x", "" });

            Assert.Equal("HTTP/1.1", response.ResponseVersion);
            Assert.Equal("404", response.ResponseCode);
            Assert.Equal("Not Found", response.ResponseCodeMessage);
            Assert.Equal("text/xml", response.GetHeaderValue("CONTENT-TYPE"));
            Assert.Equal("http://h:8080/x", response.GetHeaderValue("LOCATION"));
            // Neither the status line nor the blank line counts as a header.
            Assert.Equal(2, response.Headers.Count);
        }
    }
}
