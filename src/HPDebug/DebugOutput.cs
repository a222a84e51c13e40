using System.Diagnostics;


namespace Com.HP.App.HPToolkit.HPDebug
{
	/// <summary>
	/// Debug tracing for the stream classes.
	/// </summary>
	public class DebugOutput
	{
		/// <summary>
		/// Writes the message to System.Diagnostics.Trace, under its level as the category.
		/// </summary>
		public static void WriteLine(string message, int level)
		{
			Trace.WriteLine(message, level.ToString());
		}
	}
}
