using System;
using System.Text;

namespace  Pelrovex.Core.Legacy
{
    /// <summary>
    /// Static helpers that turn strings and byte buffers into reversible encoded forms and hex
    /// text. Each encoder has a matching decoder that must be given the same key and the same char
    /// or byte form. The link demand requires immediate callers to carry a strong name with this
    /// public key wherever code access security is enforced.
    /// </summary>
    [System.Security.Permissions.StrongNameIdentityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100a5132d9aeca91bfdc3d6f19587b716ab169e720915adde448f700fc2480c0d269b25db1077568e5fa0edf6cf098fec45792c3aabe1a4fd1d8a42e1e8c6ce1d251add21c770f783afb8a5435d92a21672e8b44a72aeef418224828e2b72fa100500165f979f8d4d05746c350cbf115fa90881af396d4a0faf91fab2b21076fbd9")]
    public sealed class cpBuf
    {
		/// <summary>
		/// Lowercase digits, so cpBufToHStr emits "c0" rather than "C0"; cpHexNibbler reads either
		/// case.
		/// </summary>
		private static char[] m_hstr = new char[] {'0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f'};
        private static readonly System.Text.Encoding Encoding1252 = System.Text.Encoding.GetEncoding(1252);

		// The 128-entry key table. Every entry has its high bit set, and
		// m_ktbl[m_ktbl[i] & 127] == (i | 0x80), so the seeded decoders invert the encoders.
		private static byte[] m_ktbl = new byte[] {
			0x9d, 0xc6, 0x93, 0xad, 0x92, 0x88, 0xe7, 0xaf, 0x85, 0x9e, 0xf8, 0xba, 0xfc, 0x9c, 0xd6, 0xfd,
			0xd7, 0x94, 0x84, 0x82, 0x91, 0xe5, 0xac, 0xb1, 0xce, 0xe9, 0xa6, 0xc3, 0x8d, 0x80, 0x89, 0xdc,
			0xcb, 0xd2, 0xb6, 0xda, 0xee, 0xf1, 0x9a, 0xf3, 0xfe, 0xf9, 0xb4, 0xcd, 0x96, 0x83, 0xb3, 0x87,
			0xe0, 0x97, 0xc0, 0xae, 0xaa, 0xc4, 0xa2, 0xbc, 0xbd, 0xf5, 0x8b, 0xff, 0xb7, 0xb8, 0xed, 0xe3,
			0xb2, 0xeb, 0xf2, 0x9b, 0xb5, 0xea, 0x81, 0xef, 0xdd, 0xd8, 0xd1, 0xa0, 0xf6, 0xab, 0x98, 0xe2,
			0xf4, 0xca, 0xa1, 0xdf, 0xec, 0xdb, 0x8e, 0x90, 0xc9, 0xf7, 0xa3, 0xd5, 0x9f, 0xc8, 0xfa, 0xd3,
			0xb0, 0xfb, 0xcf, 0xbf, 0xf0, 0x95, 0xe8, 0x86, 0xe6, 0x99, 0xc5, 0xc1, 0xd4, 0xbe, 0xa4, 0xc7,
			0xe4, 0xa5, 0xc2, 0xa7, 0xd0, 0xb9, 0xcc, 0xd9, 0x8a, 0xa9, 0xde, 0xe1, 0x8c, 0x8f, 0xa8, 0xbb
		};

		// The 256-entry preset key table. It is its own inverse: m_ctbl[m_ctbl[x]] == x.
		private static byte[] m_ctbl = new byte[] {
			0x3d, 0x6f, 0x73, 0xa4, 0xf4, 0x61, 0xb5, 0xfe, 0xda, 0x82, 0x45, 0xf6, 0x85, 0xcd, 0x5a, 0x97,
			0xff, 0xdf, 0x34, 0xa3, 0x9d, 0x2e, 0xf1, 0x66, 0x94, 0xd1, 0xe2, 0x43, 0x49, 0x7f, 0xd4, 0x74,
			0x46, 0xf5, 0x53, 0x88, 0xfa, 0x6a, 0xc2, 0xd8, 0x98, 0xc7, 0x5f, 0x4d, 0x77, 0xcf, 0x15, 0xb2,
			0x9a, 0xea, 0x55, 0x6e, 0x12, 0x50, 0xb8, 0x67, 0x58, 0xe5, 0x7b, 0x7c, 0x51, 0x00, 0x71, 0x69,
			0x65, 0x62, 0xf0, 0x1b, 0x4b, 0x0a, 0x20, 0x54, 0xae, 0x1c, 0x89, 0x44, 0xef, 0x2b, 0xbf, 0x93,
			0x35, 0x3c, 0xe1, 0x22, 0x47, 0x32, 0xca, 0xb9, 0x38, 0x5b, 0x0e, 0x59, 0xac, 0x5e, 0x5d, 0x2a,
			0xce, 0x05, 0x41, 0xee, 0xd9, 0x40, 0x17, 0x37, 0xdb, 0x3f, 0x25, 0x8e, 0x76, 0xf7, 0x33, 0x01,
			0x96, 0x3e, 0xa2, 0x02, 0x1f, 0xde, 0x6c, 0x2c, 0xc1, 0xf2, 0x90, 0x3a, 0x3b, 0xc4, 0xb1, 0x1d,
			0xf3, 0xb6, 0x09, 0xa5, 0xcc, 0x0c, 0xd3, 0xe4, 0x23, 0x4a, 0xa9, 0x9b, 0xd7, 0x95, 0x6b, 0xd2,
			0x7a, 0xa6, 0xc8, 0x4f, 0x18, 0x8d, 0x70, 0x0f, 0x28, 0x9f, 0x30, 0x8b, 0xb3, 0x14, 0xa8, 0x99,
			0xe7, 0xba, 0x72, 0x13, 0x03, 0x83, 0x91, 0xf9, 0x9e, 0x8a, 0xe3, 0xe0, 0x5c, 0xe8, 0x48, 0xd0,
			0xbc, 0x7e, 0x2f, 0x9c, 0xb7, 0x06, 0x81, 0xb4, 0x36, 0x57, 0xa1, 0xc6, 0xb0, 0xeb, 0xfb, 0x4e,
			0xc5, 0x78, 0x26, 0xd6, 0x7d, 0xc0, 0xbb, 0x29, 0x92, 0xcb, 0x56, 0xc9, 0x84, 0x0d, 0x60, 0x2d,
			0xaf, 0x19, 0x8f, 0x86, 0x1e, 0xe6, 0xc3, 0x8c, 0x27, 0x64, 0x08, 0x68, 0xfc, 0xe9, 0x75, 0x11,
			0xab, 0x52, 0x1a, 0xaa, 0x87, 0x39, 0xd5, 0xa0, 0xad, 0xdd, 0x31, 0xbd, 0xf8, 0xfd, 0x63, 0x4c,
			0x42, 0x16, 0x79, 0x80, 0x04, 0x21, 0x0b, 0x6d, 0xec, 0xa7, 0x24, 0xbe, 0xdc, 0xed, 0x07, 0x10
		};

		/// <summary> 
		/// Encode a string using customer key.
		/// </summary>
		/// <param name="inString">Source string.</param>
		/// <param name="inKey">Customer key.</param>
		/// <returns>Encoded string.</returns>
		public static String cpEncodeStr(String inString, int inKey) 
		{
			// With a zero key the loop is skipped and the result is inString.Length NUL
			// characters, not a copy of the input.
			char[] encodedChars = new char[inString.Length];

			if (inKey != 0) 
			{
				for(int cnt = 0; cnt < inString.Length; ++cnt)
				{
					char c = inString[cnt];

					// A char with bit 7 clear is XORed with the running key byte, which always has
					// bit 7 set, so its output has bit 7 set. A char with bit 7 set is stored with
					// that bit stripped. Only the first kind advances the key. For example, 'A'
					// (0x41) with key 1 gives 0x41 ^ 0x81 = 0xC0, and the next such char uses
					// 0x82. The & 255 drops bits above the low byte.
					if ((c & 0x80) == 0) 
						encodedChars[cnt] = (char) ((c ^ ((inKey++ & 255) | 0x80)) & 255);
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
			// Same transform as cpEncodeStr, one byte per char; a zero key yields an all-zero
			// array of the input's length.
			byte[] bytes = new byte[inString.Length];

			if (inKey != 0)
			{
				for (int i = 0; i < inString.Length; i++)
				{
					char c = inString[i];

					if ((c & 0x80) == 0)
						bytes[i] = (byte) ((c ^ ((inKey++ & 255) | 0x80)) & 255);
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
			// Inverse of cpEncodeStr and cpEncodeStrAsBytes. A byte with bit 7 clear came from a
			// char with bit 7 set, so the bit is restored. A byte with bit 7 set is XORed with the
			// key byte, and only these bytes advance the key, which matches the encoder. For
			// example, 0xC0 with key 1 gives 0xC0 ^ 0x81 = 0x41 ('A').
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
			// Same rule as the byte overload, applied to each char of the string.
			char[] decodedChars = new char[inSourceString.Length];

			if (inKey != 0)
			{
				for (int cnt = 0; cnt < inSourceString.Length; ++cnt)
				{
					var c = inSourceString[cnt];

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
			// Callers must pass a non-empty string, since the first char is read before the loop
			// and an empty one throws IndexOutOfRangeException. Only the low byte of each char is
			// used.
			byte[] encodedBytes = new byte[inSourceString.Length];
			int c, d, e;
			byte b;
			int cnt = 0;

			c = d = 255 & inSourceString[cnt];
			b = 1;
			while (cnt < inSourceString.Length)
			{
				// Each output byte depends on the previous plain byte and its position: out[0] =
				// m_ctbl[in[0]], and out[n] = m_ctbl[in[n] ^ m_ctbl[in[n-1] ^ n]]. Any change to
				// this order must be mirrored in cpDecodeBuf.
				encodedBytes[cnt] = m_ctbl[c];
				if (++cnt < inSourceString.Length)
				{
					e = d;
					d = 255 & inSourceString[cnt];
					c = d ^ m_ctbl[e ^ b];
				}
				// b is a byte, so the position term wraps after 255 and index 256 is mixed like
				// index 0.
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
			// Byte-array form of the string overload; an empty array throws
			// IndexOutOfRangeException on the first read.
			byte[] encodedBytes = new byte[inSourceBytes.Length];
			int c, d, e;
			byte b;
			int cnt = 0;

			c = d = inSourceBytes[cnt];
			b = 1;

			while(cnt < inSourceBytes.Length)
			{
				encodedBytes[cnt] = m_ctbl[c];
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
			// Reverses cpEncodeBuf. Since m_ctbl is self-inverse, m_ctbl[out[0]] gives in[0], and
			// m_ctbl[out[n]] ^ m_ctbl[in[n-1] ^ n] gives in[n]. The counter c must advance exactly
			// as b does in the encoder. An empty array throws IndexOutOfRangeException.
			byte[] decodedBytes = new byte[inSourceBytes.Length];
			byte b, c;

			int cnt = 0;
			b = m_ctbl[inSourceBytes[cnt]];
			c = 1;
			while (cnt < inSourceBytes.Length)
			{
				decodedBytes[cnt] = b;
				if (++cnt < inSourceBytes.Length)
				{
					// At this point b still holds the previous decoded byte, which is the value
					// the chain needs.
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
			// Same as cpDecodeBuf, but each byte becomes one char from 0 to 0xFF.
			char[] decodedChars = new char[inSourceBytes.Length];
			byte b, c;

			int cnt = 0;
			b = m_ctbl[inSourceBytes[cnt]];
			c = 1;
			while (cnt < inSourceBytes.Length)
			{
				decodedChars[cnt] = (char)b;
				if (++cnt < inSourceBytes.Length)
				{
					b = (byte)(m_ctbl[inSourceBytes[cnt]] ^ m_ctbl[b ^ c]);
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
			// Every seed is masked with 127, so only in_Key modulo 128 affects the output; 957 and
			// 61 encode alike.
			int seedKey = in_Key & 127;

			char[] buffer = in_Data.ToCharArray();
			for (int i = 0; i < buffer.Length; i++)
			{
				var thisChar = buffer[i];

				// Table entries all have bit 7 set. A char with bit 7 set therefore becomes a
				// complemented entry below 0x80, and any other char is XORed with an entry and
				// ends up with bit 7 set. The decoder uses that bit to tell the two cases apart.
				if ((thisChar & 0x80) > 0)
				{
					// ~ yields an int, and the byte cast drops its sign-extended high bits before
					// the char is formed.
					buffer[i] = (char)(byte)~m_ktbl[thisChar & 127]; /* bitwise NOT of selected char */
				}
				else
				{
					buffer[i] = (char)(thisChar ^ m_ktbl[seedKey]);
				}

				// The next seed mixes the running key with the plain char, so the decoder must
				// derive it from the decoded value rather than the encoded one.
				seedKey = (++in_Key + thisChar) & 127;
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
			int seedKey = in_Key & 127;
			// ASCIIEncoding turns every char above 0x7F into '?', so such chars come back as '?'
			// after decoding.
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
					bytes[i] = (byte)(thisByte ^ m_ktbl[seedKey]);
				}

				seedKey = ((++in_Key + thisByte) & 127);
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
			// Inverse of cpEncodeCStr and cpEncodeCStrAsBytes for the same key.
			int seedKey = in_Key & 127;
			char[] buffer = new char[inSourceBytes.Length];

			for (int i = 0; i < inSourceBytes.Length; i++)
			{
				byte currentByte = inSourceBytes[i];

				if ((currentByte & 0x80) > 0)
				{
					// Bit 7 set means the plain byte was below 0x80 and was XORed with this seed's
					// entry.
					currentByte ^= m_ktbl[seedKey];
				}
				else
				{
					// Bit 7 clear means the plain byte had bit 7 set. XOR with 127 recovers the
					// low 7 bits of the entry the encoder complemented, and the lookup maps them
					// back to the plain byte.
					currentByte = m_ktbl[currentByte ^ 127]; /* bitwise NOT of selected byte */
				}
				// Seeded from the decoded byte, matching the encoder's use of the plain value.
				seedKey = ((++in_Key + currentByte) & 127);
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
			// Char form of the byte overload; buffer[i] is decoded in place before it feeds the
			// next seed.
			int seedKey = in_Key & 127;

			char[] buffer = in_Data.ToCharArray();

			for (int i = 0; i < buffer.Length; i++)
			{
				if ((buffer[i] & 0x80) > 0)
				{
					buffer[i] = (char)(buffer[i] ^ m_ktbl[seedKey]);
				}
				else
				{
					buffer[i] = (char)m_ktbl[buffer[i] ^ 127]; /* bitwise NOT of selected char */
				}

				seedKey = ((++in_Key + buffer[i]) & 127);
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
			// The result holds one Windows-1252 char per encoded byte. Decode it with
			// cpDecodeCStr1252, which converts it back through the same code page.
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
			// Chars that Windows-1252 cannot represent are replaced before encoding, so they do
			// not round-trip.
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
			// Same algorithm as cpEncodeCStrAsBytes. Here, though, code-page bytes at or above
			// 0x80 reach the table branch instead of having become '?'.
			int seedKey = inKey & 127;
			byte[] encodedBytes = new byte[inData.Length];

			for(int cnt = 0; cnt < inData.Length; ++cnt)
			{
				byte thisDataByte = inData[cnt];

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
			// Inverse of cpEncodeCStr1252AsBytes for the same key; the seed is updated from the
			// decoded byte.
			int seedKey = inKey & 127;
			byte[] decodedBytes = new byte[inSourceBytes.Length];

			for(int cnt = 0; cnt < inSourceBytes.Length; ++cnt)
			{
				byte thisSourceByte = inSourceBytes[cnt];

				if ((thisSourceByte & 0x80) > 0)
					thisSourceByte ^= m_ktbl[seedKey];
				else
					thisSourceByte = m_ktbl[thisSourceByte ^ 127]; /* bitwise NOT of selected byte */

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
			// Two lowercase hex digits per byte, high nibble first: { 0xC0, 0x05 } gives "c005".
			// Empty input gives an empty string.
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
			// Each char must be at most 0xFF. A larger value shifted right by 4 indexes past
			// m_hstr and throws IndexOutOfRangeException.
			char[] inputCharData = in_Data.ToCharArray();
			char[] hexStrChars = new char[inputCharData.Length * 2];

			char thisByte;
			int hexStrCharsCnt = 0;

			for (int cnt = 0; cnt < inputCharData.Length; ++cnt)
			{
				thisByte = (char)(inputCharData[cnt] >> 4);

				thisByte = m_hstr[thisByte];

				hexStrChars[hexStrCharsCnt] = thisByte;
				++hexStrCharsCnt;

				thisByte = (char)(inputCharData[cnt] & 0x0f);
				thisByte = m_hstr[thisByte];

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
			// Same contract as cpHStrToBuf, producing bytes.
			byte[] outData = new byte[inString.Length / 2];
			byte thisByte;
			int i = 0;
			int index = 0;

			while (i < inString.Length)
			{
				thisByte = (byte)(cpHexNibbler(inString[i]) << 4);
				++i;
				thisByte |= (byte)cpHexNibbler(inString[i]);
				outData[index] = thisByte;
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
			// Bit 0x40 is set for letters, and subtracting 7 lines them up with the digits. 'A'
			// (0x41) - 7 = 0x3A has low nibble 0xA, and 'a' (0x61) - 7 = 0x5A also gives 0xA.
			// Chars outside 0-9, A-F and a-f are not rejected and still yield a nibble.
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
            // XOR with a fixed cycling key is its own inverse, so EncodeBuffer and DecodeBuffer
            // share one routine.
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
			// A short lets ++key reach 0x100 so the reset fires, whereas a byte would wrap to 0
			// first. The key runs from 0x81 to 0xFF, a period of 127, so index 127 uses 0x81
			// again. For example, 'A' (0x41) ^ 0x81 = 0xC0, and 0xC0 ^ 0x81 gives 'A' back.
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
			// Char form; bits above the low byte pass through unchanged because the key never
			// exceeds 0xFF.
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

		/// <summary>
		/// Plain sum of char values, wrapping modulo 65536 in the default unchecked context. "AB"
		/// gives 0x41 + 0x42 = 0x83, and an empty string gives 0.
		/// </summary>
		public static ushort cpCksumBuf(System.String in_Data)
		{
			ushort sum = 0;

			char[] buffer = in_Data.ToCharArray();

			foreach (char c in buffer)
			{
				sum += c;
			}

			return sum;
		}

	} // class cpBuf
}
