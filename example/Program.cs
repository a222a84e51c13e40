using System;
using System.Collections;
using System.Text;
using Com.HP.App.HPToolkit.HPProxy;
using Com.HP.App.HPToolkit.HPStreams;

// Sends a GET for PATH to HOST PORT through HttpProxy over a TcpStream and prints the status
// line, the headers and the body.  Usage: dotnet run --project example -- HOST PORT PATH
HttpRequest request = new HttpRequest(args[2]);
TcpStream connection = new TcpStream(args[0], int.Parse(args[1]), -1);
HttpProxy proxy = new HttpProxy();
HttpProxyReturnValue result = proxy.DoRequest(connection, request.Request);
connection.Close();

if (result == HttpProxyReturnValue.WriteException || result == HttpProxyReturnValue.ReadException)
{
    Console.WriteLine(proxy.WriteExceptionMsg ?? proxy.ReadExceptionMsg);
    return 1;
}
HttpResponse response = proxy.Response;
Console.WriteLine(response.ResponseVersion + " " + response.ResponseCode + " " + response.ResponseCodeMessage);
foreach (DictionaryEntry header in response.Headers)
    Console.WriteLine(header.Key + ": " + header.Value);
Console.WriteLine();
Console.WriteLine(Encoding.UTF8.GetString(proxy.ResponseData ?? new byte[0]));
return 0;
