// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Encoder: hands the coding on to SharpCompress's LzmaStream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Encoder
	{
		// Raw LZMA with no end marker: LZMA.cs writes the data length in its own header.
		LzmaEncoderProperties properties = new LzmaEncoderProperties(false);

		/// <summary>
		/// Writes the 5 property bytes (lc/lp/pb byte and dictionary size) the decoder needs.
		/// </summary>
		public void WriteCoderProperties(Stream outStream)
		{
			byte[] props;
			using (LzmaStream lzma = new LzmaStream(properties, false, new MemoryStream()))
			{
				props = lzma.Properties;
			}
			outStream.Write(props, 0, props.Length);
		}

		/// <summary>
		/// Codes inSize bytes of inStream (all that is left when inSize is -1) into outStream, without
		/// the property bytes. outSize is not used by the encoder.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			// The coded bytes are gathered apart, so closing the coder stream leaves outStream open.
			MemoryStream coded = new MemoryStream();
			long read = 0;
			using (LzmaStream lzma = new LzmaStream(properties, false, coded))
			{
				byte[] buffer = new byte[1 << 16];
				while (inSize < 0 || read < inSize)
				{
					int want = buffer.Length;
					if (inSize >= 0 && inSize - read < want)
					{
						want = (int)(inSize - read);
					}
					int n = inStream.Read(buffer, 0, want);
					if (n <= 0)
					{
						break;
					}
					lzma.Write(buffer, 0, n);
					read += n;
				}
			}
			byte[] bytes = coded.ToArray();
			outStream.Write(bytes, 0, bytes.Length);
			if (progress != null)
			{
				progress.SetProgress(read, bytes.Length);
			}
		}
	}
}
