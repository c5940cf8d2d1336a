// Stand-in for the native caption extractor cc2smiLib.ToSamiClass, which can't be had here.
// Debian's ffmpeg reads the closed captions from the recording's video (its lavfi movie source
// with +subcc) as SubRip text, and this writes them out as a SAMI document.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using dvr2wmv;

namespace cc2smiLib
{
	public class ToSamiClass
	{
		public string SourceFile;
		public string DestinationFile;

		/// <summary>
		/// Writes one SYNC a caption, with its start in milliseconds; returns once the file is written.
		/// </summary>
		public void StartConversion()
		{
			// The file name is escaped once as a filter option and once more in the filter graph.
			string movie = Regex.Replace(CCDvr2WMVClass.RealPath(SourceFile), @"[\\':]", @"\$0");
			movie = Regex.Replace(movie, @"[\\'\[\],;]", @"\$0");
			Process ffmpeg = CCDvr2WMVClass.Run("ffmpeg", "-v quiet -nostdin -f lavfi -i " + CCDvr2WMVClass.Quote("movie=" + movie + "[out0+subcc]") + " -map 0:1 -f srt -");
			StreamWriter sami = new StreamWriter(CCDvr2WMVClass.RealPath(DestinationFile));
			sami.WriteLine("<SAMI>");
			sami.WriteLine("<HEAD>");
			sami.WriteLine("<STYLE TYPE=\"text/css\">");
			sami.WriteLine("<!--");
			sami.WriteLine("P { font-family: Arial; font-size: 14pt; text-align: center; }");
			sami.WriteLine(".ENUSCC { Name: English; lang: en-US; }");
			sami.WriteLine("-->");
			sami.WriteLine("</STYLE>");
			sami.WriteLine("</HEAD>");
			sami.WriteLine("<BODY>");
			string line;
			while ((line = ffmpeg.StandardOutput.ReadLine()) != null)
			{
				// A SubRip caption: its number, "start --> end", then its lines up to a blank one.
				if (line.IndexOf(" --> ") < 0)
					continue;
				TimeSpan start = TimeSpan.ParseExact(line.Substring(0, 12), @"hh\:mm\:ss\,fff", CultureInfo.InvariantCulture);
				string text = "";
				while ((line = ffmpeg.StandardOutput.ReadLine()) != null && line != "")
					text += (text == "" ? "" : "<br>") + line;
				sami.WriteLine("<SYNC Start=" + (long)start.TotalMilliseconds + "><P Class=ENUSCC>" + text + "</P></SYNC>");
			}
			ffmpeg.WaitForExit();
			sami.WriteLine("</BODY>");
			sami.WriteLine("</SAMI>");
			sami.Close();
		}
	}
}
