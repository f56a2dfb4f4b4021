/*
 * Shows a grid combo cell whose drop-down can list every column of a lookup row. The cell fills
 * its items from one of three sources: a '*'-separated literal list, the distinct values of one
 * table column, or a free SQL query whose result is kept in valuesTbl. When editing starts,
 * InitializeEditingControl copies valuesTbl, joinFieldName, font and AlternateColor into the
 * editing control. The editor finds the row for each item by comparing the first column's text,
 * draws its columns side by side, widens the list to fit, and shifts the list left near the
 * screen's right edge. SetTooltipText reads the same table and shows the matched row's second
 * column as the cell's tooltip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace Symetia
{
    /// <summary>
    /// Holds the lookup state for its editor, since the grid creates the editing control from
    /// EditType and only this cell knows the query result.
    /// </summary>
    public class DataGridViewMultiColumnComboCell : DataGridViewComboBoxCell
    {
        /// <summary>
        /// Opens a connection just for one fill and hands it to the overload that needs an open
        /// connection. The using block disposes it even when Open throws. The inner overload
        /// catches its own errors, so this catch mostly sees failures to open or close.
        /// </summary>
        private void CmpCombo(string connectionString, string NumeTabela, string NumeCmp, DataGridViewComboBoxCell cmb, string Where)
        {
            using (OleDbConnection cn = new OleDbConnection(connectionString))
            {
                try
                {
                    cn.Open();
                    CmpCombo(cn, NumeTabela, NumeCmp, cmb, Where);                    
                    cn.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }        
        /// <summary>
        /// Uses the caller's connection, which must already be open. GROUP BY is added with or
        /// without a WHERE condition, so each value appears once in the list. Failures are shown
        /// in a message box and leave the items added so far.
        /// </summary>
        private void CmpCombo(OleDbConnection cn, string NumeTabela, string NumeCmp, DataGridViewComboBoxCell cmb, string Where)
        {
            try
            {
                // Names and the condition are pasted in as raw SQL text, so they must already be
                // valid for the provider; e.g. table Clients, field City, condition Active=1 gives
                // "SELECT City FROM Clients Where Active=1 GROUP BY City;".
                string myquery = "SELECT " + NumeCmp + " FROM " + NumeTabela;
                if (!string.IsNullOrEmpty(Where))
                    myquery = myquery + " Where " + Where;
                myquery = myquery + " GROUP BY " + NumeCmp + ";";
                OleDbDataAdapter myadapter = new OleDbDataAdapter(myquery, cn);
                DataSet lds = new DataSet("ds");
                // Fill creates one table named after NumeTabela, which is the Tables[0] read
                // below.
                myadapter.Fill(lds, NumeTabela);
                // Items already in cmb are not removed here; FillCombo clears them before calling.
                foreach (DataRow dr in lds.Tables[0].Rows)
                {
                    if (dr[NumeCmp] is string || dr[NumeCmp] == DBNull.Value)
                        cmb.Items.Add(dr[NumeCmp].ToString().TrimEnd());
                    else
                        cmb.Items.Add(dr[NumeCmp]);
                }
                // The value type follows the first result column, and the items keep its type,
                // so numbers and dates match the cell values; text is trimmed and NULL is empty.
                cmb.ValueType = lds.Tables[0].Columns[0].DataType;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Result of the lookup query. While it is null, the editor draws normally and
        /// SetTooltipText does nothing. On a refill it is cleared and refilled rather than replaced
        /// when it already has rows.
        /// </summary>
        public DataTable valuesTbl = null;
        /// <summary>
        /// Name of the lookup table's first column; cell values and list items are matched to rows
        /// by comparing this column's text.
        /// </summary>
        public string joinFieldName = string.Empty;
        /// <summary>
        /// Font for the owner-drawn list; when null, the editor takes the font of the first
        /// DrawItem event.
        /// </summary>
        private Font font = null;
        public Color AlternateColor = Color.FromArgb(235, 235, 240);

        /// <summary>
        /// Leaves Items empty; FillCombo must be called before the cell has anything to offer.
        /// </summary>
        public DataGridViewMultiColumnComboCell() : base()
        {
            this.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
        }
        public DataGridViewMultiColumnComboCell(OleDbConnection cn, string elemCombo, string tblCombo, string cmpCombo, string condCombo, string sqlCombo) : base()
        {
            this.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            this.FillCombo(cn, elemCombo, tblCombo, cmpCombo, condCombo, sqlCombo);
        }
        public DataGridViewMultiColumnComboCell(OleDbConnection cn, string elemCombo, string tblCombo, string cmpCombo, string condCombo, string sqlCombo, Font font) : base()
        {
            this.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            this.font = font;
            this.FillCombo(cn, elemCombo, tblCombo, cmpCombo, condCombo, sqlCombo);
        }
        /// <summary>
        /// Picks one source by precedence: a non-empty elemCombo wins, then tblCombo with cmpCombo,
        /// then sqlCombo. With all empty the cell ends with no items. Existing items are cleared
        /// first so a second call replaces the list.
        /// </summary>
        public void FillCombo(OleDbConnection cn, string elemCombo, string tblCombo, string cmpCombo, string condCombo, string sqlCombo)
        {
            this.MaxDropDownItems = 20;
            if (this.Items.Count > 0)
                this.Items.Clear();

            if (!string.IsNullOrEmpty(elemCombo))
            {//lista cu valori din elements sau item-uri neadaugate implicit  
                DataTable tbl = new DataTable();
                // A column added by name alone is a string column, so every item, parsed numbers
                // included, is stored as text and ValueType becomes string.
                tbl.Columns.Add("col");

                string[] s = elemCombo.Split('*');
                foreach (var item in s)
                {
                    if (item.Contains("'"))
                    {
                        tbl.Rows.Add(item.Replace("'", ""));
                    }
                    else
                    {
                        // Text without a quote is read as a whole number, and failures give 0;
                        // e.g. "'A'*007*x" yields "A", "7" and "0".
                        long number = 0;
                        long.TryParse(item, out number);
                        tbl.Rows.Add(number);
                    }
                }                
                this.ValueType = tbl.Columns[0].DataType;
                foreach (DataRow dr in tbl.Rows)
                {
                    this.Items.Add(dr[0]);
                }
            }
            else
                if (!string.IsNullOrEmpty(tblCombo) && !string.IsNullOrEmpty(cmpCombo))
            {//pick list
                // The pick-list overload expects cn to be open already; condCombo is its optional
                // WHERE text.
                CmpCombo(cn, tblCombo, cmpCombo, this, condCombo);
            }
            else if (!string.IsNullOrEmpty(sqlCombo))
            {//lookup
                if (valuesTbl != null && valuesTbl.Rows.Count > 0)
                    valuesTbl.Rows.Clear();
                else
                    valuesTbl = new DataTable();
                // The query runs as given. Its first column is the key matched against cell
                // values, its second column feeds the tooltip, and all its columns are drawn in
                // the open list.
                OleDbDataAdapter adp = new OleDbDataAdapter(sqlCombo, cn);
                adp.Fill(valuesTbl);
                
                joinFieldName = valuesTbl.Columns[0].ColumnName;
                this.ValueType = valuesTbl.Columns[0].DataType;
                // Text keys are bound through DataSource with the first column as both display and
                // value. Other key types are copied into Items as values of their own type.
                if (this.ValueType == Type.GetType("System.String"))
                {
                    this.DisplayMember = valuesTbl.Columns[0].ColumnName;
                    this.ValueMember = valuesTbl.Columns[0].ColumnName;
                    this.DataSource = valuesTbl;
                }
                else
                    foreach (DataRow dr in valuesTbl.Rows)
                    {
                        this.Items.Add(dr[0]);
                    }
            }
        }
        /// <summary>
        /// Makes no change when there is no lookup table, no value, or fewer than two columns.
        /// Otherwise it uses the second column of the first row whose key text equals the value's
        /// text.
        /// </summary>
        public void SetTooltipText()
        {
            if (valuesTbl == null)
                return;
            if (this.Value == null)
                return;
            if (valuesTbl.Columns.Count < 2)
                return;
            try
            {
                string joinValue = this.Value.ToString();
                // Rows are matched on the key's text, so quotes, dates and numbers in any culture
                // need no filter syntax.
                DataRow[] drs = Array.FindAll(valuesTbl.Select(), r => r[joinFieldName].ToString() == joinValue);

                if (drs == null)
                    return;
                if (drs.Length == 0)
                    return;

                DataRow item = drs[0];
                int limitSize = 50;

                string src = item[1].ToString();
                if (src.Length > limitSize)
                {
                    //formatare in functie de lungimea maxima a randului
                    int nr = (src.Length / limitSize) + 1;
                    string[] s = new string[nr];
                    for (int i = 0; i < nr; i++)
                    {
                        if (i * limitSize + limitSize > src.Length)
                            s[i] = src.Substring(i * limitSize, src.Length - i * limitSize);
                        else
                            s[i] = src.Substring(i * limitSize, limitSize);

                        // Drops one space at the start of each piece so a wrapped line does not
                        // begin with the space at the cut. Breaks fall at fixed positions, not at
                        // word boundaries.
                        if (s[i].StartsWith(" "))
                            s[i] = s[i].Remove(0, 1);
                    }
                    string tmp = string.Empty;
                    for (int i = 0; i < nr; i++)
                    {
                        // Pieces left empty, including one that held only a space, are skipped, so
                        // "\n" appears only between non-empty lines.
                        if (string.IsNullOrEmpty(s[i]))
                            continue;
                        if (!string.IsNullOrEmpty(tmp))
                            tmp += "\n";
                        tmp += s[i];
                    }
                    src = tmp;
                }
                this.ToolTipText = src;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Eroare creare tooltip combo");
            }
        }

        public override Type EditType
        {
            get
            {
                return typeof(DataGridViewMultiColumnComboEditingControl);
            }
        }
        /// <summary>
        /// The grid can reuse one editing control for many cells, so every lookup field is written
        /// on each call, including a null font.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridViewMultiColumnComboEditingControl cntrl = this.DataGridView.EditingControl as DataGridViewMultiColumnComboEditingControl;
            // Under mono the edit ends inside the base call when the form's binding context is made
            // there; the next click or F2 begins it again.
            if (cntrl == null)
                return;
            cntrl.valuesTbl = valuesTbl;
            cntrl.joinFieldName = joinFieldName;
            cntrl.ownerCell = this;
            cntrl.font = font;
            if (cntrl.AlternateColor != AlternateColor)
                cntrl.AlternateColor = AlternateColor;
            // OnDrawItem reads valuesTbl and its matched row, and DrawItem is raised only in an
            // owner-draw mode, so owner drawing is switched on only when a lookup table exists.
            if (valuesTbl == null)
                cntrl.DrawMode = DrawMode.Normal;
            else
                cntrl.DrawMode = DrawMode.OwnerDrawFixed;
            // A lookup bound through DataSource opens on the cell's value, which mono's base does not select.
            if (this.DataSource != null)
                cntrl.SelectedValue = initialFormattedValue;
        }
    }

    /// <summary>
    /// Owner-drawn, list-only editor that draws each item as the columns of its matching lookup row
    /// and keeps the drop-down wide enough and on screen.
    /// </summary>
    public class DataGridViewMultiColumnComboEditingControl : DataGridViewComboBoxEditingControl
    {
        /// <summary>
        /// Moves the drop-down list window; with SWP_NOSIZE only the X and Y arguments take effect.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        private const int SWP_NOSIZE = 0x0001;
        private const uint WM_CTLCOLORLISTBOX = 0x0134;

        /// <summary>
        /// Each column gets a 32-pixel highlight strip and the next one starts 10 pixels after it.
        /// Before every column but the first, lineWidth one-pixel separator lines are drawn, each
        /// moving the position by one pixel.
        /// </summary>
        private const int fixedAlignColumnSize = 32;
        private const int lineWidth = 1;

        public DataTable valuesTbl = null;
        public string joinFieldName = null;
        public Color AlternateColor = Color.FromArgb(235, 235, 240);
        public DataGridViewMultiColumnComboCell ownerCell = null;
        public Font font = null;
        public DataGridViewMultiColumnComboEditingControl() : base()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }
        /// <summary>
        /// For each item with a matching row, sums the measured widths of all its column texts and
        /// keeps the largest sum. It then adds 30 pixels, rounds, and caps the result at the
        /// working-area width of the control's screen. It returns the larger of that and the
        /// current DropDownWidth, so the list only grows; items without a row are ignored.
        /// </summary>
        private int MaxTextWidht(DrawItemEventArgs e)
        {
            int dropDownWidth = this.DropDownWidth;

            float maxWidht = 0;
            foreach (var item in this.Items)
            {
                string itemText = this.GetItemText(item);
                DataRow[] drs = Array.FindAll(valuesTbl.Select(), r => r[joinFieldName].ToString() == itemText);
                if (drs.Length > 0)
                {                    

                    DataRow row = drs[0];
                    float auxMaxWidht = 0;
                    if (font == null)
                        font = e.Font;
                    foreach (var value in row.ItemArray)
                    {
                        auxMaxWidht += e.Graphics.MeasureString(value.ToString(), font).Width;
                    }
                    maxWidht = Math.Max(maxWidht, auxMaxWidht);
                }
            }

            maxWidht += 15 * 2;//2 spatii

            // decimal.Round rounds halves to even, so 340.5 becomes 340 and 341.5 becomes 342.
            int finalWidth = (int)decimal.Round((decimal)maxWidht, 0);
            if (finalWidth > (Screen.GetWorkingArea(this).Width))
                finalWidth = (Screen.GetWorkingArea(this).Width);
            if (finalWidth > DropDownWidth)
                dropDownWidth = finalWidth;
            return dropDownWidth;
        }        
        /// <summary>
        /// Index -1 means there is no item to draw. Each call first re-measures all items to update
        /// DropDownWidth, then paints the item's bounds white.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index == -1)
                return;
            if (font == null)
                font = e.Font;

            this.DropDownWidth = MaxTextWidht(e);

            SolidBrush brush = new SolidBrush(SystemColors.ControlText);
            Rectangle rect = e.Bounds;
            object item = this.Items[e.Index];
            string itemText = this.GetItemText(item);
            SolidBrush rowBackground = new SolidBrush(Color.White);
            e.Graphics.FillRectangle(rowBackground, rect);

            // Columns are drawn only in the open list; the closed box draws its text alone. Every
            // item comes from a lookup row and matches it on the key's text.
            if (this.DroppedDown && this.Margin.Top != rect.Top)
            {
                int crtX = rect.Left;
                // With rect.Left at 0, column texts start at x 2, 45, 88 and so on: each step is
                // 42 pixels plus the one separator line.
                int alignColumnSize = lineWidth + 1;
                int nextSize = 10;

                DataRow[] drs = Array.FindAll(valuesTbl.Select(), r => r[joinFieldName].ToString() == itemText);

                //back
                SolidBrush selectedRowBackground = new SolidBrush(SystemColors.Highlight);
                // Selected rows take the highlight color; otherwise rows with an even index (0, 2,
                // 4) take AlternateColor and odd ones stay white.
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    e.Graphics.FillRectangle(selectedRowBackground, rect);
                }
                else
                    if (!NrImpar(e.Index))
                    {
                        using (SolidBrush rowBackground2 = new SolidBrush(AlternateColor))
                            e.Graphics.FillRectangle(rowBackground2, rect);
                    }

                bool isAlignCol = false;
                DataRow row = drs[0];
                foreach (var value in row.ItemArray)
                {
                    string text = value.ToString();
                    if(isAlignCol)
                    {
                        SolidBrush alignBackground = new SolidBrush(Color.Gray);
                        for (long i = lineWidth; i > 0; i--)
                        {
                            Point p1 = new Point(rect.Left + crtX + alignColumnSize, rect.Top);
                            Point p2 = new Point(rect.Left + crtX + alignColumnSize, rect.Bottom);
                            using (Pen pen = new Pen(alignBackground))
                                e.Graphics.DrawLine(pen, p1, p2);
                            crtX++;
                        }
                        alignBackground.Dispose();
                    }
                    else
                        isAlignCol = true;
                    // The text box is as wide as the measured text plus one pixel and as tall as
                    // the item.
                    var fontSize = e.Graphics.MeasureString(text, font);
                    RectangleF line = new RectangleF(crtX + alignColumnSize, rect.Y, (int)fontSize.Width + 1 /*siguranta random*/, rect.Height);
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        SolidBrush selectedRowText = new SolidBrush(SystemColors.HighlightText);
                        e.Graphics.FillRectangle(selectedRowBackground, crtX + alignColumnSize, rect.Y, fixedAlignColumnSize, fontSize.Height);
                        e.Graphics.DrawString(text, font, selectedRowText, line);
                        selectedRowText.Dispose();
                    }
                    else
                    {
                        if (e.Index != -1)
                            if (NrImpar(e.Index))
                                e.Graphics.FillRectangle(rowBackground, crtX + alignColumnSize, rect.Y, fixedAlignColumnSize, fontSize.Height);
                        e.Graphics.DrawString(text, font, brush, line);
                    }
                    crtX += fixedAlignColumnSize + nextSize;
                }
                selectedRowBackground.Dispose();
            }
            else
                e.Graphics.DrawString(this.Text, font, brush, rect);
            brush.Dispose();
            rowBackground.Dispose();
        }
        /// <summary>
        /// Returns true when Nr/2.0 has no fractional part: 4 gives 2.0 and true, 5 gives 2.5 and
        /// false, and -3 gives -1.5 with floor -2, so false.
        /// </summary>
        private bool NrPar(int Nr)
        {
            bool EstePar = true;
            double dblResult2 = (Nr / 2.0);
            double tmpValue = Math.Floor(dblResult2);
            double TestPar = dblResult2 - tmpValue;
            if (TestPar != 0)
                EstePar = false;
            return EstePar;
        }
        private bool NrImpar(int Nr)
        {
            bool EsteImpar = true;
            if (NrPar(Nr) == true)
                EsteImpar = false;
            return EsteImpar;
        }

        /// <summary>
        /// WM_CTLCOLORLISTBOX carries the list window's handle in LParam, which SetWindowPos uses
        /// to reposition it. The move happens only when DropDownWidth exceeds the room between the
        /// control's left edge and the primary screen's working-area right edge.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            //in ListBox currently runs a message loop
            //Handling WM_CTLCOLORLISTBOX allows us to do our owner drawing 
            //and run a message loop in ListBox at the same time
            if (m.Msg == WM_CTLCOLORLISTBOX)
            {
                //Allow us to change the top position of dropdown list relative to the control
                int rightScreenWidht = this.PointToScreen(new Point(0, 0)).X;
                if (this.DropDownWidth > Screen.PrimaryScreen.WorkingArea.Width - rightScreenWidht)
                {
                    //Allow the x position for dropdown list relative to column size
                    Rectangle screenRect = this.RectangleToScreen(this.ClientRectangle);
                    int height = 0;
                    int x = 0;
                    int y = 0;
                    int listIndex = 0;
                    // List height is ItemHeight times the smaller of the item count and
                    // MaxDropDownItems; e.g. 30 items, at most 20 shown, 15 pixels each gives 300.
                    while (listIndex < this.Items.Count && listIndex < this.MaxDropDownItems)
                    {
                        height += this.ItemHeight;
                        listIndex++;
                    }
                    // Opens below the control when that height fits in the working area below the
                    // control's top. Otherwise it sits above, ending 2 pixels above the control.
                    if (height <= Screen.PrimaryScreen.WorkingArea.Height - this.PointToScreen(new Point(0, 0)).Y)
                    {
                        y = screenRect.Bottom;
                    }
                    else
                    {
                        y = screenRect.Top - height - 2;
                    }                    
                    // Shifts left by the overflow so the right edge meets the working area: left
                    // 1700, width 400 and screen 1920 leave 220 pixels of room, so x = 1700 − 180
                    // = 1520.
                    x = screenRect.Left - (this.DropDownWidth - (Screen.PrimaryScreen.WorkingArea.Width - rightScreenWidht));
                    SetWindowPos(m.LParam, IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE);
                }
            }
            // Runs the normal handling for every message, including the one just used to move the
            // list.
            base.WndProc(ref m);
        }        
    }
}
