/*
 * Shared base for cached schema nodes. It stores the database and owner names, a case-folded
 * lookup name that subclasses set, and the Clock.B value taken at construction. IsExpired compares
 * that value against maxAge * 1000.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    internal abstract class CachedSchemaBase
    {
        private long createdAt;

        protected internal string NormalizedName;

        protected internal string DatabaseName;

        protected internal string OwnerName;

        protected internal static string Normalize(string value)
        {
            // Null becomes an empty string and other names are upper-cased, so 'dbo' and 'DBO'
            // compare equal.
            string result = (value == null) ? "" : value.ToUpper();
            return result;
        }

        protected internal CachedSchemaBase(string databaseName, string ownerName)
        {
            this.DatabaseName = databaseName;
            this.OwnerName = ownerName;
            this.createdAt = Clock.B();
        }

        public bool IsExpired(int maxAge)
        {
            bool flag = this.createdAt < 0L;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                long num = Clock.B() - this.createdAt;
                result = num > (long)(maxAge * 1000);
            }
            return result;
        }
    }
}
