/*
 * Compresses and decompresses byte arrays in gzip format, entirely in memory. Compress closes the
 * GZipStream before reading the buffer so the final compressed block and the gzip footer are
 * written. Decompress copies the inflated output into a second MemoryStream in chunks.
 */
using System.Linq;
using System.IO;
using System.IO.Compression;

namespace Com.FenvoTo
{
    public class GZipHelper
    {
        public static byte[] Compress(byte[] data)
        {
            //实例MemoryStream
            MemoryStream mStream = new MemoryStream();
            //实例GZipStream
            GZipStream gZStream = new GZipStream(mStream, CompressionMode.Compress);
            //写压缩数据到内存流
            gZStream.Write(data, 0, data.Length);
            //关闭流
            gZStream.Close();

            // MemoryStream.ToArray still works even though closing the GZipStream also closed
            // mStream.
            return mStream.ToArray();
        }

        public static byte[] Decompress(byte[] data)
        {
            MemoryStream mStream = new MemoryStream(data);//实例MemoryStream
            GZipStream gZStream = new GZipStream(mStream, System.IO.Compression.CompressionMode.Decompress);
            MemoryStream mStreamout = new MemoryStream();

            const int BUFFER_SIZE = 40960;
            byte[] bytes = new byte[BUFFER_SIZE];

            int length;
            // Read returns 0 only at the end of the compressed data, so output is copied in chunks
            // of up to 40960 bytes until then.
            while ((length = gZStream.Read(bytes, 0, bytes.Length)) > 0)
            {
                mStreamout.Write(bytes, 0, length);
            }

            gZStream.Close();

            return mStreamout.ToArray();
        }
    }
}
