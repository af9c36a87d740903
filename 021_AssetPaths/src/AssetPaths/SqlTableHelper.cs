namespace AssetPaths {
    using System;
    using EvdeFen.Sql;

    /// <summary>
    /// Provides helper methods for manipulating SQL tables and column names.
    /// </summary>
    internal sealed class SqlTableHelper {
        /// <summary>
        /// Returns true if the specified strings are equivalent, false otherwise.
        /// </summary>
        /// <param name="first">The first string.</param>
        /// <param name="second">The second string.</param>
        /// <param name="exact">True to compare the strings exactly, false to use the text helper comparison.</param>
        /// <returns>True if the specified strings are equivalent, false otherwise.</returns>
        public static bool NamesEqual(String first, String second, bool exact) {
            // A null first string only equals a null second string when compared exactly.
            return exact ? (first == null ? second == null : first.Equals(second)) : TextHelper.Lg(first, second);
        }

        /// <summary>
        /// Returns the index of the column schema with the specified name, or -1 if not found.
        /// </summary>
        /// <param name="columns">The SQL column schema.</param>
        /// <param name="name">The column name.</param>
        /// <param name="exact">True to compare the names exactly, false to use the text helper comparison.</param>
        /// <returns>The index of the column schema with the specified name, or -1 if not found.</returns>
        public static int IndexOfColumn(ColumnInfo[] columns, String name, bool exact) {
            int index = 0;
            // The position of the first matching column is returned, so later duplicates are never
            // reported.
            foreach (ColumnInfo column in columns) {
                // With exact comparison a null name throws here, unlike in NamesEqual, which
                // handles a null first string.
                if (exact ? name.Equals(column.GetColumnName()) : TextHelper.Lg(name, column.GetColumnName()))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Drops the specified SQL table.
        /// </summary>
        /// <param name="source">The query execution context.</param>
        /// <param name="table">The SQL table.</param>
        public static void DropTable(SqlDataSource source, SqlTable table) {
            SqlTextBuilder builder = new SqlTextBuilder();
            // The table name is bracket-quoted so names with spaces or reserved words still parse.
            builder.Oc("DROP TABLE ").Oc(table.GetFullName('[', ']'));
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.ToString()), 1);
            IResultSet result = null;
            try {
                result = source.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                // Failures while closing the result are ignored so they cannot hide an exception
                // from the statement itself.
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Renames the specified SQL table.
        /// </summary>
        /// <param name="source">The query execution context.</param>
        /// <param name="from">The source SQL table.</param>
        /// <param name="to">The target SQL table</param>
        public static void RenameTable(SqlDataSource source, SqlTable from, SqlTable to) {
            String sql = "ALTER TABLE " + from.GetFullName('[', ']') + " RENAME TO " + to.GetFullName('[', ']');
            SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1);
            IResultSet result = null;
            try {
                result = source.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                if (result != null) {
                    // Unlike the other statements, a failure while closing here is not suppressed.
                    result.Close();
                }
            }
        }

        /// <summary>
        /// Clears the specified SQL table.
        /// </summary>
        /// <param name="source">The query execution context.</param>
        /// <param name="table">The SQL table.</param>
        public static void DeleteAllRows(SqlDataSource source, SqlTable table) {
            String sql = "DELETE FROM " + table.GetFullName('[', ']');
            SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1);
            IResultSet result = null;
            try {
                result = source.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Copies rows from one table to another.
        /// </summary>
        /// <param name="source">The query execution context.</param>
        /// <param name="from">The source SQL table.</param>
        /// <param name="to">The target SQL table</param>
        public static void CopyRows(SqlDataSource source, SqlTable from, SqlTable to) {
            // SELECT * relies on the target having the same column order and compatible types as
            // the source.
            String sql = "INSERT INTO " + to.GetFullName('[', ']') + " SELECT * FROM " + from.GetFullName('[', ']');
            SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1);
            IResultSet result = null;
            try {
                result = source.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Assures all column names are unique and do not exceed the max column name length.
        /// </summary>
        /// <param name="columns">The column information.</param>
        /// <param name="maxLength">The max length.</param>
        /// <param name="stripVowels">True to remove vowels from the column names.</param>
        /// <returns>The assured column information.</returns>
        public static ColumnInfo[] MakeColumnsUnique(ColumnInfo[] columns, int maxLength, bool stripVowels) {
            if (columns == null || columns.Length == 0) {
                return columns;
            }
            // Without a length limit or vowel stripping there is nothing to change, so the same
            // array is returned instead of a copy.
            if (!(maxLength > -1 || stripVowels)) {
                return columns;
            }

            // A new array is built so the caller's column objects are left unchanged.
            ColumnInfo[] result = new ColumnInfo[columns.Length];
            AliasDictionary<String, String> used = new AliasDictionary<String, String>();
            int index = 0;
            foreach (ColumnInfo column in columns) {
                // The alias is preferred over the column name, and the fitted name becomes both
                // name and alias of the new column.
                String name = (column.GetColumnAlias() == null) ? column.GetColumnName() : column.GetColumnAlias();
                name = SqlTableHelper.FitColumnName(used, name, maxLength, stripVowels);
                result[index] = new ColumnInfo(column.GetOrdinal(), column.GetId(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), name, name, column.GetDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetDataTypeName(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), column.GetExtraInfo());
                // Each fitted name is recorded so later columns are checked against it; the key is
                // transformed by the text helper while the value holds the name itself, which is
                // what FitColumnName checks.
                used.L(TextHelper.lu(name), name);
                index++;
            }
            return result;
        }

        /// <summary>
        /// Assures a column name is unique and does not exceed the max column name length.
        /// </summary>
        /// <param name="used">The maps of unique columns.</param>
        /// <param name="original">The original column name.</param>
        /// <param name="maxLength">The max length.</param>
        /// <param name="stripVowels">True to remove vowels from the column name.</param>
        /// <returns>The assured column name.</returns>
        private static String FitColumnName(AliasDictionary<String, String> used, String original, int maxLength, bool stripVowels) {
            // Both cases of each vowel are listed because String.Replace is case-sensitive; "y" is
            // also removed.
            String[] vowels = { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
            String name = original;

            if (stripVowels) {
                foreach (String vowel in vowels) {
                    name = name.Replace(vowel, "");
                }
            }
            // The limit is reduced by one before use, so a maxLength of 30 truncates names to 29
            // characters; a maxLength of 0 or 1 leaves the name untruncated here.
            maxLength--;

            // Truncation can make two distinct names equal, so the uniqueness check must come
            // after it.
            if (maxLength > 0 && name.Length > maxLength) {
                name = name.Substring(0, maxLength);
            }
            if (used.ContainsValue(name)) {
                name = SqlTableHelper.FindFreeColumnName(used, name, maxLength);
                if (name == null) {
                    throw new Exception(TextHelper.JV("Can not resolve the conflicted column '{0}'.", new String[] { original }));
                }
            }
            return name;
        }

        /// <summary>
        /// Finds a free column name by replacing trailing characters with a number.
        /// </summary>
        /// <param name="used">The maps of unique columns.</param>
        /// <param name="name">The original column name.</param>
        /// <param name="maxLength">The max length.</param>
        /// <returns>The free column name, or null if none can be found.</returns>
        private static String FindFreeColumnName(AliasDictionary<String, String> used, String name, int maxLength) {
            // Recursion stops here when the prefix has been shortened away, which makes the caller
            // throw a conflict error.
            if (TextHelper.lV(name)) {
                return null;
            }

            // The last character is dropped and a number is appended in its place; when even the
            // numbers that fit are all taken, the shortened prefix is retried, so "Nam" with room
            // for one digit tries "Na0" to "Na9", then "N0" to "N99" and so on.
            String prefix = name.Substring(0, name.Length - 1);
            int room = maxLength > 0 ? maxLength - prefix.Length : int.MaxValue;
            for (int number = 0; true; number++) {
                // Once the digit count of the number exceeds the space left under the limit,
                // shorter prefixes are tried instead of going over the limit.
                if (string.Concat(number).Length > room) {
                    return SqlTableHelper.FindFreeColumnName(used, prefix, maxLength);
                }

                if (!used.ContainsValue(prefix + number)) {
                    return prefix + number;
                }
            }
        }
    }
}
