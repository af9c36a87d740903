using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>The sink of Connector's calls: each row a call pushes is kept (as a cQt copy) in the given list.</summary>
	internal class SessionHeader : Sk {
		private IList rows;
		public SessionHeader(IList rows) { this.rows = rows; }
		/// <summary>
		/// Rows are only appended here, so the list keeps every row of every call it serves.
		/// </summary>
		public void TO(cSp row) { rows.Add(row.q()); }
	}

	/// <summary>Connector's notes on a call: DisconnectIds drops the session after an expired one, ReturnTransactionIdentifier passes the connection's transaction id on.</summary>
	internal static class EventUtilities {
		public static bool DisconnectIds(int code, IDataConnection connection, cQo events, cSp arguments) {
			// Removed into a local first so the || below cannot short-circuit past it; the result
			// is true when either key was present.
			bool dropped = arguments.Remove("sessionid");
			return arguments.Remove("serverurl") || dropped;
		}

		public static void ReturnTransactionIdentifier(cQo events, cSp arguments) {
			IDataConnection connection = events.Wa("connection") as IDataConnection;
			string id = connection == null ? null : connection.GetConnectionProperty("transactionid");
			if (!po.eX(id)) arguments.TH("transactionid", id);
		}
	}

	/// <summary>The values of a statement's columns (Z: column name to value).</summary>
	internal class QueryUtilities {
		private SqlStatement statement;
		public QueryUtilities(IDataConnection connection, SqlStatement statement) { this.statement = statement; }
		public cJJ<string, string> Z() {
			cJJ<string, string> values = new cJJ<string, string>();
			// A null statement, or one without columns, gives an empty map.
			SqlCollection<SqlColumn> columns = statement == null ? null : statement.GetColumns();
			for (int i = 0; columns != null && i < columns.Size(); i++) values.P(columns.Get(i).GetColumnName(), bJ.Value(columns.Get(i).GetValueExpr()));
			return values;
		}
	}

	/// <summary>Error text of an exception.</summary>
	internal static class Util {
		public static string getException(Exception e) { return po.mr(e); }
	}

	/// <summary>Bulk API calls Connector makes that the part has no operation for: the job URL is built from the SOAP server URL as in JJt.</summary>
	internal abstract class BulkCall : Jcd, cm {
		public abstract string R();
		public abstract void V(cQo context);

		protected string Send(cQo context, string path, string contentType, string body) {
			// Both must run before x and h are read below; RefreshSession does the same and then
			// outputs h as sessionid and x as serverurl.
			this.a = context;
			this.i(context);
			cQ http = new cQ(context.Wp());
			try {
				http.o("1.0");
				http.v(contentType);
				http.M("X-SFDC-Session", this.h);
				// x must contain "/Soap/", or IndexOf gives -1 and Substring throws. The URL keeps
				// x up to that point, then adds "/async/", the piece of x between "/c/" and its
				// last "/", "/job" and the path.
				string url = this.x.Substring(0, this.x.IndexOf("/Soap/")) + "/async/" + crd.l(this.x, this.x.IndexOf("/c/") + 3, this.x.LastIndexOf("/")) + "/job" + path;
				// A null body selects the call without a request body; every read in this file
				// passes null.
				if (body == null) return http.b(url);
				http.x(body);
				return http.k(url);
			}
			finally {
				// Runs whether the request succeeds or throws.
				http.o();
			}
		}

		protected static string JobInfo(string operation, string objectName, string externalId, string contentType) {
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><operation>" + operation + "</operation><object>" + po.ar(objectName) + "</object>"
				+ (po.eX(externalId) ? "" : "<externalIdFieldName>" + po.ar(externalId) + "</externalIdFieldName>") + "<contentType>" + (po.eX(contentType) ? "XML" : contentType) + "</contentType></jobInfo>";
		}

		protected void Row(cQo context, string response, string path) {
			JNw reader = new JNw();
			reader.QN(response);
			this.d(context, reader, path);
		}
	}

	/// <summary>Creates a Bulk API job (inputs operation, objectname, externalidcolumn, contenttype); outputs its jobInfo.</summary>
	internal class ActionHandlerCreateJob : BulkCall {
		public override string R() { return "<rsb:info desc='Creates a Bulk API job.'><input name='operation' required='true'/><input name='objectname' required='true'/><input name='externalidcolumn'/><input name='contenttype' default='XML'/></rsb:info>"; }
		public override void V(cQo context) {
			Row(context, Send(context, "", "application/xml; charset=UTF-8", JobInfo(context.WY("operation"), context.WY("objectname"), context.WY("externalidcolumn"), context.WY("contenttype"))), "/jobInfo");
		}
	}

	/// <summary>Reads one batch of a job (inputs jobid, batchid); outputs its batchInfo.</summary>
	internal class ActionHandlerGetBatch : BulkCall {
		public override string R() { return "<rsb:info desc='Gets a batch of a Bulk API job.'><input name='jobid' required='true'/><input name='batchid' required='true'/></rsb:info>"; }
		public override void V(cQo context) {
			Row(context, Send(context, "/" + context.WY("jobid") + "/batch/" + context.WY("batchid"), "application/xml; charset=UTF-8", null), "/batchInfo");
		}
	}

	/// <summary>Logs in again and outputs the new session (sessionid, serverurl).</summary>
	internal class ActionHandlerRefreshSession : BulkCall {
		public override string R() { return "<rsb:info desc='Refreshes the Salesforce session.'><output name='sessionid'/><output name='serverurl'/></rsb:info>"; }
		public override void V(cQo context) {
			this.a = context;
			this.i(context);
			// The current session values go out as one row, ended by WD as each record is in
			// QueryBulk.
			context.TR("sessionid", this.h);
			context.TR("serverurl", this.x);
			context.WD();
		}
	}

	/// <summary>
	/// Runs a SOQL query (input query, objectname) as a Bulk API query job: creates the job and its batch, waits while the
	/// batch is queued or in progress, then outputs the records of each result and closes the job.
	/// </summary>
	internal class ActionHandlerQueryBulk : BulkCall {
		public override string R() { return "<rsb:info desc='Runs a query through the Bulk API.'><input name='query' required='true'/><input name='objectname' required='true'/></rsb:info>"; }
		public override void V(cQo context) {
			string jobId = Value(Send(context, "", "application/xml; charset=UTF-8", JobInfo("query", context.WY("objectname"), null, "XML")), "id");
			string batch = Send(context, "/" + jobId + "/batch", "application/xml; charset=UTF-8", context.WY("query"));
			string batchPath = "/" + jobId + "/batch/" + Value(batch, "id");
			string state = Value(batch, "state");
			// The number of polls has no limit. A response without a state element gives null,
			// which leaves the loop and then fails the check below.
			while (state == "Queued" || state == "InProgress") {
				this.w(1000);
				batch = Send(context, batchPath, "application/xml; charset=UTF-8", null);
				state = Value(batch, "state");
			}
			// Any final state other than Completed throws with the batch's stateMessage, which may
			// be null.
			if (state != "Completed") throw new mw("SalesforceException", Value(batch, "stateMessage"));
			XmlDocument results = new XmlDocument();
			results.LoadXml(Send(context, batchPath + "/result", "application/xml; charset=UTF-8", null));
			// Each child of the result list holds a result id, and that result's records are
			// fetched separately.
			foreach (XmlNode result in results.DocumentElement.ChildNodes) {
				XmlDocument records = new XmlDocument();
				records.LoadXml(Send(context, batchPath + "/result/" + result.InnerText, "application/xml; charset=UTF-8", null));
				foreach (XmlNode record in records.DocumentElement.ChildNodes) {
					if (!(record is XmlElement)) continue;
					foreach (XmlNode field in record.ChildNodes) {
						// LocalName drops any namespace prefix; a field with nested elements gives
						// all of its inner text as one value.
						if (field is XmlElement) context.TR(field.LocalName, field.InnerText);
					}
					context.WD();
				}
			}
			// Reached only after every result has been read; an exception anywhere above skips
			// this call.
			this.q(jobId);
		}

		/// <summary>
		/// Gives the text of the first direct child with that local name, or null when there is
		/// none; a response that is not XML throws XmlException.
		/// </summary>
		private static string Value(string xml, string name) {
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			foreach (XmlNode node in document.DocumentElement.ChildNodes) {
				if (node.LocalName == name) return node.InnerText;
			}
			return null;
		}
	}
}
