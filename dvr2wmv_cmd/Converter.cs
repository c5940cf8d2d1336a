/*
 * Converts recorded .dvr-ms files to WMV through the CCDvr2WMVClass component and can also write a
 * SAMI caption file with ToSamiClass. Main reads switches through ArgParse, then CheckSource
 * decides whether the first argument is a folder or a single file. For a folder, ConvertFolder
 * filters the files by title, edit marker and age and calls DoConversion on each one that passes.
 * For a file, DoConversion runs once. DoConversion polls the converter every half second and draws
 * a progress bar for each pass until the converter reports it is finished. Settings travel only as
 * method parameters; the class keeps no fields.
 */
using System;
using dvr2wmv;
using cc2smiLib;
using System.Threading;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime;

namespace dvr2wmv_cmd
{
	class Converter
	{
		[STAThread]
		static void Main(string[] args)
		{

			string profile = "vbrNTSC.prx";
			bool delete = false;
			bool isPath;
			bool reverseTitle = false;
			bool forceTwoPass = false;
			bool forceNTSC = false;
			bool onlyEdited = false;
			bool writeCC = false;
			// Int32.MaxValue marks "no age filter", and ConvertFolder tests for exactly this
			// value.
			int numberDays = Int32.MaxValue;
			string titleSearch = null;
			ArgParse options = new ArgParse(args);

			// Source and destination are read by position from args[0] and args[1], so they must
			// come before any switch. A switch given without a value is stored as "true", so each
			// flag is tested only for being present.
			if(options[@"?"] != null || args.Length < 2)
			{
				PrintUsage();
				return;
			}
			if(options["profile"] != null)
			{
				profile = options["profile"];
			}
			if(options["priority"] !=null)
			{
				SetPriority(options["priority"]);
			}
			if(options["delete"] != null)
			{
				delete = true;
			}
			if(options["modified"] != null)
			{
				// A missing or non-numeric value makes Int32.Parse throw, which ends the program
				// before any conversion starts.
				numberDays = Int32.Parse(options["modified"]);
			}
			if(options["reversetitle"] != null)
			{
				reverseTitle = true;
			}
			if(options["title"] != null)
			{
				titleSearch = options["title"];
			}
			// The mixed case still matches /onlyedited because StringDictionary keys are
			// case-insensitive.
			if(options["OnlyEdited"] != null)
			{
				onlyEdited = true;
			}
			if(options["twopass"] != null)
			{
				forceTwoPass = true;
			}
			if(options["forcentsc"] != null)
			{
				forceNTSC = true;
			}
			if(options["closedcaptions"] != null)
			{
				writeCC = true;
			}
			try
			{
				// True means a directory, false means a file, and neither makes CheckSource throw
				// FileNotFoundException.
				isPath = CheckSource(args[0]);
			}
			catch(FileNotFoundException)
			{
				Console.WriteLine("Source file or directory does not exist!\n");
				return;
			}
			if(isPath)
			{
				ConvertFolder(args[0],args[1],profile,numberDays,delete,reverseTitle,onlyEdited,titleSearch,forceTwoPass,forceNTSC,writeCC);
			}
			else
			{
				DoConversion(args[0],args[1],profile,delete,reverseTitle,forceTwoPass,forceNTSC,writeCC);
			}

		}


		static void PrintUsage()
		{
			
			Console.WriteLine("Usage:");
			Console.WriteLine("   dvr2wmv_cmd <source> <destination> options");
			Console.WriteLine("   Required Parameters:");
			Console.WriteLine("\t<source>\tThe source file or directory to convert.");
			Console.WriteLine("\t<destination>\tThe output file or directory.  If it does not exist, \n\t\t\tit will be created.");
			Console.WriteLine("   Options:");
			Console.WriteLine("\t/profile <profile file name>");
			Console.WriteLine("\t   Path to an encoding profile to use.  If not specified, the \n\t   HighVBR profile is used.");
			Console.WriteLine("\t/priority <priority number>");
			Console.WriteLine("\t   1 = High");
			Console.WriteLine("\t   2 = Above Normal");
			Console.WriteLine("\t   3 = Normal");
			Console.WriteLine("\t   4 = Below Normal");
			Console.WriteLine("\t   5 = Low");
			Console.WriteLine("\t/delete");
			Console.WriteLine("\t   Deletes the source file after conversion");
			Console.WriteLine("\t/modified <number of days>");
			Console.WriteLine("\t   Used in conjunction with a source directory.  If used, only files\n\t   modified within the number of days specified will be converted.\n\t   Enter 0 for number of days if you want only files modified today.");
			Console.WriteLine("\t/reversetitle");
			Console.WriteLine("\t   Reverses title and subtitle.");
			Console.WriteLine("\t/title <name>");
			Console.WriteLine("\t   Only converts file with name in the title.");
			Console.WriteLine("\t/onlyedited");
			Console.WriteLine("\t   Only converts files edited with DVREdit");
			Console.WriteLine("\t/twopass");
			Console.WriteLine("\t   Force two-pass encoding. *ONLY* use with CBR profiles");
			Console.WriteLine("\t/forceNTSC");
			Console.WriteLine("\t   Force Compatibly Mode NTSC encoding.  Use this paramter if you are\n\t   converting files over terminal services. Only works with NTSC input.");
			Console.WriteLine("\t/closedcaptions");
			Console.WriteLine("\t   Writes closed caption information to file.");
		}

		static void DoConversion(string source, string dest, string profile, bool deleteFinished, bool reverseTitle, bool forceTwoPass, bool forceNTSC, bool writeCC)
		{

			Console.WriteLine("Now Converting " + source);
			
			CCDvr2WMVClass converter = new CCDvr2WMVClass();

			if(writeCC)
			{
				// The caption file is written before the video conversion starts. Its name swaps
				// every ".wmv" in the destination for ".smi", so a destination without ".wmv"
				// gives the same path as the video.
				ToSamiClass ToSAMI = new ToSamiClass();
				ToSAMI.SourceFile = source;
				ToSAMI.DestinationFile = dest.Replace(".wmv",".smi");
				ToSAMI.StartConversion();
			}

			try
			{
		
				converter.Initialize();
				converter.SourceFile = source;
				converter.DestFile = dest;

				if(forceNTSC)
				{
					converter.CompatibilityMode = 1;
				}
				if(forceTwoPass)
				{
					converter.TwoPass = 1;
				}

				converter.Profile = profile;
				if(reverseTitle)
					converter.TitleReversed = 1;

				// TwoPass is read back after being set, and any value other than 1 is reported as
				// a refused two-pass request.
				if(converter.TwoPass != 1)
				{
					if(forceTwoPass == true)
						Console.WriteLine("Your request to force 2-pass encoding has been unsuccessful. Conversion will use single pass only.");
				}
			
				// start conversion
				converter.StartConversion();

				//display progress
				long currentPos = 0, endPos = 0;
			
				// first pass 
				if(converter.TwoPass == 1)
					Console.WriteLine("First Pass");
				while(converter.IsFinished != 1)                 
				{
					// The position is scaled to a 60-step bar. For example, position 30 of
					// duration 120 gives endPos 15, so steps 0 to 14 print dots and step 15 prints
					// "25%". currentPos keeps moving past endPos, so each step is drawn only once.
					endPos = (converter.CurrentPosition * 60) / converter.Duration;
					for(;currentPos <= endPos; currentPos++)
					{
						if(currentPos == 15 || currentPos == 30 || currentPos == 45 || currentPos == 60)
						{
							Console.Write((currentPos * 100 / 60).ToString() + "%"); //print percentage every 25%
						}
						else
						{
							Console.Write(".");
						}
					}
					Thread.Sleep(500);
					
				}
				//second pass
				if(converter.TwoPass == 1)
				{
					// The counters are reset so that the second pass draws its own bar from zero.
					currentPos = 0;
					endPos = 0;
					Console.WriteLine("\nSecond Pass");
					while(converter.IsFinished != 1)                 
					{
				
						endPos = (converter.CurrentPosition * 60) / converter.Duration;
						for(;currentPos <= endPos; currentPos++)
						{
							if(currentPos == 15 || currentPos == 30 || currentPos == 45 || currentPos == 60)
							{
								Console.Write((currentPos * 100 / 60).ToString() + "%"); //print percentage every 25%
							}
							else
							{
								Console.Write(".");
							}
						}
						Thread.Sleep(500);
					}

				}
				Console.WriteLine("");
				converter.StopConversion();
				if(deleteFinished)
					DeleteSourceFile(source);


			}
			catch(NullReferenceException)
			{
				// This handler must come before the general Exception handler, which would
				// otherwise catch this exception too.
				Console.WriteLine("An unexpected error occured while trying to convert the file.  If you specified a custom profile, make sure the path is correct. \nIf you constantly experience this error, please reinstall.");
			}
			catch(Exception e)
			{
				// The handler drops the first 26 characters of the message and any trailing
				// periods. It parses what remains as a hex number and prints it with the
				// converter's text for that code.
				if((e.Message.IndexOf("HRESULT")) > 0)
				{
				
					Console.WriteLine("Error " + e.Message.Remove(0,26).TrimEnd('.') + ": " + converter.GetErrorString(Int32.Parse(e.Message.Remove(0,26).TrimEnd('.'),System.Globalization.NumberStyles.HexNumber)));
				}
				else
				{
					Console.WriteLine("Error: " + e.Message);
				}
			}
		}
		static void SetPriority(string priority)
		{

			// 5 maps to Idle, and numbers outside 1 to 5 leave the priority unchanged. A
			// non-numeric value throws FormatException.
			switch(Int32.Parse(priority))
			{
				case 1:	
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
					break;
				case 2:
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal;
					break;
				case 3:
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;
					break;
				case 4:
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;
					break;
				case 5:
					Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Idle;
					break;
				default:
					break;
			}
	

		}

		static bool CheckSource(string path)
		{
			try
			{
				FileInfo file = new FileInfo(path);
				DirectoryInfo dir = new DirectoryInfo(path);
			
				// The directory test runs first, so a path that names a directory is always
				// treated as a folder.
				if(dir.Exists)
					return true;
				else if(file.Exists)
					return false;
				throw new FileNotFoundException();


			}
			catch(Exception e)
			{
				// The message is printed and the exception rethrown. Main catches only
				// FileNotFoundException, so any other error here leaves Main unhandled.
				Console.WriteLine(e.Message);
				throw e;
			}
		}
		static void ConvertFolder(string source, string dest, string profile, int numberDays, bool deleteFinished, bool reverseTitle, bool onlyEdited, string titleSearch, bool forceTwoPass, bool forceNTSC, bool writeCC)
		{
			DirectoryInfo sourceDir = new DirectoryInfo(source);
			DirectoryInfo destDir = new DirectoryInfo(dest);

			if(!destDir.Exists)
			{
				// DirectoryInfo.Create also creates any missing parent folders.
				destDir.Create();
			}
			ArrayList sourceFiles = GetFilesToConvert(sourceDir,titleSearch,onlyEdited);
			foreach(FileInfo file in sourceFiles)
			{
				//no date specified, will convert any file
				if(numberDays == Int32.MaxValue)
					DoConversion(file.FullName,CheckPath(dest) + file.Name.Replace(".dvr-ms",".wmv"),profile,deleteFinished,reverseTitle,forceTwoPass,forceNTSC, writeCC);

				//number of days specified, do not convert if file was written past specified date
				else if(DateTime.Today.Date - file.LastWriteTime.Date <= TimeSpan.FromDays(numberDays))
					DoConversion(file.FullName,CheckPath(dest) + file.Name.Replace(".dvr-ms",".wmv"),profile,deleteFinished,reverseTitle,forceTwoPass,forceNTSC, writeCC);
	
			}


		}
		static void DeleteSourceFile(string path)
		{
			FileInfo file = new FileInfo(path);
			file.Delete();

		}
		static string CheckPath(string path)
		{
			// The result always ends in a backslash, so a file name can be appended directly.
			if(path[path.Length-1] != '\\')
			{
				return path + '\\';
			}
			return path;
		}
		/// <summary>
		/// Only .dvr-ms files directly inside the folder are listed, not those in subfolders. A
		/// single converter instance is reused to read metadata: SourceFile is set for each file
		/// before Title or SubTitleDescription is read.
		/// </summary>
		static ArrayList GetFilesToConvert(DirectoryInfo dir, string titleSearch, bool onlyEdited)
		{

			ArrayList files = new ArrayList();
			CCDvr2WMVClass dvrDetails = new CCDvr2WMVClass();
			dvrDetails.Initialize();
			foreach(FileInfo file in dir.GetFiles("*.dvr-ms"))
			{
				if(!onlyEdited && titleSearch == null)
				{
					// With no title or edit filter, files are added without loading any metadata.
					files.Add(file);
				}
				else if(onlyEdited && titleSearch != null)
				{
					dvrDetails.SourceFile = file.FullName;
					// The title match and the marker test are case-insensitive and accept position 0.
					if(dvrDetails.Title.ToLower().IndexOf(titleSearch.ToLower()) >= 0 && dvrDetails.SubTitleDescription.ToLower().IndexOf("dvredit") >= 0)
					{
						files.Add(file);
					}
				}
				else if(onlyEdited && titleSearch == null)
				{
					dvrDetails.SourceFile = file.FullName;
					// A file counts as edited when its subtitle description contains "dvredit" in
					// any letter case.
					if(dvrDetails.SubTitleDescription.ToLower().IndexOf("dvredit") >= 0)
					{
						files.Add(file);
					}
				}
				else
				{
					dvrDetails.SourceFile = file.FullName;
					// This branch is reached only when a title search is given without
					// /onlyedited.
					if(dvrDetails.Title.ToLower().IndexOf(titleSearch.ToLower()) >= 0)
					{
						files.Add(file);
					}
				}
			}
			return files;
		}

	}
}
