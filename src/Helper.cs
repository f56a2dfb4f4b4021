/*
 * Static helpers for grids bound to OLE DB tables. They read and compare primary-key values of
 * rows, join strings with a separator, number row headers, and query a provider's schema for
 * primary keys and tables.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace Symetia
{
    public enum DlgMode
    {
        Add,
        Edit
    }

    public class Helper
    {
        /// <summary>
        /// Returns the row's values in tbl.PrimaryKey order, or an empty array when the table has
        /// no key. Values are read by column name, so dr only needs columns with those names.
        /// </summary>
        public static object[] GetPrimayKeyValueFromDataRow(DataTable tbl, DataRow dr)
        {
            object[] values = new object[tbl.PrimaryKey.Length];
            DataColumn[] keys = tbl.PrimaryKey;
            for (int i = 0; i < keys.Length; i++)
                values[i] = dr[keys[i].ColumnName];
            return values;
        }
        /// <summary>
        /// For each key column, reads formHeaderText from the row config.getFieldRow returns for
        /// that column's name.
        /// </summary>
        public static string[] GetPrimayKeyDisplayedNames(DataTable tbl, Config config)
        {
            string[] values = new string[tbl.PrimaryKey.Length];
            DataColumn[] keys = tbl.PrimaryKey;
            for (int i = 0; i < keys.Length; i++)
            {
                DataRow drField = config.getFieldRow(keys[i].ColumnName);
                values[i] = drField["formHeaderText"].ToString();
            }
            return values;
        }
        /// <summary>
        /// Compares element by element with o1's Equals. Different lengths give false and two empty
        /// arrays give true. Boxed values must match in type too, so an int 1 and a long 1 differ.
        /// </summary>
        public static bool Equals(object[] o1, object[] o2)
        {
            if (o1.Length != o2.Length)
                return false;
            else
            {
                bool isTheSame = true;
                for (int i = 0; i < o1.Length; i++)
                    if (!o1[i].Equals(o2[i]))
                    {
                        isTheSame = false;
                        break;
                    }
                return isTheSame;
            }
        }
        /// <summary>
        /// A separator is added only once the result is non-empty, so leading empty strings vanish:
        /// {"", "a", "b"} gives "a,b", while {"a", "", "b"} gives "a,,b".
        /// </summary>
        public static string Concat(string[] strstr, string separator)
        {
            string result = string.Empty;
            for (int i = 0; i < strstr.Length; i++)
            {
                if (!string.IsNullOrEmpty(result))
                    result += separator;
                result += strstr[i];
            }
            return result;
        }
        /// <summary>
        /// Same joining rules as the string-separator overload.
        /// </summary>
        public static string Concat(string[] strstr, char separator)
        {
            string result = string.Empty;
            for (int i = 0; i < strstr.Length; i++)
            {
                if (!string.IsNullOrEmpty(result))
                    result += separator;
                result += strstr[i];
            }
            return result;
        }

        /// <summary>
        /// RowPostPaint handler; sender must be a DataGridView. Draws the 1-based row number padded
        /// with zeros to RowCount's digit count, so row index 4 of 120 shows "005". It widens the
        /// row headers to the text width plus 20 but never narrows them.
        /// </summary>
        public static void GridRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            if (!grid.RowHeadersVisible)
                return;

            string rowIdx = (e.RowIndex + 1).ToString();
            while (rowIdx.Length < grid.RowCount.ToString().Length)
                rowIdx = "0" + rowIdx;

            SizeF x = e.Graphics.MeasureString(rowIdx, grid.Font);
            if (grid.RowHeadersWidth < (int)(x.Width + 20))
                grid.RowHeadersWidth = (int)(x.Width + 20);
            Brush brush = SystemBrushes.ControlText;
            e.Graphics.DrawString(rowIdx, grid.Font, brush, e.RowBounds.Location.X + 15, e.RowBounds.Location.Y + ((e.RowBounds.Height - x.Height) / 2));
        }

        #region Connection with DB
        /// <summary>
        /// Needs a connection that is not closed; otherwise it shows a message and returns null.
        /// Brackets are stripped so "[Orders]" matches the schema name Orders. The restrictions are
        /// catalog, schema and table, and column 3 of each schema row is the key column's name,
        /// returned in the provider's row order.
        /// </summary>
        public static string[] GetPrimaryKeys(OleDbConnection cn, string strTableName)
        {
            if ((cn == null) || (cn.State == ConnectionState.Closed))
            {
                MessageBox.Show("GetPrimaryKeys - connection is closed");
                return null;
            }

            strTableName = strTableName.Replace("[", string.Empty);
            strTableName = strTableName.Replace("]", string.Empty);
            DataTable schemaTable =
                cn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, new object[] { null, null, strTableName });
            string[] retVal = new string[schemaTable.Rows.Count];
            for (int i = 0; i < retVal.Length; i++)
            {
                DataRow row = schemaTable.Rows[i];
                retVal[i] = row[3].ToString();
            }
            return retVal;
        }
        /// <summary>
        /// Opens its own connection, which the using block disposes, and lets errors from Open
        /// propagate. The fourth restriction, "TABLE", limits the result to ordinary tables.
        /// </summary>
        public static DataTable GetTables(string connectionString)
        {
            DataTable schema = null;
            OleDbConnection conn = new OleDbConnection(connectionString);
            using (conn)
            {
                conn.Open();

                schema = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                conn.Close();
            }
            return schema;
        }

        #endregion
    }
}
