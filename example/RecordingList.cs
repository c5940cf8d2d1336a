using System;
using System.IO;
using Microsoft.Win32;
using DVR2WMVFE;

namespace RecordingList
{
	/// <summary>
	/// Does Media Center's part: stores the folders given as its arguments as the watched folders
	/// (the first one as RecordPath), then lists every recording in them through DVRFileArray.
	/// </summary>
	class RecordingList
	{
		static void Main(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
				args[i] = Path.GetFullPath(args[i]);
			RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Media Center\Service\Recording");
			k.SetValue("WatchedFolders", args, RegistryValueKind.MultiString);
			k.SetValue("RecordPath", args[0]);
			k.Close();

			DVRFileArray.GetFiles();
			Console.WriteLine(DVRFileArray.Count + " recordings");
			for (int i = 0; i < DVRFileArray.Count; i++)
			{
				Console.WriteLine(DVRFileArray.GetFileName(i));
				Console.WriteLine("\t" + DVRFileArray.GetFileTitle(i) + " - " + DVRFileArray.GetFileSubTitle(i) + ": " + DVRFileArray.GetFileDescription(i));
			}
		}
	}
}
