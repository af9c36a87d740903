/*
 * Runs the ARC4 key schedule and output generator behind the RandomNumberGenerator interface.
 * SetKey permutes a 256-entry table from the key, and each GetBytes call continues the stream from
 * the two indices saved in dummy.
 */
namespace brabetix {
	/// <summary>
	/// Random number generator
	/// </summary>
	internal sealed class ArcFourKeyStream : System.Security.Cryptography.RandomNumberGenerator {
		private int[] state = new int[256];		// used internally by the PRNG
		private int[] dummy = new int [2];		// working storage

		public ArcFourKeyStream () {
			dummy[0] = dummy[1] = 0;
		}

		public void SetKey (byte[] key) {
			dummy[0] = dummy[1] = 0;

			// A null or empty key only resets the indices and leaves the table as it was.
			if ((key == null) || (key.Length == 0))
				return;

			int i;
			for (i = 0; i < 256; i++)
				state[i] = (byte) i;

			int t, x;
			for (i = 0, t = 0, x = 0; i < 256; i++) {
				// With key {1,2}: i=0 gives t=1 and swaps entries 0 and 1; i=1 gives t=3 and swaps
				// entries 1 and 3.
				t += state[i] + key[i % key.Length];
				x = state[i];
				state[i] = state[t & 0x0ff];
				state[t & 0x0ff] = x;
			}
		}

		public override void GetBytes (byte[] buffer) {
			GetNonZeroBytes (buffer);
		}

		public override void GetNonZeroBytes (byte[] buffer) {
			if ((buffer == null) || (buffer.Length <= 0))
				return;

			int i, t = dummy [0], x = dummy [1];
			int val2;
			for (i = 0; i < buffer.Length; i++) {
				t = (t + 1) & 0x0ff;
				x = (x + state[t]) & 0x0ff;
				val2 = state[t];
				state[t] = state[x];
				state[x] = val2;

				buffer [i] = (byte) (state [(state[t] + state[x]) & 0x0ff] & 0x0ff);
			}
			dummy [0] = t;
			dummy [1] = x;
		}
	}
}
