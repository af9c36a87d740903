/*
 * Runs one request from bni.Vp() through oc.Wj with R, under the shared read lock released in
 * finally. An expired security token clears _expiredtime, forces re-authentication with O(true)
 * and retries once, and other JI errors go through HRQ.A.
 */
using System.Web;

using EvdeFen.Sql;

using brabetix;

namespace brabetix {
	internal class HCU : HOU, CJ {
		public string T() {
			string info = "";
			return info;
		}

		public void a(CvN oc) {
			P(oc);

			try {
				HOU.T.Q();
				if (!RO.wX(bnh)) {
					Ha.K(bnh).m(2, "[Connection: {0}] Acquired read lock", R.Cn("connectionid"));
				}

				e();

				((Cvw) oc).Wj(bni.Vp(), R);
			} catch (JI ex) {
				if (RO.sQ(ex.r(), "The security context token is expired or is not valid")) {
					bnc.SetConnectionProperty("_expiredtime", "");
					O(true);

					((Cvw) oc).Wj(bni.Vp(), R);
				} else {
					throw HRQ.A("CoreException", RO.fM(ex));
				}
			} finally {
				HOU.T.t();
				if (!RO.wX(bnh)) {
					Ha.K(bnh).m(2, "[Connection: {0}] Released read lock", R.Cn("connectionid"));
				}
			}
		}
	}
}
