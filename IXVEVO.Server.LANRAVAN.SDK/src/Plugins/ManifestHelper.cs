/*
 * Optionally compresses a manifest with CompressionHelper and puts a fixed four-byte marker in
 * front of the result; when compress is false, the caller's array itself is returned.
 */
using System;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
	public static class ManifestHelper
	{
		private static readonly byte[] s_CompressionMarker = new byte[]
		{
			0,
			0,
			1,
			0
		};

		public static byte[] CompressManifest(byte[] manifest, bool compress = true)
		{
			byte[] array = manifest;
			if (compress)
			{
				byte[] source = CompressionHelper.Compress(array);
				// The output is the compressed length plus four, so 120 compressed bytes give a
				// 124-byte array with the marker at offsets 0 to 3. A null manifest throws here
				// but passes through when compress is false.
				array = new byte[source.Length + ManifestHelper.s_CompressionMarker.Length];
				Buffer.BlockCopy(ManifestHelper.s_CompressionMarker, 0, array, 0, ManifestHelper.s_CompressionMarker.Length);
				Buffer.BlockCopy(source, 0, array, ManifestHelper.s_CompressionMarker.Length, source.Length);
			}
			return array;
		}
	}
}
