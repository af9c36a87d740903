using EvdeFen.Sql;
using Utils = rfo170L.Jhe;

namespace rfo170L {
	/// <summary>
	/// Implements the TestConnection method.
	/// </summary>
    internal class Jcb : Joi, cm, Sk {
		/// <summary>
		/// The method called to execute TestConnection.
		/// </summary>
		/// <param name="req"></param>
		public void V(cQo req) {
			f(req);
			// Responses left from an earlier call are cleared so only this test's responses are
			// collected.
			S.Clear();
			((cQc)req).KH(new JJk(), G, this);
		}
		/// <summary>
		/// The default from caption override.
		/// </summary>
		/// <returns></returns>
		public string R() {
			string ret = "";
			return ret;
		}

		/// <summary>
		/// Caching method override.
		/// </summary>
		/// <param name="res"></param>
		public void TO(cSp res) {
		}
    }
    
}
