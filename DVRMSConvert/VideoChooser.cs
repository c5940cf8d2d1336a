using System;
using DVR2WMVFE;

namespace DVRConvert2002
{
	/// <summary>
	/// Chooses the video decoder that the converter is to prefer.
	/// </summary>
	public class VideoChooser : DecoderChooser
	{
		public VideoChooser()
		{
			this.Text = "Choose Prefered Video Decoder";
		}

		protected override object[] Decoders
		{
			get {return Conversion.Decoder.VideoDecoders;}
		}

		protected override string Decoder
		{
			get {return Reg.VideoDecoder;}
			set {Reg.VideoDecoder = value;}
		}
	}
}
