// Stands in for the YZL.Compress library (GZipFile.DeCompress, ProgressDelegate) over System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;
using YZL.Compress.Info;

namespace YZL.Compress.Info
{
    public delegate void ProgressDelegate(long fileSize, long processedSize);
}

namespace YZL.Compress.GZip
{
    public class GZipFile
    {
        // progress gets (gzip size, bytes read), short of the size until one last (size, size) once the output is written.
        public static void DeCompress(string from, string to, ProgressDelegate progress)
        {
            long size;
            using (FileStream input = File.OpenRead(from))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (FileStream output = File.Create(to))
            {
                size = input.Length;
                byte[] buffer = new byte[65536];
                for (int n; (n = gzip.Read(buffer, 0, buffer.Length)) > 0; progress?.Invoke(size, Math.Min(input.Position, size - 1)))
                {
                    output.Write(buffer, 0, n);
                }
            }
            progress?.Invoke(size, size);
        }
    }
}
