/*
 * Small static helpers for file names, program paths and elapsed-time text used by the conversion
 * code.
 */
using System;
using System.IO;

namespace DVR2WMVFE
{
	/// <summary>
	/// Summary description for Operations.
	/// </summary>
	public class Operations
	{
		/// <summary>
		/// Takes a value in 100-ns ticks and drops partial seconds. Minutes are zero-padded only
		/// when hours are shown; for example, 3725 s gives hr 1, min 2, sec 5, so the result is "1
		/// : 02 : 05".
		/// </summary>
		public static string ConvertToTime(long referenceTime)
		{
			referenceTime = referenceTime / TimeSpan.TicksPerSecond;
			int hr = (int)(referenceTime/60/60);
			int min = (int)((referenceTime/60) - (hr * 60));
			// IEEERemainder rounds to the nearest quotient and can go negative: 95 s gives 95 -
			// 120 = -25, which is corrected to 35, giving "1 : 35".
			int sec = (int)(Math.IEEERemainder(referenceTime, 60));
			if (sec < 0)
			{
				sec = 60 + sec;
			}
			string temp = "";
			if (sec < 10 && min < 10)
			{
				if (hr > 0)
					temp = hr.ToString() + " : " + "0" + min.ToString() + " : " + "0" + sec.ToString();
				else
					temp = min.ToString() + " : " + "0" + sec.ToString();
			}
			else if (sec > 9 && min < 10)
			{
				if (hr > 0)
					temp = hr.ToString() + " : " + "0" + min.ToString() + " : " + sec.ToString();
				else
					temp = min.ToString() + " : " + sec.ToString();
			}
			else if (sec < 10 && min > 9)
			{
				if (hr > 0)
					temp = hr.ToString() + " : " + min.ToString() + " : " + "0" + sec.ToString();
				else
					temp = min.ToString() + " : " + "0" + sec.ToString();
			}
			else if (sec > 9 && min > 9)
			{
				if (hr > 0)
					temp = hr.ToString() + " : " + min.ToString() + " : " + sec.ToString();
				else
					temp = min.ToString() + " : " + sec.ToString();
			}
			return temp;
		}

		/// <summary>
		/// Cuts everything after the last dot and appends the new extension, so show.dvr-ms with
		/// wmv gives show.wmv. With no dot, only the extension is returned.
		/// </summary>
		public static string GetNewName(string fileName, string newExtention)
		{
			int index = fileName.LastIndexOf(".") + 1;
			fileName = fileName.Remove(index, (fileName.Length - index));
			fileName = fileName.Insert(fileName.Length, newExtention);
			return fileName;
		}

		/// <summary>
		/// Returns the text after the last backslash, or the whole string if there is none.
		/// </summary>
		public static string GetFileName(string fileName)
		{
			fileName = fileName.Remove(0, fileName.LastIndexOf("\\") + 1);
			return fileName;
		}

		public static string GetProgramPath(string pathToEXE)
		{
			// Keeps the text before the last directory separator; the path must have one.
			int index = pathToEXE.LastIndexOf(Path.DirectorySeparatorChar);
			pathToEXE = pathToEXE.Remove(index, (pathToEXE.Length - index));
			return pathToEXE + "\\";
		}

		public static void DeleteFile(string file)
		{
			File.Delete(file);
		}
	}
}
