using System;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// The table and procedure definitions the operations run under: for each table its columns
  /// (with the Graph field each one reads, other:internalcolumnname) and the inputs its operations
  /// are given (RelationType, ...); for each procedure the registry operation it runs.
  /// </summary>
  internal static class SchemaScripts {
    internal class TableScript {
      public string Name;
      /// <summary>
      /// Tables use this operation unless they set their own, as Insights does.
      /// </summary>
      public string SelectOperation = "MELMETRO.FACEBOOKADOOPS.SELECTOPERATION";
      public EntityRecord Inputs = new EntityRecord();
      public List<ColumnInfo> Columns = new List<ColumnInfo>();
    }

    /// <summary>
    /// Filled once by the static constructor. Table and procedure names are looked up ignoring
    /// case.
    /// </summary>
    private static KeyValueStore<string, TableScript> tables = new KeyValueStore<string, TableScript>();
    private static KeyValueStore<string, string> procedures = new KeyValueStore<string, string>();

    static SchemaScripts() {
      TableScript pages = Table("Pages", "pages");
      Column(pages, "Id", "id", DbType.String, true, true);
      Column(pages, "Name", "name", DbType.String, false, false);
      Column(pages, "Category", "category", DbType.String, false, false);
      Column(pages, "Link", "link", DbType.String, false, false);
      Column(pages, "Likes", "fan_count", DbType.Int64, true, false);
      // Target has no internal name, so no Graph field is named for it.
      Column(pages, "Target", null, DbType.String, false, false);

      TableScript posts = Table("Posts", "feed");
      Column(posts, "Id", "id", DbType.String, true, true);
      Column(posts, "Target", null, DbType.String, false, false);
      Column(posts, "Message", "message", DbType.String, false, false);
      Column(posts, "Link", "link", DbType.String, false, false);
      Column(posts, "ObjectId", "object_id", DbType.String, false, false);
      // The requested field becomes "from", while the internal name stays "from_name".
      Column(posts, "FromName", "from_name", DbType.String, true, false).Add("other:fieldname", "from");
      Column(posts, "CreatedTime", "created_time", DbType.DateTime, true, false);
      Column(posts, "UpdatedTime", "updated_time", DbType.DateTime, true, false);

      TableScript insights = Table("Insights", "insights");
      insights.SelectOperation = "MELMETRO.FACEBOOKADOOPS.RETRIEVEINSIGHTS";
      Column(insights, "Id", "id", DbType.String, true, true);
      Column(insights, "Target", null, DbType.String, false, false);
      Column(insights, "InsightName", null, DbType.String, false, false);
      Column(insights, "Period", null, DbType.String, false, false);
      Column(insights, "Description", null, DbType.String, true, false);
      Column(insights, "Value", null, DbType.String, true, false);
      Column(insights, "EndTime", null, DbType.String, true, false);
      Column(insights, "RowNumber", null, DbType.Int32, true, false);

      procedures.P("GetOAuthAuthorizationURL", "MELMETRO.FACEBOOKADOOPS.GETUSERAUTHORIZATIONURL");
      procedures.P("GetOAuthAccessToken", "MELMETRO.FACEBOOKADOOPS.GETACCESSTOKEN");
      procedures.P("UploadPhoto", "MELMETRO.FACEBOOKADOOPS.UPLOADPHOTO");
      procedures.P("UploadVideo", "MELMETRO.FACEBOOKADOOPS.UPLOADVIDEO");
      procedures.P("CreateInsightSchema", "MELMETRO.FACEBOOKADOOPS.CREATEINSIGHTSCHEMA");
      procedures.P("CreateAppInsightSchema", "MELMETRO.FACEBOOKADOOPS.CREATEAPPINSIGHTSCHEMA");
    }

    private static TableScript Table(string name, string relationType) {
      TableScript table = new TableScript();
      table.Name = name;
      // Every operation run for the table is given this RelationType input, for example "feed" for
      // Posts.
      table.Inputs.rB("RelationType", relationType);
      tables.P(name, table);
      return table;
    }

    private static Dictionary<string, string> Column(TableScript table, string name, string internalName, DbType type, bool readOnly, bool key) {
      Dictionary<string, string> extra = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      if (internalName != null) {
        extra["other:internalcolumnname"] = internalName;
      }
      // The ordinal is the 1-based position in add order: Pages Id is 1 and Target is 6. Key
      // columns are passed as not nullable.
      table.Columns.Add(new ColumnInfo(table.Columns.Count + 1, name, "Facebook", "Facebook", table.Name, name, (int)type, 2000, 0, 0,
        type.ToString(), false, false, false, !key, readOnly, key, false, null, null, extra));
      // Returned so the caller can add attributes to it, as FromName does.
      return extra;
    }

    public static TableScript Find(string table) { return table == null ? null : tables.d(table); }

    public static string FindProcedure(string name) { return name == null ? null : procedures.d(name); }

    public static TableInfo[] GetTables(string name) {
      List<TableInfo> result = new List<TableInfo>();
      foreach (TableScript table in tables.Values) {
        // A null name lists every table; otherwise the name must match, ignoring case.
        if (name == null || StringUtil.id(name, table.Name)) {
          result.Add(new TableInfo("Facebook", "Facebook", table.Name, "TABLE", null, null, false, null));
        }
      }
      return result.ToArray();
    }

    public static ColumnInfo[] GetColumns(string name) {
      TableScript table = Find(name);
      // An unknown or null table name gives an empty array, not null.
      return table == null ? new ColumnInfo[0] : table.Columns.ToArray();
    }

    public static SpInfo[] GetProcedures(string name) {
      List<SpInfo> result = new List<SpInfo>();
      foreach (string procedure in procedures.Keys) {
        if (name == null || StringUtil.id(name, procedure)) {
          result.Add(new SpInfo("Facebook", "Facebook", procedure, 0, null, null));
        }
      }
      return result.ToArray();
    }
  }
}
