using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.Email;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Reo170s.Tests
{
	/// <summary>
	/// Jobs of the Email provider against the local servers of setup-mail.sh (dovecot IMAP/POP3, postfix SMTP on
	/// 127.0.0.1, user mailtest). Every test puts its own mail there (IMAP APPEND or SMTP) in its own mailbox.
	/// </summary>
	[TestClass]
	public class EmailProviderTests
	{
		/// <summary>
		/// Only the IMAP string names an SMTP server, so sending is tested over IMAP.
		/// </summary>
		const string Imap = "Protocol=IMAP;Server=127.0.0.1;Port=10143;User=mailtest;Password=mailpass;SMTP Server=127.0.0.1;SMTP Port=10025;Timeout=20";
		const string Pop = "Protocol=POP;Server=127.0.0.1;Port=10110;User=mailtest;Password=mailpass;Timeout=20";

		/// <summary>
		/// Eight hex digits of a new GUID. The result holds only letters and digits, so it needs no
		/// escaping inside brackets or in the GetSchema filter.
		/// </summary>
		static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

		/// <summary>
		/// nameValues are name, value pairs. An odd count throws IndexOutOfRangeException.
		/// </summary>
		static int Execute(EmailConnection connection, string sql, params object[] nameValues) {
			using (EmailCommand command = new EmailCommand(sql, connection)) {
				for (int i = 0; i < nameValues.Length; i += 2) command.Parameters.Add(new EmailParameter((string)nameValues[i], nameValues[i + 1]));
				return command.ExecuteNonQuery();
			}
		}

		static List<Dictionary<string, object>> Query(EmailConnection connection, string sql, params object[] nameValues) {
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			using (EmailCommand command = new EmailCommand(sql, connection)) {
				for (int i = 0; i < nameValues.Length; i += 2) command.Parameters.Add(new EmailParameter((string)nameValues[i], nameValues[i + 1]));
				using (EmailDataReader reader = command.ExecuteReader()) {
					while (reader.Read()) {
						// Keys are case-insensitive, so r["Mailbox"] works whatever casing the
						// reader gives its columns.
						Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
						for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.GetValue(i);
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		static string Column(List<Dictionary<string, object>> rows, string name) {
			// Values are joined in row order, and a null becomes an empty string.
			return string.Join(",", rows.ConvertAll(r => Convert.ToString(r[name])));
		}

		/// <summary>Creates a mailbox and files messages into it (INSERT with a Mailbox and no To = IMAP APPEND).</summary>
		static string MailboxWith(EmailConnection connection, params string[] subjectFromDate) {
			string mailbox = Unique("T");
			Assert.AreEqual(1, Execute(connection, "INSERT INTO Mailboxes (Mailbox) VALUES (@m)", "@m", mailbox));
			for (int i = 0; i < subjectFromDate.Length; i += 3) {
				// The arguments come in subject, from, date triples. A count that is not a
				// multiple of three throws.
				Execute(connection, "INSERT INTO [" + mailbox + "] (Mailbox, Subject, From, Date, MessageBody) VALUES (@mb, @s, @f, @d, 'body text')",
					"@mb", mailbox, "@s", subjectFromDate[i], "@f", subjectFromDate[i + 1], "@d", subjectFromDate[i + 2]);
			}
			return mailbox;
		}

		[TestMethod]
		public void MailboxesAreListedCreatedRenamedAndDeleted() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				string mailbox = MailboxWith(connection);
				List<Dictionary<string, object>> boxes = Query(connection, "SELECT * FROM Mailboxes");
				Assert.IsTrue(boxes.Exists(r => (string)r["Mailbox"] == mailbox), "created mailbox listed");
				Assert.IsTrue(boxes.Exists(r => string.Equals((string)r["Mailbox"], "INBOX", StringComparison.OrdinalIgnoreCase)));
				DataTable tables = connection.GetSchema("Tables");
				Assert.IsTrue(tables.Select("TABLE_NAME = '" + mailbox + "'").Length == 1, "mailbox is a table");

				string renamed = mailbox + "R";
				// A mailbox's Id is its name, so the old name goes in WHERE.
				Execute(connection, "UPDATE Mailboxes SET Mailbox = @n WHERE Id = @o", "@n", renamed, "@o", mailbox);
				boxes = Query(connection, "SELECT Mailbox FROM Mailboxes");
				Assert.IsFalse(boxes.Exists(r => (string)r["Mailbox"] == mailbox), "old name gone");
				Assert.IsTrue(boxes.Exists(r => (string)r["Mailbox"] == renamed), "new name listed");

				Execute(connection, "DELETE FROM Mailboxes WHERE Id = @m", "@m", renamed);
				Assert.IsFalse(Query(connection, "SELECT Mailbox FROM Mailboxes").Exists(r => (string)r["Mailbox"] == renamed), "deleted");
			}
		}

		[TestMethod]
		public void MessagesAreSelectedBySubjectSenderAndDateSortedAndLimited() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				string mailbox = MailboxWith(connection,
					"Alpha report", "alice@example.com", "2020-01-05 10:00:00",
					"Beta report", "Bob <bob@example.com>", "2021-03-10 10:00:00",
					"Gamma note", "alice@example.com", "2022-07-20 10:00:00");
				string from = "FROM [" + mailbox + "] ";
				// Gamma note fails the LIKE, and Beta is the newer report.
				Assert.AreEqual("Beta report,Alpha report", Column(Query(connection, "SELECT Subject " + from + "WHERE Subject LIKE '%report%' ORDER BY Date DESC"), "Subject"));
				List<Dictionary<string, object>> alice = Query(connection, "SELECT Subject, [From] " + from + "WHERE [From] = @f ORDER BY Subject", "@f", "alice@example.com");
				Assert.AreEqual("Alpha report,Gamma note", Column(alice, "Subject"));
				// From yields only the address. The display name goes to FromFriendlyName.
				List<Dictionary<string, object>> bob = Query(connection, "SELECT [From], FromFriendlyName " + from + "WHERE Subject = 'Beta report'");
				Assert.AreEqual("bob@example.com", bob[0]["From"]);
				Assert.AreEqual("Bob", bob[0]["FromFriendlyName"]);
				// Beta and Gamma are after the cutoff, and ascending order with LIMIT 1 leaves
				// Beta.
				List<Dictionary<string, object>> dated = Query(connection, "SELECT Subject, Date " + from + "WHERE Date > '2021-01-01' ORDER BY Date LIMIT 1");
				Assert.AreEqual("Beta report", Column(dated, "Subject"));
				// Only the day is compared, not the time.
				Assert.AreEqual(new DateTime(2021, 3, 10), ((DateTime)dated[0]["Date"]).Date);
				Assert.AreEqual("Alpha report", Column(Query(connection, "SELECT Subject " + from + "WHERE Date <= '2020-12-31'"), "Subject"));
				// The two newest are Gamma, then Beta.
				Assert.AreEqual("Gamma note,Beta report", Column(Query(connection, "SELECT * " + from + "ORDER BY Date DESC LIMIT 2"), "Subject"));
				Execute(connection, "DELETE FROM Mailboxes WHERE Id = @m", "@m", mailbox);
			}
		}

		[TestMethod]
		public void OffsetWithLimitSkipsWithinTheSortedMessages() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				// The messages are inserted out of date order. Sorting gives One, Two, Three, so
				// OFFSET 1 must apply after the sort to give Two.
				string mailbox = MailboxWith(connection, "Two", "a@example.com", "2023-01-02 08:00:00", "One", "a@example.com", "2023-01-01 08:00:00", "Three", "a@example.com", "2023-01-03 08:00:00");
				Assert.AreEqual("Two", Column(Query(connection, "SELECT Subject FROM [" + mailbox + "] ORDER BY Date LIMIT 1 OFFSET 1"), "Subject"));
				Execute(connection, "DELETE FROM Mailboxes WHERE Id = @m", "@m", mailbox);
			}
		}

		[TestMethod]
		public void MessagesAreSelectedBySenderName() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				string mailbox = MailboxWith(connection, "From Bob", "Bob <bob@example.com>", "2023-01-01 08:00:00", "From Bobby", "Bobby <bobby@example.com>", "2023-01-02 08:00:00");
				// This is equality, not a prefix match, so Bobby must not match.
				Assert.AreEqual("From Bob", Column(Query(connection, "SELECT Subject FROM [" + mailbox + "] WHERE FromFriendlyName = 'Bob'"), "Subject"));
				Execute(connection, "DELETE FROM Mailboxes WHERE Id = @m", "@m", mailbox);
			}
		}

		[TestMethod]
		public void CountWithWhereCountsTheMatchingMessages() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				string mailbox = MailboxWith(connection, "Alpha report", "a@example.com", "2023-01-01 08:00:00", "Beta report", "a@example.com", "2023-01-02 08:00:00", "Gamma note", "a@example.com", "2023-01-03 08:00:00");
				// AreEqual on a boxed value also compares types, so COUNT must come back as Int32,
				// not Int64.
				Assert.AreEqual(2, Query(connection, "SELECT COUNT(*) AS n FROM [" + mailbox + "] WHERE Subject LIKE '%report%'")[0]["n"]);
				Execute(connection, "DELETE FROM Mailboxes WHERE Id = @m", "@m", mailbox);
			}
		}

		[TestMethod]
		public void InsertWithToAndSubjectSendsTheMessageThroughSmtp() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				string subject = Unique("Sent ");
				// Giving To makes the insert a send through SMTP rather than an append.
				Assert.AreEqual(1, Execute(connection, "INSERT INTO INBOX (To, Subject, MessageBody) VALUES ('mailtest@localhost', @s, 'sent through SMTP')", "@s", subject));
				List<Dictionary<string, object>> found = null;
				// Delivery is asynchronous, so this tries up to 50 times, 200 ms apart, about ten
				// seconds, with no wait before the first try.
				for (int i = 0; i < 50 && (found == null || found.Count == 0); i++) {
					if (i > 0) System.Threading.Thread.Sleep(200);
					found = Query(connection, "SELECT Id, Subject, To FROM INBOX WHERE Subject = @s", "@s", subject);
				}
				Assert.AreEqual(1, found.Count, "delivered to the mailbox");
				StringAssert.Contains((string)found[0]["To"], "mailtest@localhost");
				// The body is read in a second query by Id.
				List<Dictionary<string, object>> one = Query(connection, "SELECT MessageBody FROM INBOX WHERE Id = @id", "@id", found[0]["Id"]);
				StringAssert.Contains((string)one[0]["MessageBody"], "sent through SMTP");
				// INBOX is shared between tests, so the sent message is removed.
				Execute(connection, "DELETE FROM INBOX WHERE Id = @id", "@id", found[0]["Id"]);
			}
		}

		[TestMethod]
		public void MessagesAreFlaggedMovedAndDeleted() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				string mailbox = MailboxWith(connection, "First", "a@example.com", "2023-01-01 08:00:00", "Second", "b@example.com", "2023-01-02 08:00:00");
				string target = MailboxWith(connection);
				string first = Convert.ToString(Query(connection, "SELECT Id FROM [" + mailbox + "] WHERE Subject = 'First'")[0]["Id"]);
				// Flags take a comma-separated list. The filter below matches FLAGGED whatever its
				// case.
				Execute(connection, "UPDATE [" + mailbox + "] SET Flags = 'Flagged,Seen' WHERE Id = @id", "@id", first);
				string flags = (string)Query(connection, "SELECT Flags FROM [" + mailbox + "] WHERE Id = @id", "@id", first)[0]["Flags"];
				StringAssert.Contains(flags, "Flagged");
				StringAssert.Contains(flags, "Seen");
				Assert.AreEqual("First", Column(Query(connection, "SELECT Subject FROM [" + mailbox + "] WHERE Flags = 'FLAGGED'"), "Subject"));

				// Setting Mailbox moves the message, so the source keeps only Second.
				Execute(connection, "UPDATE [" + mailbox + "] SET Mailbox = @t WHERE Id = @id", "@t", target, "@id", first);
				Assert.AreEqual("Second", Column(Query(connection, "SELECT Subject FROM [" + mailbox + "]"), "Subject"));
				Assert.AreEqual("First", Column(Query(connection, "SELECT Subject FROM [" + target + "]"), "Subject"));

				// Only Second is left, so the first row is that message.
				string second = Convert.ToString(Query(connection, "SELECT Id FROM [" + mailbox + "]")[0]["Id"]);
				Execute(connection, "DELETE FROM [" + mailbox + "] WHERE Id = @id", "@id", second);
				Assert.AreEqual(0, Query(connection, "SELECT Subject FROM [" + mailbox + "]").Count);
				Execute(connection, "DELETE FROM Mailboxes WHERE Id = @m", "@m", mailbox);
				Execute(connection, "DELETE FROM Mailboxes WHERE Id = @m", "@m", target);
			}
		}

		[TestMethod]
		public void Pop3ListsReadsAndDeletesTheInbox() {
			string subject = Unique("Pop ");
			using (EmailConnection imap = new EmailConnection(Imap)) {
				// The message is appended over IMAP into the INBOX that the POP connection, logged
				// in as the same user, then reads.
				Execute(imap, "INSERT INTO INBOX (Mailbox, Subject, From, MessageBody) VALUES ('INBOX', @s, 'carol@example.com', 'read over POP3')", "@s", subject);
			}
			using (EmailConnection pop = new EmailConnection(Pop)) {
				List<Dictionary<string, object>> listed = Query(pop, "SELECT Id, Subject, [From] FROM INBOX WHERE Subject = @s", "@s", subject);
				Assert.AreEqual(1, listed.Count);
				Assert.AreEqual("carol@example.com", listed[0]["From"]);
				string id = Convert.ToString(listed[0]["Id"]);
				List<Dictionary<string, object>> one = Query(pop, "SELECT Subject, MessageBody FROM INBOX WHERE Id = @id", "@id", id);
				Assert.AreEqual(subject, one[0]["Subject"]);
				StringAssert.Contains((string)one[0]["MessageBody"], "read over POP3");
				// POP exposes a single mailbox, named Inbox.
				Assert.AreEqual("Inbox", Column(Query(pop, "SELECT Mailbox FROM Mailboxes"), "Mailbox"));
				Execute(pop, "DELETE FROM INBOX WHERE Id = @id", "@id", id);
				Assert.AreEqual(0, Query(pop, "SELECT Id FROM INBOX WHERE Subject = @s", "@s", subject).Count);
			}
		}

		[TestMethod]
		public void LimitTakesTheFirstMatchingRowsInOrder() {
			string tag = Unique("PopLimit");
			using (EmailConnection imap = new EmailConnection(Imap)) {
				// b is inserted before a, and ORDER BY must still give a, b on both protocols. The
				// "Other" subject doesn't start with the tag, so the prefix LIKE skips it.
				foreach (string subject in new string[] { tag + " b", tag + " a", "Other " + tag }) {
					Execute(imap, "INSERT INTO INBOX (Mailbox, Subject, From, MessageBody) VALUES ('INBOX', @s, 'carol@example.com', 'x')", "@s", subject);
				}
				Assert.AreEqual(tag + " a," + tag + " b", Column(Query(imap, "SELECT Subject FROM INBOX WHERE Subject LIKE @t ORDER BY Subject LIMIT 2", "@t", tag + "%"), "Subject"));
			}
			using (EmailConnection pop = new EmailConnection(Pop)) {
				Assert.AreEqual(tag + " a," + tag + " b", Column(Query(pop, "SELECT Subject FROM INBOX WHERE Subject LIKE @t ORDER BY Subject LIMIT 2", "@t", tag + "%"), "Subject"));
				// The wider pattern also removes the Other message.
				foreach (Dictionary<string, object> row in Query(pop, "SELECT Id FROM INBOX WHERE Subject LIKE @t", "@t", "%" + tag + "%")) {
					Execute(pop, "DELETE FROM INBOX WHERE Id = @id", "@id", row["Id"]);
				}
			}
		}

		[TestMethod]
		public void TestConnectionLogsInAndAWrongPasswordFails() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				connection.TestConnection();
			}
			using (EmailConnection connection = new EmailConnection(Pop)) {
				connection.TestConnection();
			}
			// A wrong password fails at TestConnection and again on the first query.
			using (EmailConnection connection = new EmailConnection(Imap.Replace("Password=mailpass", "Password=wrong"))) {
				EmailException error = Assert.ThrowsException<EmailException>(() => connection.TestConnection());
				StringAssert.Contains(error.Message, "Authentication failed");
				Assert.ThrowsException<EmailException>(() => Query(connection, "SELECT Subject FROM INBOX"));
			}
			using (EmailConnection connection = new EmailConnection(Pop.Replace("Password=mailpass", "Password=wrong"))) {
				Assert.ThrowsException<EmailException>(() => connection.TestConnection());
			}
		}

		[TestMethod]
		public void StatementsTheMessageTableRefusesFailWithTheirReason() {
			using (EmailConnection connection = new EmailConnection(Imap)) {
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "INSERT INTO INBOX (To, Subject) VALUES ('mailtest@localhost', 'no body')")).Message, "You must specify a MessageBody");
				// Only one column may be set per UPDATE.
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "UPDATE INBOX SET Flags = 'Seen', Labels = 'x' WHERE Id = '1'")).Message, "cannot update multiple");
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "UPDATE INBOX SET Labels = 'x' WHERE Id = '1'")).Message, "limited to use with Google");
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "DELETE FROM INBOX WHERE Subject = 'x'")).Message, "must specify the Id");
				// A mailbox rename sets Mailbox, not Id.
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "UPDATE Mailboxes SET Id = 'x' WHERE Id = 'y'")).Message, "must specify a new mailbox name");
			}
			using (EmailConnection connection = new EmailConnection(Pop)) {
				// POP has no flags to set.
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "UPDATE INBOX SET Flags = 'Seen' WHERE Id = '1'")).Message, "Action not supported");
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "INSERT INTO INBOX (MessageBody) VALUES ('x')")).Message, "you must specify the ToEmail and Subject");
				StringAssert.Contains(Assert.ThrowsException<EmailException>(() => Execute(connection, "INSERT INTO Mailboxes (Mailbox) VALUES ('x')")).Message, "POP does not support mailboxes");
			}
		}
	}
}
