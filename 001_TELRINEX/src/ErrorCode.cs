namespace TELRINEX
{
	/// <summary>
	/// Result of the last licence check, read by the Activate command to choose its message.
	/// </summary>
	public enum ErrorCode
	{
		NONE,
		EVAL_MODE,
		NO_TIME_LEFT_EVAL_MODE,
		NOT_FOUND_LICENSE,
		EVALUATION_EXPIRED,
		BAD_LICENSE,
		APP_VER_NOT_VALID,
		ONLINE_VERIFICATION_FAILED
	}
}
