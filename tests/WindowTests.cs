/*
 * Drives the window application in-process: it builds Form1 and the decoder choosers, reaches
 * their private fields and handlers through reflection, and works the static Conversion queue and
 * Reg settings that they share. Because Reg and Conversion.FilesToConvert live for the whole
 * process, the constructor resets the stored options before each test and tests remove any file
 * they leave queued. Conversions run in the background, so tests poll the list,
 * Conversion.Finished or the clock in bounded loops. Other tests cover the log file, time
 * formatting and RecordingList's folder scan.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DVR2WMVFE;
using Xunit;

namespace DVR2WMV.Tests
{
	/// <summary>
	/// The window through Form1, the decoder choosers, Conversion's queue and Reg.
	/// </summary>
	public class WindowTests
	{
		private Recordings recordings = new Recordings();

		/// <summary>
		/// xUnit creates a new instance for every test, so these resets run before each one; the
		/// profile points at cbrPPC.prx in the test output folder.
		/// </summary>
		public WindowTests()
		{
			Reg.TwoPass = false;
			Reg.WriteCC = false;
			Reg.DeleteFile = false;
			Reg.WriteTitleFileName = false;
			Reg.LogEnabled = false;
			Reg.SavePath = "";
			Reg.PRXFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cbrPPC.prx");
		}

		private static object Field(object owner, Type type, string name)
		{
			// type must be the class that declares the field, because GetField with NonPublic does
			// not find private fields of a base class.
			return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		private static void Call(object owner, Type type, string name, params object[] args)
		{
			type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
		}

		private static string Log()
		{
			// The log path comes from Error.Logging's private static logFile, and a missing log
			// reads as empty; tests note its length first and then search only the text added
			// afterwards.
			string file = (string)typeof(Error.Logging).GetField("logFile", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			return File.Exists(file) ? File.ReadAllText(file) : "";
		}

		private static void ConvertQueue()
		{
			Conversion.Start();
			// Polls at most 120 times at 500 ms, about a minute, then fails if the queue has not
			// finished.
			for (int i = 0; i < 120 && !Conversion.Finished; i++)
				Thread.Sleep(500);
			Assert.True(Conversion.Finished);
		}

		[Fact]
		public void MenusFollowTheStoredSettingAndPriorityMenuSetsTheProcess()
		{
			// Stored as the window's menu stores it: the program's folder, a backslash, the name.
			Reg.PRXFile = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "\\vbrPAL.prx";
			Reg.ProgramPriority = (int)ProcessPriority.Normal;
			Reg.ReverseTitle = true;
			DVRMSConvert.Form1 window = new DVRMSConvert.Form1();

			Assert.True(((MenuItem)Field(window, typeof(DVRMSConvert.Form1), "menuMedVBR")).Checked);
			Assert.False(((MenuItem)Field(window, typeof(DVRMSConvert.Form1), "menuHighCBR")).Checked);
			Assert.True(((MenuItem)Field(window, typeof(DVRMSConvert.Form1), "menuPriorityNormal")).Checked);
			Assert.True(((MenuItem)Field(window, typeof(DVRMSConvert.Form1), "reverseTitleYes")).Checked);

			((MenuItem)Field(window, typeof(DVRMSConvert.Form1), "menuPriorityBelowNormal")).PerformClick();
			try
			{
				Assert.Equal((int)ProcessPriority.BelowNormal, Reg.ProgramPriority);
				Assert.Equal(ProcessPriorityClass.BelowNormal, Process.GetCurrentProcess().PriorityClass);
				Assert.True(((MenuItem)Field(window, typeof(DVRMSConvert.Form1), "menuPriorityBelowNormal")).Checked);
				Assert.False(((MenuItem)Field(window, typeof(DVRMSConvert.Form1), "menuPriorityNormal")).Checked);
			}
			finally
			{
				// Restores both settings even when an assertion fails, because the constructor
				// does not reset them.
				Reg.ProgramPriority = (int)ProcessPriority.Normal;
				Reg.ReverseTitle = false;
				window.Dispose();
			}
		}

		[Fact]
		public void DropAddsRecordingsOnceAndRemoveTakesThemOut()
		{
			string news = recordings.Make("news.dvr-ms", "The News", "", "");
			string nature = recordings.Make("nature.dvr-ms", "Nature Hour", "", "");
			DVRMSConvert.Form1 window = new DVRMSConvert.Form1();
			ListBox list = (ListBox)Field(window, typeof(DVRMSConvert.Form1), "listBox1");
			// The drop holds news twice plus a .txt file, and only the two recordings may be
			// listed and queued.
			DataObject files = new DataObject(DataFormats.FileDrop, new string[] {news, nature, news, Path.Combine(recordings.Folder, "notes.txt")});

			Call(window, typeof(DVRMSConvert.Form1), "listBox1_DragDrop", list, new DragEventArgs(files, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
			Assert.Equal(2, list.Items.Count);
			// The list and Conversion.FilesToConvert stay in step.
			Assert.Equal(2, Conversion.FilesToConvert.Count);

			list.SetSelected(0, true);
			Call(window, typeof(DVRMSConvert.Form1), "deleteButton_Click", null, EventArgs.Empty);
			Assert.Equal(nature, Assert.Single(list.Items));
			Assert.False(Conversion.FilesToConvert.Contains(news));

			// FilesToConvert is static, so the remaining entry is removed to keep it out of later
			// tests.
			Conversion.FilesToConvert.Remove(nature);
			window.Dispose();
		}

		/// <summary>
		/// Drops the files and presses Start, so the queue is already converting when the window is
		/// returned; calling startButton_Click again cancels.
		/// </summary>
		private static DVRMSConvert.Form1 WindowWithQueue(params string[] files)
		{
			DVRMSConvert.Form1 window = new DVRMSConvert.Form1();
			DataObject drop = new DataObject(DataFormats.FileDrop, files);
			Call(window, typeof(DVRMSConvert.Form1), "listBox1_DragDrop", null, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
			Call(window, typeof(DVRMSConvert.Form1), "startButton_Click", null, EventArgs.Empty);
			return window;
		}

		[Fact]
		public void StartConvertsTheQueueOneFileAfterAnother()
		{
			string news = recordings.Make("news.dvr-ms", "The News", "Evening Edition", "");
			string nature = recordings.Make("nature.dvr-ms", "Nature Hour", "Birds", "");
			Reg.DeleteFile = true;
			int logged = Log().Length;
			DVRMSConvert.Form1 window = WindowWithQueue(news, nature);
			Button start = (Button)Field(window, typeof(DVRMSConvert.Form1), "startButton");
			ListBox list = (ListBox)Field(window, typeof(DVRMSConvert.Form1), "listBox1");
			Assert.Equal("Cancel", start.Text);

			// Waits up to 600 × 100 ms for the list to empty as files finish, and DoEvents lets
			// the form process its pending messages in between.
			for (int i = 0; i < 600 && list.Items.Count > 0; i++)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}

			Assert.Empty(list.Items);
			Assert.Equal("Start", start.Text);
			// conversionStatus returns to 0 once the queue is done, just as it does after a
			// cancel.
			Assert.Equal(0, Field(window, typeof(DVRMSConvert.Form1), "conversionStatus"));
			Assert.Equal("The News - Evening Edition", Recordings.Title(Path.Combine(recordings.Folder, "news.wmv")));
			Assert.Equal("Nature Hour - Birds", Recordings.Title(Path.Combine(recordings.Folder, "nature.wmv")));
			Assert.False(File.Exists(news) || File.Exists(nature));
			// Each finished file is finalized once: a second run would find the queue empty.
			Thread.Sleep(2000);
			Assert.DoesNotContain("Error deleting file", Log().Substring(logged));
			window.Dispose();
		}

		[Fact]
		public void CancelStopsTheConversionAndKeepsTheFile()
		{
			string news = recordings.Make("news.dvr-ms", "The News", "Evening Edition", "", 300);
			DVRMSConvert.Form1 window = WindowWithQueue(news);
			Thread.Sleep(1000);

			// The second call on the same button acts as Cancel, one second after Start.
			Call(window, typeof(DVRMSConvert.Form1), "startButton_Click", null, EventArgs.Empty);
			Thread.Sleep(3000);

			Assert.Equal("Start", ((Button)Field(window, typeof(DVRMSConvert.Form1), "startButton")).Text);
			Assert.Equal(0, Field(window, typeof(DVRMSConvert.Form1), "conversionStatus"));
			// The cancelled file stays in FilesToConvert and no ffmpeg process is left running.
			Assert.True(Conversion.FilesToConvert.Contains(news));
			Assert.Empty(Process.GetProcessesByName("ffmpeg"));
			Conversion.FilesToConvert.Remove(news);
			window.Dispose();
		}

		[Fact]
		public void ListEmptiedWhileConvertingTakesDropsAndDeletesOnlyConvertedFiles()
		{
			string news = recordings.Make("news.dvr-ms", "The News", "Evening Edition", "", 60);
			string nature = recordings.Make("nature.dvr-ms", "Nature Hour", "Birds", "");
			Reg.DeleteFile = true;
			DVRMSConvert.Form1 window = WindowWithQueue(news, nature);
			ListBox list = (ListBox)Field(window, typeof(DVRMSConvert.Form1), "listBox1");

			// Both entries are removed while news is converting, a refused .txt drop leaves the
			// list empty, and dropping nature again must queue it anew.
			list.SetSelected(0, true);
			list.SetSelected(1, true);
			Call(window, typeof(DVRMSConvert.Form1), "deleteButton_Click", null, EventArgs.Empty);
			DataObject drop = new DataObject(DataFormats.FileDrop, new string[] {Path.Combine(recordings.Folder, "notes.txt")});
			Call(window, typeof(DVRMSConvert.Form1), "listBox1_DragDrop", null, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
			Assert.Empty(list.Items);
			drop = new DataObject(DataFormats.FileDrop, new string[] {nature});
			Call(window, typeof(DVRMSConvert.Form1), "listBox1_DragDrop", null, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));

			for (int i = 0; i < 600 && list.Items.Count > 0; i++)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}
			Assert.Equal("Nature Hour - Birds", Recordings.Title(Path.Combine(recordings.Folder, "nature.wmv")));
			// Both sources are gone: news after the conversion already under way, and nature after
			// it was queued again.
			Assert.False(File.Exists(news) || File.Exists(nature));
			window.Dispose();
		}

		/// <summary>
		/// Runs inside the separate domain, where no settings key exists: LogEnabled must read
		/// false and WriteLine must still work.
		/// </summary>
		private static void ReadSettingsWithoutTheKey()
		{
			Assert.False(Reg.LogEnabled);
			Error.Logging.WriteLine("still logging");
		}

		[Fact]
		public void LoggingWorksWithoutTheSettingsKey()
		{
			string registry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
			// Points the registry location named by MONO_REGISTRY_PATH at an empty folder, then
			// creates a new AppDomain so the settings are read again there and find no key.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(recordings.Folder, "registry"));
			AppDomain domain = AppDomain.CreateDomain("no key", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(ReadSettingsWithoutTheKey);
				// Without the key, the log goes to \DVR2WMV_Log.txt at the root of the current
				// drive and records that logEnabled was null.
				Assert.Contains("The registry value logEnabled returned Null", File.ReadAllText("\\DVR2WMV_Log.txt"));
				Assert.Contains("still logging", File.ReadAllText("\\DVR2WMV_Log.txt"));
			}
			finally
			{
				// Deletes the log, unloads the domain and restores the variable even if an
				// assertion fails.
				File.Delete("\\DVR2WMV_Log.txt");
				AppDomain.Unload(domain);
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
			}
		}

		[Fact]
		public void StoredOptionsReachTheNextConversion()
		{
			// The subtitle contains a slash, and a file with the expected name already exists in
			// the output folder.
			string news = recordings.Make("news.dvr-ms", "The News", "Early/Late", "");
			string output = Path.Combine(recordings.Folder, "out");
			Directory.CreateDirectory(output);
			File.WriteAllText(Path.Combine(output, "The News - Early_Late.wmv"), "");
			Reg.SavePath = output + "\\";
			Reg.WriteTitleFileName = true;
			Reg.WriteCC = true;
			Reg.DeleteFile = true;
			Reg.TwoPass = true;
			Reg.LogEnabled = true;
			Reg.VideoDecoder = "mpeg2video";
			// Queued directly without a window, so the stored settings are all that reach the
			// conversion.
			Conversion.FilesToConvert.Add(news);
			int logged = Log().Length;

			ConvertQueue();
			Reg.LogEnabled = false;
			Reg.VideoDecoder = "";

			// The slash becomes an underscore in the file name and a 2 is added to avoid the
			// existing file, while the title metadata keeps the slash.
			Assert.Equal("The News - Early/Late", Recordings.Title(Path.Combine(output, "The News - Early_Late2.wmv")));
			Assert.True(File.Exists(Path.Combine(output, "The News - Early_Late2.smi")));
			Assert.False(File.Exists(news));
			string log = Log().Substring(logged);
			// With logging on, both the two-pass run and the stored decoder show up in the log.
			Assert.Contains("First pass finished", log);
			Assert.Contains("Video Decoder Set To: mpeg2video", log);
		}

		[Fact]
		public void ChooserListsDecodersAndStoresTheChosenOne()
		{
			DVRConvert2002.VideoChooser chooser = new DVRConvert2002.VideoChooser();
			// Read through DecoderChooser because decoderList is private to that base class.
			ListBox list = (ListBox)Field(chooser, typeof(DVRConvert2002.DecoderChooser), "decoderList");
			Assert.Contains("mpeg2video", list.Items.Cast<object>().Select(x => x.ToString()));

			list.SelectedItem = "mpeg2video";
			// OK stores the selected item's text through VideoChooser's Decoder, which must land
			// in Reg.VideoDecoder.
			Call(chooser, typeof(DVRConvert2002.DecoderChooser), "okButton_Click", null, EventArgs.Empty);

			Assert.Equal("mpeg2video", Reg.VideoDecoder);
			Reg.VideoDecoder = "";
		}

		[Fact]
		public void ConvertToTimeGivesMinutesOrHours()
		{
			// Arguments are 100 ns ticks: 590000000 is 59 s, shown as minutes : seconds;
			// 6050000000 is 605 s, giving 10 : 05; and 36000000000 is 3600 s, which switches to
			// hours : minutes : seconds.
			Assert.Equal("0 : 59", Operations.ConvertToTime(590000000));
			Assert.Equal("10 : 05", Operations.ConvertToTime(6050000000));
			Assert.Equal("1 : 00 : 00", Operations.ConvertToTime(36000000000));
		}

		[Fact]
		public void GetFilesListsRecordingsInEveryWatchedFolder()
		{
			Recordings other = new Recordings();
			recordings.Make("news.dvr-ms", "The News", "Evening Edition", "Cut with DVREdit");
			recordings.Make("nature.dvr-ms", "Nature Hour", "Birds", "");
			other.Make("late.dvr-ms", "Late News", "Night", "");
			// RecordingList is loaded by assembly name, and its non-public Main is run with both
			// folders as arguments; it fills the static DVRFileArray.
			MethodInfo main = Assembly.Load("RecordingList").GetType("RecordingList.RecordingList").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);

			main.Invoke(null, new object[] {new string[] {recordings.Folder, other.Folder}});

			Assert.Equal(3, DVRFileArray.Count);
			string titles = "";
			for (int i = 0; i < DVRFileArray.Count; i++)
				titles += DVRFileArray.GetFileTitle(i) + " - " + DVRFileArray.GetFileSubTitle(i) + ";";
			Assert.Contains("The News - Evening Edition;", titles);
			Assert.Contains("Nature Hour - Birds;", titles);
			Assert.Contains("Late News - Night;", titles);
			// The first folder passed is the one stored as the recorded TV folder.
			Assert.Equal(recordings.Folder, Reg.RecordedTVFolderForStandalone);
		}
	}
}
