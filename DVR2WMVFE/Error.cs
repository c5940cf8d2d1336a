using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DVR2WMVFE
{
	/// <summary>
	/// Summary description for Error.
	/// </summary>
	public class Error
	{
		/// <summary>
		/// Builds a new COM converter only to turn the HRESULT into a message.
		/// </summary>
		public static string GetErrorString(System.Runtime.InteropServices.COMException e)
		{
			return new dvr2wmv.CCDvr2WMVClass().GetErrorString(e.ErrorCode);
		}

		public class Logging
		{
			/// <summary>
			/// Both paths are fixed when the class first initialises, so a later change to
			/// ProgramLocation is not picked up. If the key is missing, the path becomes
			/// "\DVR2WMV_Log.txt"; Reg logs that through this class while it initialises, so the
			/// paths hold that value before Reg is read.
			/// </summary>
			private static string logFile = "\\DVR2WMV_Log.txt";
			private static string gdiLogFile = "\\DVR2WMV_GDI_Error_Log.txt";

			static Logging()
			{
				logFile = Reg.ProgramLocation + "\\DVR2WMV_Log.txt";
				gdiLogFile = Reg.ProgramLocation + "\\DVR2WMV_GDI_Error_Log.txt";
			}

			// One writer at a time: the conversion and the caption threads log at once.
			[MethodImpl(MethodImplOptions.Synchronized)]
			public static void WriteLine(string text)
			{
				// Opens and closes the file on every call, so each line is flushed straight away.
				StreamWriter sw = File.AppendText(logFile);
				sw.WriteLine(text);
				sw.Close();
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			public static void WriteTime()
			{
				StreamWriter sw = File.AppendText(logFile);
				sw.WriteLine(DateTime.Now);
				sw.Close();
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			public static void WriteLineIfLoggingEnabled(string text)
			{
				if (Reg.LogEnabled)
				{
					StreamWriter sw = File.AppendText(logFile);
					sw.WriteLine(text);
					sw.Close();
				}
			}

			public static void WriteLineIfGDILoggingEnabled(string text)
			{
				if (Reg.GDILogEnabled)
				{
					StreamWriter sw = File.AppendText(gdiLogFile);
					sw.WriteLine(text);
					sw.Close();
				}
			}
		}
	}
}
