/*
 * A Windows Forms control that loads one database table through OLE DB into a read-only grid and
 * lets the user add, edit and delete its rows through dialogs and a context menu. Init opens the
 * connection, reads the key columns, fills a DataTable ordered by them, builds insert, update and
 * delete commands and applies the stored Config layout; every other member relies on the state it
 * sets up. The connection, adapter, table, key list and config are shared by all handlers. Column
 * widths and order are saved back to Config only in design mode and not while Config is being
 * applied.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;
using ComponentFactory.Krypton.Toolkit;

namespace Symetia
{
    public class SymetiaControl : UserControl
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymetiaControl));
            this.grid = new ComponentFactory.Krypton.Toolkit.KryptonDataGridView();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAddRecord = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditRecord = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeleteRecord = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.btnRecords = new System.Windows.Forms.ToolStripDropDownButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.ctxMenu.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToOrderColumns = true;
            this.grid.AllowUserToResizeRows = false;
            this.grid.ContextMenuStrip = this.ctxMenu;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.HideOuterBorders = true;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.RowHeadersVisible = false;
            this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grid.Size = new System.Drawing.Size(651, 363);
            this.grid.TabIndex = 0;
            this.grid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.grid_MouseDoubleClick);
            this.grid.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.grid_RowPostPaint);
            this.grid.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.grid_ColumnDisplayIndexChanged);
            this.grid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.grid_CellPainting);
            this.grid.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.grid_ColumnWidthChanged);
            // 
            // ctxMenu
            // 
            this.ctxMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddRecord,
            this.mnuEditRecord,
            this.mnuDeleteRecord,
            this.toolStripSeparator2,
            this.mnuConfig});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.OwnerItem = this.btnRecords;
            this.ctxMenu.Size = new System.Drawing.Size(153, 120);
            // 
            // mnuAddRecord
            // 
            this.mnuAddRecord.Name = "mnuAddRecord";
            this.mnuAddRecord.Size = new System.Drawing.Size(152, 22);
            this.mnuAddRecord.Text = "Add";
            this.mnuAddRecord.Click += new System.EventHandler(this.mnuAddRecord_Click);
            // 
            // mnuEditRecord
            // 
            this.mnuEditRecord.Name = "mnuEditRecord";
            this.mnuEditRecord.Size = new System.Drawing.Size(152, 22);
            this.mnuEditRecord.Text = "Edit";
            this.mnuEditRecord.Click += new System.EventHandler(this.mnuEditRecord_Click);
            // 
            // mnuDeleteRecord
            // 
            this.mnuDeleteRecord.Name = "mnuDeleteRecord";
            this.mnuDeleteRecord.Size = new System.Drawing.Size(152, 22);
            this.mnuDeleteRecord.Text = "Delete";
            this.mnuDeleteRecord.Click += new System.EventHandler(this.mnuDeleteRecord_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
            // 
            // mnuConfig
            // 
            this.mnuConfig.Name = "mnuConfig";
            this.mnuConfig.Size = new System.Drawing.Size(152, 22);
            this.mnuConfig.Text = "Config...";
            this.mnuConfig.Click += new System.EventHandler(this.mnuConfig_Click);
            // 
            // btnRecords
            // 
            this.btnRecords.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRecords.DropDown = this.ctxMenu;
            this.btnRecords.Image = ((System.Drawing.Image)(resources.GetObject("btnRecords.Image")));
            this.btnRecords.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRecords.Name = "btnRecords";
            this.btnRecords.Size = new System.Drawing.Size(116, 20);
            this.btnRecords.Text = "Records operation";
            // 
            // statusStrip
            // 
            this.statusStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRecords});
            this.statusStrip.Location = new System.Drawing.Point(0, 363);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStrip.Size = new System.Drawing.Size(651, 22);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip1";
            // 
            // Symetia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.statusStrip);
            this.DoubleBuffered = true;
            this.Name = "Symetia";
            this.Size = new System.Drawing.Size(651, 385);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ctxMenu.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components = null;
        public StatusStrip statusStrip;
        private ToolStripMenuItem mnuConfig;
        public ComponentFactory.Krypton.Toolkit.KryptonDataGridView grid;
        /// <summary>
        /// Opened in Init and kept open for the control's lifetime; OnHandleDestroyed closes and
        /// disposes it.
        /// </summary>
        private OleDbConnection cn = null;
        private DataTable tbl = new DataTable();
        private OleDbDataAdapter ad = null;
        private OleDbCommandBuilder bld = null;
        private String TableName = String.Empty;
        /// <summary>
        /// Key column names in key order; they build the default sort, the DataTable key and the
        /// WHERE clause of deletes.
        /// </summary>
        private String[] PrimaKey = null;
        private Config config = null;
        private ToolStripMenuItem mnuAddRecord;
        private ToolStripMenuItem mnuEditRecord;
        private ToolStripMenuItem mnuDeleteRecord;
        public ContextMenuStrip ctxMenu;
        /// <summary>
        /// True while Config.Apply runs, so the width and order events it raises are not saved back
        /// as user changes.
        /// </summary>
        private bool isApplyConfig = false;
        private bool isDesign = true;
        private ToolStripDropDownButton btnRecords;
        private String Sort = String.Empty;
        /// <summary>
        /// Set by a user reorder and read only when the handle is destroyed, so the column order is
        /// written once rather than on every move.
        /// </summary>
        private bool ColumnsOrderChaged = false;
        private ToolStripSeparator toolStripSeparator2;

        public SymetiaControl()
        {
            InitializeComponent();
        }

        public void Init(String connectionString, String TableName, String Where)
        {
            cn = new OleDbConnection(connectionString);
            cn.Open();

            this.TableName = TableName;

            // With no key the method returns early with the connection closed and the adapter and
            // config never created, so the control cannot be used after that.
            PrimaKey = Helper.GetPrimaryKeys(cn, TableName);
            if ((PrimaKey == null) || (PrimaKey.Length <= 0))
            {
                MessageBox.Show("Table " + TableName + " primary key missing");
                cn.Close();
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            // For keys {"Id","Line"} this builds "[Id],[Line]", used both in ORDER BY and as the
            // view's sort.
            for (int j = 0; j < PrimaKey.Length; j++)
            {
                if (!String.IsNullOrEmpty(Sort))
                    Sort += ",";
                Sort += "[" + PrimaKey[j] + "]";
            }
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            config = new Config(this.TableName);
            isApplyConfig = true;
            String CommandText = "SELECT * FROM " + this.TableName;
            if (!String.IsNullOrEmpty(Where)) CommandText += " WHERE " + Where;
            if (!String.IsNullOrEmpty(Sort)) CommandText += " ORDER BY " + Sort;
            ad = new OleDbDataAdapter(CommandText, cn);
            // The key is set while loading is suspended; EndLoadData then applies it to the filled
            // rows.
            tbl.BeginLoadData();
            ad.Fill(tbl);
            config.CreateSettings(tbl);        
       
            tbl.TableName = this.TableName;
            // The table key lets mnuAddRecord find rows with Rows.Find, and lets later fills merge
            // rows with the same key instead of adding copies.
            DataColumn[] dCol = new DataColumn[PrimaKey.Length];
            for (int j = 0; j < PrimaKey.Length; j++)
            {
                dCol[j] = tbl.Columns[PrimaKey[j]];
            }
            tbl.PrimaryKey = dCol;

            tbl.EndLoadData();

            // Quote characters are set before the commands are generated so column names come out
            // bracketed; the builder derives all three from the adapter's select command.
            bld = new OleDbCommandBuilder(ad);
            bld.QuotePrefix = "[";
            bld.QuoteSuffix = "]";

            ad.InsertCommand = bld.GetInsertCommand();
            ad.DeleteCommand = bld.GetDeleteCommand();
            ad.UpdateCommand = bld.GetUpdateCommand();

            grid.DataSource = tbl;
            // The view starts sorted by the key columns in key order; a click on a column header
            // sorts it again by that column.
            tbl.DefaultView.Sort = Sort;
            // Columns were already generated when DataSource was set; turning this off keeps that
            // column set for Config.Apply to lay out.
            grid.AutoGenerateColumns = false;            
                    
            config.Apply(this);
            isApplyConfig = false;
            this.Cursor = Cursors.Default;
        }

        public void Init(String connectionString, String TableName)
        {
            Init(connectionString, TableName, String.Empty);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {                        
            // Column order is saved before the connection is torn down, and only if the user
            // changed it.
            if ((config != null) && ColumnsOrderChaged) config.SaveColumnDisplayIndex(grid);           

            if (cn != null)
            {
                if (cn.State == System.Data.ConnectionState.Open) cn.Close();
                cn.Dispose();
            }
            base.OnHandleDestroyed(e);
        }

        public void SetMode(bool Mode)
        {
            isDesign = Mode;
            if (isDesign)
                mnuConfig.Enabled = true;
            else
                mnuConfig.Enabled = false;
        }

        /// <summary>
        /// Only the adapter's select text changes; the insert, update and delete commands built in
        /// Init stay. Rows already in the table remain unless ResetTable is called first, and rows
        /// whose key matches are refreshed. The Sort argument hides the field, so the view sort
        /// from Init is untouched.
        /// </summary>
        public void SetFilter(String Where, String Sort)
        {
            String CommandText = "SELECT * FROM " + TableName;
            if (!String.IsNullOrEmpty(Where)) CommandText += " WHERE " + Where;
            if (!String.IsNullOrEmpty(Sort)) CommandText += " ORDER BY " + Sort;
            ad.SelectCommand.CommandText = CommandText;
            ad.Fill(tbl);
        }

        public void ResetTable()
        {
            tbl.Rows.Clear();
        }

        private void grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (isApplyConfig) return;
            if (!isDesign) return;

            // The width is stored under the column's data property name, not its grid column name.
            config.SaveColumnWidth(e.Column.DataPropertyName, grid.Columns[e.Column.Name].Width);
        }

        private void grid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (isApplyConfig) return;
            if (!isDesign) return;

            ColumnsOrderChaged = true;
        }

        private void grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // A height of 0 ends the handler at once and -1 leaves row heights as they are; the
            // header row (index -1) is never resized.
            int height = config.getGridRowHeight();
            if (height == 0) return;

            if ((e.RowIndex != -1) && (height != -1))
                grid.Rows[e.RowIndex].Height = height;
        }

        private void grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            Helper.GridRowPostPaint(sender, e);
        }

        private void mnuAddRecord_Click(object sender, EventArgs e)
        {
            // NewRow creates the row without adding it to tbl; after OK it is looked up in tbl by
            // its key values.
            DataRow dr = tbl.NewRow();
            SymetiaEditForm f = new SymetiaEditForm(dr, ad, config, DlgMode.Add, isDesign);
            if (f.ShowDialog() == DialogResult.OK)
            {
                // The key values come from the row the dialog filled. They are used to find and
                // select the new row in the view, whatever column the view is sorted by.
                Object[] pk = Helper.GetPrimayKeyValueFromDataRow(tbl, dr);
                DataRow found = tbl.Rows.Find(pk);
                // index stays -1 when the view has no row with that key, and then nothing is
                // selected.
                int index = -1;
                // The view order can differ from tbl.Rows order, so the grid index is taken from
                // the view position of the found row.
                for (int i = 0; i < tbl.DefaultView.Count; i++)
                    if (tbl.DefaultView[i].Row == found) index = i;
                if (index != -1)
                {
                    grid.ClearSelection();
                    grid.Rows[index].Selected = true;
                }
            }
            f.Dispose();
        }

        private void mnuEditRecord_Click(object sender, EventArgs e)
        {
            // Edit and delete act only when exactly one row is selected.
            if (grid.SelectedRows.Count != 1) return;

            DataRowView drv = (DataRowView)grid.SelectedRows[0].DataBoundItem;
            SymetiaEditForm f = new SymetiaEditForm(drv.Row, ad, config, DlgMode.Edit, isDesign);
            f.ShowDialog();
            f.Dispose();
        }

        private void grid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            // A hit on a column header gives row -1 and one on empty space gives -1 for both, so
            // only double-clicks on a data cell open the editor.
            Int32 rowIndex = dgv.HitTest(e.X, e.Y).RowIndex;
            Int32 columnIndex = dgv.HitTest(e.X, e.Y).ColumnIndex;

            if (rowIndex == -1) return;
            if (columnIndex == -1) return;
            mnuEditRecord.PerformClick();
        }

        private void mnuDeleteRecord_Click(object sender, EventArgs e)
        {
            if (grid.SelectedRows.Count != 1) return;
            
            DialogResult res = MessageBox.Show("You are sure?",
                "Delete records", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res != DialogResult.Yes) return;

            DataRowView drw = (DataRowView)grid.SelectedRows[0].DataBoundItem;
            // The delete runs on the adapter's own connection inside a transaction, so a failure
            // is rolled back and the row stays in the grid.
            OleDbTransaction Transaction = ad.SelectCommand.Connection.BeginTransaction();
            OleDbCommand cmd = GetDeleteCommand(drw.Row);
            cmd.Connection = ad.SelectCommand.Connection;
            cmd.Transaction = Transaction;
            try
            {
                cmd.ExecuteNonQuery();
                Transaction.Commit();              
                // The row leaves the grid only once the database has deleted it.
                tbl.Rows.Remove(drw.Row);
            }
            catch (Exception err)
            {
                Transaction.Rollback();
                MessageBox.Show("Error deleting record\n" + err.Message);
            }

        }

        private OleDbCommand GetDeleteCommand(DataRow dr)
        {
            OleDbCommand cmd = new OleDbCommand();
            String SQL = "DELETE * FROM " + TableName + " WHERE ";
            String where = String.Empty;
            for (int i = 0; i < PrimaKey.Length; i++)
            {
                if (!String.IsNullOrEmpty(where)) where += " AND ";
                where += "[" + PrimaKey[i] + "]=@p" + i;
                // Parameters are added in the same order as their placeholders because OLE DB
                // binds them by position.
                OleDbParameter p = new OleDbParameter("@p" + i, dr[PrimaKey[i]]);
                cmd.Parameters.Add(p);
            }

            cmd.CommandText = SQL + where;

            return cmd;
        }

        private void mnuConfig_Click(object sender, EventArgs e)
        {
            ConfigGridForm f = new ConfigGridForm(config, tbl);
            if (f.ShowDialog() == DialogResult.OK)
            {
                // The flag is set around Apply so the resize events it causes are not saved as new
                // widths.
                isApplyConfig = true;
                config.Apply(this);
                isApplyConfig = false;
            }
            f.Dispose();
        }



    }
}
