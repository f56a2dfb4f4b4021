/*
 * Shows one DataRow as a vertical grid with one grid row per visible configured field, lets the
 * user edit it, and writes it back to the database. Load builds the rows from the field settings
 * in config, and each row's header Tag keeps the column name that every later step uses to map a
 * grid row back to its field. CellEndEdit and the Backspace handler mark edited fields with bold
 * headers and set cell_modif, which FormClosing reads to ask for confirmation. OK runs Validation,
 * converts the cell text into the field types, and saves through the adapter inside a transaction,
 * restoring the row if anything fails. In design mode rows can be reordered by drag and drop, and
 * the layout is stored back in config after a successful save.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Symetia
{
    /// <summary>
    /// The OK button carries DialogResult.OK, so the form closes after ok_Click unless that handler
    /// sets DialogResult to None, which it does on every validation, parse or save failure.
    /// </summary>
    public class SymetiaEditForm : KryptonForm
    {
        private ComponentFactory.Krypton.Toolkit.KryptonPanel pnlForm;
        private ComponentFactory.Krypton.Toolkit.KryptonButton cancel;
        private ComponentFactory.Krypton.Toolkit.KryptonButton ok;
        private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer splitGridInfo;
        private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge kryptonBorderEdge4;
        private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge kryptonBorderEdge3;
        private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge kryptonBorderEdge2;
        private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge kryptonBorderEdge1;
        private ComponentFactory.Krypton.Toolkit.KryptonRichTextBox krtbInfo;
        private ComponentFactory.Krypton.Toolkit.KryptonDataGridView grid;
        private System.Windows.Forms.DataGridViewTextBoxColumn Values;

        /// <summary>
        /// The row being edited. In Add mode it is still detached and joins tbl only when OK saves
        /// it.
        /// </summary>
        DataRow dr = null;
        DataTable tbl = null;
        OleDbDataAdapter ad = null;
        /// <summary>
        /// Chooses the duplicate-key rule in Validation and whether OK adds the row to the table
        /// before saving.
        /// </summary>
        DlgMode dlgMode = DlgMode.Add;
        /// <summary>
        /// True while any grid row header is bold, meaning some cell differs from the stored value;
        /// CellEndEdit keeps it up to date.
        /// </summary>
        bool cell_modif = false;
        Config config = null;
        /// <summary>
        /// When true, rows can be dragged and resized, and OK saves the form layout to config.
        /// </summary>
        bool isDesign = false;

        public SymetiaEditForm(DataRow dr, OleDbDataAdapter ad, Config config, DlgMode dlgMode, bool isDesign)
        {
            // The controls must exist before the config values below are applied; those values
            // replace the sizes set in InitializeComponent, such as the 200-pixel header width.
            InitializeComponent();
            // Made before any edit: under mono a context first asked for by a combo cell during an
            // edit binds the grid again, which ends that edit and can write the half-bound list.
            this.BindingContext = new BindingContext();
            this.dr = dr;
            tbl = dr.Table;
            this.ad = ad;
            this.dlgMode = dlgMode;
            this.config = config;
            this.Size = config.getFormSize();
            splitGridInfo.SplitterDistance = config.getFormSplitDistance();
            // The info pane under the grid is hidden when config turns info off.
            splitGridInfo.Panel2Collapsed = !config.getFormShowInfo();
            grid.RowHeadersWidth = config.getFormRowHeaderWidth();
            this.isDesign = isDesign;

            if (isDesign)
            {
                grid.AllowDrop = true;
                grid.AllowUserToResizeRows = true;
                grid.DragDrop += new DragEventHandler(GridEditInreg_DragDrop);
                grid.DragOver += new DragEventHandler(GridEditInreg_DragOver);
                grid.MouseDown += new MouseEventHandler(GridEditInreg_MouseDown);
                grid.MouseMove += new MouseEventHandler(GridEditInreg_MouseMove);
            }
        }

        /// <summary>
        /// Adds one grid row per configured, visible field and fills in its value. The cell type
        /// comes from the field's control setting, and its style from the field's settings.
        /// </summary>
        private void SymetiaEditForm_Load(object sender, EventArgs e)
        {
            grid.GridStyles.Style = ComponentFactory.Krypton.Toolkit.DataGridViewStyle.Sheet;
            grid.GridStyles.StyleColumn = ComponentFactory.Krypton.Toolkit.GridStyle.Sheet;
            grid.GridStyles.StyleRow = ComponentFactory.Krypton.Toolkit.GridStyle.Sheet;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // Only this last Style assignment remains, so the grid uses List with Sheet column and
            // row styles.
            grid.GridStyles.Style = ComponentFactory.Krypton.Toolkit.DataGridViewStyle.List;

            // ItemArray has one entry per table column, so i is both the column index and the
            // value index. Columns with no config row, or with a hidden one, get no grid row.
            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                DataRow row = config.getFieldRow(tbl.Columns[i].ColumnName);
                if (row == null) continue;

                bool vis = config.getFormVisible(row);
                if (vis)
                {
                    int setIndex = config.getFormIndex(row);
                    int irow = 0;
                    // An index of -1 or one past the current rows appends the row; any other index
                    // inserts it there. For example, with 2 rows already present, index 5 appends
                    // at position 2, while index 1 inserts at 1 and pushes the old row 1 down to
                    // 2. An inserted row starts empty and gets its value from the switch below.
                    if (setIndex >= grid.Rows.Count || setIndex == -1)
                        irow = grid.Rows.Add(dr[i]);
                    else
                    {
                        grid.Rows.Insert(setIndex, 1);
                        irow = setIndex;
                    }

                    grid.Rows[irow].HeaderCell.Value = row["formHeaderText"].ToString();
                    // Validation, OK, formatting and the info pane all find the field through this
                    // Tag, so every grid row must have one.
                    grid.Rows[irow].HeaderCell.Tag = tbl.Columns[i].ColumnName;
                    grid.Rows[irow].HeaderCell.Style.Padding = new Padding(24, 0, 0, 0);

                    bool editing = config.getFormEditable(row);
                    // A read-only field is greyed first, so a configured row color other than
                    // white, applied further down, replaces the grey.
                    if (!editing)
                    {
                        Color colorOFF = SystemColors.ControlLight;
                        grid.Rows[irow].DefaultCellStyle.BackColor = colorOFF;
                        grid.Rows[irow].ReadOnly = true;
                    }

                    grid.Rows[irow].DefaultCellStyle.Alignment = config.getFormAlign(row);
                    bool wrap = config.getFormCellWrap(row);
                    if (wrap)
                        grid.Rows[irow].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                    int heigth = config.getFormCellHeight(row);
                    // A height of 0 keeps the grid's default row height.
                    if (heigth != 0) grid.Rows[irow].Height = heigth;
                    Color tbl_color = config.getFormColor(row);
                    if (tbl_color != Color.White)
                        grid.Rows[irow].DefaultCellStyle.BackColor = tbl_color;
                    string format = config.getFormFormat(row);
                    if (!string.IsNullOrEmpty(format))
                        grid.Rows[irow].DefaultCellStyle.Format = format;

                    // Replaces the column's default text cell at index 0 with a cell that matches
                    // the configured control, then sets the stored value on it.
                    string formControl = config.getFormControl(row);
                    switch (formControl)
                    {
                        case "Combo":
                            string comboElem = row["formComboElem"].ToString();
                            string tableName = row["formComboTableName"].ToString();
                            string field = row["formComboField"].ToString();
                            string where = row["formComboWhere"].ToString();
                            string SQL = row["formComboSQL"].ToString();
                            // The combo cell takes the adapter's connection and the table, field,
                            // filter and SQL settings from the field's config row.
                            DataGridViewMultiColumnComboCell cb = new DataGridViewMultiColumnComboCell(ad.SelectCommand.Connection,
                                comboElem, tableName, field, where, SQL);
                            cb.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                            Color colorA = config.getGridAlternateColor();
                            if (colorA != Color.White) cb.AlternateColor = colorA;

                            grid.Rows[irow].Cells[0] = cb;
                            grid.Rows[irow].Cells[0].Value = dr[i];
                            break;
                        case "Calendar":
                            // fix bug about initial value for calendar for disable edit
                            CalendarCell ccell = new CalendarCell();
                            grid.Rows[irow].Cells[0] = ccell;
                            // A DBNull value is not set, so the calendar cell stays empty.
                            if (dr[i] != DBNull.Value)
                                grid.Rows[irow].Cells[0].Value = dr[i];
                            break;
                        case "Checkbox":
                            KryptonDataGridViewCheckBoxCell ch = new KryptonDataGridViewCheckBoxCell();
                            grid.Rows[irow].Cells[0] = ch;
                            grid.Rows[irow].Cells[0].Value = dr[i];
                            break;
                        default:
                            // image type
                            object o = dr[i];
                            // A DBNull value has type DBNull, so a NULL field falls into the text
                            // cell branch even when the column holds images.
                            Type t = o.GetType();
                            if (t.FullName != "System.Byte[]")
                            {
                                DataGridViewTextBoxCell xcell = new DataGridViewTextBoxCell();
                                grid.Rows[irow].Cells[0] = xcell;
                                grid.Rows[irow].Cells[0].Value = dr[i];
                            }
                            else
                            {
                                DataGridViewImageCell cell = new DataGridViewImageCell();
                                // The image is made from the stored bytes, which stay the value.
                                cell.ValueType = t;
                                grid.Rows[irow].Cells[0] = cell;
                                grid.Rows[irow].Cells[0].Value = dr[i];
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the key values in the order of tbl.PrimaryKey, whatever order the key fields
        /// have in the grid. Key fields that have no grid row keep the row's value, and the loop
        /// stops once every key column has been matched.
        /// </summary>
        private object[] GetPrimayKeyValueFromGrid()
        {
            object[] pkey = Helper.GetPrimayKeyValueFromDataRow(tbl, dr);
            int num = 0;

            for (int i = 0; i < grid.Rows.Count; i++)
            {
                string field = grid.Rows[i].HeaderCell.Tag.ToString();
                object val = grid.Rows[i].Cells[0].Value;
                foreach (DataColumn c in tbl.PrimaryKey)
                {
                    if (field == c.ColumnName)
                    {
                        // The key values are placed by their position in tbl.PrimaryKey. For
                        // example, with key {A, B} and grid rows in the order B then A, row B
                        // fills pkey[1] and row A fills pkey[0]; num then reaches 2 and the loop
                        // stops.
                        pkey[Array.IndexOf(tbl.PrimaryKey, c)] = val;
                        num++;
                    }
                }

                if (num == pkey.Length) break;
            }
            return pkey;
        }

        /// <summary>
        /// Key text that does not convert to the key column's type matches no row; OK then
        /// reports the value as invalid.
        /// </summary>
        private DataRow FindByKey(object[] pkey)
        {
            try
            {
                return tbl.Rows.Find(pkey);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        /// <summary>
        /// Stops at the first problem it finds, shows a message and returns false. A duplicate
        /// primary key is checked first, then empty required fields.
        /// </summary>
        private bool Validation()
        {
            bool ret = true;

            object[] pkey = GetPrimayKeyValueFromGrid();

            // search with pkey in dataset if not executed from design
            if (dlgMode == DlgMode.Add)
            {
                // In Add mode any row found with the new key is a duplicate.
                DataRow findrow = FindByKey(pkey);
                if (findrow != null)
                {
                    string[] formFieldNames = Helper.GetPrimayKeyDisplayedNames(tbl, config);
                    MessageBox.Show("Duplicate value for " + Helper.Concat(formFieldNames, "; "));
                    return false;
                }
            }

            // When editing, the duplicate search runs only if the key changed. A key typed again
            // as text differs from the stored value, so Find may return the row being edited,
            // which is no duplicate.
            if (dlgMode == DlgMode.Edit)
            {
                // get new changed primary key values from grid
                object[] oldkey = Helper.GetPrimayKeyValueFromDataRow(tbl, dr);
                // The search runs only when Helper.Equals reports that the stored key and the key
                // in the grid differ.
                if (!Helper.Equals(oldkey, pkey))
                {
                    DataRow findrow = FindByKey(pkey);
                    if (findrow != null && findrow != dr)
                    {
                        string[] formFieldNames = Helper.GetPrimayKeyDisplayedNames(tbl, config);
                        MessageBox.Show("Duplicate value for " + Helper.Concat(formFieldNames, "; "));
                        return false;
                    }
                }
            }

            for (int i = 0; i < grid.Rows.Count; i++)
            {
                string row_name = grid.Rows[i].HeaderCell.Tag.ToString();
                object cell_val = grid.Rows[i].Cells[0].Value;
                string header_text = grid.Rows[i].HeaderCell.Value.ToString();

                // DBNull turns into empty text, so a NULL cell counts as missing here.
                if (cell_val == null || string.IsNullOrEmpty(cell_val.ToString()))
                {
                    DataRow cfgFieldRow = config.getFieldRow(row_name);
                    if (cfgFieldRow != null)
                    {
                        bool req = config.getFormRequired(cfgFieldRow);
                        if (req)
                        {
                            grid.ClearSelection();
                            // Moves the cursor to the first missing required field; the break
                            // means only that field is reported.
                            grid.CurrentCell = grid.Rows[i].Cells[0];
                            grid.Rows[i].Cells[0].Selected = true;

                            MessageBox.Show("Enter value for " + header_text);
                            ret = false;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes the grid back into dr, then saves the whole table through the adapter in one
        /// transaction. Any failure shows a message and keeps the dialog open.
        /// </summary>
        private void ok_Click(object sender, EventArgs e)
        {
            bool ret = Validation();
            if (!ret)
                this.DialogResult = DialogResult.None;
            else
            {
                // The loop runs in grid order and stops at the first field that does not parse, so
                // fields later in the grid keep their old values in dr.
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    string row_name = grid.Rows[i].HeaderCell.Tag.ToString();
                    object cell_val = grid.Rows[i].Cells[0].Value;

                    // DBNull and any empty text, however it was made, are stored as NULL.
                    if (cell_val == null || string.IsNullOrEmpty(cell_val.ToString()))
                        dr[row_name] = DBNull.Value;
                    else
                    {
                        // The type of the field decides the parse, so a field stored as NULL is
                        // parsed too. Text that does not parse keeps the dialog open, and an
                        // edited row gets its stored values back. Other types store the raw cell
                        // value.
                        bool parsed = true;
                        switch (tbl.Columns[row_name].DataType.FullName)
                        {
                            // Each TryParse uses the current culture. On failure it yields 0, or
                            // DateTime.MinValue for dates, and that value is written before parsed
                            // is checked. For example, "12a" in an Int32 field stores 0, and an
                            // edited row then gets its stored values back through RejectChanges.
                            case "System.Int16":
                                {
                                    short r = 0;
                                    parsed = short.TryParse(cell_val.ToString(), out r);
                                    dr[row_name] = r;
                                }
                                break;
                            case "System.Int32":
                                {
                                    int r = 0;
                                    parsed = int.TryParse(cell_val.ToString(), out r);
                                    dr[row_name] = r;
                                }
                                break;
                            case "System.DateTime":
                                {
                                    DateTime r;
                                    parsed = DateTime.TryParse(cell_val.ToString(), out r);
                                    dr[row_name] = r;
                                }
                                break;
                            case "System.Decimal":
                                {
                                    decimal r = 0;
                                    parsed = decimal.TryParse(cell_val.ToString(), out r);
                                    dr[row_name] = r;
                                }
                                break;
                            case "System.Double":
                                {
                                    double r = 0;
                                    parsed = double.TryParse(cell_val.ToString(), out r);
                                    dr[row_name] = r;
                                }
                                break;
                            default:
                                dr[row_name] = cell_val;
                                break;
                        }
                        if (!parsed)
                        {
                            // A row being added is still detached, so it is not Modified; its
                            // values stay in dr and the next OK writes over them.
                            if (dr.RowState == DataRowState.Modified)
                                dr.RejectChanges();
                            grid.CurrentCell = grid.Rows[i].Cells[0];
                            MessageBox.Show("Invalid value for " + grid.Rows[i].HeaderCell.Value);
                            this.DialogResult = DialogResult.None;
                            return;
                        }
                    }
                }

                // Needs the select command's connection to be open and all four adapter commands
                // to be set. OleDb requires every command run on a connection with a pending
                // transaction to carry that transaction, so each command is given it.
                OleDbTransaction trans = ad.SelectCommand.Connection.BeginTransaction();
                ad.SelectCommand.Transaction = trans;
                ad.UpdateCommand.Transaction = trans;
                ad.InsertCommand.Transaction = trans;
                ad.DeleteCommand.Transaction = trans;

                try
                {
                    if (this.dlgMode == DlgMode.Add)
                        tbl.Rows.Add(dr);
                    // Update sends every changed row in tbl, not only dr.
                    ad.Update(tbl);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    // After a rollback the row is as it was before OK: an added row leaves the
                    // table keeping its values, an edited row gets its stored values back. The
                    // dialog stays open.
                    trans.Rollback();
                    if (dr.RowState == DataRowState.Added)
                    {
                        // The values are copied first because removing an added row detaches it;
                        // they are then put back on the detached row so the user's input is still
                        // there.
                        object[] values = dr.ItemArray;
                        tbl.Rows.Remove(dr);
                        dr.ItemArray = values;
                    }
                    else if (dr.RowState == DataRowState.Modified)
                        dr.RejectChanges();
                    MessageBox.Show(ex.Message);
                    this.DialogResult = DialogResult.None;
                    return;
                }

                // After the commit, every row is marked Unchanged so a later Update does not send
                // these changes again.
                tbl.AcceptChanges();

                // The size, splitter, header width, row order and row heights are saved only after
                // a successful save.
                if (this.isDesign)
                {
                    config.setFormSize(this.Size);
                    config.setFormSplitDistance(splitGridInfo.SplitterDistance);
                    config.setFormRowHeaderWidth(grid.RowHeadersWidth);
                    config.setFormRowsIndex(grid);
                    config.setFormRowsHeights(grid);
                }
            }
        }

        private void SymetiaEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks for confirmation only when an edited cell differs from the stored value and
            // the dialog is not closing through OK.
            if (cell_modif && this.DialogResult != DialogResult.OK)
            {
                DialogResult res = MessageBox.Show("Are you sure?", "Edit record", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.No)
                {
                    // Setting None as well as Cancel keeps a result set by a button from ending
                    // the dialog.
                    this.DialogResult = DialogResult.None;
                    e.Cancel = true;
                }
            }
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            { }
        }

        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Negative indexes point at header cells, which hold no field value.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            CellEndEdit(e.RowIndex, e.ColumnIndex);
        }

        /// <summary>
        /// The header turns bold (weight 600) while the cell differs from the stored value, and
        /// goes back to normal (400) when it matches. A null or empty cell counts as equal to an
        /// empty stored value. cell_modif is set while any header is bold.
        /// </summary>
        private void CellEndEdit(int irow, int icol)
        {
            DataGridViewCell cell = grid.Rows[irow].Cells[icol];
            string field = grid.Rows[irow].HeaderCell.Tag.ToString();
            object val = cell.Value;
            Font font = grid.Rows[irow].HeaderCell.Style.Font;
            // Style.Font is null unless this header was set before, so the inherited font is used
            // as the base.
            if (font == null) font = grid.Rows[irow].HeaderCell.InheritedStyle.Font;
            LOGFONT LF = new LOGFONT();
            font.ToLogFont(LF);
            // Values are compared as text, so an Int32 stored as 7 and typed as "07" counts as
            // changed.
            string vals = dr[field].ToString();
            bool isSame = true;
            if (val != null && !string.IsNullOrEmpty(val.ToString()))
            {
                if (vals != val.ToString())
                    isSame = false;
                else
                    isSame = true;
            }
            else
            {
                if (!string.IsNullOrEmpty(vals))
                    isSame = false;
                else
                    isSame = true;
            }

            if (!isSame)
            {
                // The weight only chooses between bold and regular; the new font keeps the old
                // font's family and size.
                LF.lfWeight = 600;
                cell_modif = true;
            }
            else
            {
                LF.lfWeight = 400;
                cell_modif = false;
            }
            grid.Rows[irow].HeaderCell.Style.Font = new Font(font, LF.lfWeight == 600 ? FontStyle.Bold : FontStyle.Regular);
            // The flag is worked out again from every header, so returning one field to its stored
            // value leaves cell_modif true while another header is still bold.
            foreach (DataGridViewRow row in grid.Rows)
                if (row.HeaderCell.Style.Font != null && row.HeaderCell.Style.Font.Bold)
                    cell_modif = true;
        }

        /// <summary>
        /// Shows the field's configured info text in the lower pane whenever a cell is entered. The
        /// pane is cleared when the field has no info.
        /// </summary>
        private void grid_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;

            if (grid.Rows[e.RowIndex].HeaderCell.Tag != null)
            {
                string row_name = grid.Rows[e.RowIndex].HeaderCell.Tag.ToString();

                DataRow cfgFieldRow = config.getFieldRow(row_name);
                string info = config.getFormInfo(cfgFieldRow);

                if (!string.IsNullOrEmpty(info))
                {
                    krtbInfo.Rtf = string.Empty;
                    string header_text = grid.Rows[e.RowIndex].HeaderCell.Value.ToString();
                    string fonttbl = @"{\colortbl;\red0\green64\blue128;\red0\green0\blue0;\red0\green0\blue255;}";
                    // The header is written in bold with the first color of the table, and the
                    // info text goes on the next line with the second color.
                    krtbInfo.Rtf = @"{\rtf" + fonttbl + @"{\b\cf1" + header_text + @"}\par\cf2" + info + @"\par}";
                }
                else
                {
                    // The same pane is set without a null check in the branch above.
                    if (krtbInfo != null)
                        krtbInfo.Rtf = string.Empty;
                }
            }
        }

        private void grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handling the event stops the grid from showing its own error dialog; Cancel asks the
            // grid to cancel the operation that failed.
            e.Cancel = true;
        }

        /// <summary>
        /// Holds the names of fields whose format error has already been shown.
        /// </summary>
        HashSet<string> formatErrors = new HashSet<string>();
        /// <summary>
        /// Changes only the displayed text; the cell values that Validation and OK read are not
        /// touched.
        /// </summary>
        private void grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;

            if (e.Value != null && e.Value != DBNull.Value)
            {
                string fieldname = grid.Rows[e.RowIndex].HeaderCell.Tag.ToString();

                DataRow cfgFieldRow = config.getFieldRow(fieldname);
                string format = config.getFormFormat(cfgFieldRow);

                if (!string.IsNullOrEmpty(format))
                {
                    try
                    {
                        Type t = tbl.Columns[fieldname].DataType;
                        switch (t.FullName)
                        {
                            case "System.Decimal":
                            case "System.Double":
                                {
                                    // Decimal values are formatted through double. For example,
                                    // 3.14159 with format "0.00" displays as "3.14".
                                    double v = 0;
                                    double.TryParse(e.Value.ToString(), out v);
                                    e.Value = v.ToString(format);
                                    e.FormattingApplied = true;
                                    break;
                                }
                            case "System.DateTime":
                                {
                                    DateTime vdt;
                                    DateTime.TryParse(e.Value.ToString(), out vdt);
                                    // A failed date parse gives year 1, so that value is shown as
                                    // empty text rather than as a formatted minimum date.
                                    if (vdt.Year != 1)
                                    {
                                        e.Value = vdt.ToString(format);
                                        e.FormattingApplied = true;
                                    }
                                    else
                                    {
                                        e.Value = string.Empty;
                                        e.FormattingApplied = true;
                                    }
                                    break;
                                }
                            case "System.Int32":
                                {
                                    int vdt = 0;
                                    int.TryParse(e.Value.ToString(), out vdt);
                                    e.Value = vdt.ToString(format);
                                    e.FormattingApplied = true;
                                    break;
                                }
                            case "System.Int16":
                                {
                                    short vdt = 0;
                                    short.TryParse(e.Value.ToString(), out vdt);
                                    e.Value = vdt.ToString(format);
                                    e.FormattingApplied = true;
                                    break;
                                }
                            default:
                                // Only the field named CNP is parsed as a long and formatted
                                // through a composite format string. For example, format "0:D13"
                                // with 42 gives "0000000000042". Other fields of these types show
                                // their value unchanged.
                                if (fieldname == "CNP")
                                {
                                    long vdt = 0;
                                    long.TryParse(e.Value.ToString(), out vdt);
                                    string ss = string.Format("{" + format + "}", vdt);
                                    e.Value = ss;
                                }
                                e.FormattingApplied = true;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // Reported once per field, not at every repaint.
                        if (formatErrors.Add(fieldname))
                            MessageBox.Show("Error applying format " + fieldname);
                        // An invalid format string throws here, for example a FormatException, and
                        // the cell is then shown empty.
                        e.Value = string.Empty;
                        e.FormattingApplied = false;
                    }
                }
            }
            else
            {
                // NULL and missing values are shown as empty text.
                e.Value = string.Empty;
                e.FormattingApplied = true;
            }
        }

        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            // Backspace clears the current cell unless it is read-only: a calendar cell gets
            // DBNull, any other cell empty text. Then CellEndEdit runs so the header weight and
            // the modified flag are updated.
            if (e.KeyCode == Keys.Back)
            {
                // The current cell address is used, so Backspace acts on the selected cell even
                // when it is not being edited.
                int irow = grid.CurrentCellAddress.Y;
                int icol = grid.CurrentCellAddress.X;
                if (grid.Rows[irow].Cells[icol].ReadOnly) return;

                Type t = grid.Rows[irow].Cells[icol].GetType();
                switch (t.FullName)
                {
                    // The cell type is matched by its full name.
                    case "Symetia.CalendarCell":
                        CalendarCell ccell = (CalendarCell)grid.Rows[irow].Cells[icol];
                        ccell.Value = DBNull.Value;
                        break;
                    default:
                        grid.Rows[irow].Cells[icol].Value = string.Empty;
                        break;
                }

                CellEndEdit(irow, icol);
            }
        }

        /// <summary>
        /// Set by MouseDown and read by DragDrop and MouseMove to know which row is being dragged.
        /// </summary>
        int rowIndexFromMouseDown;
        int rowIndexOfItemUnderMouseToDrop;
        private void GridEditInreg_DragDrop(object sender, DragEventArgs e)
        {
            Point clientPoint = grid.PointToClient(new Point(e.X, e.Y));

            // Get the row index of the item the mouse is below.
            rowIndexOfItemUnderMouseToDrop = grid.HitTest(clientPoint.X, clientPoint.Y).RowIndex;

            //// If the drag operation was a move then remove and insert the row.
            if (e.Effect == DragDropEffects.Move)
            {
                DataGridViewRow rowToMove = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
                if (rowIndexOfItemUnderMouseToDrop != -1)
                {
                    grid.Rows.RemoveAt(rowIndexFromMouseDown);
                    grid.Rows.Insert(rowIndexOfItemUnderMouseToDrop, rowToMove);
                }
            }
        }

        private void GridEditInreg_DragOver(object sender, DragEventArgs e)
        {
            // Any drag over the grid is accepted as a move, and only the drop checks where it
            // landed.
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Rectangle.Empty means the press was not on a row, so MouseMove starts no drag.
        /// </summary>
        Rectangle dragBoxFromMouseDown;
        private void GridEditInreg_MouseDown(object sender, MouseEventArgs e)
        {
            // Get the index of the item the mouse is below.
            rowIndexFromMouseDown = grid.HitTest(e.X, e.Y).RowIndex;

            if (rowIndexFromMouseDown == -1) dragBoxFromMouseDown = Rectangle.Empty;
            else
            {
                // Remember the point where the mouse down occurred. The DragSize indicates
                // the size that the mouse can move before a drag event should be started.                
                Size dragSize = SystemInformation.DragSize;

                // Create a rectangle using the DragSize, with the mouse position being
                // at the center of the rectangle.
                dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2),
                                                               e.Y - (dragSize.Height / 2)),
                                    dragSize);
            }
        }

        /// <summary>
        /// A drag starts only while the left button is held and the pointer has left the area
        /// around the press point, so a normal click does not start one.
        /// </summary>
        private void GridEditInreg_MouseMove(object sender, MouseEventArgs e)
        {
            //If the mouse moves outside the rectangle, start the drag.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (dragBoxFromMouseDown != Rectangle.Empty && !dragBoxFromMouseDown.Contains(e.X, e.Y))
                {

                    // Proceed with the drag and drop, passing in the list item.                    
                    this.DoDragDrop(
                    grid.Rows[rowIndexFromMouseDown],
                    DragDropEffects.Move);
                }
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Puts the grid above the info pane in a split container and places the OK and Cancel
        /// buttons to the right. The grid has a single, unsortable "Values" column that fills its
        /// width. AcceptButton and CancelButton bind Enter to OK and Escape to Cancel. The header
        /// width and splitter distance set here are replaced by config values in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlForm = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.splitGridInfo = new ComponentFactory.Krypton.Toolkit.KryptonSplitContainer();
            this.grid = new ComponentFactory.Krypton.Toolkit.KryptonDataGridView();
            this.Values = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kryptonBorderEdge4 = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
            this.kryptonBorderEdge3 = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
            this.kryptonBorderEdge2 = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
            this.kryptonBorderEdge1 = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
            this.krtbInfo = new ComponentFactory.Krypton.Toolkit.KryptonRichTextBox();
            this.cancel = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.ok = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlForm)).BeginInit();
            this.pnlForm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitGridInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitGridInfo.Panel1)).BeginInit();
            this.splitGridInfo.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitGridInfo.Panel2)).BeginInit();
            this.splitGridInfo.Panel2.SuspendLayout();
            this.splitGridInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlForm
            // 
            this.pnlForm.Controls.Add(this.splitGridInfo);
            this.pnlForm.Controls.Add(this.cancel);
            this.pnlForm.Controls.Add(this.ok);
            this.pnlForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlForm.Location = new System.Drawing.Point(0, 0);
            this.pnlForm.Name = "pnlForm";
            this.pnlForm.Size = new System.Drawing.Size(544, 575);
            this.pnlForm.TabIndex = 0;
            // 
            // splitGridInfo
            // 
            this.splitGridInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.splitGridInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitGridInfo.Location = new System.Drawing.Point(12, 12);
            this.splitGridInfo.Name = "splitGridInfo";
            this.splitGridInfo.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitGridInfo.Panel1
            // 
            this.splitGridInfo.Panel1.Controls.Add(this.grid);
            this.splitGridInfo.Panel1.Controls.Add(this.kryptonBorderEdge4);
            this.splitGridInfo.Panel1.Controls.Add(this.kryptonBorderEdge3);
            this.splitGridInfo.Panel1.Controls.Add(this.kryptonBorderEdge2);
            this.splitGridInfo.Panel1.Controls.Add(this.kryptonBorderEdge1);
            // 
            // splitGridInfo.Panel2
            // 
            this.splitGridInfo.Panel2.Controls.Add(this.krtbInfo);
            this.splitGridInfo.Size = new System.Drawing.Size(424, 551);
            this.splitGridInfo.SplitterDistance = 471;
            this.splitGridInfo.TabIndex = 0;
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Values});
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.HideOuterBorders = true;
            this.grid.Location = new System.Drawing.Point(1, 1);
            this.grid.Name = "grid";
            this.grid.RowHeadersWidth = 200;
            this.grid.Size = new System.Drawing.Size(422, 469);
            this.grid.TabIndex = 0;
            this.grid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellValueChanged);
            this.grid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grid_CellFormatting);
            this.grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellEndEdit);
            this.grid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.grid_DataError);
            this.grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grid_KeyDown);
            this.grid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellEnter);
            // 
            // Values
            // 
            this.Values.HeaderText = "Values";
            this.Values.Name = "Values";
            this.Values.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // kryptonBorderEdge4
            // 
            this.kryptonBorderEdge4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.kryptonBorderEdge4.Location = new System.Drawing.Point(1, 470);
            this.kryptonBorderEdge4.Name = "kryptonBorderEdge4";
            this.kryptonBorderEdge4.Size = new System.Drawing.Size(422, 1);
            this.kryptonBorderEdge4.Text = "kryptonBorderEdge4";
            // 
            // kryptonBorderEdge3
            // 
            this.kryptonBorderEdge3.Dock = System.Windows.Forms.DockStyle.Right;
            this.kryptonBorderEdge3.Location = new System.Drawing.Point(423, 1);
            this.kryptonBorderEdge3.Name = "kryptonBorderEdge3";
            this.kryptonBorderEdge3.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.kryptonBorderEdge3.Size = new System.Drawing.Size(1, 470);
            this.kryptonBorderEdge3.Text = "kryptonBorderEdge3";
            // 
            // kryptonBorderEdge2
            // 
            this.kryptonBorderEdge2.Dock = System.Windows.Forms.DockStyle.Top;
            this.kryptonBorderEdge2.Location = new System.Drawing.Point(1, 0);
            this.kryptonBorderEdge2.Name = "kryptonBorderEdge2";
            this.kryptonBorderEdge2.Size = new System.Drawing.Size(423, 1);
            this.kryptonBorderEdge2.Text = "kryptonBorderEdge2";
            // 
            // kryptonBorderEdge1
            // 
            this.kryptonBorderEdge1.Dock = System.Windows.Forms.DockStyle.Left;
            this.kryptonBorderEdge1.Location = new System.Drawing.Point(0, 0);
            this.kryptonBorderEdge1.Name = "kryptonBorderEdge1";
            this.kryptonBorderEdge1.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.kryptonBorderEdge1.Size = new System.Drawing.Size(1, 471);
            this.kryptonBorderEdge1.Text = "kryptonBorderEdge1";
            // 
            // krtbInfo
            // 
            this.krtbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.krtbInfo.Location = new System.Drawing.Point(0, 0);
            this.krtbInfo.Name = "krtbInfo";
            this.krtbInfo.ReadOnly = true;
            this.krtbInfo.Size = new System.Drawing.Size(424, 75);
            this.krtbInfo.TabIndex = 1;
            this.krtbInfo.Text = "Info";
            // 
            // cancel
            // 
            this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(442, 43);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(90, 25);
            this.cancel.TabIndex = 3;
            this.cancel.Values.Text = "Cancel";
            // 
            // ok
            // 
            this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ok.Location = new System.Drawing.Point(442, 12);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(90, 25);
            this.ok.TabIndex = 2;
            this.ok.Values.Text = "OK";
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // SymetiaEditForm
            // 
            this.AcceptButton = this.ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(544, 575);
            this.Controls.Add(this.pnlForm);
            this.Name = "SymetiaEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit record";
            this.Load += new System.EventHandler(this.SymetiaEditForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SymetiaEditForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pnlForm)).EndInit();
            this.pnlForm.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitGridInfo.Panel1)).EndInit();
            this.splitGridInfo.Panel1.ResumeLayout(false);
            this.splitGridInfo.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitGridInfo.Panel2)).EndInit();
            this.splitGridInfo.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitGridInfo)).EndInit();
            this.splitGridInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
