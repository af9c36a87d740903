/*
 * Registers the five command types under their operation names and configures source options once
 * in the static constructor. C wraps the data access layers, and adds Icr only for EnhancedQuery.
 */
using EvdeFen.Sql;
using System;
using System.Data.CData.Email;

namespace reo170s
{
	internal class YIn
	{
		public static IYU<string, Type> n = new IYU<string, Type>();
		public static IYU<string, Type> T = null;
	
		public static EvdeFen.Sql.DbOptionBuilder s = new EvdeFen.Sql.DbOptionBuilder();
		static YIn() {
			s.Config(DbOptions.NormalizationOptions, NormalizationOption.DEFAULT_NORMALIZATIONS);
			// These names are passed to the source; they match YIY's pseudo columns plus MaxItems.
			s.Config(DbOptions.PassToSource, "MaxItems", "ItemsPerPage", "SearchCriteria", "IsHTML", "Importance", "Priority", "Sensitivity", "DeliveryNotification", "ReadReceipt", "ShowLabels", "ShowThreadId", "ShowMsgId", "UIDMode", "HasAttachments", "DownloadAttachments", "AttachmentFolder", "EMLFolder", "Overwrite");
			s.Config(DbOptions.QueryPassthrough, "COUNT");
			n.V("MELMETRO.EMAILADOOPS.EXECUTEOPERATION", typeof(Ytz));
			n.V("MELMETRO.EMAILADOOPS.MAILBOXES", typeof(YIt));
			n.V("MELMETRO.EMAILADOOPS.MAILMESSAGES", typeof(YII));
			n.V("MELMETRO.EMAILADOOPS.SYSTABLECOLUMNS", typeof(YIY));
			n.V("MELMETRO.EMAILADOOPS.SYSTABLES", typeof(YIc));
		}
		public static EvdeFen.Sql.IDataAccess C(EvdeFen.Sql.DataAccessOptions options) {
			EvdeFen.Sql.IDataAccess access;
			// Both paths build hr and hs in the same order; EnhancedQuery only inserts Icr between
			// hs and qz.
			if(options == EvdeFen.Sql.DataAccessOptions.EnhancedQuery) {
				hr source = new hr(null);
				hs layer = new hs(source);
				Icr enhanced = new Icr(layer);
				access = new qz(enhanced);
			} else {
				hr source = new hr(null);
				hs layer = new hs(source);
				access = new qz(layer);
			}
			return access;
		}
	}

}
