/*
 * Collects every non-null chunk in memory instead of passing text to a listener, and GetBytes
 * returns the collected content. TrySend passes OutputName to the session and always returns
 * false. Finish clears the session link that AttachTo set.
 */
namespace App.DataProvider.EvdeFen
{
	internal sealed class MemoryLogWriter : LogWriterBase
	{
		private ByteBuffer buffer = new ByteBuffer();

		public MemoryLogWriter(LogSession session) : base(session)
		{
		}

		public byte[] GetBytes()
		{
			byte[] array = buffer.S();
			return array;
		}

		public override void WriteChunk(byte[] data, string name, long offset, int count)
		{
			bool flag = data != null;
			if (flag)
			{
				buffer.Q(data);
			}
		}

		public override bool TrySend()
		{
			this.Session.d(OutputName);
			bool flag = false;
			return flag;
		}

		public override void AttachTo(string outputName)
		{
			base.AttachTo(outputName);
		}

		public override void Finish()
		{
			this.Session.dul = null;
		}
	}
}
