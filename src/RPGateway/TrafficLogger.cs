/*
 * Writes log files per device under a base folder that already exists: each MAC string gets its
 * own subfolder, created on demand. The subfolder holds either one file per request and type, or a
 * shared Traffic.log with timestamped entries appended. Each built path is resolved and checked to
 * lie inside its parent folder, and an ArgumentException is thrown otherwise.
 */
using System;
using System.IO;

namespace RPGateway
{
    public class TrafficLogger
    {
        private string mLoggingFolder = "";

        private Object mLock = new Object();

        public TrafficLogger()
        {
        }

        public TrafficLogger(string inLoggingFolder)
        {
            // Throws rather than leave the folder empty.
            if (!SetLoggingFolder(inLoggingFolder))
            {
                throw new ArgumentException("Log Path Unavailable or Invalid");
            }
        }

        public bool SetLoggingFolder(string inPath)
        {
            bool outOk = false;
            DirectoryInfo di = new DirectoryInfo(inPath);
            // Only an existing directory is accepted, and on failure the previous folder is kept.
            if (di != null && di.Exists)
            {
                mLoggingFolder = inPath;
                outOk = true;
            }
            return outOk;
        }

        public void Log(string inMACAddress, string inRequestId, string inType, string inMessage)
        {
            string subfolder = GetSubfolder(inMACAddress);
            string fileName = subfolder + "\\" + inRequestId + "-" + inType + ".log";
            // The request id and type go straight into the file name, so this check rejects values
            // that resolve outside the device subfolder.
            if (!IsWithinFolder(subfolder, fileName))
            {
                throw new ArgumentException("Invalid Path");
            }
            // CreateText replaces any earlier file with the same request id and type.
            using (StreamWriter sw = File.CreateText(fileName))
            {
                sw.Write(inMessage);
            }
        }

        public void Log(string inMACAddress, string inMessage)
        {
            // Serializes appends to the shared Traffic.log among callers of this instance.
            lock (mLock)
            {
                string folderName = GetSubfolder(inMACAddress);
                folderName = folderName + "\\Traffic.log";
                using (StreamWriter sw = File.AppendText(folderName))
                {
                    sw.Write(Environment.NewLine);
                    sw.Write(DateTime.Now.ToLongTimeString() + " ~~~ ~~~ ~~~");
                    sw.Write(Environment.NewLine);
                    sw.Write(inMessage);
                }
            }
        }

        public string GetSubfolder(string inSubfolder)
        {
            string targetPath = mLoggingFolder + "\\" + inSubfolder;
            if (!IsWithinFolder(mLoggingFolder, targetPath))
            {
                throw new ArgumentException("Invalid Path");
            }
            DirectoryInfo info = new DirectoryInfo(targetPath);
            if (info == null)
            {
                throw new ArgumentException("Invalid Path");
            }
            else
            {
                if (!info.Exists)
                {
                    // Creates the missing subfolder so that the writes that follow can open files
                    // in it.
                    info.Create();
                }
            }
            return targetPath;
        }

        private static bool IsWithinFolder(string inBase, string inPath)
        {
            // The trailing separator stops a sibling such as C:\Logs2 from matching base C:\Logs.
            // The second test accepts the base itself. For example, C:\Logs\..\Other resolves to
            // C:\Other and is rejected.
            string baseFull = Path.GetFullPath(inBase + "\\");
            string pathFull = Path.GetFullPath(inPath);
            return pathFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase)
                || (pathFull + "\\").Equals(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
