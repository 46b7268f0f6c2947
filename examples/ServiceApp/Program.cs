// Connects to the wireless server as a service application, asks for the access points, prints
// the body of each queued message and disconnects.
//
//   mono ServiceApp.exe <app id> <app name> <service port>
using System;
using RCRSClient;

namespace ServiceApp
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.WriteLine("usage: ServiceApp.exe <app id> <app name> <service port>");
				return 2;
			}

			SaturnConnection connection = new SaturnConnection();
			if (!connection.ConnectServicePort(args[0], args[1], args[2]))
			{
				Console.WriteLine(connection.GetLastErrorMessage());
				return 1;
			}

			connection.CallGetAccessPoints(true, 3000);
			HTTPMessage message;
			while ((message = connection.GetMessage()) != null)
			{
				Console.WriteLine(message.mBody);
			}

			connection.Disconnect();
			return 0;
		}
	}
}
