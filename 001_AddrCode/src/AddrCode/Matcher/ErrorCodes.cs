/*
 * Negative integer codes for matcher failures: file open, invalid file name and unknown.
 */
namespace AddrCode.Matcher
{
   internal class ErrorCodes
   {
        #region Constants
	public const int Err_File_Open_Failure = -1;
	public const int Err_Invalid_File_Name = -2;
	/// <summary>
	/// Sits well apart from -1 and -2.
	/// </summary>
	public const int Err_Unknown_Failure = -100;
        #endregion //Constants
   }
}
