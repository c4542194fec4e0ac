// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder (not available here): it hands the stream on to
// SharpCompress's LZMA decoder.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress { void SetProgress(long inSize, long outSize); }
}

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        byte[] m_properties;

        /// <summary>The 5 property bytes of an LZMA stream (lc/lp/pb, then the dictionary size).</summary>
        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5) throw new ArgumentException("LZMA properties need 5 bytes");
            m_properties = properties;
        }

        /// <summary>Unpacks outSize bytes (all of it when -1) from inStream's current position into outStream. As in
        /// the LZMA SDK, inSize is not used, and inStream is left open.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            var lzma = new LzmaStream(m_properties, inStream, -1, outSize);
            var buffer = new byte[81920];
            long written = 0;
            int n;
            while ((outSize < 0 || written < outSize) && (n = lzma.Read(buffer, 0, (int)(outSize < 0 ? buffer.Length : Math.Min(buffer.Length, outSize - written)))) > 0)
            {
                outStream.Write(buffer, 0, n);
                written += n;
            }
            if (outSize >= 0 && written < outSize) throw new EndOfStreamException("LZMA data ends early");
            progress?.SetProgress(-1, written);
        }
    }
}
