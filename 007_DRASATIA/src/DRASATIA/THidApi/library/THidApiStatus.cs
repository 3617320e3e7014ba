namespace DRASATIA.THidApi.library
{
   #region enums

   /// <summary>
   /// THID_API status and error codes.
   /// </summary>
   public enum THidApiStatus : uint
   {
      /// <summary>
      /// API function completed successfully.
      /// </summary>
      SUCCESS = 0,

      /// <summary>
      /// API function failed.
      /// </summary>
      FAILED = 0xFFFFFFFF, // (-1)
   }
   #endregion

}
