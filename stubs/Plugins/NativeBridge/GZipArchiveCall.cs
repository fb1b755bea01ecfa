// Stand-in for the Android native bridge GZipArchiveCall: CallDecompress inflates gzip data
// (System.IO.Compression); data that is not gzip (no 1f 8b header) comes back as it is.
using System.IO;
using System.IO.Compression;

public class GZipArchiveCall
{
	public static byte[] CallDecompress(byte[] data)
	{
		if (data == null || data.Length < 2 || data[0] != 0x1f || data[1] != 0x8b)
		{
			return data;
		}
		using (MemoryStream input = new MemoryStream(data))
		using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			gzip.CopyTo(output);
			return output.ToArray();
		}
	}
}
