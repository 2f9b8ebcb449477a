/*
 * Enumerations for failure reasons, detailed code error kinds and Android notification options.
 */
namespace Batch
{
	public enum FailReason
	{
		NETWORK_ERROR,
		INVALID_API_KEY,
		DEACTIVATED_API_KEY,
		INVALID_CODE,
		UNEXPECTED_ERROR,
		MISMATCH_CONDITIONS
	}

	public enum CodeErrorInfoType
	{
		OFFER_PAUSED,
		OFFER_ALREADY_ACQUIRED,
		ALREADY_CONSUMED,
		OFFER_CAPPED,
		OFFER_EXPIRED,
		UNKNOWN_CODE,
		MISSING_CONDITIONS,
		OFFER_UNSUPPORTED,
		OFFER_NOT_STARTED,
		USER_NOT_TARGETED,
		SERVER_ERROR
	}

	public enum AndroidNotificationType
	{
		/// <summary>
		/// Values are distinct powers of two, so options combine bitwise, e.g. Sound | Vibrate
		/// gives 3 and Alert alone gives 8.
		/// </summary>
		None = 0,
		Sound = 1,
		Vibrate = 2,
		Lights = 4,
		Alert = 8
	}
}
