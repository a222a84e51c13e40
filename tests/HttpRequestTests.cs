/*
 * Builds HttpRequest texts and checks their request line, default headers, form-encoded POST body,
 * byte-based Content-Length, Basic authorization and colon handling in header values.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using Com.HP.App.HPToolkit.HPProxy;
using Xunit;

namespace Com.HP.App.HPToolkit.Tests
{
    public class HttpRequestTests
    {
        [Fact]
        public void GetRequestHasRequestLineDefaultHeadersAndBlankLine()
        {
            // The one-argument constructor makes a GET with HOST, USER-AGENT and CONTENT-LENGTH:0
            // headers.
            string text = new HttpRequest("/DevMgmt/ProductConfigDyn.xml").Request;

            Assert.StartsWith("GET /DevMgmt/ProductConfigDyn.xml HTTP/1.1\r\n", text);
            Assert.Contains("\r\nHOST:localhost", text);
            Assert.Contains("\r\nUSER-AGENT:" + HttpProxy.ProxyVersion, text);
            Assert.Contains("\r\nCONTENT-LENGTH:0", text);
            Assert.EndsWith("\r\n\r\n", text);
        }

        [Fact]
        public void PostFromCollectionPercentEncodesValues()
        {
            NameValueCollection form = new NameValueCollection { { "name", "a b&é" }, { "id", "7" } };

            // With a collection and true, the pairs are joined with "&" in insertion order, and
            // only the values are encoded.
            HttpRequest request = new HttpRequest("/form", form, true);

            Assert.Equal("name=a+b%26%C3%A9&id=7", request.Body);
            Assert.StartsWith("POST /form HTTP/1.1\r\n", request.Request);
            // The body follows the blank line and gets its own CRLF.
            Assert.EndsWith("\r\n\r\nname=a+b%26%C3%A9&id=7\r\n", request.Request);
        }

        [Fact]
        public void ContentLengthCountsTheBodyBytes()
        {
            HttpRequest request = new HttpRequest("/form", "name=ä");

            // "name=ä" is 6 characters, but ä takes two UTF-8 bytes, which gives 7.
            Assert.Contains("\r\nCONTENT-LENGTH:7\r\n", request.Request);
        }

        [Fact]
        public void PasswordAddsBasicAuthorization()
        {
            HttpRequest request = new HttpRequest("/");
            // The password is set after construction, yet it still shows in Request.
            request.Password = "secret";

            // The user name part is empty, so the password is encoded with a leading colon.
            string expected = Convert.ToBase64String(Encoding.UTF8.GetBytes(":secret"));
            Assert.Contains("\r\nAuthorization:Basic " + expected + "\r\n", request.Request);
        }

        [Fact]
        public void HeaderValueKeepsItsColons()
        {
            HttpRequest request = new HttpRequest("/");
            request.AddHeaders(new[] { "Host:a:b" });

            // Only the first colon splits the name from the value, and the name is stored in upper
            // case.
            Assert.Equal("a:b", request.RequestHeaderTable["HOST"]);
            Assert.Contains("\r\nHOST:a:b\r\n", request.Request);
        }
    }
}
