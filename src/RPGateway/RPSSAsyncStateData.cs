using System;

namespace RPGateway
{
	/// <summary>
	/// A generic class that helps us pass along user data items
	/// to our Async operation threads.
	/// </summary>
	internal class RPSSAsyncStateData
	{
		private object mUserData;
		private string mResults;
        private string mOutException;
		private Exception mException;
		private bool mCancelled;

		private WebRPSaturnService mThisService;
		
		// This allows us to track all the threads associated
		// with our outstanding async operations
		private System.ComponentModel.AsyncOperation mOperation;

        private string mDeviceType;
        private string mMacAddress;
        private string mPayloadString;

		/// <summary>
		/// Provides access to the public outputs from this
		/// return-oriented background thread.
		/// </summary>
		public RPSSAsyncStateData(object inUserData)
		{
			// Only the user data is set here; service, operation and request inputs stay null, so
			// this form can carry results and errors back but cannot start a request.
			mUserData = inUserData;
		}

		/// <summary>
		/// Provides access to the private background inputs
		/// from this forward-oriented background thread.
		/// </summary>
		public RPSSAsyncStateData(	object inUserData, 
									WebRPSaturnService inThisService, 
									System.ComponentModel.AsyncOperation inAsyncOperation,
                                    string inDeviceType, 
                                    string inMacAddress, 
                                    string inPayloadString)
		{
			// Every field is stored as passed; nothing is checked for null here.
			mUserData = inUserData;
			mThisService = inThisService;
			mOperation = inAsyncOperation;

            mDeviceType = inDeviceType;
            mMacAddress = inMacAddress;
            mPayloadString = inPayloadString;
        }

		//--------------------------------------//
		// Backing Data Access
		//--------------------------------------//

		public Object UserData
		{
			// Read-only, so the caller's token cannot be swapped while an operation is
			// outstanding.
			get { return mUserData; }
		}
	
		public WebRPSaturnService ThisService
		{
			get { return mThisService; }
			set { mThisService = value; }
		}
	
		public System.ComponentModel.AsyncOperation Operation
		{
			get { return mOperation; }
			set { mOperation = value; }
		}
	
		/// <summary>
		/// Defaults to false; nothing in this class sets it, so a cancellation is only seen if a
		/// caller sets it.
		/// </summary>
		public bool Cancelled
		{
			get { return mCancelled; }
			set { mCancelled = value; }
		}
	
		public Exception Error
		{
			get { return mException; }
			set { mException = value; }
		}
	
		public String Results
		{
			get { return mResults; }
			set { mResults = value; }
		}

        /// <summary>
        /// Holds exception text as a string, separate from Error, which holds the Exception object
        /// itself.
        /// </summary>
        public String outException
        {
            get { return mOutException; }
            set { mOutException = value; }
        }
        
        /// <summary>
        /// The request inputs have no setters, so they stay fixed after construction.
        /// </summary>
        public String DeviceType
        {
            get { return mDeviceType; }
        }
        
        public String MacAddress
        {
            get { return mMacAddress; }
        }
        
        public String PayloadString
        {
            get { return mPayloadString; }
        }
    }
}
