// A plain stand-in for the classroom wireless server, the program that commands the classroom
// devices. This project does not hold that server and does not rebuild it: this stand-in answers
// only the requests SaturnConnection sends, so that the client can be run and tested.
//
//   mono WirelessServer.exe [--port N] [access point name ...]
//
// It listens on 127.0.0.1, on port 50000 unless --port is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace WirelessServer
{
	class Program
	{
		const string kHeadEnd = "\r\n\r\n";

		class Handler
		{
			public string mAppId;
			public string mAppName;
			public TcpClient mClient;
		}

		static string[] sAccessPoints;
		// Service port to the application registered on it.
		static Dictionary<string, Handler> sHandlers = new Dictionary<string, Handler>();

		static void Main(string[] args)
		{
			int port = 50000;
			List<string> names = new List<string>(args);
			if (names.Count >= 2 && names[0] == "--port")
			{
				port = int.Parse(names[1]);
				names.RemoveRange(0, 2);
			}
			sAccessPoints = names.ToArray();

			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			// Lets a restarted stand-in take the port while old connections linger.
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			Console.WriteLine("Listening on 127.0.0.1:" + port);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		// Reads requests as SaturnConnection writes them: a head, a blank line, then a body of
		// Content-Length bytes. Each is answered in turn.
		static void Serve(TcpClient inClient)
		{
			NetworkStream stream = inClient.GetStream();
			List<byte> pending = new List<byte>();
			byte[] buffer = new byte[4096];
			try
			{
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					pending.AddRange(new ArraySegment<byte>(buffer, 0, count));
					string head, body;
					while (TakeRequest(pending, out head, out body))
					{
						byte[] answer = Answer(inClient, head, body);
						stream.Write(answer, 0, answer.Length);
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				// A registration ends when its connection closes.
				lock (sHandlers)
				{
					foreach (string service in new List<string>(sHandlers.Keys))
					{
						if (sHandlers[service].mClient == inClient)
						{
							sHandlers.Remove(service);
						}
					}
				}
				inClient.Close();
			}
		}

		static bool TakeRequest(List<byte> inPending, out string outHead, out string outBody)
		{
			outHead = outBody = null;
			string text = Encoding.UTF8.GetString(inPending.ToArray());
			int headEnd = text.IndexOf(kHeadEnd);
			if (headEnd < 0)
			{
				return false;
			}
			string head = text.Substring(0, headEnd);
			int headBytes = Encoding.UTF8.GetByteCount(head + kHeadEnd);
			string length = Header(head, "Content-Length");
			int bodyBytes = length.Length > 0 ? int.Parse(length) : 0;
			if (inPending.Count < headBytes + bodyBytes)
			{
				return false;
			}
			outHead = head;
			outBody = Encoding.UTF8.GetString(inPending.ToArray(), headBytes, bodyBytes);
			inPending.RemoveRange(0, headBytes + bodyBytes);
			return true;
		}

		static string Header(string inHead, string inName)
		{
			foreach (string line in inHead.Split(new string[] { "\r\n" }, StringSplitOptions.None))
			{
				int colon = line.IndexOf(':');
				if (colon > 0 && string.Equals(line.Substring(0, colon).Trim(), inName, StringComparison.OrdinalIgnoreCase))
				{
					return line.Substring(colon + 1).Trim();
				}
			}
			return "";
		}

		static byte[] Answer(TcpClient inClient, string inHead, string inBody)
		{
			string[] requestLine = inHead.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ');
			string request = requestLine.Length > 1 ? requestLine[0] + " " + requestLine[1] : "";
			string status = "200 OK";
			string body;
			if (request == "GET /Services/GetAccessPoints")
			{
				body = "<data>";
				foreach (string name in sAccessPoints)
				{
					body += "<access_point name=\"" + SecurityElement.Escape(name) + "\"/>";
				}
				body += "</data>";
			}
			else if (request == "POST /Services/ConnectServiceHandler")
			{
				body = ConnectServiceHandler(inClient, inBody);
			}
			else
			{
				status = "404 Not Found";
				body = "<data><status code=\"404\"/></data>";
			}

			byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
			string head = "HTTP/1.1 " + status + "\r\nRequest-ID: " + Header(inHead, "Request-ID")
				+ "\r\nContent-Length: " + bodyBytes.Length + kHeadEnd;
			List<byte> answer = new List<byte>(Encoding.UTF8.GetBytes(head));
			answer.AddRange(bodyBytes);
			return answer.ToArray();
		}

		// Registers the application on the service port, unless another application id holds it.
		static string ConnectServiceHandler(TcpClient inClient, string inBody)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(inBody);
			XmlElement handler = (XmlElement)doc.GetElementsByTagName("connect_handler")[0];
			XmlElement application = (XmlElement)handler.GetElementsByTagName("application")[0];
			string service = handler.GetAttribute("service");

			lock (sHandlers)
			{
				Handler holder;
				if (sHandlers.TryGetValue(service, out holder) && holder.mAppId != application.GetAttribute("id"))
				{
					return "<data><status code=\"409\"/><application name=\"" + SecurityElement.Escape(holder.mAppName) + "\"/></data>";
				}
				sHandlers[service] = new Handler { mAppId = application.GetAttribute("id"), mAppName = application.GetAttribute("name"), mClient = inClient };
			}
			return "<data><status code=\"200\"/></data>";
		}
	}
}
