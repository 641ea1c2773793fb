using System;
using System.Security.Cryptography;
using System.Text;

namespace TELRINEX.Common.Clss
{
	public static class HardwareUtil
	{
		/// <summary>
		/// The ID a floating licence is bound to: a hash of this machine's name and processors.
		/// </summary>
		public static string GetUniqueID()
		{
			string machine = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.Is64BitOperatingSystem;
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", string.Empty);
			}
		}
	}
}
