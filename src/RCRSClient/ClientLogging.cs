using System;
using System.Diagnostics;

namespace RCRSClient
{
	public class ClientLogging
	{
		public static readonly ClientLogging Instance = new ClientLogging();

		// Writes the message, with the time, through Trace.
		public void Log(string inMessage)
		{
			Trace.WriteLine(DateTime.Now.ToString() + " : " + inMessage);
		}
	}
}
