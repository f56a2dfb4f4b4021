// Stand-in for the OLE DB provider and the Access database: commands run on the connection's
// SQLite file through Mono.Data.Sqlite.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand : DbCommand
    {
        private OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand()
        {
        }

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        /// <summary>
        /// Stored only; no timeout reaches SQLite, where OleDb hands it to the provider.
        /// </summary>
        public override int CommandTimeout { get; set; }

        public override CommandType CommandType
        {
            // Always Text, and a set is ignored, unlike OleDb, which also runs stored procedures
            // and whole tables.
            get { return CommandType.Text; }
            set { }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OleDbConnection Connection { get; set; }

        public new OleDbTransaction Transaction { get; set; }

        public new OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (OleDbConnection)value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = (OleDbTransaction)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new OleDbParameter();
        }

        /// <summary>
        /// Jet's "DELETE * FROM" becomes SQLite's "DELETE FROM"; the rest of the text goes through
        /// as it is. The parameters keep their order and names: "?" marks take them by position,
        /// named marks by name. SQLite keeps one transaction per connection, so the command runs
        /// inside the open one without naming it.
        /// </summary>
        private SqliteCommand ToSqlite()
        {
            SqliteCommand cmd = Connection.Sqlite.CreateCommand();
            cmd.CommandText = CommandText.Replace("DELETE * FROM", "DELETE FROM");
            foreach (OleDbParameter p in parameters)
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
            return cmd;
        }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = ToSqlite())
                return cmd.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (SqliteCommand cmd = ToSqlite())
                return cmd.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ToSqlite().ExecuteReader(behavior);
        }
    }

    public class OleDbParameter : DbParameter
    {
        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public override DbType DbType { get; set; }

        public override ParameterDirection Direction { get; set; }

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType()
        {
        }
    }

    public class OleDbParameterCollection : DbParameterCollection
    {
        private List<OleDbParameter> items = new List<OleDbParameter>();

        public override int Count
        {
            get { return items.Count; }
        }

        public override object SyncRoot
        {
            get { return items; }
        }

        public override int Add(object value)
        {
            // Takes null and a parameter already held by another collection, both of which OleDb's
            // collection refuses with an exception.
            items.Add((OleDbParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
                Add(value);
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(object value)
        {
            return items.Contains((OleDbParameter)value);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) != -1;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return items.IndexOf((OleDbParameter)value);
        }

        public override int IndexOf(string parameterName)
        {
            // Matches the name exactly, case included; OleDb's collection also finds a name that
            // differs only in case.
            return items.FindIndex(p => p.ParameterName == parameterName);
        }

        public override void Insert(int index, object value)
        {
            items.Insert(index, (OleDbParameter)value);
        }

        public override void Remove(object value)
        {
            items.Remove((OleDbParameter)value);
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            // An unknown name gives index -1, so List throws ArgumentOutOfRangeException here and
            // in the name-based get and set, where OleDb throws IndexOutOfRangeException.
            items.RemoveAt(IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return items[IndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            items[index] = (OleDbParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            items[IndexOf(parameterName)] = (OleDbParameter)value;
        }
    }
}
