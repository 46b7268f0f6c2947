namespace RCRSClient
{
	// Raised by SaturnConnection when a complete message was queued.
	public delegate void DataReadyDelegate();
}
