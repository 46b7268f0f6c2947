namespace Amyuni
{
    /// <summary>
    /// The calls AmyuniPrinting makes into the Amyuni PDF library; one implementation for each
    /// of its 64-bit and 32-bit builds.
    /// </summary>
    public interface IAmyuniPrintingDll
    {
        int SetLicenseKeyADll(string inCompany, string inLicenseKey);

        int PrintPDFDocumentDll(string fileName, string printerName, int startPage, int endPage, TC_PRINT_OPTIONS options);
    }

    public enum TC_PRINT_OPTIONS
    {
        TC_POPT_DOCOLLATE = 1
    }
}
