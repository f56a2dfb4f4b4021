// Stand-in for the OLE DB provider and the Access database: filling and updating are done by
// System.Data.Common from the SQLite reader's key information.
using System.Data.Common;

namespace System.Data.OleDb
{
    public class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public new OleDbCommand SelectCommand
        {
            get { return (OleDbCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }

        public new OleDbCommand InsertCommand
        {
            get { return (OleDbCommand)base.InsertCommand; }
            set { base.InsertCommand = value; }
        }

        public new OleDbCommand UpdateCommand
        {
            get { return (OleDbCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }

        public new OleDbCommand DeleteCommand
        {
            get { return (OleDbCommand)base.DeleteCommand; }
            set { base.DeleteCommand = value; }
        }
    }

    public class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        public new OleDbCommand GetInsertCommand()
        {
            return (OleDbCommand)base.GetInsertCommand();
        }

        public new OleDbCommand GetUpdateCommand()
        {
            return (OleDbCommand)base.GetUpdateCommand();
        }

        public new OleDbCommand GetDeleteCommand()
        {
            return (OleDbCommand)base.GetDeleteCommand();
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        // OLE DB marks every parameter with "?" and binds them by position.
        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return "?";
        }

        // The adapter has no RowUpdating event: the library hands it the built commands itself.
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
        }
    }
}
