/*
 * Builds a static table of the Media Center recordings found in the watched folders listed in the
 * registry, one row per .dvr-ms file. Each row has four columns: full path, title, subtitle and
 * description. GetFiles fills the table in two passes over the folders, creating a converter per
 * file to read its metadata, and the getters then read rows by index. Any registry or metadata
 * failure ends the process.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace DVR2WMVFE
{
	/// <summary>
	/// Summary description for DVRFileArray.
	/// </summary>
	public class DVRFileArray
	{
		/// <summary>
		/// Null until GetFiles runs; each call replaces it with a new table.
		/// </summary>
		private static string[,] dvrArray;
		/// <summary>
		/// Returns 0 before GetFiles, since reading the null array throws and the exception is
		/// caught.
		/// </summary>
		public static int Count
		{
			get
			{
				try {return dvrArray.GetLength(0);}
				catch (Exception) {return 0;}
			}
		}

		/// <summary>
		/// index runs from 0 to Count - 1; columns 0 to 3 hold path, title, subtitle and
		/// description.
		/// </summary>
		public static string GetFileName(int index)
		{
			return dvrArray[index, 0];
		}

		public static string GetFileTitle(int index)
		{
			return dvrArray[index, 1];
		}

		public static string GetFileSubTitle(int index)
		{
			return dvrArray[index, 2];
		}

		public static string GetFileDescription(int index)
		{
			return dvrArray[index, 3];
		}
		
		public static void GetFiles()
		{
			string[] watchedFolders = null;
			try
			{
				RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Media Center\Service\Recording");
				if (k != null)
				{
					watchedFolders = (string[])k.GetValue("WatchedFolders");
				}
			}
			catch (Exception)
			{
				Error.Logging.WriteTime();
				Error.Logging.WriteLine("Error reading Watched Folders from the Registry");
				Error.Logging.WriteLine("This program requires Windows XP Media Center Edition to operate");
				Error.Logging.WriteLine("Your OS is: " + System.Environment.OSVersion.ToString());
				System.Environment.Exit(1);
			}
			
			if (watchedFolders == null)
			{
				Error.Logging.WriteTime();
				Error.Logging.WriteLine("Error, WatchedFolders is null");
				System.Environment.Exit(1);
			}
			// The first pass only counts files so the two-dimensional array can be sized before it
			// is filled. If a folder changes between the passes, the count no longer matches the
			// files, and a file added meanwhile is left out once the array is full.
			int fileCount = 0;
			// A watched folder that cannot be listed throws out of GetFiles, as neither listing
			// loop is inside a try.
			foreach (string folder in watchedFolders)
			{
				DirectoryInfo directory = new DirectoryInfo(folder);
				FileInfo[] fileArray = directory.GetFiles("*.dvr-ms");
				fileCount += fileArray.Length;
			}

			dvrArray = new string[fileCount, 4];

			int index = 0;
			foreach (string folder in watchedFolders)
			{
				int i = 0;
				DirectoryInfo directory = new DirectoryInfo(folder);
				FileInfo[] fileArray = directory.GetFiles("*.dvr-ms");
				// index carries across folders, so each folder's rows follow the previous
				// folder's.
				for (; i<fileArray.Length && index<fileCount; i++, index++)
				{
					string file = folder + "\\" + fileArray[i].Name;
					try
					{
						dvr2wmv.CCDvr2WMVClass dvrDetails = new dvr2wmv.CCDvr2WMVClass();
						dvrDetails.Initialize();
						dvrDetails.SourceFile = file;
						dvrArray[index, 0] = file;
						dvrArray[index, 1] = dvrDetails.Title;
						dvrArray[index, 2] = dvrDetails.SubTitle;
						dvrArray[index, 3] = dvrDetails.SubTitleDescription;
						dvrDetails.Dispose();
					}
					catch(Exception)
					{
						Error.Logging.WriteTime();
						Error.Logging.WriteLine("Error retrieving Metadata from: " + file);
						System.Environment.Exit(1);
					}
				}	
			}
		}
	}
}
