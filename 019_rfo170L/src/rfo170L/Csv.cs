namespace rfo170L {
	/// <summary>Receives the CSV reader's (JmY) events: pL for each field read, pK at the end of each row.</summary>
	internal interface Jmc {
		void pL(string data);
		/// <summary>
		/// Called once per row, after the last pL of that row.
		/// </summary>
		void pK();
	}
}
