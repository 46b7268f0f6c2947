using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NUnit.Framework;
using RCRSClient;

namespace WirelessClient.Tests
{
    // SaturnConnection against the wireless server's stand-in on localhost:50000.
    public class SaturnConnectionTests
    {
        private StandInServer mServer;

        [OneTimeSetUp]
        public void StartServer()
        {
            // These names, in this order, make up the body expected in
            // CallGetAccessPoints_QueuesTheAnswerAndRaisesDataReady.
            mServer = new StandInServer(50000, "AP-1", "AP-2");
        }

        [OneTimeTearDown]
        public void StopServer()
        {
            mServer.Dispose();
        }

        [Test]
        public void ConnectPlain_ConnectsOnPort50000()
        {
            SaturnConnection connection = new SaturnConnection();
            // The last error rides along as the assertion message, so a failure says why.
            Assert.IsTrue(connection.ConnectPlain(), connection.GetLastErrorMessage());
            Assert.IsTrue(connection.Connected());

            connection.Disconnect();
            Assert.IsFalse(connection.Connected());
        }

        [Test]
        public void ConnectServicePort_IsAcceptedThenRefusedToASecondApplicationOnTheSamePort()
        {
            SaturnConnection holder = new SaturnConnection();
            SaturnConnection second = new SaturnConnection();
            try
            {
                Assert.IsTrue(holder.ConnectServicePort("app-1", "Attendance", "7001"), holder.GetLastErrorMessage());
                Assert.IsTrue(holder.Connected());

                Assert.IsFalse(second.ConnectServicePort("app-2", "Quiz", "7001"));
                StringAssert.Contains("Attendance", second.GetLastErrorMessage());
                Assert.IsFalse(second.Connected());
            }
            finally
            {
                holder.Disconnect();
            }
        }

        [Test]
        public void CallGetAccessPoints_QueuesTheAnswerAndRaisesDataReady()
        {
            SaturnConnection connection = new SaturnConnection();
            ManualResetEvent notified = new ManualResetEvent(false);
            connection.DataReadyNotifier += () => notified.Set();
            Assert.IsTrue(connection.ConnectPlain(), connection.GetLastErrorMessage());

            // With true the request is sent; the false calls below only start receiving.
            connection.CallGetAccessPoints(true, 3000);

            // The bounded wait turns a lost answer into a failure instead of a hang.
            Assert.IsTrue(notified.WaitOne(3000));
            Assert.AreEqual("<data><access_point name=\"AP-1\"/><access_point name=\"AP-2\"/></data>", connection.GetMessage().mBody);
            connection.Disconnect();
        }

        [Test]
        public void SendDataAsync_RightAfterConnectReachesTheServer()
        {
            // The send event is static: in a new AppDomain this is the first send of all.
            AppDomain domain = AppDomain.CreateDomain("first send", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack runs the static method inside the new domain; results come back
                // through SetData and GetData, since a bool and strings cross domains by value.
                domain.DoCallBack(SendDataAsyncAfterConnectPlain);
                Assert.AreEqual(true, domain.GetData("sent"), (string)domain.GetData("error"));
                StringAssert.Contains("AP-1", (string)domain.GetData("body"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// This is static, so DoCallBack needs no test instance carried into the other domain.
        /// </summary>
        private static void SendDataAsyncAfterConnectPlain()
        {
            SaturnConnection connection = new SaturnConnection();
            connection.ConnectPlain();
            // Starts receiving without sending anything.
            connection.CallGetAccessPoints(false, 0);

            AppDomain.CurrentDomain.SetData("sent", connection.SendDataAsync("GET /Services/GetAccessPoints HTTP/1.1\r\nRequest-ID: 7\r\n\r\n"));
            AppDomain.CurrentDomain.SetData("error", connection.GetLastErrorMessage());
            // If nothing arrives within the wait, "body" stays unset and the outer Contains
            // assertion fails.
            if (connection.GetDataReadyEventReference().WaitOne(3000))
            {
                AppDomain.CurrentDomain.SetData("body", connection.GetMessage().mBody);
            }
            connection.Disconnect();
        }
    }

    // SaturnConnection with nothing listening on localhost:50000.
    public class SaturnConnectionLookupTests
    {
        [Test]
        public void ConnectPlain_UsesThePrefsFileServicePort()
        {
            PrefsFile.Write("<prefs><server_settings service_port=\"50123\"/></prefs>");
            try
            {
                // The server is disposed inside the try, so it is gone before the prefs file is
                // removed.
                using (new StandInServer(50123))
                {
                    SaturnConnection connection = new SaturnConnection();
                    Assert.IsTrue(connection.ConnectPlain(), connection.GetLastErrorMessage());
                    connection.Disconnect();
                }
            }
            finally
            {
                PrefsFile.Remove();
            }
        }

        [Test]
        public void ConnectPlain_WithNoServer_FailsWithAnError()
        {
            SaturnConnection connection = new SaturnConnection();
            // Nothing in this fixture listens on 50000, so the connect must fail and leave a
            // message.
            Assert.IsFalse(connection.ConnectPlain());
            Assert.IsFalse(connection.Connected());
            Assert.IsNotEmpty(connection.GetLastErrorMessage());
        }
    }

    // SaturnConnection against a server written here, on localhost:50000, that sends a message
    // in two writes.
    public class SaturnConnectionReadTests
    {
        [TestCase(false)]
        [TestCase(true)]
        public void ACharacterSplitAcrossTwoReads_IsQueuedWhole(bool inAsServiceHandler)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 50000);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            SaturnConnection connection = new SaturnConnection();
            try
            {
                // Connecting blocks until this thread accepts and, for a service handler, answers
                // the registration, so it runs on another task.
                Task<bool> connect = Task.Run(() => inAsServiceHandler ? connection.ConnectServicePort("app-1", "Attendance", "7001") : connection.ConnectPlain());
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    if (inAsServiceHandler)
                    {
                        // Reads and discards the registration request, taking it to arrive in one
                        // read.
                        stream.Read(new byte[4096], 0, 4096);
                        byte[] accepted = Message("<data><status code=\"200\"/></data>");
                        stream.Write(accepted, 0, accepted.Length);
                    }
                    Assert.IsTrue(connect.Result, connection.GetLastErrorMessage());
                    // Starts receiving; a service handler's connection already receives.
                    connection.CallGetAccessPoints(false, 0);

                    // é is two UTF-8 bytes, so writing all but the last byte leaves half a
                    // character in the first read, which the client must hold as bytes until the
                    // rest arrives.
                    byte[] message = Message("é");
                    stream.Write(message, 0, message.Length - 1);
                    // The pause makes it likely that the client sees two separate reads.
                    Thread.Sleep(200);
                    stream.Write(message, message.Length - 1, 1);

                    Assert.IsTrue(connection.GetDataReadyEventReference().WaitOne(3000));
                    Assert.AreEqual("é", connection.GetMessage().mBody);
                }
            }
            finally
            {
                connection.Disconnect();
                // Stopping the listener frees port 50000 for the other fixtures.
                listener.Stop();
            }
        }

        private static byte[] Message(string inBody)
        {
            // Content-Length counts UTF-8 bytes, so "é" gives 2.
            return Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(inBody) + "\r\n\r\n" + inBody);
        }
    }

    // StuffMessage's rules, reached through a subclass.
    public class StuffMessageTests
    {
        /// <summary>
        /// The subclass makes StuffMessage callable from these tests.
        /// </summary>
        private class TestConnection : SaturnConnection
        {
            public bool Stuff(string inText)
            {
                return StuffMessage(inText);
            }
        }

        [Test]
        public void TwoMessagesInOneRead_AreQueuedInOrder()
        {
            TestConnection connection = new TestConnection();
            // Two messages arrive in one text; the second has no Content-Length, so its body is
            // empty.
            Assert.IsTrue(connection.Stuff("HTTP/1.1 200 OK\r\nContent-Length:3\r\n\r\none" + "HTTP/1.1 200 OK\r\n\r\n"));

            HTTPMessage first = connection.GetMessage();
            HTTPMessage second = connection.GetMessage();
            Assert.AreEqual("one", first.mBody);
            Assert.AreEqual("", second.mBody);
            Assert.Less(first.mInsertSequence, second.mInsertSequence);
            Assert.IsNull(connection.GetMessage());
        }

        [Test]
        public void AMessageSplitAcrossReads_IsQueuedOnceWhole()
        {
            TestConnection connection = new TestConnection();
            // Content-Length is 9 but only 3 characters have arrived, so nothing is queued and the
            // text waits.
            Assert.IsFalse(connection.Stuff("HTTP/1.1 200 OK\r\nContent-Length:9\r\n\r\n<da"));
            Assert.IsNull(connection.GetMessage());

            // "ta/>\r\n" adds six characters to make the nine; the body's CRLF is not a blank
            // line, so it stays part of the body.
            Assert.IsTrue(connection.Stuff("ta/>\r\n"));
            Assert.AreEqual("<data/>\r\n", connection.GetMessage().mBody);
            Assert.IsNull(connection.GetMessage());
        }

        [Test]
        public void ContentLength_CountsUtf8Bytes()
        {
            TestConnection connection = new TestConnection();
            // é takes two bytes and s one, so 3 ends the body before X; X alone has no blank line
            // and stays pending.
            Assert.IsTrue(connection.Stuff("HTTP/1.1 200 OK\r\nContent-Length: 3\r\n\r\nés" + "X"));
            Assert.AreEqual("és", connection.GetMessage().mBody);
            Assert.IsNull(connection.GetMessage());
        }

        [Test]
        public void TextWithNoBlankLineYet_QueuesNothing()
        {
            TestConnection connection = new TestConnection();
            // Without a blank line the head is unfinished, so Stuff returns false.
            Assert.IsFalse(connection.Stuff("HTTP/1.1 200 OK\r\nContent-Length:3\r\n"));
            Assert.IsNull(connection.GetMessage());
        }
    }
}
