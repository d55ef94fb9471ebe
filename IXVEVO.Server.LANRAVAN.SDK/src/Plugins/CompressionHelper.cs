/*
 * Compresses and decompresses whole byte arrays in memory with raw DEFLATE, which has no zlib or
 * gzip header, and Decompress reverses Compress; both methods throw on null input.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
	public static class CompressionHelper
	{
		public static byte[] Compress(byte[] input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("data cannot be null");
			}
			MemoryStream memoryStream = new MemoryStream();
			using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionLevel.Optimal))
			{
				deflateStream.Write(input, 0, input.Length);
			}
			return memoryStream.ToArray();
		}

		public static byte[] Decompress(byte[] input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("data cannot be null");
			}
			MemoryStream stream = new MemoryStream(input);
			MemoryStream memoryStream = new MemoryStream();
			using (DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
			{
				deflateStream.CopyTo(memoryStream);
			}
			return memoryStream.ToArray();
		}
	}
}
