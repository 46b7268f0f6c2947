using System;
using System.Text;

namespace RCRSClient
{
	// One message from the wireless server: a head that ends at the first blank line, then a body
	// whose length is the head's Content-Length in UTF-8 bytes.
	public class HTTPMessage
	{
		const string kHeadEnd = "\r\n\r\n";
		const string kContentLength = "Content-Length:";

		public bool mValidMessage;
		public int mInsertSequence;
		public string mBody;

		public HTTPMessage()
		{
			mValidMessage = false;
			mBody = "";
		}

		// Parses the message at the front of inText. Returns the text after it when the whole
		// body is there; otherwise mValidMessage stays false and inText comes back whole.
		public string ConsumeMessage(string inText)
		{
			mValidMessage = false;
			int headEnd = inText.IndexOf(kHeadEnd);
			if (headEnd < 0)
			{
				return inText;
			}
			string head = inText.Substring(0, headEnd);
			byte[] rest = Encoding.UTF8.GetBytes(inText.Substring(headEnd + kHeadEnd.Length));

			// A head with no Content-Length has an empty body.
			int bodyLength = 0;
			foreach (string line in head.Split(new string[] { "\r\n" }, StringSplitOptions.None))
			{
				if (line.StartsWith(kContentLength, StringComparison.OrdinalIgnoreCase))
				{
					bodyLength = int.Parse(line.Substring(kContentLength.Length).Trim());
				}
			}
			if (rest.Length < bodyLength)
			{
				return inText;
			}

			mBody = Encoding.UTF8.GetString(rest, 0, bodyLength);
			mValidMessage = true;
			return Encoding.UTF8.GetString(rest, bodyLength, rest.Length - bodyLength);
		}
	}
}
