using System.Net;


namespace Com.HP.App.HPToolkit.HPProxy
{
	/// <summary>
	/// Encodes the values of a POST body built from a NameValueCollection.
	/// </summary>
	public class UTF8Encoder
	{
		/// <summary>
		/// Percent-encodes the UTF-8 bytes of a form value, for example "a b&é" gives "a+b%26%C3%A9".
		/// </summary>
		public static string Encode(string value)
		{
			return WebUtility.UrlEncode(value);
		}
	}
}
