/*
 * Turns a string into Base64 text of its gzip-compressed UTF-8 bytes, prefixed by the uncompressed
 * byte count, and back again. Encode and Decode must be used as a pair, because Decode sizes its
 * buffer from that prefix.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
namespace GWA.Engine
{
	/// <summary>
	/// Provides methods for compressing strings
	/// </summary>
	public static class StringCompressor
	{
		public static string Encode(string text)
		{
			byte[] raw = Encoding.UTF8.GetBytes(text);
			MemoryStream compressed = new MemoryStream();
			// leaveOpen keeps the MemoryStream readable after the gzip stream is disposed, which
			// flushes the final block.
			using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress, true)) {
				gzip.Write(raw, 0, raw.Length);
			}
			compressed.Position = 0;

			byte[] gZipBuffer = new byte[compressed.Length];
			compressed.Read(gZipBuffer, 0, gZipBuffer.Length);

			byte[] buffer = new byte[gZipBuffer.Length + 4];
			Buffer.BlockCopy(gZipBuffer, 0, buffer, 4, gZipBuffer.Length);
			// Bytes 0-3 hold raw.Length in machine byte order, for example 3 for "abc"; the gzip
			// data starts at byte 4.
			Buffer.BlockCopy(BitConverter.GetBytes(raw.Length), 0, buffer, 0, 4);
			return Convert.ToBase64String(buffer);
		}

		public static string Decode(string compressedText)
		{
			var gzBuffer = Convert.FromBase64String(compressedText);
			using (MemoryStream ms = new MemoryStream()) {
				var msgLength = BitConverter.ToInt32(gzBuffer, 0);
				ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

				var buffer = new byte[msgLength];

				ms.Position = 0;
				using (GZipStream compressed = new GZipStream(ms, CompressionMode.Decompress)) {
					int offset = 0;
					int read;
					// Reads until the expected length is filled or the stream ends, because a
					// single gzip read may return fewer bytes.
					while (offset < buffer.Length && (read = compressed.Read(buffer, offset, buffer.Length - offset)) > 0) {
						offset += read;
					}
				}

				return Encoding.UTF8.GetString(buffer);
			}
		}
	}
}
