using System;
using System.Text;

namespace  Pelrovex.Core.Legacy
{
    [System.Security.Permissions.StrongNameIdentityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100a5132d9aeca91bfdc3d6f19587b716ab169e720915adde448f700fc2480c0d269b25db1077568e5fa0edf6cf098fec45792c3aabe1a4fd1d8a42e1e8c6ce1d251add21c770f783afb8a5435d92a21672e8b44a72aeef418224828e2b72fa100500165f979f8d4d05746c350cbf115fa90881af396d4a0faf91fab2b21076fbd9")]
    public sealed class cpBuf
    {
		private static char[] m_hstr = new char[] {'0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f'};
        private static readonly System.Text.Encoding Encoding1252 = System.Text.Encoding.GetEncoding(1252);

		// Placeholder: supply the 128-entry key table.
		private static byte[] m_ktbl = new byte[128];

		// Placeholder: supply the 256-entry preset key table.
		private static byte[] m_ctbl = new byte[256];

		/// <summary> 
		/// Encode a string using customer key.
		/// </summary>
		/// <param name="inString">Source string.</param>
		/// <param name="inKey">Customer key.</param>
		/// <returns>Encoded string.</returns>
		public static String cpEncodeStr(String inString, int inKey) 
		{
			char[] encodedChars = new char[inString.Length];

			if (inKey != 0) 
			{
				for(int cnt = 0; cnt < inString.Length; ++cnt)
				{
					char c = (char) inString[cnt];

					if ((c & 0x80) == 0) 
						encodedChars[cnt] = (char) ((c ^(char)((inKey++ & 255) | 0x80)) & 255);
					else 
						encodedChars[cnt] = (char) (c & 127);
				}
			} 
			
			return new string(encodedChars);
		} // cpEncodeStr


		/// <summary> Encodes a string into an array of bytes
		/// </summary>
		/// <param name="inString">Source string
		/// </param>
		/// <param name="inKey">Customer key.
		/// </param>
		/// <returns> An array of bytes.
		/// </returns>
		public static byte[] cpEncodeStrAsBytes(System.String inString, int inKey)
		{
			byte[] bytes = new byte[inString.Length];

			if (inKey != 0)
			{
				for (int i = 0; i < inString.Length; i++)
				{
					char c = (char) inString[i];

					if ((c & 0x80) == 0)
						bytes[i] = (byte) ((c ^ (char) (((inKey++ & 255) | 0x80))) & 255);
					else
						bytes[i] = (byte) (c & 127);
				}
			}

			return bytes;
		} // cpEncodeStrAsBytes



		/// <summary> Decode a string using customer key.
		/// </summary>
		/// <param name="inSourceBytes">Source string.
		/// </param>
		/// <param name="inKey">Customer key.
		/// </param>
		/// <returns> Decoded string.
		/// </returns>
		public static System.String cpDecodeStr(byte[] inSourceBytes, int inKey)
		{
			char[] decodedChars = new char[inSourceBytes.Length];

			if (inKey != 0)
			{
				int sourceBytesIndex = 0;
				foreach (byte sourceByte in inSourceBytes)
				{
					decodedChars[sourceBytesIndex++] =
						(char) ((sourceByte & 0x80) == 0 ? sourceByte | 0x80 : sourceByte ^ (byte) ((inKey++ & 255) | 0x80));
				}

			}

			return new string(decodedChars);
		} // cpDecodeStr


		/// <summary> Decode a string using customer key.
		/// </summary>
		/// <param name="inSourceString">Source string.
		/// </param>
		/// <param name="inKey">Customer key.
		/// </param>
		/// <returns> Decoded string.
		/// </returns>
		public static System.String cpDecodeStr(System.String inSourceString, int inKey)
		{
			char[] decodedChars = new char[inSourceString.Length];

			if (inKey != 0)
			{
				for (int cnt = 0; cnt < inSourceString.Length; ++cnt)
				{
					var c = (char)inSourceString[cnt];

					decodedChars[cnt] =
						(char)((c & 0x80) == 0 ? c | 0x80 : c ^ (byte)((inKey++ & 255) | 0x80));
				}

			}

			return new string(decodedChars);
		} // cpDecodeStr


		/// <summary> Encodes a binary buffer using preset key.
		/// </summary>
		/// <param name="inSourceString">Buffer to encode.
		/// </param>
		/// <returns> Encoded buffer.
		/// </returns>
		public static byte[] cpEncodeBuf(System.String inSourceString)
		{
			byte[] encodedBytes = new byte[inSourceString.Length];
			int c, d, e;
			byte b;
			int cnt = 0;

			c = d = (int) (255 & (int) inSourceString[cnt]);
			b = 1;
			while (cnt < inSourceString.Length)
			{
				encodedBytes[cnt] = (byte) m_ctbl[c];
				if (++cnt < inSourceString.Length)
				{
					e = d;
					d = 255 & (int) inSourceString[cnt];
					c = d ^ m_ctbl[e ^ b];
				}
				++b;
			}
			return encodedBytes;
		} // cpEncodeBuf

		/// <summary>Encodes a binary buffer using preset key.
		/// </summary>
		/// <param name="inSourceBytes">Buffer to encode.
		/// </param>
		/// <returns> Encoded buffer.
		/// </returns>
		public static byte[] cpEncodeBuf(System.Byte[] inSourceBytes)
		{
			byte[] encodedBytes = new byte[inSourceBytes.Length];
			int c, d, e;
			byte b;
			int cnt = 0;

			c = d = (int)inSourceBytes[cnt];
			b = 1;

			while(cnt < inSourceBytes.Length)
			{
				encodedBytes[cnt] = (byte) m_ctbl[c];
				if (++cnt < inSourceBytes.Length)
				{
					e = d;
					d = inSourceBytes[cnt];
					c = d ^ m_ctbl[e ^ b];
				}
				++b;
			}

			return encodedBytes;
		} // cpEncodeBuf

		/// <summary> Decodes a binary buffer using preset key.
		/// </summary>
		/// <param name="inSourceBytes">Buffer to decode.
		/// </param>
		/// <returns>Decoded buffer.
		/// </returns>
		public static byte[] cpDecodeBuf(byte[] inSourceBytes)
		{
			byte[] decodedBytes = new byte[inSourceBytes.Length];
			byte b, c;

			int cnt = 0;
			b = m_ctbl[inSourceBytes[cnt]];
			c = 1;
			while (cnt < inSourceBytes.Length)
			{
				decodedBytes[cnt] = (byte) b;
				if (++cnt < inSourceBytes.Length)
				{
					b = (byte)(m_ctbl[inSourceBytes[cnt]] ^ m_ctbl[b ^ c]);
				}
				++c;
			}
			return decodedBytes;
		} // cpDecodeBuf

		/// <summary> Decodes a binary buffer using preset key.
		/// </summary>
		/// <param name="inSourceBytes">Buffer to decode.
		/// </param>
		/// <returns>Decoded buffer.
		/// </returns>
		public static System.String cpDecodeBufAsString(byte[] inSourceBytes)
		{
			char[] decodedChars = new char[inSourceBytes.Length];
			byte b, c;

			int cnt = 0;
			b = m_ctbl[(int) inSourceBytes[cnt]];
			c = 1;
			while (cnt < inSourceBytes.Length)
			{
				decodedChars[cnt] = (char)b;
				if (++cnt < inSourceBytes.Length)
				{
					b = (byte)(m_ctbl[(int)inSourceBytes[cnt]] ^ m_ctbl[b ^ c]);
				}
				++c;
			}
			return new string(decodedChars);
		} // cpDecodeBufAsString

		/// <summary> Encodes a string using seeded randomizer.
		/// </summary>
		/// <param name="in_Data">Source string.
		/// </param>
		/// <param name="in_Key">Seed key.
		/// </param>
		/// <returns> Encoded string.
		/// </returns>
		public static System.String cpEncodeCStr(System.String in_Data, int in_Key)
		{
			int in_Number = in_Key & 127;

			char[] buffer = in_Data.ToCharArray();
			for (int i = 0; i < buffer.Length; i++)
			{
				var thisChar = (char)buffer[i];

				if ((thisChar & 0x80) > 0)
				{
					buffer[i] = (char)~m_ktbl[thisChar & 127]; /* bitwise NOT of selected char */
				}
				else
				{
					buffer[i] = (char)(thisChar ^ m_ktbl[in_Number]);
				}

				in_Number = (++in_Key + thisChar) & 127;
			}

			return new string(buffer);
		} // cpEncodeCStr

		/// <summary> Encodes a string into an array of bytes using seeded randomizer
		/// </summary>
		/// <param name="inString">Source string.
		/// </param>
		/// <param name="in_Key">Seed key.
		/// </param>
		/// <returns> An array of encoded bytes.
		/// </returns>
		public static byte[] cpEncodeCStrAsBytes(System.String inString, int in_Key)
		{
			int in_Number = in_Key & 127;
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			byte[] sourceBytes = encoding.GetBytes(inString);

			byte[] bytes = new byte[sourceBytes.Length];

			for (int i = 0; i < sourceBytes.Length; ++i)
			{
				byte thisByte = sourceBytes[i];

				if ((thisByte & 0x80) > 0)
				{
					bytes[i] = (byte)~m_ktbl[thisByte & 127];
				}
				else
				{
					bytes[i] = (byte)(thisByte ^ m_ktbl[in_Number]);
				}

				in_Number = ((++in_Key + thisByte) & 127);
			}

			return bytes;
		} // cpEncodeCStrAsBytes

		/// <summary> Decodes a byte array using seeded randomizer.
		/// </summary>
		/// <param name="inSourceBytes">Source bytes.
		/// </param>
		/// <param name="in_Key">Seed key.
		/// </param>
		/// <returns> Decoded string.
		/// </returns>
		public static System.String cpDecodeCStr(byte[] inSourceBytes, int in_Key)
		{
			int in_Number = in_Key & 127;
			char[] buffer = new char[inSourceBytes.Length];

			for (int i = 0; i < inSourceBytes.Length; i++)
			{
				byte currentByte = inSourceBytes[i];

				if ((currentByte & 0x80) > 0)
				{
					currentByte ^= m_ktbl[in_Number];
				}
				else
				{
					currentByte = m_ktbl[currentByte ^ 127]; /* bitwise NOT of selected byte */
				}
				in_Number = ((++in_Key + currentByte) & 127);
				buffer[i] = (char)currentByte;
			}

			return new string(buffer);
		} // cpDecodeCStr


		/// <summary> Decodes a string using seeded randomizer.
		/// </summary>
		/// <param name="in_Data">Source string.
		/// </param>
		/// <param name="in_Key">Seed key.
		/// </param>
		/// <returns> Decoded string.
		/// </returns>
		public static System.String cpDecodeCStr(System.String in_Data, int in_Key)
		{
			int in_Number = in_Key & 127;

			char[] buffer = in_Data.ToCharArray();

			for (int i = 0; i < buffer.Length; i++)
			{
				if ((buffer[i] & 0x80) > 0)
				{
					buffer[i] = (char)(buffer[i] ^ m_ktbl[in_Number]);
				}
				else
				{
					buffer[i] = (char)m_ktbl[buffer[i] ^ 127]; /* bitwise NOT of selected char */
				}

				in_Number = ((++in_Key + buffer[i]) & 127);
			}

			return new string(buffer);
		} // cpDecodeCStr

		#region cpEncodeCStr1252
		/// <summary>
		/// Encode the specified input string into a Code-Page 1252 string.
		/// </summary>
		/// <param name="inString">Input data.</param>
		/// <param name="inKey">Encryption key.</param>
		/// <returns>Code-Page 1252 encoded string.</returns>
		public static string cpEncodeCStr1252(String inString, int inKey) 
		{
			return Encoding1252.GetString(cpEncodeCStr1252AsBytes(inString, inKey));
		} // cpEncodeCStr1252


		/// <summary>
		/// Encode the specified input string into a Code-Page 1252 string.
		/// </summary>
		/// <param name="inData">Input data.</param>
		/// <param name="inKey">Encryption key.</param>
		/// <returns>Code-Page 1252 encoded string.</returns>
		public static string cpEncodeCStr1252(byte[] inData, int inKey)
		{
			return Encoding1252.GetString(cpEncodeCStr1252AsBytes(inData, inKey));
		} // cpEncodeCStr1252


		/// <summary>
		/// Encode the specified string into an array of bytes using Code-Page 1252.
		/// </summary>
		/// <param name="inString">Input data.</param>
		/// <param name="inKey">Encryption key.</param>
		/// <returns>Code-Page 1252 encoded array of bytes.</returns>
		public static byte[] cpEncodeCStr1252AsBytes(String inString, int inKey) 
		{
			byte[] theBytes = Encoding1252.GetBytes(inString);

			return cpEncodeCStr1252AsBytes(theBytes, inKey);
		} // cpEncodeCStr1252AsBytes


		/// <summary>
		/// Encode the specified inData array of bytes into an array of bytes using Code-Page 1252.
		/// </summary>
		/// <param name="inData">Input data.</param>
		/// <param name="inKey">Encryption key.</param>
		/// <returns>Code-Page 1252 encoded array of bytes.</returns>
		public static byte[] cpEncodeCStr1252AsBytes(byte[] inData, int inKey) 
		{
			int seedKey = inKey & 127;
			byte[] encodedBytes = new byte[inData.Length];

			for(int cnt = 0; cnt < inData.Length; ++cnt)
			{
				byte thisDataByte = (byte) inData[cnt];

				if ((thisDataByte & 0x80) > 0) 
					encodedBytes[cnt] = (byte) ~m_ktbl[thisDataByte & 127]; /* bitwise NOT of selected byte */
				else
					encodedBytes[cnt] = (byte)(thisDataByte ^ m_ktbl[seedKey]);

				seedKey = ((++inKey + thisDataByte) & 127);
			}

			return encodedBytes;
		} // cpEncodeCStr1252AsBytes
		#endregion

		#region cpDecodeCStr1252
		/// <summary>
		/// Decode the specified string that was encoded using Code-Page 1252.
		/// </summary>
		/// <param name="inString">Input string.</param>
		/// <param name="inKey">Decyption key.</param>
		/// <returns>Decoded string.</returns>
		public static string cpDecodeCStr1252(String inString, int inKey) 
		{
			return Encoding1252.GetString(cpDecodeCStr1252AsBytes(inString, inKey));
		} // cpDecodeCStr1252


		/// <summary>
		/// Decode the specified array of bytes that was encoded using Code-Page 1252.
		/// </summary>
		/// <param name="inSourceBytes">Input array of bytes.</param>
		/// <param name="inKey">Decryption key.</param>
		/// <returns>Decoded string.</returns>
		public static string cpDecodeCStr1252(byte[] inSourceBytes, int inKey) 
		{
			return Encoding1252.GetString(cpDecodeCStr1252AsBytes(inSourceBytes, inKey));
		} // cpDecodeCStr1252


		/// <summary>
		/// Decode the specified string that was encoded using Code-Page 1252.
		/// </summary>
		/// <param name="inString">Input data.</param>
		/// <param name="inKey">Decyption key.</param>
		/// <returns>Array of bytes.</returns>
		public static byte[] cpDecodeCStr1252AsBytes(String inString, int inKey) 
		{
			byte[] theBytes = Encoding1252.GetBytes(inString);

			return cpDecodeCStr1252AsBytes(theBytes, inKey);
		} // cpDecodeCStr1252AsBytes


		/// <summary>
		/// Decode the specified array of bytes that was encoded using Code-Page 1252.
		/// </summary>
		/// <param name="inSourceBytes">Input array of bytes.</param>
		/// <param name="inKey">Decryption key.</param>
		/// <returns>Array of bytes.</returns>
		public static byte[] cpDecodeCStr1252AsBytes(byte[] inSourceBytes, int inKey) 
		{
			int seedKey = inKey & 127;
			byte[] decodedBytes = new byte[inSourceBytes.Length];

			for(int cnt = 0; cnt < inSourceBytes.Length; ++cnt)
			{
				byte thisSourceByte = (byte) inSourceBytes[cnt];

				if ((thisSourceByte & 0x80) > 0)
					thisSourceByte ^= (byte)m_ktbl[seedKey];
				else
					thisSourceByte = (byte)m_ktbl[thisSourceByte ^ 127]; /* bitwise NOT of selected byte */

				seedKey = ((++inKey + thisSourceByte) & 127);
				decodedBytes[cnt] = thisSourceByte;
			}

			return decodedBytes;
		} // cpDecodeCStr1252AsBytes
		#endregion

		/// <summary> Converts binary buffer to Hex String .
		/// </summary>
		/// <param name="inBytes">Source buffer.
		/// </param>
		/// <returns> Converted buffer as hex-string.
		/// </returns>
		public static System.String cpBufToHStr(Byte[] inBytes)
		{
			char[] hexStrChars = new char[inBytes.Length * 2];
			int hexStrCharsIndex = 0;

			foreach (Byte inByte in inBytes)
			{
				hexStrChars[hexStrCharsIndex] = m_hstr[(inByte >> 4)];
				hexStrChars[++hexStrCharsIndex] = m_hstr[(inByte & 0x0f)];
				hexStrCharsIndex++;
			}

			return new string(hexStrChars);
		} // cpBufToHStr


		/// <summary> Converts binary buffer to Hex String.
		/// </summary>
		/// <param name="in_Data">Source buffer.
		/// </param>
		/// <returns> Converted buffer as hex-string.
		/// </returns>
		public static System.String cpBufToHStr(System.String in_Data)
		{
			char[] inputCharData = in_Data.ToCharArray();
			char[] hexStrChars = new char[inputCharData.Length * 2];

			char thisByte;
			int hexStrCharsCnt = 0;

			for (int cnt = 0; cnt < inputCharData.Length; ++cnt)
			{
				thisByte = (char)(inputCharData[cnt] >> 4);

				thisByte = (char)m_hstr[thisByte];

				hexStrChars[hexStrCharsCnt] = thisByte;
				++hexStrCharsCnt;

				thisByte = (char)(inputCharData[cnt] & 0x0f);
				thisByte = (char)m_hstr[thisByte];

				hexStrChars[hexStrCharsCnt] = thisByte;
				++hexStrCharsCnt;
			}

			return new string(hexStrChars);
		} // cpBufToHStr


		/// <summary> Converts hex string to binary.
		/// </summary>
		/// <param name="in_Data">Source hex-string.
		/// </param>
		/// <returns> Converted binary data.
		/// </returns>
		public static System.String cpHStrToBuf(System.String in_Data)
		{
			char[] inputData = in_Data.ToCharArray();
			char[] outData = new char[inputData.Length / 2];

			char thisChar;
			int cnt = 0;
			int hstrCnt = 0;

			while (cnt < inputData.Length)
			{
				thisChar = cpHexNibbler(inputData[cnt]);
				thisChar <<= 4;
				outData[hstrCnt] = thisChar;

				cnt++;

				thisChar = cpHexNibbler(inputData[cnt]);
				thisChar = (char)(outData[hstrCnt] + thisChar);
				outData[hstrCnt] = thisChar;

				cnt++;
				hstrCnt++;
			}

			return new string(outData);
		} // cpHStrToBuf


		/// <summary> Converts hex string to binary as array of bytes
		/// </summary>
		/// <param name="inString">Source hex-string
		/// </param>
		/// <returns>Converted binary data as array of bytes
		/// </returns>
		public static byte[] cpHStrToBufAsBytes(System.String inString)
		{
			byte[] outData = new byte[inString.Length / 2];
			byte thisByte;
			int i = 0;
			int index = 0;

			while (i < inString.Length)
			{
				thisByte = (byte)(cpHexNibbler(inString[i]) << 4);
				++i;
				thisByte |= (byte)cpHexNibbler(inString[i]);
				outData[index] = (byte)thisByte;
				++i;
				++index;
			}

			return outData;
		} // cpHStrToBufAsBytes

		/// <summary> Converts 2 byte character from hex data buffer to binary representation.
		/// </summary>
		/// <param name="in_Char">Source hex buffer.
		/// </param>
		/// <returns> Converted data nibble.
		/// </returns>
		private static char cpHexNibbler(char in_Char)
		{
			char temp = (char)((in_Char) & 0x40);

			if (temp > 0)
				temp = (char)((in_Char) - 7);
			else
				temp = ((in_Char));

			temp = (char)(temp & 0xF);

			return temp;
		} // cpHexNibbler

        /// <summary>Encodes a byte array by cypher XOR.
        /// </summary>
        /// <param name="inBytes">Input bytes.</param>
        public static String EncodeBuffer(byte[] inBytes)
        {
            return cpCypherBuf(inBytes);
        }

        public static String EncodeBuffer(String inString)
        {
            return cpCypherBuf(inString);
        }

        public static String DecodeBuffer(byte[] inBytes)
        {
            return cpCypherBuf(inBytes);
        }

        public static String DecodeBuffer(String inString)
        {
            return cpCypherBuf(inString);
        }

		/// <summary> Encodes a byte array by cypher XOR.
		/// </summary>
		/// <param name="inBytes">Input bytes.</param>
		private static System.String cpCypherBuf(byte[] inBytes)
		{
			short key = 0x81;
			char[] charArray = new char[inBytes.Length];

			for (int i = 0; i < inBytes.Length; ++i)
			{
				charArray[i] = (char) (inBytes[i] ^ key);

				if(++key > 0xFF) 
					key = 0x81;
			}
		
			return new string(charArray);
		} // cpCypherBuf

		/// <summary> Encodes a string by cypher XOR.
		/// </summary>
		/// <param name="inString">Input string.</param>
		private static System.String cpCypherBuf(string inString)
		{
			short key = 0x81;
			char[] charArray = new char[inString.Length];

			for(int i = 0; i < inString.Length; ++i)
			{
				charArray[i] = (char) (inString[i] ^ key);

				if(++key > 0xFF) 
					key = 0x81;
			}
		
			return new string(charArray);
		} // cpCypherBuf

		public static ushort cpCksumBuf(System.String in_Data)
		{
			ushort sum = 0;

			char[] buffer = in_Data.ToCharArray();

			foreach (char c in buffer)
			{
				sum += (ushort)c;
			}

			return sum;
		}

	} // class cpBuf
}
