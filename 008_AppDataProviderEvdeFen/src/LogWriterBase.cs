/*
 * Log target that turns incoming byte chunks into text for a progress listener. Attaching
 * registers it on the session. WriteChunk prepends bytes left over from the previous call and
 * reads text pieces in turn, forwarding each to the listener. It keeps the unread remainder for
 * the next chunk. The other column, row, field and step callbacks do nothing.
 */
namespace App.DataProvider.EvdeFen
{
	internal abstract class LogWriterBase : LogComponent, ILogTarget
	{
		protected internal LogSession Session;
		protected internal string OutputName;
		protected internal ProgressListener Listener;
		protected internal byte[] PendingBytes;
		public abstract void Finish();
		public abstract bool TrySend();

		/// <summary>
		/// The constructor casts the session to LogOptions, so a session of any other type throws
		/// InvalidCastException.
		/// </summary>
		protected internal LogWriterBase(LogSession session)
		{
			this.Session = session;
			((LogOptions)this.Session).Q("WriteToProgressEvent=true");
			((LogOptions)this.Session).Q("WriteToFile=false");
		}

		public virtual void AttachTo(string outputName)
		{
			this.Session.dul = this;
			OutputName = outputName;
		}

		public void SetListener(ProgressListener listener)
		{
			Listener = listener;
		}

		public void OnColumnNames(int count, string[] names)
		{
		}

		public virtual void WriteChunk(byte[] data, string name, long offset, int count)
		{
			// The non-short-circuit | still checks both values. If either is null, the chunk is
			// dropped and PendingBytes is left as it was.
			if (!(data == null | Listener == null))
			{
				ByteBuffer buffer = new ByteBuffer();
				if (!(PendingBytes == null))
				{
					buffer.Q(PendingBytes);
					PendingBytes = null;
				}
				buffer.Q(data);
				ChunkReader reader = new ChunkReader(buffer);
				while (reader.d())
				{
					string text = reader.X();
					if (!(text == null || text.Length <= 0))
					{
						Listener.Un(text);
					}
					else
					{
						// A null or empty piece ends the loop early. The remaining bytes then stay
						// in the reader.
						break;
					}
				}
				// Whatever the reader hands back here is put in front of the next chunk.
				PendingBytes = reader.T();
			}
		}

		public void OnRowFormat(string[] names, bool[] flags)
		{
		}

		public void OnFieldData(string name, int row, int column, string value, bool[] flags)
		{
		}

		public void OnRowFlags(int row, bool[] flags)
		{
		}

		public void OnStep(int step)
		{
		}

		internal static int[] IndexMap;
	}
}
