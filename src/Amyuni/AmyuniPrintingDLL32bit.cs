using System.Runtime.InteropServices;

namespace Amyuni
{
    /// <summary>
    /// The 32-bit build of the Amyuni PDF library. It is licensed and Windows-only; where it
    /// is missing, each call throws DllNotFoundException.
    /// </summary>
    public class AmyuniPrintingDLL32bit : IAmyuniPrintingDll
    {
        private const string kLibrary = "acpdfcrext.dll";

        [DllImport(kLibrary, EntryPoint = "SetLicenseKeyA", CharSet = CharSet.Ansi)]
        private static extern int SetLicenseKeyA(string inCompany, string inLicenseKey);

        [DllImport(kLibrary, EntryPoint = "PrintPDFDocument", CharSet = CharSet.Ansi)]
        private static extern int PrintPDFDocument(string fileName, string printerName, int startPage, int endPage, int options);

        public int SetLicenseKeyADll(string inCompany, string inLicenseKey)
        {
            return SetLicenseKeyA(inCompany, inLicenseKey);
        }

        public int PrintPDFDocumentDll(string fileName, string printerName, int startPage, int endPage, TC_PRINT_OPTIONS options)
        {
            return PrintPDFDocument(fileName, printerName, startPage, endPage, (int)options);
        }
    }
}
