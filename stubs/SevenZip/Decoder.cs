// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder: hands the decoding on to SharpCompress's LZMA decoder.
using System.IO;

namespace SevenZip.Compression.LZMA
{
	public class Decoder
	{
		SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

		/// <summary>
		/// Takes the 5 property bytes written by Encoder.WriteCoderProperties.
		/// </summary>
		public void SetDecoderProperties(byte[] properties)
		{
			decoder.SetDecoderProperties(properties);
		}

		/// <summary>
		/// Decodes outSize bytes from inStream (inSize coded bytes at most) into outStream.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			// Nothing to decode: the coded bytes of empty data are only the range coder's flush.
			if (outSize == 0)
			{
				return;
			}
			decoder.Code(inStream, outStream, inSize, outSize, progress == null ? null : new Progress(progress));
		}

		class Progress : SharpCompress.Compressors.LZMA.ICodeProgress
		{
			ICodeProgress target;

			public Progress(ICodeProgress target)
			{
				this.target = target;
			}

			public void SetProgress(long inSize, long outSize)
			{
				target.SetProgress(inSize, outSize);
			}
		}
	}
}
