/*
 * Wraps the LZMA encoder and decoder for in-memory data. A caller can fill a buffer through the
 * writer returned by BeginWriting and then call Compress(), or pass a stream or byte array to the
 * static overloads. Compressed output is laid out in this order: an optional caller prefix, the
 * encoder properties, the uncompressed length as an 8-byte BitConverter value, then the coded
 * data. Decompress reads the 5 property bytes and the length back in that same order, so any
 * prefix must be skipped first with the offset argument.
 */
using System;
using System.IO;
using SevenZip.Compression.LZMA;
using SevenZip;
using UnityEngine;

public class LZMA
{
    /// <summary>
    /// Filled through mWriter and null until BeginWriting runs, so BeginWriting must be called
    /// before Compress().
    /// </summary>
    private MemoryStream mIn = null;
    private BinaryWriter mWriter = null;

    public LZMA()
    {
    }

    public BinaryWriter BeginWriting()
    {
        // Each call starts a fresh buffer and writer and drops any earlier data.
        mIn = new MemoryStream();
        mWriter = new BinaryWriter(mIn);
        return mWriter;
    }

    public byte[] Compress()
    {
        try
        {
            // Rewinds the buffer because the static overload encodes only from the current
            // position to the end.
            mIn.Seek(0, SeekOrigin.Begin);
            MemoryStream mOut = Compress(mIn);
            // Moves back to the end so that later writes through mWriter append after the data
            // already compressed.
            mIn.Seek(0, SeekOrigin.End);
            BinaryReader reader = new BinaryReader(mOut);
            // Reads the whole result, which Compress(Stream) left at position 0.
            byte[] bytes = reader.ReadBytes((int)mOut.Length);
            reader.Close();
            return bytes;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
        }
        return null;
    }

    /// <summary>
    /// Compress stream with LZMA algorithm
    /// </summary>
    public static MemoryStream Compress(Stream input,
        byte[] prefix = null)
    {
        MemoryStream output;
        try
        {
            output = new MemoryStream();

            // Only the bytes from the current position onward are encoded; for example, a 100-byte
            // stream at position 20 gives a fileSize of 80.
            Int64 fileSize = input.Length - input.Position;
            Encoder enc = new Encoder();
            if (prefix != null)
                output.Write(prefix, 0, prefix.Length);
            enc.WriteCoderProperties(output);
            // Stored as 8 bytes in the machine's byte order, which Decompress reads back with
            // BitConverter.ToInt64.
            output.Write(BitConverter.GetBytes(fileSize), 0, 8);
            enc.Code(input, output, fileSize, -1, null);
            output.Flush();
            // Rewinds the output so callers read the result from the start.
            output.Position = 0;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            // A failure returns null rather than a partly written stream.
            output = null;
        }
        return output;
    }

    /// <summary>
    /// Compress byte array with LZMA algorithm
    /// </summary>
    public static byte[] Compress(byte[] data,
        byte[] prefix = null)
    {
        MemoryStream input = new MemoryStream();
        input.Write(data, 0, data.Length);
        input.Position = 0;
        MemoryStream output = Compress(input, prefix);
        input.Close();
        if (output != null)
        {
            // ToArray copies the whole buffer, whatever the current position is.
            data = output.ToArray();
            output.Close();
            return data;
        }
        return null;
    }

    /// <summary>
    /// Decompress stream with LZMA algorithm
    /// </summary>
    public static MemoryStream Decompress(Stream input)
    {
        MemoryStream output;
        try
        {
            // Read the decoder properties
            byte[] properties = new byte[5];
            // An input shorter than the 5-byte properties header returns null without logging.
            if (input.Read(properties, 0, 5) != 5)
            {
                return null;
            }
            output = new MemoryStream();
            Decoder dec = new Decoder();
            dec.SetDecoderProperties(properties);
            // Read in the decompress file size
            byte[] bytes_fileLen = new byte[8];
            input.Read(bytes_fileLen, 0, 8);
            Int64 fileLen = BitConverter.ToInt64(bytes_fileLen, 0);
            // Everything after the 13-byte header is passed to the decoder as compressed input,
            // and fileLen bytes are expected as output.
            dec.Code(input, output, input.Length - input.Position, fileLen, null);
            output.Flush();
            output.Position = 0;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            output = null;
        }
        return output;
    }

    /// <summary>
    /// Decompress byte array with LZMA algorithm
    /// </summary>
    public static byte[] Decompress(byte[] data, int offset = 0)
    {
        MemoryStream input = new MemoryStream(data);
        // The offset skips a prefix written by Compress; for example, use offset 4 for a 4-byte
        // prefix.
        if (offset > 0)
        {
            input.Position = offset;
        }
        MemoryStream output = Decompress(input);
        // A null from the stream overload, caused by a short header or an exception, is passed on
        // as null.
        data = output == null ? null : output.ToArray();
        input.Close();
        return data;
    }
}
