/*
 * Calls the inherited F on the input, then YQN.I with M.
 */
namespace dvo170p
{
	class XmlDisconnectHandler : YQN, PN
	{
		public void e(PvS input)
		{
			this.F(input);
			YQN.I(this.M);
		}

		public string p()
		{
			string result = "";
			return result;
		}
	}
}
