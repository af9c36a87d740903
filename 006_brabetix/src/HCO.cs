/*
 * Holds four public static string fields with fixed key-like values and no other members or
 * behavior.
 */
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using EvdeFen.Sql;
namespace brabetix
{
	internal sealed class HCO
	{
		public static string F = "CrmVersion";
		public static string M = "url";
		public static string U = "organizationname";
		public static string i = "AlternateKey";
	}
}
