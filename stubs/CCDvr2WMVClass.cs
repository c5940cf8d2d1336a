// Stand-in for the native converter component dvr2wmv.CCDvr2WMVClass, which can't be had here.
// It reads a recording with Debian's ffprobe and encodes it to WMV with Debian's ffmpeg, both run
// as processes, with the members the programs call and no more.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace dvr2wmv
{
	public class CCDvr2WMVClass
	{
		private const int FileNotFound = unchecked((int)0x80070002);
		private const int InvalidData = unchecked((int)0x8007000D);
		private const int EncodeFailed = unchecked((int)0x80004005);

		public string DestFile;
		public int TwoPass = 0;
		public int CompatibilityMode = 0;
		public int TitleReversed = 0;
		public string PreferredVideoDecoder;
		public string PreferredAudioDecoder;

		private string sourceFile;
		private string title = "";
		private string subTitle = "";
		private string description = "";
		private long duration = 0;
		private long currentPosition = 0;
		private int videoBitrate, audioBitrate, width, height;
		private string passLog;
		private Process encoder;
		private bool finished = false, failed = false, stopped = false, endRead = false, firstPassEnded = false;

		public string Title
		{
			get {return title;}
		}

		public string SubTitle
		{
			get {return subTitle;}
		}

		public string SubTitleDescription
		{
			get {return description;}
		}

		/// <summary>
		/// Length of the recording in 100-nanosecond units.
		/// </summary>
		public long Duration
		{
			get {return duration;}
		}

		/// <summary>
		/// Position of the running pass in 100-nanosecond units. Once a pass has ended it reads
		/// the whole duration, and IsFinished turns 1 only after that has been read, so a caller
		/// that polls both sees the end of each pass's progress.
		/// </summary>
		public long CurrentPosition
		{
			get
			{
				endRead = finished;
				return currentPosition;
			}
		}

		/// <summary>
		/// 1 once the end of a pass has been read. The first of two passes reads 1 only once: that
		/// read starts the second pass from position 0, and it reads 0 again until that ends.
		/// </summary>
		public int IsFinished
		{
			get
			{
				if (failed)
					throw Error(EncodeFailed);
				if (!finished || !endRead)
					return 0;
				lock (this)
				{
					if (firstPassEnded)
					{
						finished = endRead = firstPassEnded = false;
						currentPosition = 0;
						Monitor.Pulse(this);
					}
				}
				return 1;
			}
		}

		/// <summary>
		/// Reads the recording's title, subtitle, description and duration with ffprobe.
		/// </summary>
		public string SourceFile
		{
			set
			{
				sourceFile = RealPath(value);
				if (!File.Exists(sourceFile))
					throw Error(FileNotFound);
				title = subTitle = description = "";
				duration = 0;
				Process ffprobe = Run("ffprobe", "-v quiet -show_entries format=duration:format_tags -of default=noprint_wrappers=1 " + Quote(sourceFile));
				string line;
				while ((line = ffprobe.StandardOutput.ReadLine()) != null)
				{
					string val = line.Substring(line.IndexOf("=") + 1);
					if (line.StartsWith("duration=") && val != "N/A")
						duration = (long)(double.Parse(val, CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond);
					else if (line.StartsWith("TAG:title="))
						title = val;
					else if (line.StartsWith("TAG:WM/SubTitle="))
						subTitle = val;
					else if (line.StartsWith("TAG:WM/SubTitleDescription="))
						description = val;
				}
				ffprobe.WaitForExit();
				if (ffprobe.ExitCode != 0 || duration <= 0)
					throw Error(InvalidData);
			}
		}

		/// <summary>
		/// Reads the .prx profile: the video bitrate and frame size, the audio bitrate, and whether
		/// it is VBR, where two passes are refused.
		/// </summary>
		public string Profile
		{
			set
			{
				string file = RealPath(value);
				if (!File.Exists(file))
					file = RealPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(value.Replace('\\', '/'))));
				if (!File.Exists(file))
					throw Error(FileNotFound);
				XmlDocument prx = new XmlDocument();
				prx.Load(file);
				foreach (XmlElement stream in prx.GetElementsByTagName("streamconfig"))
				{
					if (stream.GetAttribute("vbrenabled") == "1")
						TwoPass = 0;
					XmlElement frame = (XmlElement)stream.GetElementsByTagName("bitmapinfoheader")[0];
					if (frame == null)
					{
						audioBitrate = int.Parse(stream.GetAttribute("bitrate"));
					}
					else
					{
						videoBitrate = int.Parse(stream.GetAttribute("bitrate"));
						width = int.Parse(frame.GetAttribute("biwidth"));
						height = int.Parse(frame.GetAttribute("biheight"));
					}
				}
			}
		}

		public void Initialize()
		{
			// Each converter keeps its own two-pass log.
			passLog = Path.Combine(Path.GetTempPath(), "dvr2wmv-" + Guid.NewGuid().ToString("N"));
		}

		public void Dispose()
		{
			StopConversion();
		}

		/// <summary>
		/// Starts the encode in the background; CurrentPosition and IsFinished follow it.
		/// </summary>
		public void StartConversion()
		{
			finished = failed = stopped = endRead = firstPassEnded = false;
			currentPosition = 0;
			Thread encode = new Thread(new ThreadStart(Encode));
			encode.IsBackground = true;
			encode.Start();
		}

		public void StopConversion()
		{
			lock (this)
			{
				stopped = true;
				if (encoder != null && !encoder.HasExited)
					encoder.Kill();
				Monitor.Pulse(this);
			}
		}

		public void EnumerateDecoders(ref object video, ref object audio)
		{
			ArrayList videoDecoders = new ArrayList();
			ArrayList audioDecoders = new ArrayList();
			Process ffmpeg = Run("ffmpeg", "-hide_banner -decoders");
			bool listing = false;
			string line;
			while ((line = ffmpeg.StandardOutput.ReadLine()) != null)
			{
				// After the "------" line each row reads: flags (V video, A audio), name, text.
				string[] columns = line.Trim().Split(new char[] {' '}, 3, StringSplitOptions.RemoveEmptyEntries);
				if (listing && columns[0].StartsWith("V"))
					videoDecoders.Add(columns[1]);
				else if (listing && columns[0].StartsWith("A"))
					audioDecoders.Add(columns[1]);
				listing = listing || line.Trim() == "------";
			}
			ffmpeg.WaitForExit();
			video = videoDecoders.ToArray();
			audio = audioDecoders.ToArray();
		}

		public string GetErrorString(int code)
		{
			if (code == FileNotFound)
				return "The system cannot find the file specified.";
			if (code == InvalidData)
				return "The source is not a recording that can be read.";
			if (code == EncodeFailed)
				return "The encoder could not convert the recording.";
			return "Unknown error.";
		}

		private void Encode()
		{
			int passes = (TwoPass == 1) ? 2 : 1;
			for (int pass = 1; pass <= passes && !failed; pass++)
			{
				lock (this)
				{
					if (stopped)
						break;
					currentPosition = 0;
					encoder = Run("ffmpeg", Arguments(pass, passes));
				}
				string line;
				while ((line = encoder.StandardOutput.ReadLine()) != null)
				{
					long time;
					if (line.StartsWith("out_time_us=") && long.TryParse(line.Substring(12), out time))
						currentPosition = Math.Min(time * 10, duration);
				}
				encoder.WaitForExit();
				failed = encoder.ExitCode != 0 && !stopped;
				// The second pass waits until IsFinished has reported the end of the first.
				lock (this)
				{
					if (pass < passes && !failed && !stopped)
					{
						currentPosition = duration;
						finished = firstPassEnded = true;
						while (firstPassEnded && !stopped)
							Monitor.Wait(this);
					}
				}
			}
			File.Delete(passLog + "-0.log");
			if (!stopped && !failed)
				currentPosition = duration;
			finished = true;
		}

		private string Arguments(int pass, int passes)
		{
			string arguments = "-v error -y -nostdin -nostats -progress pipe:1";
			if (PreferredVideoDecoder != null && PreferredVideoDecoder != "")
				arguments += " -c:v " + Quote(PreferredVideoDecoder);
			if (PreferredAudioDecoder != null && PreferredAudioDecoder != "")
				arguments += " -c:a " + Quote(PreferredAudioDecoder);
			arguments += " -i " + Quote(sourceFile) + " -c:v wmv2 -b:v " + videoBitrate + " -s " + width + "x" + height;
			if (CompatibilityMode == 1)
				arguments += " -r 30000/1001";
			if (passes == 2)
				arguments += " -pass " + pass + " -passlogfile " + Quote(passLog);
			// The first of two passes only writes the log.
			if (pass < passes)
				return arguments + " -an -f asf /dev/null";
			string outTitle = (TitleReversed == 1) ? subTitle : title;
			string outSubTitle = (TitleReversed == 1) ? title : subTitle;
			return arguments + " -c:a wmav2 -b:a " + audioBitrate + " -metadata title=" + Quote(outTitle)
				+ " -metadata WM/SubTitle=" + Quote(outSubTitle) + " -metadata WM/SubTitleDescription=" + Quote(description)
				+ " -f asf " + Quote(RealPath(DestFile));
		}

		private static COMException Error(int code)
		{
			return new COMException("Exception from HRESULT: 0x" + code.ToString("X8") + ".", code);
		}

		/// <summary>
		/// Paths come as the Windows component got them, with backslashes and in any case. This
		/// finds each part as it is named on disk; a part not there yet, such as an output file,
		/// stays as given.
		/// </summary>
		internal static string RealPath(string path)
		{
			string real = "";
			foreach (string part in Path.GetFullPath(path.Replace('\\', '/')).Split('/'))
			{
				if (part == "")
					continue;
				string name = part;
				if (Directory.Exists(real + "/"))
				{
					foreach (string entry in Directory.GetFileSystemEntries(real + "/"))
					{
						string entryName = Path.GetFileName(entry);
						if (entryName == part)
						{
							name = entryName;
							break;
						}
						if (String.Compare(entryName, part, true) == 0)
							name = entryName;
					}
				}
				real += "/" + name;
			}
			return real;
		}

		internal static string Quote(string text)
		{
			return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		internal static Process Run(string program, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			return Process.Start(info);
		}
	}
}
