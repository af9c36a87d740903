using System;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>
	/// The query call: query with the SOQL text, or queryMore with the locator of the next page
	/// (querylocator); each record is a row, a reply that is not done ends with a rows@next row.
	/// </summary>
	internal class JJZ : Jcd, cm {
		public string R() {
			return "<rsb:info desc='Runs a SOQL query.'><input name='query' desc='The SOQL query.' required='true'/><input name='querylocator' desc='The locator of the next page.'/><input name='batchsize' desc='Records per page.'/><output name='*' desc='The fields of the records.'/><output name='rows@next' desc='The locator of the next page.'/>" + Jcd.o + "</rsb:info>";
		}
		public void V(cQo item) {
			a = item;
			// Without a locator this is the first page, run as a plain query call; only a given
			// locator switches to queryMore.
			if (po.eX(item.WY("querylocator"))) {
				J(item, "query", null);
				return;
			}
			i(item);
			S.M("urn:enterprise.soap.sforce.com");
			S.Z(x);
			S.y("queryMore");
			S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + h + "</sessionId></SessionHeader>");
			S.t("queryLocator", item.WY("querylocator"));
			S.h();
			Jx parser = new Jx(item);
			// The parser hands every record row to this operation rather than pushing it itself.
			parser.U(this);
			// Jx ends the path at "records", so after the records it also emits a rows@next row
			// whenever the result holds a locator and done is not "true".
			parser.r(S.x(), null, "/soapenv:Envelope/soapenv:Body/queryMoreResponse/result/records", true);
			S.o();
		}
	}

	/// <summary>The delete call: removes the records of the id inputs.</summary>
	internal class JJm : Jcd, cm {
		public string R() {
			return "<rsb:info desc='Deletes records.'><input name='id#' desc='The ids of the records.' required='true'/><output name='id' desc='Id of the deleted record.'/><output name='success' desc='Whether it was deleted.'/>" + Jcd.o + "</rsb:info>";
		}
		public void V(cQo item) {
			// Fails before a is set or any call is made when WD reports fewer than one "id".
			if (item.WD("id") < 1)
				throw JmH.d("QueryException", "The 'id' input attribute must be specified.", new object[0]);
			a = item;
			J(item, "delete", item.WY("objectname"));
		}
	}

	/// <summary>The getDeleted call of a GETDELETED statement (objectname, startdate, enddate).</summary>
	internal class Jmx : Jcd, cm {
		public string R() {
			return "<rsb:info desc='Retrieves the records deleted within a timespan.'><input name='objectname' required='true'/><input name='startdate' required='true'/><input name='enddate' required='true'/><output name='id'/><output name='deletedDate'/>" + Jcd.o + "</rsb:info>";
		}
		public void V(cQo item) {
			a = item;
			J(item, "getDeleted", item.WY("objectname"));
		}
	}

	/// <summary>The describeSObject call: one row per field of the object (objectname; fieldname picks one).</summary>
	internal class JJp : Jcd, cm {
		public string R() {
			return "<rsb:info desc='Describes the fields of an object.'><input name='objectname' required='true'/><input name='fieldname'/><output name='*'/>" + Jcd.o + "</rsb:info>";
		}
		public void V(cQo item) {
			a = item;
			i(item);
			S.M("urn:enterprise.soap.sforce.com");
			S.Z(x);
			S.y("describeSObject");
			S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + h + "</sessionId></SessionHeader>");
			S.t("sObjectType", item.WY("objectname"));
			S.h();
			// The reply is read into a string before S.o(), so parsing does not use S after that
			// call.
			string response = S.x();
			S.o();
			Jx parser = new Jx(item);
			parser.U(new Fields(item.WY("fieldname")));
			parser.r(response, null, "/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/fields", true);
		}

		/// <summary>Pushes the field rows (only the named one when a field name is given).</summary>
		private sealed class Fields : cG {
			private string name;
			public Fields(string name) { this.name = name; }
			public void OR(cQo item) {
				// An empty field name pushes every field row. Otherwise only the row whose "name"
				// matches is pushed, and the rest are cleared.
				if (po.eX(name) || crd.P(name, item.Wj().FO("name"))) item.WD();
				else item.Wj().Clear();
			}
			public void OK(ccY<cSp> records) {}
		}
	}

	/// <summary>LISTTABLES: the objects of the account (describeGlobal), tables only.</summary>
	internal class Jcv : Joi, cm, Sk {
		public string R() {
			return "<rsb:info desc='Lists the tables.'><input name='tablename' desc='Lists only this table.'/><output name='CatalogName'/><output name='SchemaName'/><output name='TableName'/><output name='Type'/><output name='SupportGetDeleted'/></rsb:info>";
		}
		public void V(cQo req) {
			f(req);
			req.KH(new JJk(), G, this);
		}
		public void TO(cSp row) {
			// All values are read before row.Clear() drops them.
			string name = row.FO("tablename");
			string queryable = row.FO("queryable");
			string supportGetDeleted = row.FO("supportgetdeleted");
			string wanted = L.WY("tablename");
			row.Clear();
			// Objects that po.em does not accept as queryable are skipped. When tablename is
			// given, every other name is skipped too.
			if (!po.em(queryable, true) || (!po.eX(wanted) && !crd.P(wanted, name)))
				return;
			L.TR("CatalogName", "Salesforce");
			L.TR("SchemaName", "Salesforce");
			L.TR("TableName", name);
			L.TR("Type", "TABLE");
			L.TR("SupportGetDeleted", supportGetDeleted);
			L.WD();
		}
	}

	/// <summary>QUERYBATCH: a SOQL query given as it is (query input), paged through rows@next.</summary>
	internal class JcQ : Joi, cm, Sk {
		public string R() {
			return "<rsb:info desc='Runs a SOQL query as given.'><input name='query' required='true'/><output name='*'/></rsb:info>";
		}
		private string next;
		public void V(cQo req) {
			f(req);
			G.TH("query", req.WY("query"));
			do {
				// Reset before each page, so the loop ends with the first page that emits no
				// rows@next row.
				next = null;
				req.KH(new JJZ(), G, this);
				// Once querylocator is set, JJZ runs queryMore for the later pages; query stays
				// set in G.
				if (next != null) G.TH("querylocator", next);
			} while (next != null);
		}
		public void TO(cSp row) {
			// A row carrying rows@next holds the locator of the next page, not record data. It is
			// kept and cleared instead of pushed.
			if (!row.WB() && !po.eX(row.FO("rows@next"))) { next = row.FO("rows@next"); row.Clear(); return; }
			L.WD();
		}
	}

	/// <summary>Download of an attachment/document body: the Body of the first record, base64-decoded into the file.</summary>
	internal class Jmm : Jcd, cm {
		public string R() {
			return "<rsb:info desc='Downloads a file.'><input name='query' required='true'/><input name='file'/><output name='*'/></rsb:info>";
		}
		public void V(cQo item) {
			a = item;
			J(item, "query", null);
		}
	}

	/// <summary>CLOSECONNECTION: logs out of the session the connection holds.</summary>
	internal class cp : Jcd, cm {
		public string R() { return "<rsb:info desc='Closes the session.'/>"; }
		public void V(cQo item) {
			// Without a session id and a server url there is nothing to log out of, so it returns
			// without error.
			if (po.eX(item.WY("sessionid")) || po.eX(item.WY("serverurl")))
				return;
			a = item;
			i(item);
			S.M("urn:enterprise.soap.sforce.com");
			S.Z(x);
			S.y("logout");
			S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + h + "</sessionId></SessionHeader>");
			S.h();
			S.o();
		}
	}

	/// <summary>Message texts of the provider.</summary>
	internal static class Jcw {
		/// <summary>
		/// string.Format throws a FormatException when the format refers to more arguments than
		/// args holds.
		/// </summary>
		public static string M(string format, object[] args) { return string.Format(format, args); }
	}
}
