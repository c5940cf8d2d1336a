/*
 * Keeps the program's settings as string values under one fixed registry key in
 * HKEY_LOCAL_MACHINE, reading or writing the registry on every property access with no caching.
 * Boolean settings are stored as the text "true" or "false", and string settings come back null
 * when missing. A few read-only properties read recording folders from the Media Center key
 * instead, and ProgramPriority also applies its value to the running process. Read and Write log
 * failures through Error.Logging and swallow them.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace DVR2WMVFE
{
	/// <summary>
	/// Summary description for Reg.
	/// </summary>
	public class Reg
	{
		#region Properties

		/// <summary>
		/// Null when unset; SetVideoDecoder then leaves the converter's own choice alone.
		/// </summary>
		public static string VideoDecoder
		{
			get {return Read("videoDecoder");}
			set {Write("videoDecoder", value);}
		}

		public static string AudioDecoder
		{
			get {return Read("audioDecoder");}
			set {Write("audioDecoder", value);}
		}

		/// <summary>
		/// Each bool getter is true only for the exact, case-sensitive text "true"; a missing key,
		/// a missing value or any other text reads as false.
		/// </summary>
		public static bool GDILogEnabled
		{
			get
			{
				if (Read("gdiLogEnabled") == "true")
				{return true;}
				else
				{return false;}
			}
			set
			{
				if (value == true)
					Write("gdiLogEnabled", "true");
				else if (value == false)
					Write("gdiLogEnabled", "false");
			}
		}

		public static bool LogEnabled
		{
			get
			{
				if (Read("logEnabled") == "true")
				{return true;}
				else
				{return false;}
			}
			set
			{
				if (value == true)
					Write("logEnabled", "true");
				else if (value == false)
					Write("logEnabled", "false");
			}
		}

		public static bool DeleteFile
		{
			get
			{
				if (Read("deleteFile") == "true")
				{return true;}
				else
				{return false;}
			}
			set
			{
				if (value == true)
					Write("deleteFile", "true");
				else if (value == false)
					Write("deleteFile", "false");
			}
		}

		public static bool TwoPass
		{
			get 
			{
				if (Read("twoPass") == "true")
				{return true;}
				else
				{return false;}
			}
			set
			{
				if (value == true)
					Write("twoPass", "true");
				else if (value == false)
					Write("twoPass", "false");
			}
		}

		public static bool CompatibilityMode
		{
			get
			{
				if (Read("compatibilityMode") == "true")
				{return true;}
				else
				{return false;}
			}
			set
			{
				if (value == true)
					Write("compatibilityMode", "true");
				else if (value == false)
					Write("compatibilityMode", "false");
			}
		}

		public static bool WriteCC
		{
			get 
			{
				if (Read("writeCC") == "true")
				{return true;}
				else
				{return false;}
			}
			set 
			{
				if (value == true)
					Write("writeCC", "true");
				else if (value == false)
					Write("writeCC", "false");
			}
		}

		public static bool WriteTitleFileName
		{
			get 
			{
				if (Read("writeTitleFileName") == "true")
				{return true;}
				else
				{return false;}
			}
			set 
			{
				if (value == true)
					Write("writeTitleFileName", "true");
				else if (value == false)
					Write("writeTitleFileName", "false");
			}
		}

		public static bool ReverseTitle
		{
			get 
			{
				if (Read("reverseTitle") == "true")
				{return true;}
				else
				{return false;}
			}
			set {
				if (value == true)
					Write("reverseTitle", "true");
				else if (value == false)
					Write("reverseTitle", "false");
			}
		}

		public static string PRXFile
		{
			get {return Read("prxFile");}
			set {Write("prxFile", value);}
		}

		/// <summary>
		/// SetDestFile joins this directly to the file name, with no separator added.
		/// </summary>
		public static string SavePath
		{
			get {return Read("savePath");}
			set {Write("savePath", value);}
		}

		public static string ProgramLocation
		{
			get {return Read("programLocation");}
			set {Write("programLocation", value);}
		}

		/// <summary>
		/// Returns the RecordPath value, or null when the Media Center key is missing or reading
		/// fails; a non-string value fails the cast inside the try and also yields null.
		/// </summary>
		public static string RecordedTVFolderForStandalone
		{
			get {
				string folder = null;
				try
				{
					RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Media Center\Service\Recording");
					if (k != null)
					{
						folder = (string)k.GetValue("RecordPath");
					}
				}
				catch (Exception e)
				{
					Error.Logging.WriteTime();
					Error.Logging.WriteLine("Error reading Recorded TV folder from the registry");
					Error.Logging.WriteLine(e.Message);
					Error.Logging.WriteLine(e.StackTrace);
				}
				return folder;
			}
		}

		/// <summary>
		/// Reads the same value as DVRFileArray.GetFiles, but a failure is logged and null returned
		/// instead of ending the process.
		/// </summary>
		public static string[] RecordedTVFolder
		{
			get 
			{
				string[] folder = null;
				try
				{
					RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Media Center\Service\Recording");
					if(k != null)
					{
						folder = (string[])k.GetValue("WatchedFolders");
					}
				}
				catch(Exception e)
				{
					Error.Logging.WriteTime();
					Error.Logging.WriteLine("Error reading Watched Folders from the registry");
					Error.Logging.WriteLine(e.Message);
					Error.Logging.WriteLine(e.StackTrace);
				}
				return folder;
			}
		}

		/// <summary>
		/// The getter returns 0 when the value is missing or not a number, since int.Parse fails
		/// and the error is logged. The setter stores the number before checking it, so an
		/// unmatched value is still written; Lowest maps to Idle and Highest to High.
		/// </summary>
		public static int ProgramPriority
		{
			get
			{
				int priority = 0;
				try {priority = int.Parse(Read("priority"));}
				catch(Exception){Error.Logging.WriteLine("Error converting Priority to an int");}
				return priority;
			}
			set
			{
				Write("priority", value.ToString());
				if (value == (int)ProcessPriority.Lowest)
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Idle;
				else if (value == (int)ProcessPriority.BelowNormal)
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;
				else if (value == (int)ProcessPriority.Normal)
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;
				else if (value == (int)ProcessPriority.AboveNormal)
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal;
				else if (value == (int)ProcessPriority.Highest)
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
				else
				{
					Error.Logging.WriteTime();
					Error.Logging.WriteLine("Error setting the program priority: " + value + " is not a valid value");
				}
			}
		}
		#endregion

		/// <summary>
		/// Opens the key on each call; a missing key is logged and null returned, and a value of
		/// another type fails the string cast and also yields null.
		/// </summary>
		private static string Read(string valueName)
		{
			string temp = null;
			try
			{
				RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DorraNex\DVRConvert");
				if (k != null)
				{
					temp = (string)k.GetValue(valueName);
					k.Close();
				}
				else
				{
					Error.Logging.WriteTime();
					Error.Logging.WriteLine("The registry value " + valueName + " returned Null");
				}
			}
			catch (Exception e)
			{
				Error.Logging.WriteTime();
				Error.Logging.WriteLine("Error reading " + valueName + " from the registry");
				Error.Logging.WriteLine(e.Message);
				Error.Logging.WriteLine(e.StackTrace);
			}
			return temp;
		}

		/// <summary>
		/// Opens the key writable; if the key does not exist, k is null and SetValue throws, which
		/// is caught and logged, so nothing is created. Writing here needs write access to that
		/// HKEY_LOCAL_MACHINE key.
		/// </summary>
		private static void Write(string valueName, string text)
		{
			try
			{
				RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DorraNex\DVRConvert", true);
				k.SetValue(valueName, text);
			}
			catch (Exception e)
			{
				Error.Logging.WriteTime();
				Error.Logging.WriteLine("Error writing " + text + " to registry dword " + valueName);
				Error.Logging.WriteLine(e.Message);
				Error.Logging.WriteLine(e.StackTrace);
			}
		}
	}
}
