using System;

namespace RuntimeUtility
{
    public static class Check64or32bitRuntime
    {
        // A process loads only native libraries of its own bitness, whatever the operating system's.
        public static bool Is64BitProcess()
        {
            return Environment.Is64BitProcess;
        }
    }
}
