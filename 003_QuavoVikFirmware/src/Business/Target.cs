namespace QuavoVik.Firmware.Business
{
	/// <summary>
	/// Download targets; the values are the target numbers passed to the bootloader.
	/// </summary>
	public enum Target
	{
		ValvePic = 0,
		Cpa = 1,
		Interface = 2,
		MotionControllerAxis1 = 3,
		MotionControllerAxis2 = 4,
		MotionControllerAxis3 = 5,
		MotionControllerSync = 6,

		/// <summary>
		/// Used when no other target is chosen.
		/// </summary>
		Default = ValvePic
	}
}
