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
			Drop();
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
			license = new EvalLicense();
			bool valid = Check(license, force);
			ErrorCode = valid ? ErrorCode.NOT_FOUND_LICENSE : ErrorCode.EVALUATION_EXPIRED;
			return Raise(valid);
		}

		public static bool Active()
		{
			return Valid(true);
		}

		public static bool DeActive()
		{
			Drop();
			Raise(false);
			return true;
		}

		/// <summary>
		/// Stops the countdown, which saves the time left, and drops the licence. A dropped
		/// evaluation licence is not finalized, as its finalizer would stop a later countdown.
		/// </summary>
		private static void Drop()
		{
			EvalLicense.Stop();
			if (license is EvalLicense) GC.SuppressFinalize(license);
			license = null;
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
