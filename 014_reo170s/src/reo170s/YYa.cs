using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;

namespace reo170s
{
	/// <summary>
	/// The IMAP session the IMAP operations share: connects with the input's server, port, user and password
	/// (MailKit), and writes a message's fields as output names.
	/// </summary>
	internal sealed class YYa : IDisposable
	{
		internal readonly Iee rd;
		internal readonly ImapClient client = new ImapClient();

		/// <summary>An input, else the connection's setting of that name.</summary>
		internal static string S(Iee rd, string name) {
			return nL.Dp(rd.to(name), rd.U.GetConnectionProperty(name));
		}

		internal YYa(Iee rd) {
			this.rd = rd;
			int timeout = nL.Xp(S(rd, "timeout")) ? 60 : nL.XO(S(rd, "timeout"));
			// Seconds become milliseconds, and zero or less gives -1, no timeout.
			client.Timeout = timeout > 0 ? timeout * 1000 : -1;
			client.ServerCertificateValidationCallback = (s, c, h, e) => true;
			client.Connect(S(rd, "server"), nL.Xp(S(rd, "port")) ? 143 : nL.XO(S(rd, "port")), MailKit.Security.SecureSocketOptions.None);
			client.Authenticate(S(rd, "user"), S(rd, "password"));
		}

		internal IMailFolder Folder(string name, FolderAccess access) {
			IMailFolder folder = Irc.k(name, "INBOX") || nL.Xp(name) ? client.Inbox : client.GetFolder(name);
			// FolderAccess.None leaves the folder unselected, which is all that Append, Status,
			// Rename, Delete and a MoveTo target need.
			if (access != FolderAccess.None) folder.Open(access);
			return folder;
		}

		/// <summary>The UIDs of the input's ids (sequence numbers unless uidmode).</summary>
		internal IList<UniqueId> Ids(IMailFolder folder, string ids) {
			string set = string.Join(",", nL.Dq(nL.P(ids, ";", ","), ","));
			// The set is sent as the search text itself, prefixed by UID in uidmode, so the server
			// maps sequence numbers to UIDs.
			return nL.s(rd.to("uidmode"), false) ? ((ImapFolder)folder).Search("UID " + set).UniqueIds : ((ImapFolder)folder).Search(set).UniqueIds;
		}

		internal static string Addresses(InternetAddressList list) {
			return list == null ? "" : string.Join("; ", list.Select(a => a.ToString()));
		}

		internal static string Flags(MessageFlags? flags) {
			List<string> names = new List<string>();
			foreach (MessageFlags flag in new MessageFlags[] { MessageFlags.Seen, MessageFlags.Answered, MessageFlags.Flagged, MessageFlags.Deleted, MessageFlags.Draft, MessageFlags.Recent }) {
				// Names take the IMAP system-flag form, such as "\Seen", in this fixed order. Null
				// flags give "".
				if (flags.HasValue && (flags.Value & flag) != 0) names.Add("\\" + flag);
			}
			return string.Join(" ", names);
		}

		/// <summary>The flags of an input such as "\Seen,\Flagged" or "\Seen \Flagged".</summary>
		internal static MessageFlags ParseFlags(string text) {
			MessageFlags flags = MessageFlags.None;
			foreach (string name in (text ?? "").Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
				// Names match with any case once the backslash is stripped. An unknown name makes
				// Enum.Parse throw ArgumentException. Null or blank text gives None.
				flags |= (MessageFlags)Enum.Parse(typeof(MessageFlags), name.TrimStart('\\'), true);
			}
			return flags;
		}

		/// <summary>Writes the message fields the tables read (prefix "" for IMAP/POP listings).</summary>
		internal static void Output(Iee rd, string prefix, MimeMessage message, bool content) {
			rd.vG(prefix + "subject", message.Subject ?? "");
			rd.vG(prefix + "from", Addresses(message.From));
			rd.vG(prefix + "to", Addresses(message.To));
			rd.vG(prefix + "cc", Addresses(message.Cc));
			rd.vG(prefix + "bcc", Addresses(message.Bcc));
			// The offset is dropped: the value is the local wall-clock time without a zone.
			rd.vG(prefix + "date", message.Date.LocalDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
			if (content) {
				// The plain-text body wins over HTML.
				rd.vG(prefix + "body", message.TextBody ?? message.HtmlBody ?? "");
				using (MemoryStream headers = new MemoryStream()) {
					message.Headers.WriteTo(headers);
					rd.vG(prefix + "headers", System.Text.Encoding.UTF8.GetString(headers.ToArray()));
				}
			}
			int index = 0;
			foreach (MimeEntity part in message.BodyParts) {
				MimePart mime = part as MimePart;
				// Part columns are indexed by body-part position, and part:id is that position
				// plus 1.
				rd.tv().fH("part:id", (index + 1).ToString(CultureInfo.InvariantCulture), index);
				rd.tv().fH("part:contenttype", part.ContentType.MimeType, index);
				rd.tv().fH("part:filename", mime != null && mime.FileName != null ? mime.FileName : "", index);
				long size = 0;
				if (mime != null && mime.Content != null) {
					// The size is the decoded length, so each part is fully decoded. Entities that
					// are not MimePart report 0.
					using (MemoryStream data = new MemoryStream()) { mime.Content.DecodeTo(data); size = data.Length; }
				}
				rd.tv().fH("part:size", size.ToString(CultureInfo.InvariantCulture), index);
				if (content && mime != null && mime.IsAttachment) {
					// AttachmentData is written only with IncludeMessage and only for attachment
					// parts.
					using (MemoryStream data = new MemoryStream()) { mime.Content.DecodeTo(data); rd.tv().fH("AttachmentData", Convert.ToBase64String(data.ToArray()), rd.tv().cf("AttachmentData")); }
				}
				index++;
			}
		}

		/// <summary>A message from the input: from/to/cc/bcc/subject, text or html, attachments (files or base64 data).</summary>
		internal static MimeMessage Compose(Iee rd) {
			MimeMessage message = new MimeMessage();
			// MailboxAddress.Parse throws ParseException on an address it cannot read, and the
			// message is never built.
			message.From.Add(MailboxAddress.Parse(nL.Dp(rd.to("from"), S(rd, "user"))));
			foreach (string name in new string[] { "to", "cc", "bcc" }) {
				InternetAddressList list = name == "to" ? message.To : name == "cc" ? message.Cc : message.Bcc;
				foreach (string address in nL.Dq(nL.P(rd.to(name), ";", ","), ",")) list.Add(MailboxAddress.Parse(address));
			}
			message.Subject = rd.to("subject");
			if (!nL.Xp(rd.to("date"))) message.Date = DateTimeOffset.Parse(rd.to("date"), CultureInfo.InvariantCulture);
			if (!nL.Xp(rd.to("importance"))) message.Headers["Importance"] = rd.to("importance");
			if (!nL.Xp(rd.to("priority"))) message.Headers["Priority"] = rd.to("priority");
			if (!nL.Xp(rd.to("sensitivity"))) message.Headers["Sensitivity"] = rd.to("sensitivity");
			BodyBuilder body = new BodyBuilder();
			// When html is given, text is ignored.
			if (!nL.Xp(rd.to("html"))) body.HtmlBody = rd.to("html"); else body.TextBody = rd.to("text");
			for (int i = 0; i < rd.input.cf("attachment"); i++) {
				string file = rd.input.qe("attachment", i);
				// The i-th attachmentData is the content of the i-th attachment, named only by its
				// file name. Attachments past the data are read from disk.
				if (i < rd.input.cf("attachmentData")) {
					body.Attachments.Add(Path.GetFileName(file), Convert.FromBase64String(rd.input.qe("attachmentData", i)));
				} else {
					body.Attachments.Add(file);
				}
			}
			message.Body = body.ToMessageBody();
			return message;
		}

		public void Dispose() {
			// Disconnect errors are swallowed so that they never mask an error from Run. The
			// client is disposed either way.
			try { if (client.IsConnected) client.Disconnect(true); } catch (Exception) { }
			client.Dispose();
		}
	}

	/// <summary>Base of the IMAP operations: each runs in its own session.</summary>
	internal abstract class YYb : IX
	{
		public string b() { return ""; }
		public void ff(Iee rd) {
			// Each operation opens its own connection, and it is disposed even when Run throws.
			using (YYa imap = new YYa(rd)) {
				Run(imap, rd);
			}
		}
		protected abstract void Run(YYa imap, Iee rd);
	}

	/// <summary>imapSearch: messages of a mailbox matching the search criteria / ids, sorted, up to maxitems (plus the OFFSET under a LIMIT).</summary>
	internal class YYd : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			ImapFolder folder = (ImapFolder)imap.Folder(rd.to("mailbox"), FolderAccess.ReadOnly);
			bool uidMode = nL.s(rd.to("uidmode"), false);
			string query = "";
			// The id list and the search criteria are joined by a space, which IMAP reads as AND.
			if (!nL.Xp(rd.to("messagestolist"))) query = (uidMode ? "UID " : "") + string.Join(",", nL.Dq(rd.to("messagestolist"), ","));
			// FromFriendlyName is searched as FROM (the From header holds the name); the rows keep the exact match.
			if (!nL.Xp(rd.to("searchcriteria"))) query = (query + " " + Regex.Replace(rd.to("searchcriteria"), "(\"(?:[^\"\\\\]|\\\\.)*\")|\\bFROMFRIENDLYNAME\\b", m => m.Groups[1].Success ? m.Value : "FROM")).Trim();
			// An empty query would be invalid IMAP, so it becomes ALL.
			if (query.Length == 0) query = "ALL";
			IList<UniqueId> uids;
			if (!nL.Xp(rd.to("sortcriteria"))) {
				// For example, sortcriteria "REVERSE DATE" sends "(REVERSE DATE) UTF-8 ALL". This
				// needs the server's SORT extension.
				uids = folder.Sort("(" + rd.to("sortcriteria") + ") UTF-8 " + query).UniqueIds;
			} else {
				uids = folder.Search(query).UniqueIds;
			}
			int max = nL.Xp(rd.to("maxitems")) ? 0 : nL.XO(rd.to("maxitems"));
			// maxitems is the LIMIT there: the SQL layer skips the OFFSET rows before it takes them, and under a WHERE
			// (which IMAP's search matches more loosely than the rows' filter) it takes them from every message found.
			if (max > 0 && rd.parser.GetSelect().GetLimit() > 0) max = rd.parser.GetSelect().GetCriteria() != null ? 0 : max + Math.Max(rd.parser.GetSelect().GetOffset(), 0);
			// The first max are kept in the server's search or sort order.
			if (max > 0 && uids.Count > max) uids = uids.Take(max).ToList();
			Fetch(folder, uids, rd, uidMode);
		}

		internal static void Fetch(ImapFolder folder, IList<UniqueId> uids, Iee rd, bool uidMode) {
			if (uids.Count == 0) return;
			bool content = nL.s(rd.to("IncludeMessage"), false);
			Dictionary<UniqueId, IMessageSummary> summaries = new Dictionary<UniqueId, IMessageSummary>();
			// One round trip fetches every summary. A UID the server no longer returns is skipped
			// below.
			foreach (IMessageSummary summary in folder.Fetch(uids, MessageSummaryItems.UniqueId | MessageSummaryItems.Flags | MessageSummaryItems.Size | MessageSummaryItems.InternalDate)) {
				summaries[summary.UniqueId] = summary;
			}
			foreach (UniqueId uid in uids) {
				IMessageSummary summary;
				if (!summaries.TryGetValue(uid, out summary)) continue;
				// Only the HEADER section is read. Its body is replaced by an empty text part,
				// whose part row is then removed.
				MimeMessage message = content ? folder.GetMessage(uid) : MimeMessage.Load(folder.GetStream(uid, "HEADER"));
				if (!content) message.Body = new TextPart("plain") { Text = "" };
				// summary.Index is the 0-based sequence number.
				rd.vG("id", uidMode ? uid.Id.ToString(CultureInfo.InvariantCulture) : (summary.Index + 1).ToString(CultureInfo.InvariantCulture));
				YYa.Output(rd, "", message, content);
				if (!content) foreach (string part in new string[] { "part:id", "part:contenttype", "part:filename", "part:size" }) rd.tv().cm(part);
				rd.vG("size", summary.Size.HasValue ? summary.Size.Value.ToString(CultureInfo.InvariantCulture) : "0");
				rd.vG("flags", YYa.Flags(summary.Flags));
				rd.tr();
			}
		}
	}

	/// <summary>imapListMessages: every message of a mailbox, up to maxitems.</summary>
	internal class YYO : YYd { }

	/// <summary>imapPut: appends the composed message to a mailbox (IMAP APPEND).</summary>
	internal class YYs : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.None);
			MimeMessage message = YYa.Compose(rd);
			// The composed Date also becomes the message's internal date.
			UniqueId? uid = folder.Append(message, YYa.ParseFlags(rd.to("flags")), message.Date);
			rd.vG("success", "true");
			// An id is written only when the server returns the appended UID.
			if (uid.HasValue) rd.vG("id", uid.Value.Id.ToString(CultureInfo.InvariantCulture));
			rd.tr();
		}
	}

	/// <summary>imapSetFlags: sets the flags of the messages given by id.</summary>
	internal class YYh : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.ReadWrite);
			// The given flags replace the existing ones. Passing true asks the server not to echo
			// the new flags back.
			folder.SetFlags(imap.Ids(folder, rd.to("id")), YYa.ParseFlags(rd.to("flags")), true);
			rd.vG("success", "true");
			rd.tr();
		}
	}

	/// <summary>imapSetLabels: sets the Gmail labels of the messages given by id.</summary>
	internal class YYP : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.ReadWrite);
			// Labels are split on spaces, and they replace the messages' existing labels.
			folder.SetLabels(imap.Ids(folder, rd.to("id")), nL.Dq(nL.Dp(rd.to("labels"), rd.to("flags")), " ").ToList(), true);
			rd.vG("success", "true");
			rd.tr();
		}
	}

	/// <summary>imapMove: moves the messages given by id to the destination mailbox.</summary>
	internal class YYU : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.ReadWrite);
			folder.MoveTo(imap.Ids(folder, rd.to("id")), imap.Folder(rd.to("destination"), FolderAccess.None));
			rd.vG("success", "true");
			rd.tr();
		}
	}

	/// <summary>imapDelete: marks the messages given by id deleted and expunges them.</summary>
	internal class YIz : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.ReadWrite);
			IList<UniqueId> uids = imap.Ids(folder, rd.to("id"));
			folder.AddFlags(uids, MessageFlags.Deleted, true);
			// Expunging by these UIDs leaves other messages already flagged \Deleted in place.
			folder.Expunge(uids);
			rd.vG("success", "true");
			rd.tr();
		}
	}

	/// <summary>imapGetMailboxInfo: the counts of one mailbox.</summary>
	internal class YYj : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.None);
			// Status fills Count, Recent and Unread without selecting the folder.
			folder.Status(StatusItems.Count | StatusItems.Recent | StatusItems.Unread);
			rd.vG("mailbox", folder.FullName);
			rd.vG("messages", folder.Count.ToString(CultureInfo.InvariantCulture));
			rd.vG("recent", folder.Recent.ToString(CultureInfo.InvariantCulture));
			// The same count is written under two output names.
			rd.vG("messagecount", folder.Count.ToString(CultureInfo.InvariantCulture));
			rd.vG("unreadmessagecount", folder.Unread.ToString(CultureInfo.InvariantCulture));
			rd.tr();
		}
	}

	/// <summary>imapListMailboxes: the mailboxes whose name matches searchcriteria (* any text, % any text within a level).</summary>
	internal class YYe : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			string pattern = nL.Dp(rd.to("searchcriteria"), "*");
			// "Work/%" becomes ^Work/[^/]*$. This treats '/' as the hierarchy separator.
			System.Text.RegularExpressions.Regex match = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("%", "[^/]*") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			// Only the first personal namespace is listed. The false means unsubscribed folders
			// are included too.
			foreach (IMailFolder folder in imap.client.GetFolders(imap.client.PersonalNamespaces[0], false)) {
				// Nonexistent or unselectable folders are skipped, because Status cannot be asked
				// of them.
				if ((folder.Attributes & (FolderAttributes.NonExistent | FolderAttributes.NoSelect)) != 0 || !match.IsMatch(folder.FullName)) continue;
				rd.vG("mailbox", folder.FullName);
				if (!nL.s(rd.to("outputMailboxOnly"), false)) {
					folder.Status(StatusItems.Count | StatusItems.Recent);
					rd.vG("messages", folder.Count.ToString(CultureInfo.InvariantCulture));
					rd.vG("recent", folder.Recent.ToString(CultureInfo.InvariantCulture));
				}
				rd.tr();
			}
		}
	}

	/// <summary>imapCreateMailbox.</summary>
	internal class YIa : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			// The mailbox is created under the first personal namespace. The true makes it able to
			// hold messages.
			imap.client.GetFolder(imap.client.PersonalNamespaces[0]).Create(rd.to("mailbox"), true);
			rd.vG("success", "true");
			rd.tr();
		}
	}

	/// <summary>imapRenameMailbox: gives the mailbox "mailbox" the name "newname".</summary>
	internal class YYr : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.None);
			// The mailbox keeps its parent, so only the last name level changes.
			folder.Rename(folder.ParentFolder, rd.to("newname"));
			rd.vG("success", "true");
			rd.tr();
		}
	}

	/// <summary>imapDeleteMailbox.</summary>
	internal class YYt : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			imap.Folder(rd.to("mailbox"), FolderAccess.None).Delete();
			rd.vG("success", "true");
			rd.tr();
		}
	}

	/// <summary>imapGetPart: one part of a message (by partid or partfilename), base64 in imap:content.</summary>
	internal class YYM : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			IMailFolder folder = imap.Folder(rd.to("mailbox"), FolderAccess.ReadOnly);
			// Only the first matching message is read. When nothing matches, indexing the empty
			// list throws ArgumentOutOfRangeException.
			MimeMessage message = folder.GetMessage(imap.Ids(folder, rd.to("id"))[0]);
			rd.vG("imap:subject", message.Subject ?? "");
			rd.vG("imap:from", YYa.Addresses(message.From));
			rd.vG("imap:to", YYa.Addresses(message.To));
			rd.vG("imap:date", message.Date.LocalDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
			YIP.Part(rd, message, "imap:content");
			rd.tr();
		}
	}

	/// <summary>imapConnect: logs in and reports it.</summary>
	internal class YIG : YYb
	{
		protected override void Run(YYa imap, Iee rd) {
			rd.vG("status", "Successfully connected.");
			rd.tr();
		}
	}

	/// <summary>imapDisconnect: no connection is kept between operations, so there is none to close.</summary>
	internal class YYY : IX
	{
		public string b() { return ""; }
		public void ff(Iee rd) {
			rd.vG("status", "");
			rd.tr();
		}
	}

	/// <summary>smtpSendMessage: sends the composed message through the SMTP server (login only where the server offers it).</summary>
	internal class YIF : IX
	{
		public string b() { return ""; }
		public void ff(Iee rd) {
			MimeMessage message = YYa.Compose(rd);
			using (MailKit.Net.Smtp.SmtpClient client = new MailKit.Net.Smtp.SmtpClient()) {
				client.ServerCertificateValidationCallback = (s, c, h, e) => true;
				client.Connect(nL.Dp(YYa.S(rd, "smtpserver"), YYa.S(rd, "server")), nL.Xp(YYa.S(rd, "smtpport")) ? 25 : nL.XO(YYa.S(rd, "smtpport")), MailKit.Security.SecureSocketOptions.None);
				// The login is skipped when the server does not advertise AUTH.
				if ((client.Capabilities & MailKit.Net.Smtp.SmtpCapabilities.Authentication) != 0) client.Authenticate(YYa.S(rd, "user"), YYa.S(rd, "password"));
				client.Send(message);
				// QUIT is sent before the using block disposes the client.
				client.Disconnect(true);
			}
			rd.vG("success", "true");
			rd.tr();
		}
	}
}
