/*
 * Holds the Excel adapter's shared setup: a static map from operation names to handler types, and
 * one option builder read by the handlers. The static constructor fills both and registers a
 * dialect processor and a Cup instance. P builds the data-access chain for a given option.
 */
using System;
using EvdeFen.Sql;

namespace rxo180C {
	internal class CuH {
	
		//
		//  ADO OP mapping
		//
		public static NCD<string, System.Type> E = new NCD<string, System.Type>();
		
		public static NCD<string, System.Type> N = null;

		public static EvdeFen.Sql.DbOptionBuilder q = new EvdeFen.Sql.DbOptionBuilder();
		/// <summary>
		/// This runs once before CuH is first used, so q is already configured when Cul reads
		/// UseInternalName.
		/// </summary>
		static CuH() {
			q.Config(DbOptions.TableNameDelimiter, "=#");
			q.Config(DbOptions.UseInternalName, true);
			q.Config(DbOptions.SortTables, false);
			q.Config(DbOptions.ReportsGMTTime, false);		
			q.Config(DbOptions.NormalizationOptions, NormalizationOption.DEFAULT_NORMALIZATIONS);
			q.Config(DbOptions.IgnoreNamespace, new string[] { "RTF" });

			// ADOOP
			E.o("MELMETRO.EXCELOPS.CREATE", typeof(CWb));
			E.o("MELMETRO.EXCELADOOPS.CREATE", typeof(ForwardingOperation));		
			E.o("MELMETRO.EXCELADOOPS.EXECUTEOPERATION", typeof(Cul));
			E.o("MELMETRO.EXCELADOOPS.TESTCONNECTION", typeof(Cut));
			E.o("MELMETRO.EXCELADOOPS.CLOSECONNECTION", typeof(ExcelExecuteOperation));
			E.o("MELMETRO.EXCELADOOPS.LISTTABLES", typeof(CuQ));
			E.o("MELMETRO.EXCELADOOPS.LISTCOLUMNS", typeof(CuD));

			EvdeFen.Sql.SqlParser.RegisterDialectProcessor(new ExcelDialect());

			VJ.j(new Cup());

		}

		/// <summary>
		/// Each layer wraps the previous one. EnhancedQuery puts an NOH layer between MQ and VS,
		/// and any other option wraps MQ in VS directly.
		/// </summary>
		public static IDataAccess P(DataAccessOptions dataAccessOption) {
			IDataAccess dataAccess;
			if (dataAccessOption == DataAccessOptions.EnhancedQuery) {
				IDataAccess resultSet = new App.Markup.MetadataDataAccess(null);
				IDataAccess statement = new MQ(resultSet);
				IDataAccess connection = new NOH(statement);
				dataAccess = new VS(connection);
			} else {
				IDataAccess resultSet = new App.Markup.MetadataDataAccess(null);
				IDataAccess statement = new MQ(resultSet);
				IDataAccess connection = new VS(statement);
				dataAccess = connection;
			}
			return dataAccess;
		}
	}
}
