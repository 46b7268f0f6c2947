/*
 * Finds the server's preferences file and executable under the common application-data folder,
 * reads settings from that XML file, and starts the server. Each reader builds the file path,
 * loads the XML without resolving external resources, and reads attributes from the first matching
 * element. It reports success only if every step completes; any exception is swallowed and the
 * result is false.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;
using System.Xml;
using Pelrovex.Core.Legacy;

namespace RCRSClient
{
	internal class RCRSUtilities
	{
		public static string GetServerPrefFilePath()
		{
			string prefFilePath = GetCompanyPrefFolderPath() + "\\com.pelrovex.wirelessserver.prefs";

			return prefFilePath;
		}

		public static string GetCompanyPrefFolderPath()
		{
			string prefFolderPath = System.Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData);
			prefFolderPath += "\\Brightfield Schoolworks\\";

			return prefFolderPath;
		}

		public static bool GetRWSRPUri(out string outUserUrl,
                                            out string outResolvedUri)
		{
			string prefFilePath;
			XmlDocument doc;
			bool success = false;

			outUserUrl = "";
			outResolvedUri = "";

			try 
			{
				prefFilePath = GetServerPrefFilePath();
				if (File.Exists(prefFilePath))
				{
					doc = new XmlDocument();
					// With no resolver set, loading the file does not fetch any external DTDs or
					// entities it references.
					doc.XmlResolver = null;
					doc.Load(prefFilePath);
					XmlNodeList elemList = doc.GetElementsByTagName("rp_settings");

					if ((elemList != null ) && (elemList.Count > 0))
					{
						// A missing attribute leaves attr null and throws, so the method returns
						// false. If only url is missing, outUserUrl has already been set.
						XmlAttribute attr = elemList[0].Attributes["user_url"];
						outUserUrl = attr.Value;

						attr = elemList[0].Attributes["url"];
						outResolvedUri = attr.Value;
						success = true;
					}
				}
			}
			catch
			{
			}

			return success;
		}

		private bool GetRWSProxyCreds(out string outUsername,
									out string outPassword)
		{
			string prefFilePath;
			XmlDocument doc;
			bool success = false;

			outUsername = "";
			outPassword = "";

			try 
			{
				prefFilePath = GetServerPrefFilePath();
				if (File.Exists(prefFilePath))
				{
					doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load(prefFilePath);
					XmlNodeList elemList = doc.GetElementsByTagName("proxy_settings");

					if ((elemList != null ) && (elemList.Count > 0))
					{
						XmlAttribute attr = elemList[0].Attributes["username"];
						string hStr = attr.Value;

						attr = elemList[0].Attributes["password"];
						string hPassword = attr.Value;

						// Stored values are hex text. cpHStrToBuf turns each hex pair into one
						// char, then cpDecodeCStr reverses the seeded encoding, starting from seed
						// 957 & 127 = 61.
						outUsername = cpBuf.cpDecodeCStr(cpBuf.cpHStrToBuf(hStr), 957);
						outPassword = cpBuf.cpDecodeCStr(cpBuf.cpHStrToBuf(hPassword), 957);
						success = true;
						
					}
				}
			}
			catch
			{
			}

			return success;
		}

		public static string GetServerFolderPath()
		{
			string fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			fileName += @"\Brightfield Wireless Server\";

			return fileName;
		}

		public static string GetServerFilenameWithPath()
		{
			string fileName = GetServerFolderPath() + "Brightfield Wireless Server.exe";

			return fileName;
		}
		
		public static bool LaunchServerApplication()
		{
			bool success = false;

			DirectoryInfo folder = new System.IO.DirectoryInfo(GetServerFolderPath());
			// A missing folder or file returns false without trying to start anything.
			if (!folder.Exists)
				return success;

			FileInfo file = new System.IO.FileInfo(GetServerFilenameWithPath());
			if (file.Exists)
			{
				// Process.Start can return null, hence the null-conditional Dispose. Success means
				// a start was requested, not that the server kept running.
				Process.Start(file.FullName)?.Dispose();
				success = true;
			}
			else
				return success;

			return success;
		}
	}
}
