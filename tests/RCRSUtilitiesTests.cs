/*
 * Tests RCRSUtilities against the server prefs file at its real path, which PrefsFile writes and
 * removes around the test that needs one. Tests that need the file or the server folder to be
 * absent use Assume, so where these exist the tests end inconclusive rather than failed.
 */
using System.IO;
using NUnit.Framework;
using RCRSClient;

namespace WirelessClient.Tests
{
    // Under Mono, CommonApplicationData is /usr/share: these tests run as root and remove what
    // they write.
    public class RCRSUtilitiesTests
    {
        [Test]
        public void GetRWSRPUri_ReadsRpSettingsFromThePrefsFile()
        {
            // The rp_settings attributes user_url and url feed the two out values.
            PrefsFile.Write("<prefs><rp_settings user_url=\"http://user.example\" url=\"http://resolved.example\"/></prefs>");
            try
            {
                string userUrl, resolvedUri;
                Assert.IsTrue(RCRSUtilities.GetRWSRPUri(out userUrl, out resolvedUri));
                Assert.AreEqual("http://user.example", userUrl);
                Assert.AreEqual("http://resolved.example", resolvedUri);
            }
            finally
            {
                // Removal sits in finally so a failed assertion leaves no file behind to spoil the
                // absent-file tests.
                PrefsFile.Remove();
            }
        }

        [Test]
        public void GetRWSRPUri_WithoutPrefsFile_ReturnsFalseAndEmptyValues()
        {
            Assume.That(File.Exists(RCRSUtilities.GetServerPrefFilePath()), Is.False);
            string userUrl, resolvedUri;
            Assert.IsFalse(RCRSUtilities.GetRWSRPUri(out userUrl, out resolvedUri));
            Assert.AreEqual("", userUrl);
            Assert.AreEqual("", resolvedUri);
        }

        [Test]
        public void LaunchServerApplication_WithoutServerFolder_ReturnsFalse()
        {
            Assume.That(Directory.Exists(RCRSUtilities.GetServerFolderPath()), Is.False);
            Assert.IsFalse(RCRSUtilities.LaunchServerApplication());
        }
    }

    // The server's prefs file at RCRSUtilities.GetServerPrefFilePath().
    internal static class PrefsFile
    {
        /// <summary>
        /// Records whether Write made the company folder, so Remove deletes only a folder it
        /// created; because this is static, each Write must be paired with one Remove.
        /// </summary>
        static bool sCreatedFolder;

        public static void Write(string inXml)
        {
            // Write never overwrites a prefs file that is already there; the test ends
            // inconclusive instead.
            Assume.That(File.Exists(RCRSUtilities.GetServerPrefFilePath()), Is.False);
            sCreatedFolder = !Directory.Exists(RCRSUtilities.GetCompanyPrefFolderPath());
            Directory.CreateDirectory(RCRSUtilities.GetCompanyPrefFolderPath());
            File.WriteAllText(RCRSUtilities.GetServerPrefFilePath(), inXml);
        }

        public static void Remove()
        {
            File.Delete(RCRSUtilities.GetServerPrefFilePath());
            if (sCreatedFolder)
            {
                // Deleting non-recursively throws if anything else was left in the folder.
                Directory.Delete(RCRSUtilities.GetCompanyPrefFolderPath());
            }
        }
    }
}
