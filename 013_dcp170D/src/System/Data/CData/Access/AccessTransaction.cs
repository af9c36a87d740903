using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.Access
{
	/// <summary>A local transaction of the connection (applied only when the SupportTransaction option is on).</summary>
	public class AccessTransaction : DbTransaction
	{
		private readonly AccessConnection connection;
		private readonly IsolationLevel isolationLevel;
		/// <summary>
		/// The first Commit or Rollback sets this false, and any later one throws.
		/// </summary>
		private bool open = true;

		public AccessTransaction(AccessConnection connection) : this(connection, IsolationLevel.ReadCommitted) { }

		public AccessTransaction(AccessConnection connection, IsolationLevel isolationLevel)
		{
			this.connection = connection;
			this.isolationLevel = isolationLevel;
		}

		public override IsolationLevel IsolationLevel { get { return isolationLevel; } }
		protected override DbConnection DbConnection { get { return connection; } }
		public new AccessConnection Connection { get { return connection; } }

		public override void Commit()
		{
			if (!open) throw new InvalidOperationException("Transaction has already been committed or is not pending");
			// With no connection, only the local state changes.
			if (connection != null) connection.CommitTransaction();
			// This is cleared after the connection call. If the commit throws, the transaction
			// stays pending and Dispose still rolls it back.
			open = false;
		}

		public override void Rollback()
		{
			if (!open) throw new InvalidOperationException("Transaction has already been committed or is not pending");
			if (connection != null) connection.RollbackTransaction();
			open = false;
		}

		protected override void Dispose(bool disposing)
		{
			// Disposing a pending transaction rolls it back. A committed or rolled-back one, or
			// one without a connection, is left as is.
			if (disposing && open && connection != null) Rollback();
		}
	}

	/// <summary>Creates the provider's classes.</summary>
	public sealed class AccessProviderFactory : DbProviderFactory
	{
		/// <summary>
		/// One shared instance; the factory holds no state of its own.
		/// </summary>
		public static readonly AccessProviderFactory Instance = new AccessProviderFactory();

		public override DbConnection CreateConnection() { return new AccessConnection(); }
		public override DbCommand CreateCommand() { return new AccessCommand(); }
		public override DbParameter CreateParameter() { return new AccessParameter(); }
		public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new AccessConnectionStringBuilder(); }
	}

	/// <summary>An error of the provider, with its message code (0 when it wraps another error).</summary>
	public class AccessException : DbException
	{
		/// <summary>
		/// The code becomes DbException.ErrorCode.
		/// </summary>
		public AccessException(int code, string message) : base(message, code) { }
		public AccessException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>A log line of the connection.</summary>
	public delegate void Log(object sender, string message);

	/// <summary>The provider's messages by code.</summary>
	internal static class AccessProviderMessages
	{
		private static string culture = "en";

		public static void Initialize(string language) { culture = language; }

		public static string Get(int code)
		{
			switch (code)
			{
				case 200: return "The connection is already open.";
				case 201: return "The connection is not open.";
				case 202: return "The connection string cannot be changed while the connection is open.";
				case 203: return "The requested schema collection is not supported.";
				// Unknown codes give a generic text, e.g. 999 gives "Error 999.".
				default: return "Error " + code + ".";
			}
		}
	}

	/// <summary>Marks a connection property shown in the property grid.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class MyBrowsableAttribute : Attribute
	{
	}

	/// <summary>Candidate values (comma-separated) of a connection string property.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class CandidateValueAttribute : Attribute
	{
		private readonly string value;
		public CandidateValueAttribute(string value) { this.value = value; }
		public string Value { get { return value; } }
	}
}
