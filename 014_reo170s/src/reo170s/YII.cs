/*
 * Runs mail statements and describes the mail tables. YII takes a parsed statement, normalises
 * string options on c and picks an IMAP or POP branch by the value a. That branch stores an
 * operation name in w and an instance in B, then hands off through I.fJ with itself as callback.
 * Each result row comes back through vr. queryInfo, statementType, includeMessage,
 * downloadAttachments and countType are set before the hand-off and read in vr, so
 * ExecuteStatement must run first. YIY emits a fixed column list, and YIc emits mailbox names that
 * ResolveMailboxNames later maps back to full names.
 */
using System;
using System.Data.CData.Email;
using EvdeFen.Sql;
using System.Globalization;

namespace reo170s
{
	internal class YII : YtG, IX, qM
	{
		/// <summary>
		/// Taken from Mailbox at the end of ExecuteStatement, after ResolveMailboxNames. vr writes
		/// it onto each row when I.to("location") yields nothing.
		/// </summary>
		protected internal string currentMailbox = "";
		/// <summary>
		/// Set only by the Count branch of PrepareImap. When non-empty, vr copies a count value
		/// onto the row and skips all message processing.
		/// </summary>
		protected internal string countType = "";
		/// <summary>
		/// True for SELECT with IncludeMessage set, or forced when a single message id is
		/// requested. When false, vr writes placeholder text into MessageBody, Headers and
		/// AttachmentData.
		/// </summary>
		protected internal bool includeMessage = false;
		protected internal bool downloadAttachments = false;
		protected internal Yta queryInfo = null;
		protected internal StatementType statementType;

		/// <summary>
		/// partFields and partColumns are parallel arrays that SplitParts and JoinParts read by
		/// index, so entry i of one pairs with entry i of the other. Both arrays must keep the same
		/// length and order. part:filename appears twice, so Attachments and PartFilenames are
		/// built from the same indexed values.
		/// </summary>
		protected internal static string[] partFields = { "part:filename", "AttachmentData", "part:contenttype", "part:filename", "part:id", "part:size" };
		protected internal static string[] partColumns = { "Attachments", "AttachmentData", "PartContentTypes", "PartFilenames", "PartIds", "PartSizes" };

		public string b() {
			string result = null;
			return result;
		}
		
		public void ff(Iee context) {
			ExecuteStatement(context);
		}
		
		/// <summary>
		/// O(context) runs first because every later step reads t, c and U. The options written
		/// into c below feed PrepareImap and PreparePop, so they must be normalised before either
		/// is called.
		/// </summary>
		protected internal void ExecuteStatement(Iee context) {
			O(context);

			// The statement may be null. In that case V and the table name are not set on
			// queryInfo, but queryInfo.l(t) still runs.
			SqlStatement statement = t.GetStatement();
			queryInfo = new Yta();
			if(statement != null) {
				V = eX.Q(I, statement.GetTableName());
				queryInfo.j(V);
			}
			queryInfo.l(t);
			statementType = t.GetStatementType();

			// Reads the format vr writes into rows@next, which is nextpageindex;messagestolist.
			// For example, 40;5,6 puts 40 into startpageindex and 5,6 into messagestolist. A value
			// without a semicolon is used whole as the start index.
			string nextPage = c.cb("rows@next");
			if(nL.Xp(nextPage) == false) {
				if(nextPage.Contains(";")) {
					c.qr("startpageindex", Irc.Q(nextPage, 0, nextPage.IndexOf(";")));
					c.qr("messagestolist", Irc.x(nextPage, nextPage.IndexOf(";")+1));
				} else {
					c.qr("startpageindex", nextPage);
				}
			}
			// A user containing gmail.com or google.com sets isgmailspecial. PrepareImap requires
			// that flag before it allows a Labels update.
			if(nL.Xp(c.cb("user")) == false) {
				if(c.cb("user").ToLower().Contains("gmail.com") || c.cb("user").ToLower().Contains("google.com")) {
					c.qr("isgmailspecial", "true");
				}
			}
			// Any EmailService other than gmail forces the label, thread and message-id switches
			// to FALSE before they are normalised below.
			if(nL.Xp(c.cb("EmailService")) == false) {
				string service = c.cb("EmailService").ToLower();
				if(service.Equals("gmail")) {
					c.qr("isgmailspecial", "true");
				} else {
					c.qr("ShowLabels", "FALSE");
					c.qr("ShowThreadId", "FALSE");
					c.qr("ShowMsgID", "FALSE");
				}
			}
			if(nL.Xp(c.cb("Mailbox"))) {
				c.qr("Mailbox", c.cb("table"));
			}
			// With the IncludeMessage connection property, ItemsPerPage is always 25 and overrides
			// any given value. Otherwise 1000 is used only when ItemsPerPage is not given.
			if(nL.s(U.GetConnectionProperty("IncludeMessage"), false)) {
				c.qr("ItemsPerPage", "25");
			} else if(nL.Xp(c.cb("ItemsPerPage"))) {
				c.qr("ItemsPerPage", "1000");
			}
			// Each switch is replaced by the upper-cased text of nL.s with invariant culture, so
			// True becomes TRUE. The defaults here are uidmode false, IsHTML true,
			// ShowLabels/ThreadId/MsgId true and Overwrite false. The INSERT branches rely on
			// IsHTML being set so they can compare it with "true".
			c.qr("uidmode", nL.s(c.cb("uidmode"), false).ToString().ToUpper(CultureInfo.InvariantCulture));
			c.qr("IsHTML", nL.s(c.cb("IsHTML"), true).ToString().ToUpper(CultureInfo.InvariantCulture));
			c.qr("ShowLabels", nL.s(c.cb("ShowLabels"), true).ToString().ToUpper(CultureInfo.InvariantCulture));
			c.qr("ShowThreadId", nL.s(c.cb("ShowThreadId"), true).ToString().ToUpper(CultureInfo.InvariantCulture));
			c.qr("ShowMsgId", nL.s(c.cb("ShowMsgId"), true).ToString().ToUpper(CultureInfo.InvariantCulture));
			c.qr("Overwrite", nL.s(c.cb("Overwrite"), false).ToString().ToUpper(CultureInfo.InvariantCulture));
			// Only SELECT can turn includeMessage on here. INSERT, UPDATE and DELETE start with it
			// false.
			includeMessage = ((t.GetStatementType() == StatementType.SELECT) && nL.s(c.cb("IncludeMessage"), false));
			downloadAttachments = nL.s(c.cb("DownloadAttachments"), false);

			// Only IMAP copies count, sort and search criteria from queryInfo. Any protocol other
			// than IMAP or POP throws nY before any operation is chosen.
			if(Irc.k(a, "IMAP")) {
				c.qr("count", queryInfo.W());
				c.qr("sortcriteria", queryInfo.p());
				c.qr("searchcriteria", queryInfo.T());
				PrepareImap(c);
			} else if(Irc.k(a, "POP")) {
				PreparePop(c);
			} else {
				throw new nY("EmailError", "Unsupported protocol: [" + a + "]. Valid values are IMAP,POP.");
			}
			// maxitems is written only when queryInfo.C() is positive. This can override the
			// maxitems of 1 that PreparePop sets for a single id.
			if(queryInfo.C() > 0) {
				c.qr("maxitems", nL.Xt(queryInfo.C()));
			}
			// Splitting runs after the Prepare step, so the part columns are split for every
			// statement type.
			SplitParts(c, partFields, partColumns);
			ResolveMailboxNames();
			if(nL.Xp(c.cb("Mailbox")) == false) {
				currentMailbox = c.cb("Mailbox");
			}
			// B was assigned by PrepareImap or PreparePop; without that assignment the hand-off
			// below has no operation.
			E();
			I.fJ(base.B, c, this);
		}
		
		/// <summary>
		/// Runs once per result row. With countType set, it copies messagecount or
		/// unreadmessagecount into count. Otherwise it fills display columns for statements, or
		/// passes a message id on for stored procedures. Both paths end with I.tr().
		/// </summary>
		public void vr(IUs row) {
			if(nL.Xp(countType) == false) {
				if(nL.Dm(countType, "allmail")) {
					row.qr("count", row.cb("messagecount"));
				} else if(nL.Dm(countType, "unread")) {
					row.qr("count", row.cb("unreadmessagecount"));
				}
			} else {
				if(t.IsStoredProcedure() == false) {
					if(nL.Xp(I.to("location")) == false) {
						row.qr("Mailbox", I.to("location"));
					} else {
						row.qr("Mailbox", currentMailbox);
					}

					// An empty body is replaced by explanatory text only when includeMessage is
					// false. Otherwise MessageBody gets the body as it is, even when empty.
					if(nL.Xp(row.cb("body")) && includeMessage == false) {
						row.qr("MessageBody", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
					} else {
						row.qr("MessageBody", row.cb("body"));
					}
					if(nL.Xp(row.cb("headers")) && includeMessage == false) {
						row.qr("Headers", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
					}
					// Whenever includeMessage is false, AttachmentData is replaced by the
					// placeholder even if data is present. With includeMessage true, it is
					// replaced only when there are no AttachmentData entries and downloads are
					// off.
					if((row.cf("AttachmentData") == 0 && downloadAttachments == false) || includeMessage == false) {
						row.qr("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
					}

					// Runs only when from ends in >. For Name <box@host>, from becomes box@host
					// and fromfriendlyname becomes Name with double quotes removed. Without <,
					// IndexOf gives -1, so from only loses its last character and no friendly name
					// is set.
					string from = row.cb("from");
					if((nL.Xp(from) == false) && nL.Dm(Irc.Q(from, from.Length-1, from.Length), ">")) {
						row.qr("from", Irc.Q(from, from.IndexOf("<")+1, from.Length-1));
						if(from.IndexOf("<") >= 0) {
							string friendlyName = Irc.Q(from, 0, from.IndexOf("<"));
							row.qr("fromfriendlyname", nL.Rm(nL.P(friendlyName, "\"", "")));
						}
					}

					// Builds the paging token that ExecuteStatement splits at its first semicolon
					// on the next call.
					if(nL.Xp(row.cb("nextpageindex")) == false) {
						if(nL.Xp(row.cb("messagestolist")) == false) {
							row.qr("rows@next", row.cb("nextpageindex") + ";" + row.cb("messagestolist"));
						} else {
							row.qr("rows@next", row.cb("nextpageindex"));
						}
					}
					// Turns the indexed part values into semicolon lists in the table columns, for
					// example Attachments and PartFilenames.
					JoinParts(row, partFields, partColumns);

					// For popGetPart, the raw part keys are removed after size and filename are
					// copied into their plain keys. The body check removes pop:body, not body.
					if(w.Equals("popGetPart")) {
						if(nL.Xp(row.cb("part:id")) == false) {
							row.cm("part:id");
						}
						if(nL.Xp(row.cb("part:contenttype")) == false) {
							row.cm("part:contenttype");
						}
						if(nL.Xp(row.cb("part:size")) == false) {
							row.qr("size", row.cb("part:size"));
							row.cm("part:size");
						}
						if(nL.Xp(row.cb("part:filename")) == false) {
							row.qr("filename", row.cb("part:filename"));
							row.cm("part:filename");
						}
						if(nL.Xp(row.cb("body")) == false) {
							row.cm("pop:body");
						}
					}
				} else {
					// The message id is read from the row before I.tv().cm(null) runs, and is then
					// written as messageid.
					string messageId = row.cb("ggl:messageid");
					I.tv().cm(null);
					I.vG("messageid", messageId);
				}
			}
			I.tr();
		}

		/// <summary>
		/// Chooses w and B from the statement type and checks the inputs each operation needs. It
		/// throws YYv errors for missing values and for unsupported statements.
		/// </summary>
		private void PrepareImap(IUs input) {
			if(statementType == StatementType.SELECT) {
				// A Count input turns the query into a mailbox listing with YIt, the same type YIc
				// uses to list tables, and the table value becomes the Id.
				if(nL.Xp(input.cb("Count")) == false) {
					countType = input.cb("Count");
					input.qr("Id", input.cb("table"));
					w = "emailadoMailboxes";
					B = new YIt();
				} else if(nL.Xp(queryInfo.x()) == false) {
					// Ids are only expanded when messagestolist is empty. A paging token from
					// rows@next has already supplied the list, so it takes precedence.
					if(nL.Xp(input.cb("messagestolist"))) {
						string ids = queryInfo.x();
						// Ranges are expanded one number at a time, so 1:3,7 becomes 1,2,3,7. A
						// range whose lower bound exceeds its upper bound adds nothing, and only
						// the first two pieces of a:b:c are used.
						if(ids.Contains(":")) {
							string[] ranges = ids.Split(',');
							string list = "";
							string separator = ",";
							for(int i = 0; i < ranges.Length; ++i) {
								if(ranges[i].Contains(":")) {
									string[] bounds = ranges[i].Split(':');
									for(int id = nL.XO(bounds[0]); id <= nL.XO(bounds[1]); ++id) {
										if(list.Length > 0) {
											list += separator;
										}
										list += id;
									}
								} else {
									if(list.Length > 0) {
										list += separator;
									}
									list += ranges[i];
								}
							}
							input.qr("messagestolist", list);
						} else {
							// A single id with no comma or colon forces IncludeMessage, so the
							// full message is returned for it.
							if(ids.Contains(",") == false) {
								input.qr("IncludeMessage", "TRUE");
								includeMessage = true;
							}
							input.qr("messagestolist", ids);
						}
					}
					w = "imapSearch";
					B = new YYd();
				} else {
					// Search is chosen over a plain listing when SearchCriteria is given or
					// uidmode is on.
					if(nL.Xp(input.cb("SearchCriteria")) == false || nL.s(input.cb("uidmode"), false)) {
						w = "imapSearch";
						B = new YYd();
					} else {
						w = "imapListMessages";
						B = new YYO();
					}
				}
			} else if((statementType == StatementType.INSERT) || t.IsStoredProcedure()) {
				// Throws only when To or Subject is missing and Mailbox is also missing. A Mailbox
				// alone is enough to put a message.
				if((nL.Xp(input.cb("To")) || nL.Xp(input.cb("Subject"))) && nL.Xp(input.cb("Mailbox"))) {
					throw YYv.I("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
				}
				if(nL.Xp(input.cb("To")) == false) {
					string to = input.cb("To");
					// Semicolons in To become commas, so a;b becomes a,b.
					input.qr("To", nL.P(to, ";", ","));
				}
				if(nL.Xp(input.cb("MessageBody")) == false) {
					if(input.cb("IsHTML").ToLower(CultureInfo.InvariantCulture).Equals("true")) {
						input.qr("html", input.cb("MessageBody"));
					} else {
						input.qr("text", input.cb("MessageBody"));
					}
				} else {
					throw YYv.I("MailMessages", "You must specify a MessageBody.");
				}
				// When To and Subject are both given, the message is sent by smtpSendMessage even
				// if Mailbox is also set. imapPut is chosen only when Mailbox is the remaining
				// target.
				if(nL.Xp(input.cb("To")) == false && nL.Xp(input.cb("Subject")) == false) {
					w = "smtpSendMessage";
					B = new YIF();
				} else if(nL.Xp(input.cb("Mailbox")) == false) {
					w = "imapPut";
					B = new YYs();
				}

				if(nL.Xp(input.cb("Attachment")) == false) {
					SplitParts(input, new string[]{"attachment"}, new string[]{"Attachment"});
				}
				if(nL.Xp(input.cb("AttachmentData")) == false) {
					SplitParts(input, new string[]{"attachmentData"}, new string[]{"AttachmentData"});
					// The two lists must have equal item counts, so two file names need exactly
					// two data entries.
					if(input.cf("Attachment") != input.cf("AttachmentData")) {
						throw YYv.I("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
					}
				}
			} else if(statementType == StatementType.UPDATE) {
				// Each group is false only when both of its values are present. So the update
				// throws when any two of Labels, Flags and DestinationMailbox are given together.
				if((nL.Xp(I.to("Labels")) || nL.Xp(I.to("Flags"))) == false || (nL.Xp(I.to("DestinationMailbox")) || nL.Xp(I.to("Labels"))) == false || (nL.Xp(I.to("DestinationMailbox")) || nL.Xp(I.to("Flags"))) == false) {
					throw YYv.I("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.");
				} else if(nL.Xp(I.to("Labels")) == false) {
					if(nL.s(input.cb("isgmailspecial"), false) == false) {
						throw YYv.I("MailMessages", "This feature is limited to use with Google only.");
					}
					w = "imapSetLabels";
					B = new YYP();
				} else if(nL.Xp(I.to("Flags")) == false) {
					// Each flag gets a backslash prefix, so SEEN,FLAGGED becomes \SEEN,\FLAGGED.
					string[] flags = nL.Dq(I.to("Flags"), ",");
					Irv builder = new Irv();
					foreach(string flag in flags) {
						builder.cP((builder.V() == 0 ? "\\" + flag : ",\\" + flag));
					}
					input.qr("flags", builder.ToString());
					w = "imapSetFlags";
					B = new YYh();
				} else if(nL.Xp(I.to("Mailbox")) == false) {
					w = "imapMove";
					B = new YYU();
					// The new Mailbox value becomes the destination, and the source mailbox is
					// taken from Table.
					input.qr("destination", I.to("Mailbox"));
					input.qr("Mailbox", input.cb("Table"));
					if(nL.Xp(input.cb("Mailbox")) || nL.Xp(input.cb("Id"))) {
						throw YYv.I("MailMessages", "You must specify both the the Message Id of the message you want to move.");
					}
				} else {
					throw YYv.I("MailMessages", "You cannot update this column.");
				}
			} else if(statementType == StatementType.DELETE) {
				if(nL.Xp(I.to("Id"))) {
					throw YYv.I("MailMessages", "You must specify the Id of the mail item to delete.");
				}
				w = "imapDelete";
				B = new YIz();
			} else {
				throw YYv.I("MailMessages", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
			}
		}
		
		/// <summary>
		/// Mirrors PrepareImap's send and delete checks, but has no UPDATE branch and no
		/// put-to-mailbox fallback. INSERT here always requires both To and Subject.
		/// </summary>
		private void PreparePop(IUs input) {
			if(statementType == StatementType.SELECT) {
				// A SELECT with an id reads just that message by setting startid, maxitems 1 and
				// IncludeMessage.
				if(nL.Xp(input.cb("id")) == false) {
					input.qr("startid", input.cb("id"));
					input.qr("maxitems", "1");
					input.qr("IncludeMessage", "TRUE");
					includeMessage = true;
				}
				w = "popListMessages";
				B = new YIh();
			} else if(statementType == StatementType.DELETE) {
				if(nL.Xp(I.to("Id"))) {
					throw YIb.R("MailMessages", "You must specify the Id of the mail item to delete.");
				}
				w = "popDelete";
				B = new YIr();
			} else if((statementType == StatementType.INSERT) || t.IsStoredProcedure()) {
				if(nL.Xp(input.cb("To")) || nL.Xp(input.cb("Subject"))) {
					throw YIb.R("MailMessages", "To send an email, you must specify the ToEmail and Subject.");
				}
				if(nL.Xp(input.cb("To")) == false) {
					input.qr("To", nL.P(input.cb("To"), ";", ","));
				}
				if(nL.Xp(input.cb("MessageBody")) == false) {
					if(input.cb("IsHTML").ToLower(CultureInfo.InvariantCulture).Equals("true")) {
						input.qr("html", input.cb("MessageBody"));
					} else {
						input.qr("text", input.cb("MessageBody"));
					}
				} else {
					throw YIb.R("MailMessages", "You must specify a MessageBody.");
				}
				w = "smtpSendMessage";
				B = new YIF();
				if(nL.Xp(input.cb("Attachment")) == false) {
					SplitParts(input, new string[]{"attachment"}, new string[]{"Attachment"});
				}
				if(nL.Xp(input.cb("AttachmentData")) == false) {
					SplitParts(input, new string[]{"attachmentData"}, new string[]{"AttachmentData"});
					if(input.cf("Attachment") != input.cf("AttachmentData")) {
						throw YIb.R("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
					}
				}
			} else {
				throw YIb.R("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.");
			}
		}
		
		/// <summary>
		/// For each column that has entries, it splits the column text at semicolons, trims each
		/// piece and stores it under the paired field at its position. Empty pieces keep their
		/// index. PartFilenames also has double quotes stripped, so "a.txt"; "b.pdf" becomes a.txt
		/// at 0 and b.pdf at 1.
		/// </summary>
		protected internal void SplitParts(IUs row, string[] fields, string[] columns) {
			for(int i = 0; i < fields.Length; ++i) {
				if(row.cf(columns[i]) > 0) {
					string[] parts = row.cb(columns[i]).Split(';');
					for(int index = 0; index < parts.Length; ++index) {
						string part = parts[index].Trim();
						if(columns[i].Equals("PartFilenames")) {
							row.fH(fields[i], nL.P(part, "\"", ""), index);
						} else {
							row.fH(fields[i], part, index);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Reverses SplitParts by joining the indexed values with "; ", quoting each PartFilenames
		/// entry, so a.txt and b.pdf become "a.txt"; "b.pdf". A column is written only when its
		/// field has at least one value.
		/// </summary>
		protected internal void JoinParts(IUs row, string[] fields, string[] columns) {
			for(int i = 0; i < fields.Length; ++i) {
				int count = row.cf(fields[i]);
				string joined = "";
				if(count > 0) {
					for(int index = 0; index < count; ++index) {
						if(joined.Length > 0) {
							joined += "; ";
						}
						if(columns[i].Equals("PartFilenames")) {
							joined += "\"" + row.qe(fields[i], index) + "\"";
						} else {
							joined += row.qe(fields[i], index);
						}
					}
					row.qr(columns[i], joined);
				}
			}
		}
		
		/// <summary>
		/// Replaces mailbox and destination with the other:FullTableName of every table that Irc.k
		/// matches, which is the full name YIc.vr keeps. Once a value is replaced, later tables are
		/// compared with the full name. Any exception is swallowed, so replacements made before it
		/// remain and the rest are skipped.
		/// </summary>
		protected internal void ResolveMailboxNames() {
			try {
			TableInfo[] tables = U.GetTables(null, null);
			foreach(TableInfo table in tables) {
				string name = table.GetTableName();
				string fullName = table.GetExtraInfo("other:FullTableName");
				if(nL.Xp(c.cb("mailbox")) == false) {
					string mailbox = c.cb("mailbox");
					if(Irc.k(mailbox, name)) {
						c.qr("mailbox", fullName);
					}
				}
				if(nL.Xp(c.cb("destination")) == false) {
					string destination = c.cb("destination");
					if(Irc.k(destination, name)) {
						c.qr("destination", fullName);
					}
				}
			}
			} catch(Exception){}
		}
	}

	internal class YIY : YtG, IX
	{

		/// <summary>
		/// Writes one row per column, and I.tr closes it. The boolean fields become their text form
		/// through string concatenation.
		/// </summary>
		private void AddColumn(YIY.ColumnDefinition column) {
			I.vG("TableName", column.Y);
			I.vG("ColumnName", column.g);
			I.vG("SystemDataType", column.f);
			I.vG("IsReadOnly", "" + column.X);
			I.vG("IsKey", "" + column.E);
			I.vG("ColumnSize", column.h);
			I.vG("Description", column.s);
			I.vG("Values", column.j);
			I.vG(YtG.Y, column.R);
			I.vG("IsPseudoColumn", "" + column.M);
			I.tr();
		}

		public string b() {
			string result = "";
			return result;
		}
		
		/// <summary>
		/// Emits the columns in a fixed order, and Id is the only key. Pseudo columns have an empty
		/// description and a true last argument, and match the names YIn passes to the source.
		/// </summary>
		public void ff(Iee context) {
			YIY.ColumnDefinition column;
			O(context);
			string tableName = I.to("tablename");
			column = new YIY.ColumnDefinition("Id", tableName, "string", true, true, null, "The primary key of the table.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Mailbox", tableName, "string", false, false, null, "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Subject", tableName, "string", false, false, null, "The subject of the current message.", null, "basic", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("From", tableName, "string", true, false, null, "The sender email address of the current message.", null, "basic", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("FromFriendlyName", tableName, "string", true, false, null, "The sender name of the current message.", null, "basic", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("To", tableName, "string", false, false, null, "A semicolon-separated list of the names and email addresses of the recipients.", null, "basic", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("CC", tableName, "string", false, false, null, "A semicolon-separated list of the names and email addresses of the CCed recipients.", null, "basic", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("BCC", tableName, "string", false, false, null, "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.", null, "basic", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Date", tableName, "datetime", true, false, null, "The date and time the current message was sent.", null, "imap", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("MessageBody", tableName, "string", false, false, "65536", "The message body. This field can only be set if you specify a single Id in SELECT.", null, "basic", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Attachments", tableName, "string", false, false, null, "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.", null, "imap", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("AttachmentData", tableName, "string", false, false, "10000", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Size", tableName, "int", true, false, null, "The size in bytes of the current message.", null, "imap", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Flags", tableName, "string", false, false, null, "The flags set on the current message.", "ANSWERED,DELETED,DRAFT,FLAGGED,NEW,OLD,RECENT,SEEN,UNANSWERED,UNDELETED,UNDRAFT,UNFLAGGED,UNSEEN", "imap", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Labels", tableName, "string", false, false, null, "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.", null, "imap", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("ThreadId", tableName, "string", true, false, null, "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.", null, "imap", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("MsgId", tableName, "string", true, false, null, "The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.", null, "imap", false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("PartIds", tableName, "string", true, false, null, "The Id of the message part.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("PartFilenames", tableName, "string", true, false, null, "The file name of the message part.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("PartContentTypes", tableName, "string", true, false, null, "The content type of the message part.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("PartSizes", tableName, "string", true, false, null, "The size of the message part.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Headers", tableName, "string", true, false, null, "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.", null, null, false);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("SearchCriteria", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("ItemsPerPage", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("IsHTML", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Importance", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Priority", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Sensitivity", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("DeliveryNotification", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("ReadReceipt", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("ShowLabels", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("ShowThreadId", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("ShowMsgId", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("UIDMode", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("HasAttachments", tableName, "string", false, false, null, "", null, "imap", true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("DownloadAttachments", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("AttachmentFolder", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("EMLFolder", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
			column = new YIY.ColumnDefinition("Overwrite", tableName, "string", false, false, null, "", null, null, true);
			this.AddColumn(column);
		}
	
		/// <summary>
		/// Holds the constructor arguments in the fields that AddColumn reads.
		/// </summary>
		internal sealed class ColumnDefinition
		{
			public string g = "";
			public string Y = "";
			public string f = "";
			public bool X = true;
			public bool E = false;
			public string h = "";
			public string s = "";
			public string j = "";
			public string R = "";
			public bool M  = false;
			public ColumnDefinition(string name, string tableName, string dataType, bool isReadOnly, bool isKey, string size, string description, string values, string category, bool isPseudoColumn) {
				g = name;
				this.Y = tableName;
				f = dataType;
				X = isReadOnly;
				E = isKey;
				h = size;
				s = description;
				j = values;
				R = category;
				M = isPseudoColumn;
			}
		}
	}

	internal class YIc : YtG, IX, qM
	{

		public string b() {
			string result = "";
			return result;
		}
		
		/// <summary>
		/// The rows come from one of three sources, tried in order: a single TableName, each entry
		/// of Tables, or a list operation that returns rows through vr.
		/// </summary>
		public void ff(Iee context) {
			O(context);
			if(c.cf("TableName") > 0) {
				I.vG("TableName", c.cb("TableName"));
				I.tr();
			} else if(c.cf("Tables") > 0) {
				for(int index = 0; index < c.cf("Tables"); ++index) {
					I.vG("TableName", c.qe("Tables", index));
					I.tr();
				}
			} else {
				c.qr("Action", "Get");
				I.fJ(CreateListOperation(), c, this);
			}
		}

		/// <summary>
		/// An entry that Irc.k matches with [Gmail] is skipped. Square brackets are removed from
		/// the listed name, so [Gmail]/Sent becomes Gmail/Sent, while the full name is kept for
		/// ResolveMailboxNames.
		/// </summary>
		public void vr(IUs row) {
			string fullName = GetMailboxName(row);
			if(Irc.k(fullName, "[Gmail]") == false) {
				string name = nL.P(fullName, "[", "");
				name = nL.P(name, "]", "");
				I.vG("TableName", name);
				I.vG("other:FullTableName", fullName);
				I.tr();
			}
		}

		/// <summary>
		/// Virtual hooks that let a subclass change where the mailbox name is read from and which
		/// listing operation runs.
		/// </summary>
		protected internal virtual string GetMailboxName(IUs row) {
			string name = row.cb("Mailbox");
			return name;
		}
		
		protected internal virtual IX CreateListOperation() {
			IX operation = new YIt();
			return operation;
		}
	}

}
