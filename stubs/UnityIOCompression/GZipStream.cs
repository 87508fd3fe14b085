// Replacement for Unity.IO.Compression (Unity's GZip port): GZipStream, handed on to System.IO.Compression; Read fills the buffer as the port does.
using System.IO;

namespace Unity.IO.Compression
{
	public class GZipStream : System.IO.Compression.GZipStream
	{
		public GZipStream(Stream stream, CompressionMode mode) : base(stream, (System.IO.Compression.CompressionMode)(int)mode) { }

		public override int Read(byte[] array, int offset, int count)
		{
			int total = 0, n;
			while (total < count && (n = base.Read(array, offset + total, count - total)) > 0) total += n;
			return total;
		}
	}
}
