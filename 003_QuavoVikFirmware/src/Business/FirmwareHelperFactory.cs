namespace QuavoVik.Firmware.Business
{
    public class FirmwareHelperFactory
    {
        /// <summary>
        /// Valve firmware depends only on the .drasatia extension; other targets choose by
        /// extension, with unknown ones left unchecked.
        /// </summary>
        public FirmwareHelper CreateFirmwareHelper(string extension, int target)
        {
            FirmwareHelper firmwareHelper;

            // Any non-.drasatia file for the valve target goes to the legacy helper.
            if (target == (int)Target.ValvePic)
            {
                if (extension == ".drasatia")
                {
                    firmwareHelper = new DrasatiaFirmwareHelper();
                }
                else 
                {
                    firmwareHelper = new LegacyFirmwareHelper();
                }
            }
            else
            {
                switch (extension)
                {
                    case ".cpa":
                    case ".net":

                    case ".mc":
                    case ".mc1":
                    case ".mc2":
                    case ".mc3":
                    case ".mc4":
                        firmwareHelper = new DefaultFirmwareHelper();
                        break;
                    // Includes .fw and files without an extension, which bypass the checksum
                    // check.
                    default:
                        firmwareHelper = new DummyFirmwareHelper();
                        break;
                }
            }
            return firmwareHelper;
        }
    }
}
