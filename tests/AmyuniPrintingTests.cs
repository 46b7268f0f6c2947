/*
 * Expects AmyuniPrinting.Instance.Print to return false when no license key was set first.
 */
using Amyuni;
using NUnit.Framework;

namespace WirelessClient.Tests
{
    public class AmyuniPrintingTests
    {
        [Test]
        public void Print_IsRefusedWhileTheLibraryIsUnlicensed()
        {
            Assert.IsFalse(AmyuniPrinting.Instance.Print("document.pdf"));
        }
    }
}
