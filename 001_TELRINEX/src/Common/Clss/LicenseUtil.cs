using System;
using System.Security.Cryptography;
using System.Text;

namespace TELRINEX.Common.Clss
{
	/// <summary>
	/// The reversible encoding of the evaluation time in its file and registry values, and the hex
	/// helpers of the dongle check.
	/// </summary>
	public static class LicenseUtil
	{
		private static readonly byte[] MASK = Encoding.ASCII.GetBytes("TELRINEX");

		public static string encodeString(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			StringBuilder hex = new StringBuilder();
			for (int i = 0; i < bytes.Length; i++)
			{
				hex.Append((bytes[i] ^ MASK[i % MASK.Length]).ToString("X2"));
			}
			return hex.ToString();
		}

		public static string decodeString(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			hex2Char(hex, bytes);
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] ^= MASK[i % MASK.Length];
			}
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Seconds of an encoded registry value; 0 when it is missing or unreadable.
		/// </summary>
		public static int decodeSec(string value)
		{
			try
			{
				return Convert.ToInt32(decodeString(value ?? string.Empty));
			}
			catch (FormatException)
			{
				return 0;
			}
		}

		/// <summary>
		/// A random key of the given number of bytes, as hex text.
		/// </summary>
		public static string randHexKey(int length)
		{
			byte[] bytes = new byte[length];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}
			return BitConverter.ToString(bytes).Replace("-", string.Empty);
		}

		/// <summary>
		/// Fills the buffer with the bytes of the hex text, as far as both reach.
		/// </summary>
		public static void hex2Char(string hex, byte[] buffer)
		{
			for (int i = 0; i < buffer.Length && 2 * i + 1 < hex.Length; i++)
			{
				buffer[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
			}
		}
	}
}
