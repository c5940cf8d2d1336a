using System;
using DVR2WMVFE;

namespace DVRConvert2002
{
	/// <summary>
	/// Chooses the audio decoder that the converter is to prefer.
	/// </summary>
	public class AudioChooser : DecoderChooser
	{
		public AudioChooser()
		{
			this.Text = "Choose Prefered Audio Decoder";
		}

		protected override object[] Decoders
		{
			get {return Conversion.Decoder.AudioDecoders;}
		}

		protected override string Decoder
		{
			get {return Reg.AudioDecoder;}
			set {Reg.AudioDecoder = value;}
		}
	}
}
