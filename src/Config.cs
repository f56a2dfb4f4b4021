using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Symetia
{
    /// <summary>
    /// Per-table settings for the grid and the edit dialog: a fields table with one row per
    /// column and a grid/form table with one row, kept in one DataSet and saved with its schema to
    /// "table.config.xml" in the working directory.
    /// </summary>
    public class Config
    {
        private string FileName = String.Empty;
        private DataSet ds = new DataSet("Config");
        private DataTable tblFields = null;
        private DataTable tblGridForm = null;

        public Config(string TableName)
        {
            FileName = TableName + ".config.xml";

            tblFields = ds.Tables.Add("Fields");
            AddColumn(tblFields, "tableName", typeof(string), TableName);
            AddColumn(tblFields, "fieldName", typeof(string), String.Empty);
            AddColumn(tblFields, "formHeaderText", typeof(string), String.Empty);
            AddColumn(tblFields, "formVisible", typeof(bool), true);
            AddColumn(tblFields, "formIndex", typeof(int), -1);
            AddColumn(tblFields, "formEditable", typeof(bool), true);
            AddColumn(tblFields, "formRequired", typeof(bool), false);
            AddColumn(tblFields, "formAlign", typeof(string), DataGridViewContentAlignment.MiddleLeft.ToString());
            AddColumn(tblFields, "formCellWrap", typeof(bool), false);
            AddColumn(tblFields, "formCellHeight", typeof(int), 0);
            AddColumn(tblFields, "formColor", typeof(int), Color.White.ToArgb());
            AddColumn(tblFields, "formFormat", typeof(string), String.Empty);
            AddColumn(tblFields, "formControl", typeof(string), String.Empty);
            AddColumn(tblFields, "formComboElem", typeof(string), String.Empty);
            AddColumn(tblFields, "formComboTableName", typeof(string), String.Empty);
            AddColumn(tblFields, "formComboField", typeof(string), String.Empty);
            AddColumn(tblFields, "formComboWhere", typeof(string), String.Empty);
            AddColumn(tblFields, "formComboSQL", typeof(string), String.Empty);
            AddColumn(tblFields, "formInfo", typeof(string), String.Empty);
            AddColumn(tblFields, "gridWidth", typeof(int), 0);
            AddColumn(tblFields, "gridDisplayIndex", typeof(int), -1);

            // The defaults of the form settings are the edit dialog's designed layout.
            tblGridForm = ds.Tables.Add("GridForm");
            AddColumn(tblGridForm, "tableName", typeof(string), TableName);
            AddColumn(tblGridForm, "gridRowHeight", typeof(int), 0);
            AddColumn(tblGridForm, "gridAlternateColor", typeof(int), Color.White.ToArgb());
            AddColumn(tblGridForm, "formWidth", typeof(int), 560);
            AddColumn(tblGridForm, "formHeight", typeof(int), 614);
            AddColumn(tblGridForm, "formSplitDistance", typeof(int), 471);
            AddColumn(tblGridForm, "formShowInfo", typeof(bool), true);
            AddColumn(tblGridForm, "formRowHeaderWidth", typeof(int), 200);

            if (File.Exists(FileName))
                ds.ReadXml(FileName);
        }

        private void AddColumn(DataTable tbl, string name, Type type, object defaultValue)
        {
            tbl.Columns.Add(name, type).DefaultValue = defaultValue;
        }

        public DataTable GetTblConfgFields()
        {
            return tblFields;
        }

        public DataTable GetTblConfgGridForm()
        {
            return tblGridForm;
        }

        /// <summary>
        /// A row the Config dialog still edits is ended first, so its changes are saved too.
        /// </summary>
        public void UpdateAll()
        {
            foreach (DataTable tbl in ds.Tables)
                foreach (DataRow row in tbl.Rows)
                    row.EndEdit();
            ds.WriteXml(FileName, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Adds a fields row with the defaults for each column that has none yet, and the
        /// grid/form row when it is missing. Saved rows stay as they are.
        /// </summary>
        public void CreateSettings(DataTable tbl)
        {
            foreach (DataColumn col in tbl.Columns)
            {
                if (getFieldRow(col.ColumnName) != null) continue;

                DataRow row = tblFields.NewRow();
                row["fieldName"] = col.ColumnName;
                row["formHeaderText"] = col.ColumnName;
                tblFields.Rows.Add(row);
            }
            if (tblGridForm.Rows.Count == 0)
                tblGridForm.Rows.Add(tblGridForm.NewRow());
            UpdateAll();
        }

        public DataRow getFieldRow(string fieldName)
        {
            foreach (DataRow row in tblFields.Rows)
                if (row["fieldName"].ToString() == fieldName)
                    return row;
            return null;
        }

        public bool getFormVisible(DataRow row)
        {
            return (bool)row["formVisible"];
        }

        public int getFormIndex(DataRow row)
        {
            return (int)row["formIndex"];
        }

        public bool getFormEditable(DataRow row)
        {
            return (bool)row["formEditable"];
        }

        public bool getFormRequired(DataRow row)
        {
            return (bool)row["formRequired"];
        }

        public DataGridViewContentAlignment getFormAlign(DataRow row)
        {
            return (DataGridViewContentAlignment)Enum.Parse(typeof(DataGridViewContentAlignment), row["formAlign"].ToString());
        }

        public bool getFormCellWrap(DataRow row)
        {
            return (bool)row["formCellWrap"];
        }

        public int getFormCellHeight(DataRow row)
        {
            return (int)row["formCellHeight"];
        }

        public Color getFormColor(DataRow row)
        {
            return ToColor((int)row["formColor"]);
        }

        public string getFormFormat(DataRow row)
        {
            return row["formFormat"].ToString();
        }

        public string getFormControl(DataRow row)
        {
            return row["formControl"].ToString();
        }

        public string getFormInfo(DataRow row)
        {
            return row["formInfo"].ToString();
        }

        /// <summary>
        /// White's number gives Color.White itself, since the callers test != Color.White and a
        /// colour made from a number never equals a named colour.
        /// </summary>
        private Color ToColor(int argb)
        {
            if (argb == Color.White.ToArgb())
                return Color.White;
            return Color.FromArgb(argb);
        }

        public int getGridRowHeight()
        {
            return (int)tblGridForm.Rows[0]["gridRowHeight"];
        }

        public Color getGridAlternateColor()
        {
            return ToColor((int)tblGridForm.Rows[0]["gridAlternateColor"]);
        }

        public Size getFormSize()
        {
            DataRow row = tblGridForm.Rows[0];
            return new Size((int)row["formWidth"], (int)row["formHeight"]);
        }

        public void setFormSize(Size size)
        {
            tblGridForm.Rows[0]["formWidth"] = size.Width;
            tblGridForm.Rows[0]["formHeight"] = size.Height;
            UpdateAll();
        }

        public int getFormSplitDistance()
        {
            return (int)tblGridForm.Rows[0]["formSplitDistance"];
        }

        public void setFormSplitDistance(int distance)
        {
            tblGridForm.Rows[0]["formSplitDistance"] = distance;
            UpdateAll();
        }

        public bool getFormShowInfo()
        {
            return (bool)tblGridForm.Rows[0]["formShowInfo"];
        }

        public int getFormRowHeaderWidth()
        {
            return (int)tblGridForm.Rows[0]["formRowHeaderWidth"];
        }

        public void setFormRowHeaderWidth(int width)
        {
            tblGridForm.Rows[0]["formRowHeaderWidth"] = width;
            UpdateAll();
        }

        /// <summary>
        /// Each row of the edit dialog's grid names its field in HeaderCell.Tag.
        /// </summary>
        public void setFormRowsIndex(DataGridView grid)
        {
            foreach (DataGridViewRow row in grid.Rows)
                getFieldRow(row.HeaderCell.Tag.ToString())["formIndex"] = row.Index;
            UpdateAll();
        }

        public void setFormRowsHeights(DataGridView grid)
        {
            foreach (DataGridViewRow row in grid.Rows)
                getFieldRow(row.HeaderCell.Tag.ToString())["formCellHeight"] = row.Height;
            UpdateAll();
        }

        public void SaveColumnWidth(string fieldName, int width)
        {
            getFieldRow(fieldName)["gridWidth"] = width;
            UpdateAll();
        }

        public void SaveColumnDisplayIndex(DataGridView grid)
        {
            foreach (DataGridViewColumn col in grid.Columns)
                getFieldRow(col.DataPropertyName)["gridDisplayIndex"] = col.DisplayIndex;
            UpdateAll();
        }

        /// <summary>
        /// Saved widths first, then the saved order: each saved column goes to its saved position,
        /// from the lowest up, and the columns are then moved to the end one by one in that order.
        /// Mono's grid sorts the columns by DisplayIndex, a tie keeping the collection order, so it
        /// moves a column only to an index past the last one, which .NET refuses.
        /// </summary>
        public void Apply(SymetiaControl control)
        {
            DataGridView grid = control.grid;
            foreach (DataGridViewColumn col in grid.Columns)
            {
                int width = (int)getFieldRow(col.DataPropertyName)["gridWidth"];
                if (width > 0) col.Width = width;
            }
            List<DataGridViewColumn> order = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn col in grid.Columns)
                order.Add(col);
            order.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
            foreach (DataRow row in tblFields.Select("gridDisplayIndex >= 0", "gridDisplayIndex"))
            {
                DataGridViewColumn col = order.Find(c => c.DataPropertyName == row["fieldName"].ToString());
                if (col == null) continue;
                order.Remove(col);
                order.Insert(Math.Min((int)row["gridDisplayIndex"], order.Count), col);
            }
            foreach (DataGridViewColumn col in order)
            {
                try
                {
                    col.DisplayIndex = grid.Columns.Count;
                }
                catch (ArgumentOutOfRangeException)
                {
                    col.DisplayIndex = grid.Columns.Count - 1;
                }
            }
            Color colorA = getGridAlternateColor();
            if (colorA != Color.White)
                grid.AlternatingRowsDefaultCellStyle.BackColor = colorA;
        }
    }
}
