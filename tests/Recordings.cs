using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DVR2WMV.Tests
{
	/// <summary>
	/// A private registry and folder for each test class, and recordings made with ffmpeg.
	/// </summary>
	public class Recordings
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "dvr2wmv-tests-" + Process.GetCurrentProcess().Id);
		public readonly string Folder;

		static Recordings()
		{
			// Mono reads the registry's place on first use, so the installed key is made here
			// and nothing outside the tests is touched.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
			RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DorraNex\DVRConvert");
			k.SetValue("programLocation", Root);
			k.Close();
		}

		public Recordings()
		{
			Folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
		}

		public string Make(string name, string title, string subTitle, string description, int seconds = 2)
		{
			string file = Path.Combine(Folder, name);
			Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=d=" + seconds + ":s=160x120:r=25 -f lavfi -i sine=d=" + seconds + " -c:v mpeg2video -c:a mp2"
				+ " -metadata \"title=" + title + "\" -metadata \"WM/SubTitle=" + subTitle + "\" -metadata \"WM/SubTitleDescription=" + description + "\" -f asf \"" + file + "\"") { UseShellExecute = false });
			ffmpeg.WaitForExit();
			return file;
		}

		public static string Title(string file)
		{
			dvr2wmv.CCDvr2WMVClass converter = new dvr2wmv.CCDvr2WMVClass();
			converter.SourceFile = file;
			return converter.Title + " - " + converter.SubTitle;
		}
	}
}
