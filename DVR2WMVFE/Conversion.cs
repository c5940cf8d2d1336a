/*
 * Runs a queue of recordings through the dvr2wmv converter one file at a time, driven by a
 * one-second polling timer. Start drops missing files at the head of the queue, then creates and
 * configures a converter for the first remaining file, starts it, and hands off to a thread that
 * arms the timer. Each tick copies progress into shared static fields. When the converter reports
 * finished, the file is finalized, its queue entry is removed, and Start is called again from the
 * timer thread, so the queue drains until Start finds it empty. All state is static and shared by
 * the public properties, the timer thread and the caption thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Timers;
using cc2smiLib;

namespace DVR2WMVFE
{
	/// <summary>
	/// Summary description for Conversion.
	/// </summary>
	public class Conversion
	{
		/// <summary>
		/// Progress of the current file as last read from the converter. FinishFile resets both to
		/// 0, and currentPosition is also reset when the second pass begins.
		/// </summary>
		private static long currentPosition = 0;
		private static long fileDuration = 0;
		/// <summary>
		/// Set by the first finished report in two-pass mode, so that a later finished report
		/// finalizes the file.
		/// </summary>
		private static bool secondPass = false;
		/// <summary>
		/// Queue of source paths, with item 0 being the file Start picks next. An entry leaves when
		/// Start finds it missing, through DeleteFile, or through FilesToConvert.Remove.
		/// </summary>
		private static ArrayList filesToConvert = new ArrayList();
		/// <summary>
		/// Fires every 1000 ms once WaitForFinished enables it; FinishFile replaces it for each
		/// file.
		/// </summary>
		private static System.Timers.Timer checkFinished = new System.Timers.Timer(1000);
		/// <summary>
		/// The converter for the current file. Start creates it, Options writes settings straight
		/// into it, and FinishFile disposes it.
		/// </summary>
		private static dvr2wmv.CCDvr2WMVClass conversionClass;
		/// <summary>
		/// currentFile is the source being converted; currentDestFile is set by Options.SetDestFile
		/// and read by the caption extraction thread.
		/// </summary>
		private static string currentFile = null;
		private static string currentDestFile = null;

		/// <summary>
		/// True when the queue is empty, which is before any file is added and after DeleteFile
		/// removes the last one. A converting file stays queued, so this is false until it is
		/// finalized.
		/// </summary>
		public static bool Finished
		{
			get 
			{
				if (filesToConvert.Count == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public static long CurrentPosition
		{
			get
			{
				return currentPosition;
			}
		}

		public static long FileDuration
		{
			get
			{
				return fileDuration;
			}
		}

		/// <summary>
		/// Also re-entered from CheckForFinished on the timer thread after each file, which is how
		/// the queue advances to the next head.
		/// </summary>
		public static void Start()
		{
			Error.Logging.WriteLineIfLoggingEnabled("");
			Error.Logging.WriteLineIfLoggingEnabled("");
			Error.Logging.WriteLineIfLoggingEnabled(DateTime.Now + "  Conversion Initiated");
			if (filesToConvert.Count > 0)
			{
				Error.Logging.WriteLineIfLoggingEnabled(filesToConvert.Count.ToString() + " Files to convert");
				// Pops missing files off the head until one exists; with queue [a, b] and a gone,
				// a is logged and removed and b becomes current. The chosen file stays queued
				// while it converts.
				while(filesToConvert.Count > 0 && !File.Exists(filesToConvert[0].ToString()))
				{
					Error.Logging.WriteLineIfLoggingEnabled(filesToConvert[0].ToString() + " was removed from the conversion que because it does not exist");
					filesToConvert.RemoveAt(0);
				}
				if (filesToConvert.Count == 0)
				{
					Error.Logging.WriteLineIfLoggingEnabled("There are no files selected to convert");
					return;
				}
				currentFile = filesToConvert[0].ToString();

				Error.Logging.WriteLineIfLoggingEnabled("Current file set to: " + currentFile);
						
				// A new converter per file; the order is Initialize, then options, then
				// StartConversion.
				conversionClass = new dvr2wmv.CCDvr2WMVClass();
				conversionClass.Initialize();
						
				Error.Logging.WriteLineIfLoggingEnabled("Conversion Class has been initialized");

				SetOptions();

				Error.Logging.WriteLineIfLoggingEnabled("Options Set");
						
				conversionClass.StartConversion();

				Error.Logging.WriteLineIfLoggingEnabled("Conversion started");

				// The timer is armed from a separate thread, so Start returns as soon as
				// conversion is running.
				Thread wait = new Thread(new ThreadStart(WaitForFinished));

				wait.Start();
			}
			else
			{
				Error.Logging.WriteLineIfLoggingEnabled("There are no files selected to convert");
			}
		}

		/// <summary>
		/// SourceFile is assigned before SetDestFile, which reads Title and SubTitle from this
		/// converter. SetDestFile runs before SetCC because the caption thread reads
		/// currentDestFile.
		/// </summary>
		private static void SetOptions()
		{
			conversionClass.SourceFile = currentFile;
					
			Options.SetTwoPass();
					
			Options.SetCompatibilityMode();
					
			Options.SetDestFile();
					
			Options.SetCC();
					
			Options.SetTitleReversed();
					
			Options.SetProfile();
					
			Options.SetVideoDecoder();
					
			Options.SetAudioDecoder();
		}

		private static void WaitForFinished()
		{
			Error.Logging.WriteLineIfLoggingEnabled("Started checking if file is finished"); 

			checkFinished.AutoReset = true;
			// FinishFile gives each file a new timer, so the handler runs once a tick.
			checkFinished.Elapsed += new ElapsedEventHandler(CheckForFinished);
			checkFinished.Enabled = true;
		}

		/// <summary>
		/// Runs on a timer thread each second, copying progress every tick so CurrentPosition and
		/// FileDuration can be read from other threads. With TwoPass 1, the first finished report
		/// only zeroes the position and sets secondPass; finalizing waits for a later tick that
		/// again reports finished.
		/// </summary>
		private static void CheckForFinished(object sender, ElapsedEventArgs e)
		{
			fileDuration = conversionClass.Duration; 
			currentPosition = conversionClass.CurrentPosition;
			if (conversionClass.IsFinished == 1)
			{
				if (conversionClass.TwoPass == 1)
				{
					if (secondPass == false)
					{
						currentPosition = 0;
						secondPass = true;
						Error.Logging.WriteLineIfLoggingEnabled("First pass finished at: " + DateTime.Now);
					}
					else if (secondPass)
					{
						Error.Logging.WriteLineIfLoggingEnabled(DateTime.Now.ToString());
						Error.Logging.WriteLineIfLoggingEnabled("Conversion is finished, finalizing file");
					
						// FinishFile disposes the converter before DeleteFile touches the source,
						// and DeleteFile drops currentFile from the queue before Start reads the
						// head; otherwise Start would pick the same file again.
						FinishFile();

						Error.Logging.WriteLineIfLoggingEnabled("File is finished");
					
						DeleteFile();
	
						Conversion.Start();
					}
				}
				else if (conversionClass.TwoPass == 0)
				{
					Error.Logging.WriteLineIfLoggingEnabled(DateTime.Now.ToString());
					Error.Logging.WriteLineIfLoggingEnabled("Conversion is finished, finalizing file");
					
					FinishFile();	

					Error.Logging.WriteLineIfLoggingEnabled("File is finalized");
					
					Conversion.DeleteFile();
					
					Conversion.Start();
				}
			}		
		}

		/// <summary>
		/// Finalizes the current file without removing it from the queue and without calling Start,
		/// so Finished stays false and a later Start begins with whatever is at the head, normally
		/// that same file.
		/// </summary>
		public static void Stop()
		{
			Error.Logging.WriteLineIfLoggingEnabled(DateTime.Now.ToString());
			Error.Logging.WriteLineIfLoggingEnabled("Conversion has been canceled, finalizing file");					

			FinishFile();

			Error.Logging.WriteLineIfLoggingEnabled("File is finalized");
		}

		/// <summary>
		/// Tears down the current run: it stops and disposes the converter, clears progress and
		/// secondPass for the next file, and swaps in an unarmed timer that WaitForFinished later
		/// hooks and enables.
		/// </summary>
		private static void FinishFile()
		{
			conversionClass.StopConversion();

			conversionClass.Dispose();

			currentPosition = 0;
			fileDuration = 0;
			secondPass = false;

			checkFinished.Stop();
			// Close disposes the timer, so the next file gets a new one.
			checkFinished.Close();
			checkFinished = new System.Timers.Timer(1000);

			GC.Collect();
		}

		/// <summary>
		/// Deletes the source from disk only when the deleteFile setting is on, and a failed delete
		/// is logged and skipped. The queue entry is removed either way, which moves the queue on.
		/// </summary>
		private static void DeleteFile()
		{
			if (Reg.DeleteFile)
			{
				try
				{
					// Deletes currentFile and not item 0, which the list may have removed or
					// changed meanwhile.
					Operations.DeleteFile(currentFile);
					Error.Logging.WriteLineIfLoggingEnabled(currentFile + " Has been deleted");
				}
				catch (Exception)
				{
					Error.Logging.WriteTime();
					Error.Logging.WriteLine("Error deleting file " + currentFile);
				}
			}

			filesToConvert.Remove(currentFile); 
		}

		/// <summary>
		/// GetDecoders must run before the two properties are read; until then, the casts of null
		/// return null. Each call uses a throwaway converter and overwrites both lists.
		/// </summary>
		public class Decoder
		{
			private static object video, audio;
	
			public static void GetDecoders()
			{
				dvr2wmv.CCDvr2WMVClass conversionClass = new dvr2wmv.CCDvr2WMVClass();
				conversionClass.EnumerateDecoders(ref video, ref audio);
				conversionClass.Dispose();
			}
	
			public static object[] VideoDecoders
			{
				get {return (object[])video;}
			}

			public static object[] AudioDecoders
			{
				get {return (object[])audio;}
			}
		}

		/// <summary>
		/// Pushes settings from Reg into Conversion.conversionClass for the current file; every
		/// method here assumes Start has already created the converter and set currentFile.
		/// </summary>
		private class Options
		{
			/// <summary>
			/// Only ever sets TwoPass to 1; with the setting off, the converter keeps its own
			/// value, which CheckForFinished later reads. SetCompatibilityMode works the same way.
			/// </summary>
			public static void SetTwoPass()
			{
				if (Reg.TwoPass)
				{
					Conversion.conversionClass.TwoPass = 1;
					Error.Logging.WriteLineIfLoggingEnabled("Two Pass encoding set to true");
				}
				else
				{
					Error.Logging.WriteLineIfLoggingEnabled("Two Pass encoding set to false");
				}
			}
					
			public static void SetCompatibilityMode()
			{
				if (Reg.CompatibilityMode)
				{
					Conversion.conversionClass.CompatibilityMode = 1;
					Error.Logging.WriteLineIfLoggingEnabled("Compatibility Mode set to true");
				}
				else
				{
					Error.Logging.WriteLineIfLoggingEnabled("Compatibility Mode set to false");
				}
			}

			/// <summary>
			/// Extraction runs on its own thread alongside the conversion; neither CheckForFinished
			/// nor FinishFile waits for it or stops it.
			/// </summary>
			public static void SetCC()
			{
				if (Reg.WriteCC)
				{
					Error.Logging.WriteLineIfLoggingEnabled("CC Extraction set to true");

					Thread cc = new Thread(new ThreadStart(DoCCExtract));
					cc.Start();
				}
				else
				{
					Error.Logging.WriteLineIfLoggingEnabled("CC Extraction set to false");
				}
			}

			/// <summary>
			/// Reads currentFile and currentDestFile when the thread runs. The caption file takes
			/// the destination name with its extension swapped, e.g. Show.wmv becomes Show.smi, and
			/// the source path is lower-cased before it is passed on.
			/// </summary>
			private static void DoCCExtract()
			{
				ToSamiClass sami = new ToSamiClass();
				sami.SourceFile = Conversion.currentFile.ToLower();
				sami.DestinationFile = Operations.GetNewName(Conversion.currentDestFile, "smi");

				Error.Logging.WriteLineIfLoggingEnabled("CC Extraction started");
				sami.StartConversion(); 
			}

			/// <summary>
			/// Writes the output path to both currentDestFile and the converter. Example: source
			/// C:\TV\show.dvr-ms with no SavePath and title naming off gives C:\TV\show.wmv. In the
			/// title branch, SavePath is joined to the name with no separator added.
			/// </summary>
			public static void SetDestFile()
			{
				string temp = Conversion.currentFile;
				int index = temp.LastIndexOf(Path.DirectorySeparatorChar) + 1;
				// Keeps the directory, including the trailing separator.
				string sourceFolder = temp.Remove(index, (temp.Length - index));
				string destFolder = sourceFolder;

				if (Reg.SavePath != null && Reg.SavePath != "")
				{destFolder = Reg.SavePath;}

				if (Reg.WriteTitleFileName)
				{
					string name;
					if (Conversion.conversionClass.SubTitle != null && Conversion.conversionClass.SubTitle != "")
					{
						name = Conversion.conversionClass.Title + " - " + Conversion.conversionClass.SubTitle + ".wmv";
					}
					else
					{
						name = Conversion.conversionClass.Title + ".wmv";
					}
					// Colons are not allowed in Windows file names, nor are \ / * ? " < > |.
					name = name.Replace(":", ";");
					foreach (char c in "\\/*?\"<>|")
						name = name.Replace(c, '_');
					// Adds or bumps a digit before the extension until the name is free, e.g.
					// Show.wmv taken gives Show2.wmv, then Show3.wmv. Only the single character
					// before the dot is read, so a taken Part 4.wmv becomes Part 5.wmv.
					while(File.Exists(destFolder+name))
					{
						int num = 1;
						if (IsInt(name[name.LastIndexOf(".") - 1]))
						{
							num = int.Parse(Convert.ToString(name[name.LastIndexOf(".") - 1]));
							name = name.Remove(name.LastIndexOf(".") - 1, 1);
						}
						num++;
						name = name.Insert(name.LastIndexOf("."), num.ToString());
					}
					temp = destFolder + name;
				}
				else
				{
					// Swaps the extension, then replaces every occurrence of the source folder
					// text with destFolder. With no SavePath the two are equal, so only the
					// extension changes.
					temp = Operations.GetNewName(temp, "wmv");
					temp = temp.Replace(sourceFolder, destFolder);
				}
				Conversion.currentDestFile = temp;
				Conversion.conversionClass.DestFile = temp;

				Error.Logging.WriteLineIfLoggingEnabled("Output file set to: " + Conversion.currentDestFile);
			}

			/// <summary>
			/// True only for a single character that int.Parse accepts, that is '0' to '9'.
			/// </summary>
			private static bool IsInt(char chToChk)
			{
				try
				{
					int.Parse(Convert.ToString(chToChk));
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		
			public static void SetTitleReversed()
			{
				if (Reg.ReverseTitle)
				{
					Conversion.conversionClass.TitleReversed = 1;
					Error.Logging.WriteLineIfLoggingEnabled("Reverse Title set to true");
				}
				else
				{
					Conversion.conversionClass.TitleReversed = 0;
					Error.Logging.WriteLineIfLoggingEnabled("Reverse Title set to false");
				}
			}

			public static void SetProfile()
			{
				Conversion.conversionClass.Profile = Reg.PRXFile;
				Error.Logging.WriteLineIfLoggingEnabled("Profile set to : " + Reg.PRXFile);
			}

			/// <summary>
			/// A null setting leaves the converter's own decoder choice untouched; SetAudioDecoder
			/// works the same way.
			/// </summary>
			public static void SetVideoDecoder()
			{
				if (Reg.VideoDecoder != null)
				{
					Conversion.conversionClass.PreferredVideoDecoder = Reg.VideoDecoder;
					Error.Logging.WriteLineIfLoggingEnabled("Video Decoder Set To: " + Reg.VideoDecoder);
				}
			}

			public static void SetAudioDecoder()
			{
				if (Reg.AudioDecoder != null)
				{
					Conversion.conversionClass.PreferredAudioDecoder = Reg.AudioDecoder;
					Error.Logging.WriteLineIfLoggingEnabled("Audio Decoder Set To: " + Reg.AudioDecoder);
				}
					
			}
		}

		/// <summary>
		/// Public access to the queue. Add ignores a path that is already queued, compared by exact
		/// case-sensitive string equality, and Remove of an absent path does nothing.
		/// </summary>
		public class FilesToConvert
		{
			public static int Count
			{
				get {return filesToConvert.Count;}
			}
			
			public static void Add(string file)
			{
				if (!filesToConvert.Contains(file))
				{
					filesToConvert.Add(file);
				}
			}

			public static void Remove(string file)
			{
				if (filesToConvert.Contains(file))
				{
					filesToConvert.Remove(file);
				}
			}
			
			public static bool Contains(string file)
			{
				if (filesToConvert.Contains(file))
				{
					return true;
				}
				return false;
			}
		}
	}
}
