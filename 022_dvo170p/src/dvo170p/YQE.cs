/*
 * Describes a stop operation that requires a handle, and passes the input's handle value to YPP.F.
 */
namespace dvo170p
{
	class YQE : PN {

		public string p()
		{
			string result = "<rsb:info desc='Stop reading or writing an XML document. '> <input name='handle' desc='The handle of the specified XML reader.' required='true' /></rsb:info>";
			return result;
		}

		public void e(PvS input)
		{
			YPP.F(input.lJ("handle"));
		}
	}
}
