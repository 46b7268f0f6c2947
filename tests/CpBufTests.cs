/*
 * Round-trips text and bytes through cpBuf's paired encode and decode calls, and pins its hex and
 * checksum output. Each assertion feeds one call's result straight to its partner, so a change on
 * either side of a pair shows up as a mismatch.
 */
using System.Text;
using NUnit.Framework;
using Pelrovex.Core.Legacy;

namespace WirelessClient.Tests
{
    public class CpBufTests
    {
        /// <summary>
        /// The é is outside ASCII but inside code page 1252, so it exposes any path that narrows
        /// characters, as the ASCII case in Seeded_RoundTrips expects.
        /// </summary>
        const string kText = "Key é 9";

        [Test]
        public void CustomerKey_RoundTrips()
        {
            Assert.AreEqual(kText, cpBuf.cpDecodeStr(cpBuf.cpEncodeStr(kText, 957), 957));
            Assert.AreEqual(kText, cpBuf.cpDecodeStr(cpBuf.cpEncodeStrAsBytes(kText, 957), 957));
        }

        [Test]
        public void PresetKey_RoundTrips()
        {
            // In code page 1252 each character is one byte, é included.
            byte[] bytes = Encoding.GetEncoding(1252).GetBytes(kText);
            Assert.AreEqual(bytes, cpBuf.cpDecodeBuf(cpBuf.cpEncodeBuf(bytes)));
            Assert.AreEqual(kText, cpBuf.cpDecodeBufAsString(cpBuf.cpEncodeBuf(kText)));
        }

        [Test]
        public void Seeded_RoundTrips()
        {
            string encoded = cpBuf.cpEncodeCStr(kText, 957);
            Assert.AreEqual(kText, cpBuf.cpDecodeCStr(encoded, 957));
            // RCRSUtilities reads the prefs file's proxy credentials this way.
            Assert.AreEqual(kText, cpBuf.cpDecodeCStr(cpBuf.cpHStrToBuf(cpBuf.cpBufToHStr(encoded)), 957));
            // cpEncodeCStrAsBytes reads its string as ASCII.
            Assert.AreEqual("Key ? 9", cpBuf.cpDecodeCStr(cpBuf.cpEncodeCStrAsBytes(kText, 957), 957));
        }

        [Test]
        public void Seeded1252_RoundTrips()
        {
            // The euro sign is one byte in code page 1252 but lies outside Latin-1, so only a
            // 1252-aware path brings it back.
            string text = kText + " €";
            byte[] bytes = Encoding.GetEncoding(1252).GetBytes(text);
            Assert.AreEqual(text, cpBuf.cpDecodeCStr1252(cpBuf.cpEncodeCStr1252(text, 957), 957));
            Assert.AreEqual(text, cpBuf.cpDecodeCStr1252(cpBuf.cpEncodeCStr1252AsBytes(text, 957), 957));
            Assert.AreEqual(bytes, cpBuf.cpDecodeCStr1252AsBytes(cpBuf.cpEncodeCStr1252(bytes, 957), 957));
        }

        [Test]
        public void Hex_HasKnownValueAndRoundTripsInEitherCase()
        {
            byte[] bytes = new byte[] { 0x01, 0xab, 0xff };
            // Each byte becomes two lowercase hex digits: 0x01, 0xab and 0xff give "01", "ab" and
            // "ff".
            Assert.AreEqual("01abff", cpBuf.cpBufToHStr(bytes));
            // The string overload takes each character code as one byte.
            Assert.AreEqual("01abff", cpBuf.cpBufToHStr("\u0001\u00ab\u00ff"));
            Assert.AreEqual(bytes, cpBuf.cpHStrToBufAsBytes("01ABff"));
            Assert.AreEqual("\u0001\u00ab\u00ff", cpBuf.cpHStrToBuf("01abFF"));
        }

        [Test]
        public void CypherBuffer_RoundTrips()
        {
            Assert.AreEqual(kText, cpBuf.DecodeBuffer(cpBuf.EncodeBuffer(kText)));
            Assert.AreEqual(kText, cpBuf.DecodeBuffer(cpBuf.EncodeBuffer(Encoding.GetEncoding(1252).GetBytes(kText))));
        }

        [Test]
        public void CksumBuf_AddsTheCharacters()
        {
            // The checksum is the sum of the character codes: 65 + 66 + 233 for é gives 364.
            Assert.AreEqual(65 + 66 + 0xe9, cpBuf.cpCksumBuf("ABé"));
        }
    }
}
