/*
 * Tests TrafficLogger against a fresh temporary folder for each test, removed with everything in
 * it afterwards. Files land under a subfolder named after the first argument.
 */
using System;
using System.IO;
using NUnit.Framework;
using RPGateway;

namespace WirelessClient.Tests
{
    public class TrafficLoggerTests
    {
        private string mFolder;

        [SetUp]
        public void CreateFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so runs do not share a folder.
            mFolder = Path.Combine(Path.GetTempPath(), "traffic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mFolder);
        }

        [TearDown]
        public void RemoveFolder()
        {
            Directory.Delete(mFolder, true);
        }

        [Test]
        public void Log_WithIdAndType_WritesOneFileThatALaterCallOverwrites()
        {
            TrafficLogger logger = new TrafficLogger(mFolder);
            logger.Log("00-11-22-33-44-55", "7", "request", "first");
            logger.Log("00-11-22-33-44-55", "7", "request", "second");

            // Both calls name the file 7-request.log from the id and type; finding only "second"
            // shows the file was overwritten, not appended to.
            Assert.AreEqual("second", File.ReadAllText(Path.Combine(mFolder, "00-11-22-33-44-55", "7-request.log")));
        }

        [Test]
        public void Log_WithMessageOnly_AppendsTimeStampedEntriesToTrafficLog()
        {
            TrafficLogger logger = new TrafficLogger(mFolder);
            logger.Log("00-11-22-33-44-55", "first");
            logger.Log("00-11-22-33-44-55", "second");

            string[] lines = File.ReadAllLines(Path.Combine(mFolder, "00-11-22-33-44-55", "Traffic.log"));
            // Two entries make five lines: each entry is a line ending in the ~~~ marker, then the
            // message. The first line is not checked.
            Assert.AreEqual(5, lines.Length);
            StringAssert.EndsWith(" ~~~ ~~~ ~~~", lines[1]);
            Assert.AreEqual("first", lines[2]);
            StringAssert.EndsWith(" ~~~ ~~~ ~~~", lines[3]);
            Assert.AreEqual("second", lines[4]);
        }

        [Test]
        public void Log_RefusesAMacThatResolvesOutsideTheFolder()
        {
            TrafficLogger logger = new TrafficLogger(mFolder);
            // Both overloads must throw; the check below shows that no x folder appeared beside
            // the test folder.
            Assert.Throws<ArgumentException>(() => logger.Log("..\\x", "message"));
            Assert.Throws<ArgumentException>(() => logger.Log("..\\x", "7", "request", "message"));
            Assert.IsFalse(Directory.Exists(Path.Combine(Path.GetDirectoryName(mFolder), "x")));
        }

        [Test]
        public void Constructor_ThrowsOnAMissingFolder()
        {
            // The constructor requires a folder that already exists.
            Assert.Throws<ArgumentException>(() => new TrafficLogger(Path.Combine(mFolder, "missing")));
        }
    }
}
