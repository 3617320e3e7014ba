/*
 * Result codes of a firmware image check, with Ok as zero.
 */
namespace QuavoVik.Firmware.Business
{
	public enum FirmwareCheckResult
	{
		Ok = 0,
		FileOpenError,
		InvalidImageError
	}
}
