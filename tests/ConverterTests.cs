/*
 * Runs the command-line converter end to end by calling its non-public static Main through
 * reflection with the console redirected, then checks the captured text and the files left behind.
 * Each test makes its recordings through a fresh Recordings instance and writes its outputs into
 * that instance's Folder. The tests cover the usage text, progress output, title order, caption
 * files, source deletion, refusal of two-pass encoding, folder filters and error messages.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace DVR2WMV.Tests
{
	/// <summary>
	/// The command line, run through Converter.Main as a user runs dvr2wmv_cmd.
	/// </summary>
	public class ConverterTests
	{
		private Recordings recordings = new Recordings();

		private static string Run(params string[] args)
		{
			// Main is looked up by name in the assembly that holds ArgParse because it is not
			// public; a renamed Main or a change to its visibility makes GetMethod return null.
			MethodInfo main = typeof(dvr2wmv_cmd.ArgParse).Assembly.GetType("dvr2wmv_cmd.Converter").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				main.Invoke(null, new object[] {args});
			}
			finally
			{
				// Restored in finally so that a Main that throws, which Invoke wraps in
				// TargetInvocationException, still leaves later tests writing to the real console.
				Console.SetOut(console);
			}
			return output.ToString();
		}

		[Fact]
		public void UsageForQuestionMarkOrOneArgument()
		{
			Assert.StartsWith("Usage:", Run("/?"));
			// A lone argument, even an existing folder, does not start a conversion and gets the
			// usage text.
			Assert.StartsWith("Usage:", Run(recordings.Folder));
		}

		[Fact]
		public void ConvertsOneRecordingWithProgress()
		{
			string source = recordings.Make("news.dvr-ms", "The News", "Evening Edition", "Cut with DVREdit");
			string dest = Path.Combine(recordings.Folder, "news.wmv");

			string output = Run(source, dest);

			Assert.Contains("25%", output);
			Assert.Contains("100%", output);
			Assert.Equal("The News - Evening Edition", Recordings.Title(dest));
			// Without /delete the source is kept.
			Assert.True(File.Exists(source));
		}

		[Fact]
		public void OptionsReverseTitleWriteCaptionsAndDeleteSource()
		{
			string source = recordings.Make("news.dvr-ms", "The News", "Evening Edition", "");
			string dest = Path.Combine(recordings.Folder, "news.wmv");

			// The profile is given as a bare file name and the priority as a number; the test
			// checks only title order, the .smi file named after the destination, and that the
			// source is deleted.
			Run(source, dest, "/reversetitle", "/closedcaptions", "/delete", "/profile", "cbrPPC.prx", "/priority", "3");

			Assert.Equal("Evening Edition - The News", Recordings.Title(dest));
			Assert.Contains("<SAMI>", File.ReadAllText(Path.Combine(recordings.Folder, "news.smi")));
			Assert.False(File.Exists(source));
		}

		[Fact]
		public void TwoPassIsRefusedForVbrAndRunForCbr()
		{
			string source = recordings.Make("news.dvr-ms", "The News", "", "");

			string vbr = Run(source, Path.Combine(recordings.Folder, "vbr.wmv"), "/twopass");
			string cbr = Run(source, Path.Combine(recordings.Folder, "cbr.wmv"), "/twopass", "/profile", "cbrNTSC.prx");
			// The profile may also be glued to its switch, as /profile/cbrNTSC.prx, and must be
			// parsed the same way as the two-argument form.
			string inline = Run(source, Path.Combine(recordings.Folder, "inline.wmv"), "/twopass", "/profile/cbrNTSC.prx");

			Assert.Contains("Your request to force 2-pass encoding has been unsuccessful", vbr);
			Assert.DoesNotContain("unsuccessful", cbr);
			// Dots fill the space between the quarter marks of the second-pass progress.
			Assert.Matches(@"Second Pass\s+\.+25%\.+50%\.+75%\.+100%", cbr);
			Assert.DoesNotContain("unsuccessful", inline);
			Assert.True(File.Exists(Path.Combine(recordings.Folder, "cbr.wmv")));
		}

		[Fact]
		public void FolderFiltersByTitleEditAndAge()
		{
			// a and b carry the DVREdit phrase at different positions in their fourth argument,
			// and c matches "news" only when case is ignored.
			recordings.Make("a.dvr-ms", "The News", "Evening", "Cut with DVREdit");
			recordings.Make("b.dvr-ms", "Nature Hour", "Birds", "DVREdit cut");
			string old = recordings.Make("c.dvr-ms", "Late NEWS", "Night", "plain");
			File.SetLastWriteTime(old, DateTime.Now.AddDays(-5));
			string dest = Path.Combine(recordings.Folder, "out");

			Run(recordings.Folder, dest + "_all");
			Run(recordings.Folder, dest + "_title", "/title", "news");
			Run(recordings.Folder, dest + "_edited", "/onlyedited");
			Run(recordings.Folder, dest + "_both", "/title", "news", "/onlyedited");
			// /modified 0 keeps a and b but drops c, which was last written five days ago.
			Run(recordings.Folder, dest + "_today", "/modified", "0");

			Assert.Equal(new string[] {"a.wmv", "b.wmv", "c.wmv"}, Names(dest + "_all"));
			Assert.Equal(new string[] {"a.wmv", "c.wmv"}, Names(dest + "_title"));
			Assert.Equal(new string[] {"a.wmv", "b.wmv"}, Names(dest + "_edited"));
			Assert.Equal(new string[] {"a.wmv"}, Names(dest + "_both"));
			Assert.Equal(new string[] {"a.wmv", "b.wmv"}, Names(dest + "_today"));
		}

		[Fact]
		public void MistakesPrintTheirMessageAndConvertNothing()
		{
			string source = recordings.Make("news.dvr-ms", "The News", "", "");
			string text = Path.Combine(recordings.Folder, "text.dvr-ms");
			File.WriteAllText(text, "not a recording");
			string dest = Path.Combine(recordings.Folder, "out.wmv");

			Assert.Contains("Source file or directory does not exist!", Run(Path.Combine(recordings.Folder, "missing.dvr-ms"), dest));
			// Only the error-code prefixes are checked, not the text that follows them.
			Assert.Contains("Error 80070002: ", Run(source, dest, "/profile", "missing.prx"));
			Assert.Contains("Error 8007000D: ", Run(text, dest));
			// None of the three failing runs may create the destination.
			Assert.False(File.Exists(dest));
		}

		private static string[] Names(string folder)
		{
			// Bare, sorted names make the comparisons independent of the folder path and of the
			// order GetFiles returns.
			string[] names = Directory.GetFiles(folder);
			for (int i = 0; i < names.Length; i++)
				names[i] = Path.GetFileName(names[i]);
			Array.Sort(names);
			return names;
		}
	}
}
