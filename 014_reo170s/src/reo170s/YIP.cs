using System;
using System.Globalization;
using System.IO;
using MailKit.Net.Pop3;
using MimeKit;

namespace reo170s
{
	/// <summary>
	/// The POP3 work of the POP operations (MailKit): E lists, B deletes, A connects, C disconnects, h gets a part.
	/// Ids are message numbers (1 = oldest) unless uidmode, then the server's UIDL.
	/// </summary>
	internal sealed class YIP
	{
		private readonly Iee rd;

		public YIP(Iee rd) {
			this.rd = rd;
		}

		private Pop3Client Open() {
			Pop3Client client = new Pop3Client();
			int timeout = nL.Xp(YYa.S(rd, "timeout")) ? 60 : nL.XO(YYa.S(rd, "timeout"));
			// Seconds become milliseconds, so 60 gives 60000. Zero or less gives -1, which means
			// no timeout.
			client.Timeout = timeout > 0 ? timeout * 1000 : -1;
			client.ServerCertificateValidationCallback = (s, c, h, e) => true;
			// SecureSocketOptions.None keeps the session plain: neither TLS nor STARTTLS is used.
			client.Connect(YYa.S(rd, "server"), nL.Xp(YYa.S(rd, "port")) ? 110 : nL.XO(YYa.S(rd, "port")), MailKit.Security.SecureSocketOptions.None);
			client.Authenticate(YYa.S(rd, "user"), YYa.S(rd, "password"));
			return client;
		}

		private static void Close(Pop3Client client) {
			// Disconnect errors are swallowed so that, inside a finally, they never replace the
			// operation's own exception. Dispose still runs.
			try { client.Disconnect(true); } catch (Exception) { }
			client.Dispose();
		}

		/// <summary>The 0-based index of an id.</summary>
		private int Index(Pop3Client client, string id) {
			if (nL.s(rd.to("uidmode"), false)) {
				// The position in the UIDL list is the same 0-based index that the other client
				// calls take.
				int index = client.GetMessageUids().IndexOf(id);
				if (index < 0) throw new nY("EmailError", "No message with the id " + id + ".");
				return index;
			}
			// Message number 1 is index 0.
			return nL.XO(id) - 1;
		}

		/// <summary>Lists the messages from startid (0: the newest) down to older ones, maxitems of them (0: all).</summary>
		public void E() {
			Pop3Client client = Open();
			try {
				int count = client.Count;
				// start is 0-based, and the loop walks down from it, newest first. With count 5
				// and startid "3", indexes 2, 1 and 0 are listed.
				int start = nL.Xp(rd.to("startid")) || rd.to("startid") == "0" ? count - 1 : Index(client, rd.to("startid"));
				// A LIMIT (maxitems then) is taken by the SQL layer after WHERE, ORDER BY and OFFSET: only a listing from startid stops at it.
				int max = nL.Xp(rd.to("maxitems")) || (rd.parser.GetSelect().GetLimit() > 0 && nL.Xp(rd.to("startid"))) ? 0 : nL.XO(rd.to("maxitems"));
				bool content = nL.s(rd.to("IncludeMessage"), false);
				bool uidMode = nL.s(rd.to("uidmode"), false);
				int listed = 0;
				// The loop stops below index 0 or at max rows. A start at or past count lists
				// nothing.
				for (int index = start; index >= 0 && index < count && (max <= 0 || listed < max); index--, listed++) {
					MimeMessage message;
					if (content) {
						message = client.GetMessage(index);
					} else {
						// Without IncludeMessage only the headers are fetched, so the body fields
						// stay unwritten.
						message = new MimeMessage(client.GetMessageHeaders(index));
					}
					// The id is written in the same form that Index reads back: a UID or a 1-based
					// number.
					rd.vG("id", uidMode ? client.GetMessageUid(index) : (index + 1).ToString(CultureInfo.InvariantCulture));
					rd.vG("size", client.GetMessageSize(index).ToString(CultureInfo.InvariantCulture));
					YYa.Output(rd, "", message, content);
					rd.tr();
				}
			} finally {
				Close(client);
			}
		}

		/// <summary>Deletes the message given by id.</summary>
		public void B() {
			Pop3Client client = Open();
			try {
				client.DeleteMessage(Index(client, rd.to("id")));
			} finally {
				Close(client);
			}
		}

		/// <summary>Connects and logs in.</summary>
		public void A() {
			Close(Open());
		}

		/// <summary>No connection is kept between operations, so there is none to close.</summary>
		public string C() {
			return "";
		}

		/// <summary>One part of the message given by id, base64 in pop:content.</summary>
		public void h() {
			Pop3Client client = Open();
			try {
				MimeMessage message = client.GetMessage(Index(client, rd.to("id")));
				rd.vG("pop:subject", message.Subject ?? "");
				rd.vG("pop:from", YYa.Addresses(message.From));
				rd.vG("pop:to", YYa.Addresses(message.To));
				Part(rd, message, "pop:content");
				rd.tr();
			} finally {
				Close(client);
			}
		}

		/// <summary>Writes the part named by partid (1-based) or partfilename; its data goes to localfile when given.</summary>
		internal static void Part(Iee rd, MimeMessage message, string contentName) {
			int index = 0;
			foreach (MimeEntity entity in message.BodyParts) {
				// Every body part is counted, including ones that are not MimePart, so partid
				// numbers match the part:id values that Output writes.
				index++;
				MimePart part = entity as MimePart;
				if (part == null) continue;
				if (nL.Xp(rd.to("partid")) ? !Irc.k(part.FileName, rd.to("partfilename")) : rd.to("partid") != index.ToString(CultureInfo.InvariantCulture)) continue;
				using (MemoryStream data = new MemoryStream()) {
					part.Content.DecodeTo(data);
					// The decoded data is written to localfile before the output values, in full.
					if (!nL.Xp(rd.to("localfile"))) File.WriteAllBytes(rd.to("localfile"), data.ToArray());
					rd.vG(contentName, Convert.ToBase64String(data.ToArray()));
					rd.vG("part:contenttype", part.ContentType.MimeType);
					rd.vG("part:size", data.Length.ToString(CultureInfo.InvariantCulture));
					rd.vG("part:filename", part.FileName ?? "");
				}
				// Only the first matching part is written.
				return;
			}
			throw new nY("EmailError", "The message has no such part.");
		}
	}
}
