using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace PatternBuilder.Storage.MsSqlStorage
{
    /// <summary>
    /// The SQL Server database of the patterns (tables in PatternBuilder.sql). Each call opens its
    /// own connection, so the context holds nothing open between calls.
    /// </summary>
    public class DataContext
    {
        /// <summary>
        /// Taken from the "PatternBuilder" connection string of the application's config file;
        /// without one, a server on this machine.
        /// </summary>
        public static string ConnectionString { get; set; } =
            ConfigurationManager.ConnectionStrings["PatternBuilder"]?.ConnectionString
            ?? "Data Source=127.0.0.1;Initial Catalog=PatternBuilder;Integrated Security=True";

        /// <summary>
        /// Fill opens and closes the connection itself, so no Open is needed here, unlike in
        /// Execute.
        /// </summary>
        public DataTable Query(string sql, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                // An SqlParameter stays tied to the command's collection after the command is
                // disposed, so pass new parameter objects on every call.
                command.Parameters.AddRange(parameters);
                var table = new DataTable();
                new SqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        public int Execute(string sql, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                // Returns the number of rows affected, or -1 for statements that report no count.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A uniqueidentifier column read back as a Guid, or as its text where the server sends
        /// it as a string.
        /// </summary>
        public static Guid? ToGuid(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            // Text that isn't a valid GUID makes the Guid constructor throw FormatException.
            return value is Guid ? (Guid)value : new Guid(value.ToString());
        }
    }
}
