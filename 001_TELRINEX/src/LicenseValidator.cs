using System;
using System.IO;
using TELRINEX.Common.Logs;

namespace TELRINEX
{
	/// <summary>
	/// Checks the dongle licence, then the GarviTor licence, then the evaluation period. A licence
	/// file that is found and fails ends the check without the evaluation fallback.
	/// </summary>
	public static class LicenseValidator
	{
		private static LicenseInfo license;

		public static bool IsValid { get; private set; }

		public static ErrorCode ErrorCode { get; private set; }

		public static event EventHandler<bool> OnLicenseValidityChanged;

		public static bool Valid(bool force)
		{
			license = null;
			IsValid = false;
			foreach (LicenseInfo candidate in new LicenseInfo[] { new DongleLicense(), new GarviTorLicense() })
			{
				if (Check(candidate, force))
				{
					license = candidate;
					ErrorCode = ErrorCode.NONE;
					return Raise(true);
				}
				if (candidate.FilePath != string.Empty && File.Exists(candidate.FilePath))
				{
					ErrorCode = candidate.GetLicenseType == LicenseInfo.LicenseType.ONLINE ? ErrorCode.ONLINE_VERIFICATION_FAILED : ErrorCode.BAD_LICENSE;
					return Raise(false);
				}
			}
			EvalLicense.Stop();
			license = new EvalLicense();
			bool valid = Check(license, force);
			ErrorCode = valid ? ErrorCode.NOT_FOUND_LICENSE : ErrorCode.EVALUATION_EXPIRED;
			return Raise(valid);
		}

		public static bool Active()
		{
			return Valid(true);
		}

		/// <summary>
		/// Stops the evaluation countdown, which saves the time left, and drops the licence.
		/// </summary>
		public static bool DeActive()
		{
			EvalLicense.Stop();
			license = null;
			Raise(false);
			return true;
		}

		private static bool Check(LicenseInfo candidate, bool force)
		{
			try
			{
				return candidate.Valid(force);
			}
			catch (Exception e)
			{
				Log.WriteAsync(e);
				return false;
			}
		}

		private static bool Raise(bool isValid)
		{
			IsValid = isValid;
			Log.WriteAsync("License check result: " + isValid + ", " + ErrorCode);
			OnLicenseValidityChanged?.Invoke(null, isValid);
			return isValid;
		}
	}
}
