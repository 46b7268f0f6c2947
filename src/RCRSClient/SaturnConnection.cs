/*
 * Keeps one TCP connection to a server on the local machine, splits the HTTP-style text it
 * receives into a queue of HTTPMessage objects, and sends requests as UTF-8. Connect tries a fixed
 * port first, then a port read from an XML preferences file. Unless all three handler arguments
 * are empty, it then registers as a service handler by POSTing an XML body and waiting for a
 * status reply. Incoming data flows from DataReceiveCallback through StuffMessage into mMessages,
 * which callers drain with GetMessage while a static event signals arrivals. Outgoing data goes
 * through SendData, and DataSendCallback chains any messages SendDataAsync left queued.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.IO;
using System.Xml;

namespace RCRSClient
{
	/// <summary>
	/// The three ManualResetEvents and the insert-sequence counter are static, so every instance of
	/// this class signals and numbers messages through the same objects.
	/// </summary>
	public class SaturnConnection
	{
		//--------------------
		// Constants
		//--------------------
		const string kServerName = "localhost";
		
        /// <summary>
        /// Used both for the socket connect wait in ConnectSocket and for the wait on the
        /// service-handler reply in ConnectServiceHandler.
        /// </summary>
        static int kConnectTimeout = 3000; // 3 seconds
        /// <summary>
        /// Default wait on sSendDone in SendData; a send that has not signalled within 200 ms is
        /// reported as TimedOut even if it completes afterwards.
        /// </summary>
        static int kDefaultSendTime = 200; // milliseconds
        /// <summary>
        /// Size of the byte buffer each receive chain allocates and reads into.
        /// </summary>
        static int kDefaultReadBufferSize = 32000;

		//--------------------
		// Connection variables
		//--------------------
        static ManualResetEvent sConnectDone = new ManualResetEvent(false);
        /// <summary>
        /// Starts set so the first SendDataAsync can pass its 100 ms wait; SendData resets it
        /// before each BeginSend and DataSendCallback sets it once the send queue is empty.
        /// </summary>
        static ManualResetEvent sSendDone = new ManualResetEvent(true);
        /// <summary>
        /// Set by StuffMessage whenever at least one complete message is queued; GetMessage does
        /// not reset it, so callers reset it themselves before waiting.
        /// </summary>
        static ManualResetEvent sDataReadyEvent = new ManualResetEvent(false);

        Socket mSocket;
        /// <summary>
        /// Remembers the socket a receive chain was started on, so StartReceiving starts at most
        /// one chain for a given socket.
        /// </summary>
        Socket mReceivingSocket;
		
		//--------------------
		// Connection State
		//--------------------
		public enum ConnectedStates
		{
			Created = 0,
			Connected = 1,
			Servicing = 2,
			Disconnected = 3
		};
		/// <summary>
		/// Set to Connected by ConnectSocket, to Servicing only at the end of a successful Connect,
		/// and to Disconnected by Disconnect.
		/// </summary>
		public ConnectedStates mState;
		
		// Events
		public event DataReadyDelegate DataReadyNotifier;
		
		//--------------------
		// Message Variables
		//--------------------
		private static int sMessageInsertSequence;		
		/// <summary>
		/// Most failing paths overwrite this; ConnectSocket and a "200" reply in
		/// ConnectServiceHandler clear it.
		/// </summary>
		public string mLastError;
		/// <summary>
		/// Text received but not yet forming a complete message; StuffMessage prepends it to the
		/// next chunk.
		/// </summary>
		public string mPartialMessage;
		/// <summary>
		/// These three are recorded only after Connect succeeds.
		/// </summary>
		private string mAppId;
		private string mAppName;
		private string mHandlerPort;
		
		//--------------------
		// Synchronize Variables
		//--------------------
        public volatile Queue mMessages;
		/// <summary>
		/// Holds outgoing strings that SendDataAsync could not send at once; DataSendCallback
		/// drains it after each completed send.
		/// </summary>
		public volatile Queue mSendMessages;

		public SaturnConnection()
		{
			// Initialize variables
			mState = ConnectedStates.Created;
			mMessages = new Queue();
			mSendMessages = new Queue();
			// Resets the shared static counter, so creating any instance restarts message
			// numbering for all instances.
			sMessageInsertSequence = 0;
			mPartialMessage = "";
		}
		
        /// <summary>
        /// A socket that ConnectSocket has opened but that Connect has not finished with is still
        /// reported as not connected, because the state must be Servicing.
        /// </summary>
        public bool Connected()
        {
            if (mSocket == null || !mSocket.Connected)
            {
                return false;
            }

            return mState == ConnectedStates.Servicing;
        }

		/// <summary>
		/// Returns the oldest queued message, or null when the queue is empty.
		/// </summary>
		public HTTPMessage GetMessage()
		{
			HTTPMessage retMessage = null;
			lock (mMessages.SyncRoot)
			{
				if (mMessages.Count > 0)
				{
                    retMessage = (HTTPMessage)mMessages.Dequeue();
				}
			}
			return retMessage;
		}
		
        /// <summary>
        /// Appends to the tail of the queue, so a requeued message is returned after any messages
        /// already waiting. Returns the count after enqueueing, or -1 if an exception was caught.
        /// </summary>
        public int RequeueMessage(HTTPMessage inMessage)
        {
            int count_after = -1; 	
            try
            {
                //
                // Lock the member variable
                lock (mMessages.SyncRoot)
                {
                    if (mMessages != null)
                    {
                        mMessages.Enqueue(inMessage);
                    }
                    count_after = mMessages.Count;
                }
            }
            catch (Exception error)
            {
                mLastError = "Could not requeue message: " + error.Message;
            }
            return count_after;
        }


		#region "Log and Traffic"
		/// <summary>
		/// The body is empty, so calls have no effect.
		/// </summary>
		static void Log(string inMessage)
        {
        }
		
        /// <summary>
        /// The body is empty, so calls have no effect.
        /// </summary>
        static void LogTraffic(string inTraffic)
        {
        }
		
        /// <summary>
        /// Appends a timestamped separator followed by the text to a fixed file path; any I/O
        /// exception is swallowed.
        /// </summary>
        static void LogTraffic(string inTraffic, bool inNewLine)
        {
            try
            {
                string LogTrafficFilePath = "c:\\NEO24GDTraffic.log";
               
                using (StreamWriter logFile = File.AppendText(LogTrafficFilePath))
                {
                    logFile.Write("\n========== " + System.DateTime.Now.ToLongTimeString() + " :  ");
                    // When true, the traffic starts on the line after the timestamp instead of on
                    // the same line.
                    if (inNewLine)
                    {
                        logFile.WriteLine();
                    }
                    logFile.Write(inTraffic);
                }
            }
            catch
            {
            }
        }
		#endregion

		
		/// <summary>
		/// Joins any saved partial text with the new chunk, then repeatedly parses messages while
		/// the text still holds a blank-line header terminator. Each parsed message gets the next
		/// sequence number and is queued. Parsing continues on whatever ConsumeMessage returns.
		/// Returns true and sets sDataReadyEvent only if at least one message was queued on this
		/// call.
		/// </summary>
		protected bool StuffMessage(string inMessage)
		{
			// An empty chunk returns false and leaves the saved partial text untouched.
			if (inMessage.Length == 0)
			{
				return false;
			}
			bool messageQueued = false;
			// The lock on mMessages.SyncRoot also guards mPartialMessage, which both this method
			// and the queue readers rely on.
			lock (mMessages.SyncRoot)
			{
				try
				{
					string nextMessage;
					if (mPartialMessage.Length > 0)
					{
						nextMessage = mPartialMessage + inMessage;
						mPartialMessage = "";
					}
					else
					{
						nextMessage = inMessage;
					}
					// Ends when the text is used up, when a parse is invalid, or when no header
					// terminator remains; each exit path sets nextMessage to empty.
					while (nextMessage.Length > 0)
					{
						// Check if we have a valid message
						if (nextMessage.IndexOf("\r\n\r\n") > -1)
						{
							try
							{
								HTTPMessage aMessage = new HTTPMessage();
								string message_remains = aMessage.ConsumeMessage(nextMessage);
								// An invalid parse, such as a body not fully arrived, keeps the
								// returned text as the partial buffer and stops until more data
								// comes.
								if (aMessage.mValidMessage)
								{
									sMessageInsertSequence++;
									aMessage.mInsertSequence = sMessageInsertSequence;
									mMessages.Enqueue(aMessage);
									messageQueued = true;
									nextMessage = message_remains;
								}
								else
								{
									//--------
									// use message_remains for partial message because it contains collapsed values
									mPartialMessage = message_remains;
									
									//-------
									// trigger exit of message processing loop
									nextMessage = "";
								}
							}
							catch
							{
								// A parse exception discards the accumulated text: mPartialMessage
								// was already cleared above, so nothing carries over to the next
								// read.
								nextMessage = "";
							}
						}
						else
						{
							// save the partial message data for later
							mPartialMessage = nextMessage;
							nextMessage = "";
						}
					}
				}
				catch
				{
					// Any other exception also drops the saved partial text.
					mPartialMessage = "";
				}
				
				if (messageQueued)
				{
					// Signal a message arrived
					sDataReadyEvent.Set();
					return true;
				}
			}
			return false;
		}
		

		
		/// <summary>
		/// Returns the shared static event, so waiting on it observes arrivals from any instance.
		/// </summary>
		public ManualResetEvent GetDataReadyEventReference()
		{
			return sDataReadyEvent;
		}
		
		//********************************
		// Socket Communications
		//********************************
		public bool ConnectPlain()
		{
			// With all three arguments null, Connect skips service-handler registration.
			return Connect(null, null, null);
		}

		public bool ConnectServicePort(string inAppId, string inAppName, string inHandlerPort)
		{
			return Connect(inAppId, inAppName, inHandlerPort);
		}

		/// <summary>
		/// Order matters: socket connect (fixed port, then preferences port), then optional handler
		/// registration, then state and identifiers are recorded only if everything succeeded.
		/// </summary>
		private bool Connect(string inAppId, string inAppName, string inHandlerPort)
		{
			bool connected = false;

            // Try same as localhost first:
            connected = ConnectDefault();

            // Try with the service port number looked up from the preferences file:
            if (!connected)
            {
                // An empty path makes ConnectWithHostLookup read the file path from
                // RCRSUtilities.GetServerPrefFilePath.
                connected = ConnectWithHostLookup("");
            }

            // Complete "plain" connection:
            bool bConnectPlain = false;
            // Registration is skipped only when all three values are null or empty; any single
            // non-empty value triggers it with the others passed as given.
            if (string.IsNullOrEmpty(inAppId) && string.IsNullOrEmpty(inAppName) && string.IsNullOrEmpty(inHandlerPort))
            {
                bConnectPlain = true;
            }

            if (connected && !bConnectPlain)
            {
                // Speak to the wireless server that we are a service application:
                connected = ConnectServiceHandler(inAppId, inAppName, inHandlerPort);
            }

			if (connected)
			{
				mState = ConnectedStates.Servicing;
				mAppId = inAppId;
				mAppName = inAppName;
				mHandlerPort = inHandlerPort;
			}
            return connected;
		}

        #region Public Localhost Client

        /// <summary>
        /// Tries the fixed WIRELESS_SERVER_PORT on kServerName.
        /// </summary>
        private bool ConnectDefault()
        {
            if (ConnectSocket(kServerName, WIRELESS_SERVER_PORT))
                return true;

            return false;
        }

        /// <summary>
        /// Reads the port from the service_port attribute of the first server_settings element. If
        /// the file or element is absent, serverPort stays 0 and the connect is still attempted
        /// with port 0.
        /// </summary>
        private bool ConnectWithHostLookup(string inPathToXMLFile)
        {
            int serverPort = 0; // Does not have a default value.

            string fileName = inPathToXMLFile;

            try
            {
                //******************************
                // Extract server port
                //******************************
                if (fileName.Length == 0)
                {
                    fileName = RCRSUtilities.GetServerPrefFilePath();
                }

                if (File.Exists(fileName))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fileName);

                    // server port is in server_settings tag
                    XmlNodeList xmlNodes = doc.GetElementsByTagName(IP_PORT_ELEMENT);
                    if (xmlNodes != null && xmlNodes.Count > 0)
                    {
                        // A missing attribute or a non-numeric value throws, and the catch below
                        // returns false without trying to connect.
                        XmlAttribute aAttribute = xmlNodes[0].Attributes[IP_PORT_ATTRIBUTE];
                        serverPort = int.Parse(aAttribute.Value);
                    }
                }
            }
            catch
            {
                mLastError = "Could not lookup server port value";
                return false;
            }

            return ConnectSocket(kServerName, serverPort);
        }

        // Established with ServiceManager
        private bool ConnectSocket(string inHostname, int inPort)
        {


            bool retVal = false;

            try
            {
                this.Disconnect();

                IPHostEntry IPHost = Dns.GetHostEntry(inHostname);
                IPAddress[] addresses = IPHost.AddressList;

                foreach (IPAddress ip in addresses)
                {
                    if (ip.ToString() == kServerName || ip.ToString() == "127.0.0.1")
                    {
                        // Open a IPEndpoint and Socket
                        IPEndPoint ep = new IPEndPoint(ip, inPort);
                        mSocket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        // The socket stays blocking while connecting and is switched to
                        // non-blocking after a successful connect.
                        mSocket.Blocking = true;

                        // Default Blocking
                        mSocket.BeginConnect(ep, new AsyncCallback(ConnectCallback), this);

                        // Wait For Connection
                        sConnectDone.Reset();
                        // When the connect has already finished, Connected is true and the wait is
                        // skipped.
                        if (!mSocket.Connected)
                            sConnectDone.WaitOne(kConnectTimeout);

                        // Test the connection state
                        if (mSocket.Connected)
                        {
                            retVal = true;
                            mState = ConnectedStates.Connected;
                            mSocket.Blocking = false;
                            mLastError = "";
                            // Stops at the first address that connects; if none does, mLastError
                            // keeps the last failure text and retVal stays false.
                            break;
                        }
                        else
                        {
                            mLastError = "Could not connect to server";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                // DNS or socket errors surface here as the error text.
                mLastError = ex.Message;
            }

            return retVal;
        }

        public string GetLastErrorMessage()
        {
            return mLastError;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It finds the socket through the connection passed as
        /// state, completes the connect, and signals sConnectDone whether or not the connect
        /// succeeded, storing the error text on failure.
        /// </summary>
        private static void ConnectCallback(IAsyncResult inResult)
        {
            SaturnConnection saturnConnection = null;
            try
            {
                Socket aSocket = null;
                saturnConnection = inResult.AsyncState as SaturnConnection;
                if (saturnConnection != null)
                {
                    aSocket = saturnConnection.mSocket;
                }
                if (aSocket != null)
                {
                    aSocket.EndConnect(inResult);
                }
                sConnectDone.Set();
            }
            catch (Exception ex)
            {
                if (saturnConnection != null)
                {
                    saturnConnection.mLastError = ex.Message;
                }
                // A failed connect ends the wait too.
                sConnectDone.Set();
            }
        }

        /// <summary>
        /// Starts the receive chain in every case, but only sends the request and waits up to
        /// inTimeout when inWait is true. Replies end up in mMessages for GetMessage.
        /// </summary>
        public void CallGetAccessPoints(bool inWait, int inTimeout)
        {
            String csFormatString = "GET /Services/GetAccessPoints HTTP/1.1\r\nRequest-ID: 42355\r\n\r\n";

            // Reset event flag
            sDataReadyEvent.Reset();

            // Begin socket receiving
            StartReceiving();

            // Send message
            if (inWait == true)
            {
                SocketError aSocketError;
                this.SendData(csFormatString, out aSocketError);

                // Wait for results to come back
                sDataReadyEvent.WaitOne(inTimeout);
            }
        }


        /// <summary>
        /// Sends the XML registration request, waits up to kConnectTimeout for a reply, and treats
        /// only a status code of "200" as success. On any other outcome it stores an error text and
        /// disconnects.
        /// </summary>
        public bool ConnectServiceHandler(string inAppId, string inAppName, string inHandlerPort)
        {
            bool retVal = false;

            if (!mSocket.Connected)
            {
                mLastError = "Server connection not established";
                return false;
            }
            try
            {
                // Service App Example:
                string csFormatData = "<data>\n" +
                    "<connect_handler service=\"" + SecurityElement.Escape(inHandlerPort) + "\">\n" +
                    "<application id=\"" + SecurityElement.Escape(inAppId) + "\" name=\"" + SecurityElement.Escape(inAppName) + "\" />\n" +
                    "</connect_handler>\n" +
                    "</data>";

                // Content-Length counts UTF-8 bytes, not characters: a name of "Café" adds five
                // bytes to the body, not four, since "é" encodes as two bytes.
                int csFormatDataLength = System.Text.Encoding.UTF8.GetByteCount(csFormatData);

                string csFormatString = "POST /Services/ConnectServiceHandler HTTP/1.1\r\nRequest-ID: 12345\r\nContent-Length:" + csFormatDataLength.ToString() + "\r\n\r\n";

                // Send message
                SocketError lpError = SocketError.SocketError;
                // The receive chain starts only after the request has been sent; the reply is then
                // taken from the message queue.
                if (this.SendData(csFormatString + csFormatData, out lpError))
                {
                    // Reset event flag
                    sDataReadyEvent.Reset();

                    // Begin socket receiving
                    this.StartReceiving();

                    // Wait for results to come back
                    if (sDataReadyEvent.WaitOne(kConnectTimeout))
                    {
                        // Extract result:
                        HTTPMessage aMessage = this.GetMessage();
                        if (aMessage == null)
                        {
                            mLastError = "Connection Error: Unexpected empty response.";
                            retVal = false; // no message
                        }
                        else
                        {
                            string strError = "";
                            string strAccName = "";
                            XmlDocument xmlMessageBody = new XmlDocument();
                            // A body that is not well-formed XML throws here and is reported
                            // through the catch below.
                            xmlMessageBody.LoadXml(aMessage.mBody);

                            XmlNodeList xmlNodes = xmlMessageBody.GetElementsByTagName(STATUS_ELEMENT);
                            if (xmlNodes != null && xmlNodes.Count > 0)
                            {
                                XmlNode aAttribute = xmlNodes[0].Attributes[STATUS_ATTRIBUTE];
                                if (aAttribute == null)
                                {
                                    mLastError = "Connection Error: Unexpected response.";
                                }
                                else
                                {
                                    strError = aAttribute.InnerText;
                                    // The text must be exactly "200"; success returns at once, so
                                    // the socket stays open.
                                    if (strError == "200")
                                    {
                                        mLastError = "";
                                        return true;
                                    }

                                    mLastError = "Connection error: " + strError;
                                    // If the reply names an application, the error text is
                                    // replaced with one that includes that name.
                                    xmlNodes = xmlMessageBody.GetElementsByTagName("application");

                                    if (xmlNodes != null && xmlNodes.Count > 0)
                                    {
                                        aAttribute = xmlNodes[0].Attributes["name"];
                                        if (aAttribute != null)
                                        {
                                            strAccName = aAttribute.InnerText;

                                            // Message should have been:
                                            // "There is another app are at ServicePort/KeyPort with the mAppId with name = " + inAppInstance.mAppName (existing app name)
                                            mLastError = "Cannot connect due to existin handler: " + strAccName + " (Error: " + strError + ")";
                                        }
                                    }


                                }
                            }
                        }
                    }
                    else
                    {
                        mLastError = "Connection Request timed out";
                    }
                }
                else
                {
                    mLastError = "Could not SendData";
                }
            }
            catch (Exception e1)
            {
                mLastError = "ConnectServiceHandler Unknown error. Server connection not established" + "\r\n" + e1.Message;
            }

            // Report error
            if (retVal == false)
            {
                this.Disconnect();
            }

            return retVal;
        }
		#endregion


		#region "Receive Thread"
		// Start the receiver
		private void StartReceiving()
		{
			try
			{
                // One receive chain a socket: a second would take its reads out of order.
                if (mReceivingSocket == this.mSocket)
                {
                    return;
                }

                // Each chain allocates a new buffer of kDefaultReadBufferSize (32000 bytes). Errors
                // starting it are swallowed.
                SocketStateObject aSocketState = new SocketStateObject(this.mSocket, kDefaultReadBufferSize, this);
                SocketError aSocketError = SocketError.SocketError;
				// Call to begin listening on socket
                this.mSocket.BeginReceive(aSocketState.mBuffer, 0, kDefaultReadBufferSize, SocketFlags.None, out aSocketError, new AsyncCallback(DataReceiveCallback), aSocketState);
                // Recorded only after BeginReceive returns, so a failed start leaves it unchanged
                // and a later call can try again.
                mReceivingSocket = this.mSocket;

			}
			catch
			{
			}
		}
		
		// Socket receive callback.  Called on the receive thread; async
		private static void DataReceiveCallback(IAsyncResult inResult)
		{
			Socket aSocket = null;
			SaturnConnection saturnConnection = null;
			SocketStateObject aSocketState = null;
			//
			// Call EndReceive and Update state.
			try
			{

                //-------------
                // Read Data
                if (inResult != null)
				{
					aSocketState = (SocketStateObject)inResult.AsyncState;
				}
				if (aSocketState != null)
				{
					aSocket = aSocketState.mSocketRef;
					saturnConnection = aSocketState.mConnectionRef;
				}

                int numBytesRead = 0;

                if (aSocket != null)
                {
                    numBytesRead = aSocket.EndReceive(inResult);
                }

				// Zero bytes means the peer has closed its side, so no further read is started.
				if (numBytesRead != 0)
				{
					// Collect response
					string responseText;
					// The connection's decoder keeps the bytes of a character that a read splits
					// until the next read completes it.
					char[] responseChars = new char[aSocketState.mDecoder.GetCharCount(aSocketState.mBuffer, 0, numBytesRead)];
					responseText = new string(responseChars, 0, aSocketState.mDecoder.GetChars(aSocketState.mBuffer, 0, numBytesRead, responseChars, 0));
					
					// DataReadyNotifier runs on this receive thread, and only when at least one
					// complete message was queued.
					if (saturnConnection.StuffMessage(responseText))
					{
						// Invoke notification event
						if (saturnConnection.DataReadyNotifier != null)
						{
							saturnConnection.DataReadyNotifier();
						}
					}
					
					// Loop Recall Receiver
                    SocketError aSocketError = SocketError.SocketError;
                    // Re-arms the receive with the same state object, so the buffer is reused. Its
                    // text was already copied out by GetChars above.
                    aSocket.BeginReceive(aSocketState.mBuffer, 0, aSocketState.mBufferSize, SocketFlags.None, out aSocketError, new AsyncCallback(DataReceiveCallback), aSocketState);
				}
			}
            catch (Exception e)
            {
                // Handle error
                if ((e is SocketException) && aSocket != null && aSocket.Connected)
                {
                    try
                    {
                        aSocket.Shutdown(SocketShutdown.Both);
                        aSocket.Close();
                    }
                    catch { }
                }
            }
		}
		#endregion

		//***************************
		// Socket "Write" Methods
		//***************************
		public bool SendDataAsync(string inData)
		{
			bool retVal = false;
            if (this.mSocket == null || !this.mSocket.Connected)
			{
				mLastError = "Socket not connected";
				return retVal;
			}

            try
            {
                if (!string.IsNullOrEmpty(inData))
                {
                    string sendMessage = null;
                    lock (mSendMessages.SyncRoot)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(inData))
                            {
                                this.mSendMessages.Enqueue(inData);
                            }

                            if (sSendDone.WaitOne(100))
                            {
                                sendMessage = (string)(this.mSendMessages.Dequeue());
                            }
                            else
                            {
                                // Returns false with the message still queued, so a later send
                                // chain can pick it up.
                                mLastError = "Send locked not acquired";
                                // leave message on queue to be handled in next SendData call
                                return retVal;
                            }
                        }
                        catch (Exception)
                        {
                            ClientLogging.Instance.Log("Error queing or sending data");
                            retVal = false;
                        }
                    }

                    // Sent outside the lock: DataSendCallback takes it to send the next queued
                    // message before it signals this send done.
                    if (!string.IsNullOrEmpty(sendMessage))
                    {
                        SocketError sendSocketError;
                        retVal = SendData(sendMessage, out sendSocketError);
                    }
                }
            }
            catch (SocketException ex)
            {
                ClientLogging.Instance.Log(string.Format("{0} Error code: {1}.", ex.Message, ex.ErrorCode.ToString()));
            }
            return retVal;
		}
        /// <summary>
        /// Returns null when the queue is empty, which DataSendCallback takes as the signal to set
        /// sSendDone.
        /// </summary>
        protected string DequeueSendMessage()
        {
            string retVal = null;
            lock (mSendMessages.SyncRoot)
            {
                if (mSendMessages.Count > 0)
                {
                    retVal = (string)(mSendMessages.Dequeue());
                }
            }
            return retVal;
        }

        /// <summary>
        /// Send a formatted message to received on server side.
        /// </summary>
        /// <param name="inData">Textual information.</param>
        /// <param name="outSocketError">Socket error.</param>
        /// <returns></returns>
        public bool SendData(string inData, out System.Net.Sockets.SocketError outSocketError)
        {
            return (SendData(inData, out outSocketError, kDefaultSendTime));
        }

        /// <summary>
        /// Send a formatted message to received on server side.
        /// </summary>
        /// <param name="inData">Textual information.</param>
        /// <param name="outSocketError">Socket error.</param>
        /// <param name="inTimeout">Message delay.</param>
        /// <returns></returns>
        public bool SendData(string inData, out System.Net.Sockets.SocketError outSocketError, int inTimeout)
        {
            // Initialize
            outSocketError = System.Net.Sockets.SocketError.SocketError;
            if (mSocket == null || !mSocket.Connected)
            {
                outSocketError = System.Net.Sockets.SocketError.SocketError;
                return false;
            }

            // Validate data
            if (inData == null)
            {
                // An empty string passes this check and is sent as zero bytes; DataSendCallback
                // then sees 0 bytes sent and sets sSendDone.
                outSocketError = System.Net.Sockets.SocketError.NoData;
                return false;
            }

            // Convert data to bytes
            Encoding byteEncoding = System.Text.Encoding.UTF8;

            Byte[] bytByteDataNew = byteEncoding.GetBytes(inData);

            // Send data
            try
            {

                sSendDone.Reset();

                this.mSocket.BeginSend(bytByteDataNew, 0, bytByteDataNew.Length, System.Net.Sockets.SocketFlags.None, out outSocketError, new AsyncCallback(DataSendCallback), this);

                // complete sync part
                if (sSendDone.WaitOne(inTimeout))
                {
                    if (outSocketError != System.Net.Sockets.SocketError.Success)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    // The send is not cancelled and may still complete after this returns.
                    outSocketError = System.Net.Sockets.SocketError.TimedOut;
                    return false;
                }
            }
            catch (SocketException ex)
            {
                ClientLogging.Instance.Log(string.Format("Socket Send Failure: {0} Error code: {1}.", ex.Message, ex.ErrorCode.ToString()));
                return false;
            }
        }


		/// <summary>
		/// After each completed send it takes the next queued string and sends it with itself as
		/// the callback. It sets sSendDone only when the queue is empty, when zero bytes were sent,
		/// or when starting the next send reports an error.
		/// </summary>
		private static void DataSendCallback(IAsyncResult inResult)
		{
            try
            {

                SaturnConnection saturnConnection = inResult.AsyncState as SaturnConnection;

                if (saturnConnection == null || saturnConnection.mSocket == null)
                    return;

                // Sends Any More Messages in Queue
                int numBytesSent = saturnConnection.mSocket.EndSend(inResult);
                if (numBytesSent > 0)
                {
                    string message = saturnConnection.DequeueSendMessage();
                    if (!String.IsNullOrEmpty(message))
                    {
                        Encoding byteEncoding = System.Text.Encoding.UTF8;

                        Byte[] bytByteDataNew = byteEncoding.GetBytes(message);

                        // Send data
                        SocketError aErrorOut;
                        saturnConnection.mSocket.BeginSend(bytByteDataNew, 0, bytByteDataNew.Length, System.Net.Sockets.SocketFlags.None, out aErrorOut, new AsyncCallback(DataSendCallback), saturnConnection);

                        // Don't want to allow for another message if this is not over:
                        if (aErrorOut != System.Net.Sockets.SocketError.Success)
                        {
                            // unlocking this because this is used for send more messages
                            sSendDone.Set();
                        }
                    }
                    else
                    {
                        sSendDone.Set();
                    }
                }
                else
                {
                    sSendDone.Set();
                }
            }
            catch
            {
            }
		}

		
		//********************
		// Disconnect
		//********************
		public bool Disconnect()
		{
			bool retVal = true;
			
			// Close the socket
			try
			{
				if (mSocket != null)
				{
					if (mSocket.Connected)
					{
						mSocket.Blocking = true;
						mSocket.Shutdown(SocketShutdown.Both);
						mSocket.Disconnect(false);
					}
					// A socket whose connect failed or dropped is closed too, before a new one
					// takes its place.
					mSocket.Close();
				}
			}
			catch
			{
				retVal = false;
			}
			
			mState = ConnectedStates.Disconnected;
			
			return retVal;
		}

        /// <summary>
        /// The fixed port that ConnectDefault tries before the preferences lookup.
        /// </summary>
        private const int WIRELESS_SERVER_PORT = 50000;
        /// <summary>
        /// Element and attribute that ConnectWithHostLookup reads the server port from.
        /// </summary>
        private const string IP_PORT_ELEMENT = "server_settings";
        private const string IP_PORT_ATTRIBUTE = "service_port";
        /// <summary>
        /// Element and attribute in the registration reply whose text ConnectServiceHandler
        /// compares with "200".
        /// </summary>
        private const string STATUS_ELEMENT = "status";
        private const string STATUS_ATTRIBUTE = "code";
    }

    /// <summary>
    /// Per-receive-chain state passed through BeginReceive, holding the socket, the buffer and the
    /// owning connection.
    /// </summary>
    public class SocketStateObject
    {
        public System.Net.Sockets.Socket mSocketRef;
        public int mBufferSize;
        public byte[] mBuffer;
        public SaturnConnection mConnectionRef;
        /// <summary>
        /// Each state object has its own decoder, so a multi-byte UTF-8 character split across two
        /// reads of one chain is completed on the second read.
        /// </summary>
        public Decoder mDecoder = Encoding.UTF8.GetDecoder();

        public SocketStateObject(System.Net.Sockets.Socket inSocketRef, int inBufferSize, SaturnConnection inConnectionRef)
        {
            mSocketRef = inSocketRef;
            mBufferSize = inBufferSize;
            mBuffer = new byte[inBufferSize];
            mConnectionRef = inConnectionRef;
        }
    }
}
