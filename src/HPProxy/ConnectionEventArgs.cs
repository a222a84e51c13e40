/*
 * Event data holding one read-only Success flag, fixed by the constructor and never changed
 * afterward.
 */
using System;


namespace Com.HP.App.HPToolkit.HPProxy
{
	public class ConnectionEventArgs: EventArgs
	{
		private bool _success = false;

		public ConnectionEventArgs(bool success)
		{
			_success = success;
		}

		public bool Success
		{
			get { return _success; }
		}
	}
}
