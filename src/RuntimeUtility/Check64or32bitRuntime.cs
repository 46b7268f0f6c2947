using System;

namespace RuntimeUtility
{
    public static class Check64or32bitRuntime
    {
        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
