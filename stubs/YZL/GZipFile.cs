// Stands in for the YZL.Compress library (GZipFile.DeCompress and its ProgressDelegate), over
// System.IO.Compression's GZipStream.
using System.IO;
using System.IO.Compression;
using YZL.Compress.Info;

namespace YZL.Compress.Info
{
    /// <summary>Progress of an unpacking: bytes of the gzip file read so far out of its length.</summary>
    public delegate void ProgressDelegate(long fileSize, long processedSize);
}

namespace YZL.Compress.GZip
{
    public class GZipFile
    {
        private const int ChunkSize = 64 * 1024;

        /// <summary>
        /// Unpacks the gzip file <paramref name="from"/> into the file <paramref name="to"/>, creating its
        /// folder. While reading, progress gets (file length, compressed bytes read so far), always short
        /// of the length; the last call, made once, is (file length, file length).
        /// </summary>
        public static void DeCompress(string from, string to, ProgressDelegate progress)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(to));
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            long fileSize;
            using (FileStream input = new FileStream(from, FileMode.Open, FileAccess.Read))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (FileStream output = new FileStream(to, FileMode.Create, FileAccess.Write))
            {
                fileSize = input.Length;
                byte[] buffer = new byte[ChunkSize];
                int read;
                while ((read = gzip.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    if (progress != null)
                    {
                        // The finished call comes once, after the output is complete.
                        progress(fileSize, System.Math.Min(input.Position, fileSize - 1));
                    }
                }
            }
            if (progress != null)
            {
                progress(fileSize, fileSize);
            }
        }
    }
}
