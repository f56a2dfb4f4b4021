// Stand-in for the OLE DB provider and the Access database: the connection names a SQLite file
// with "Data Source=..." and hands the work on to Mono.Data.Sqlite. Other keys are ignored.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Primary_Keys = new Guid("c8b5222c-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : DbConnection
    {
        private string connectionString;
        internal SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                // Replaced even while open, where OleDb refuses a change to an open connection; a
                // string with no Data Source throws from the builder below, and Provider, which
                // OleDb requires, is never read.
                connectionString = value;
                DbConnectionStringBuilder keys = new DbConnectionStringBuilder();
                keys.ConnectionString = value;
                SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
                sqlite.DataSource = keys["Data Source"].ToString();
                Sqlite = new SqliteConnection(sqlite.ToString());
            }
        }

        public override string Database
        {
            get { return Sqlite.Database; }
        }

        public override string DataSource
        {
            get { return Sqlite.DataSource; }
        }

        public override string ServerVersion
        {
            get { return Sqlite.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return Sqlite.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            Sqlite.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            Sqlite.Open();
        }

        public override void Close()
        {
            Sqlite.Close();
        }

        public new OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(this, Sqlite.BeginTransaction());
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // The isolation level is dropped and SQLite's default applies.
            return BeginTransaction();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand(null, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Sqlite.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Primary_Keys gives the key columns of the table named by restrictions[2], in key order,
        /// with the column name in column 3. Tables gives one row per user table, when
        /// restrictions[3] asks for no type or for "TABLE".
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable result = new DataTable();
            result.Columns.Add("TABLE_CATALOG");
            result.Columns.Add("TABLE_SCHEMA");
            result.Columns.Add("TABLE_NAME");
            using (SqliteCommand cmd = Sqlite.CreateCommand())
            {
                if (schema == OleDbSchemaGuid.Primary_Keys)
                {
                    // ORDINAL lands at index 4, while OleDb's key rowset puts COLUMN_GUID and
                    // COLUMN_PROPID before it.
                    result.Columns.Add("COLUMN_NAME");
                    result.Columns.Add("ORDINAL", typeof(long));
                    cmd.CommandText = "SELECT @table, name, pk FROM pragma_table_info(@table) WHERE pk > 0 ORDER BY pk";
                    cmd.Parameters.Add(new SqliteParameter("@table", restrictions[2]));
                }
                else if (schema == OleDbSchemaGuid.Tables)
                {
                    result.Columns.Add("TABLE_TYPE");
                    cmd.CommandText = "SELECT name, 'TABLE' FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' AND (@type IS NULL OR @type = 'TABLE') ORDER BY name";
                    // Any table-name restriction is ignored, so every user table comes back; the
                    // array needs an entry at each index read here, while OleDb accepts null or a
                    // shorter array.
                    cmd.Parameters.Add(new SqliteParameter("@type", restrictions[3]));
                }
                else
                    throw new NotSupportedException("Schema " + schema);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] values = new object[result.Columns.Count];
                        for (int i = 0; i < reader.FieldCount; i++)
                            values[i + 2] = reader[i];
                        result.Rows.Add(values);
                    }
                }
            }
            return result;
        }
    }

    public class OleDbTransaction : DbTransaction
    {
        private OleDbConnection connection;
        private SqliteTransaction sqlite;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction sqlite)
        {
            this.connection = connection;
            this.sqlite = sqlite;
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return sqlite.IsolationLevel; }
        }

        public override void Commit()
        {
            sqlite.Commit();
        }

        public override void Rollback()
        {
            sqlite.Rollback();
        }
    }
}
