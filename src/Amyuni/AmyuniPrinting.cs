/*
 * Picks the Amyuni PDF wrapper that matches the bitness of the process and registers its license
 * once in the singleton constructor. Print then sends a PDF to the default printer only if that
 * registration returned 1.
 */
using RuntimeUtility;

namespace Amyuni
{
    public class AmyuniPrinting
    {
        private bool mAmyuniAvailable;

        public static readonly AmyuniPrinting Instance = new AmyuniPrinting();

        private IAmyuniPrintingDll amyuniDll;

        private AmyuniPrinting()
        {
            if (Check64or32bitRuntime.Is64BitProcess())
            {
                amyuniDll = new AmyuniPrintingDLL64bit();
            }
            else
            {
                amyuniDll = new AmyuniPrintingDLL32bit();
            }
            mAmyuniAvailable = LoadDLLandLicense();
        }

        private bool LoadDLLandLicense()
        {
            int result = 0;
            // Any exception from the wrapper leaves the result at 0, so a missing or failing DLL
            // turns printing off instead of breaking construction.
            try
            {
                result = amyuniDll.SetLicenseKeyADll("Example Licensee", "LICENSE_KEY_PLACEHOLDER");
            }
            catch { }

            if (result != 1)
            {
                return false;
            }
            return true;
        }

        public bool Print(string inFilename)
        {
            bool outOk = false;
            // When licensing failed, Print returns false without calling the DLL.
            if (mAmyuniAvailable)
            {
                // print to default printer.
                if (1 == amyuniDll.PrintPDFDocumentDll(inFilename, "", 1, 9999, TC_PRINT_OPTIONS.TC_POPT_DOCOLLATE))
                {
                    outOk = true;
                }
            }
            return outOk;
        }
    }
}
