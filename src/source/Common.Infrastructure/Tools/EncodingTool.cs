using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common.Infrastructure.Tools
{
	public static class EncodingTool
	{
		/// <summary>
		/// Invalid Base64 throws FormatException. Invalid UTF-8 bytes become replacement characters
		/// instead.
		/// </summary>
		public static string Base64ToUtf8(string base64)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
		}

		/// <summary>
		/// Hex string of the SHA-256 hash of the file's bytes.
		/// </summary>
		public static string GetFileHash(string path)
		{
			using (var sha = SHA256.Create())
			using (var stream = File.OpenRead(path))
			{
				// BitConverter gives pairs like "AB-CD". Without dashes this is 64 upper-case hex
				// characters.
				return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
			}
		}
	}
}
