/*
 * Tests DataGridViewMultiColumnComboCell against the database that Fixture builds. The cell fills
 * its list from literal text, from a table column with an optional condition, or from an SQL
 * query, and these tests check each source. They also check the tooltip that shows the query's
 * second column for the chosen value, and the alternating row colour drawn in the editing
 * control's drop-down. Each test opens its own Fixture and connection, so nothing carries over
 * between tests. The drawing test uses reflection to reach the control's private connection field
 * and ComboBox.OnDrawItem, which are not public.
 */
extern alias symetia;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using OleDbConnection = symetia::System.Data.OleDb.OleDbConnection;

namespace Symetia.Tests
{
    public class ComboTests
    {
        /// <summary>
        /// Copies Items into an array so that Assert.Equal compares the items in order.
        /// </summary>
        private static object[] Items(DataGridViewComboBoxCell cell)
        {
            return cell.Items.Cast<object>().ToArray();
        }

        [Fact]
        public void FillComboFromEachSource()
        {
            using (Fixture fx = new Fixture())
            using (OleDbConnection cn = new OleDbConnection(fx.ConnectionString))
            {
                cn.Open();
                DataGridViewMultiColumnComboCell cell = new DataGridViewMultiColumnComboCell();
                // Only the first argument is set, so the items come from that text alone; the
                // expected items are "A", "12" and "0", in that order.
                cell.FillCombo(cn, "'A'*12*x", "", "", "", "");
                Assert.Equal(new object[] { "A", "12", "0" }, Items(cell));
                // Two of the three persons share CJ, yet CJ is listed once, so the cell keeps one
                // item per distinct value.
                cell.FillCombo(cn, "", "Persons", "City", "", "");
                Assert.Equal(new object[] { "CJ", "IS" }, Items(cell));
                cell.FillCombo(cn, "", "Persons", "City", "[DeptId] = 2", "");
                Assert.Equal(new object[] { "IS" }, Items(cell));
                // The items keep the column's stored type, short here, so expecting plain ints
                // would fail the comparison.
                cell.FillCombo(cn, "", "Persons", "DeptId", "", "");
                Assert.Equal(new object[] { (short)1, (short)2 }, Items(cell));
                // With an SQL query the cell binds to its valuesTbl instead of filling Items, and
                // the query's first column becomes the value member.
                cell.FillCombo(cn, "", "", "", "", "SELECT Code, Name FROM Cities");
                Assert.Same(cell.valuesTbl, cell.DataSource);
                Assert.Equal("Code", cell.ValueMember);
            }
        }

        [Fact]
        public void TooltipShowsSecondColumnInLinesOfFifty()
        {
            using (Fixture fx = new Fixture())
            using (OleDbConnection cn = new OleDbConnection(fx.ConnectionString))
            {
                // The name is 120 characters long, so the tooltip must wrap it into lines of 50,
                // 50 and 20.
                string longName = string.Concat(Enumerable.Repeat("0123456789", 12));
                fx.Execute("UPDATE Cities SET Name = '" + longName + "' WHERE Code = 'IS'");
                cn.Open();
                // This constructor overload loads the list the same way FillCombo does, here from
                // the query.
                DataGridViewMultiColumnComboCell cell = new DataGridViewMultiColumnComboCell(cn, "", "", "", "", "SELECT Code, Name FROM Cities");
                cell.Value = "CJ";
                // SetTooltipText works from the current Value, so it is called again after each
                // change of Value.
                cell.SetTooltipText();
                Assert.Equal("Cluj-Napoca", cell.ToolTipText);
                cell.Value = "IS";
                cell.SetTooltipText();
                Assert.Equal(new[] { 50, 50, 20 }, cell.ToolTipText.Split('\n').Select(l => l.Length).ToArray());
            }
        }

        [Fact]
        public void LookupDropDownDrawsRowsInAlternateColour()
        {
            using (Fixture fx = new Fixture())
            {
                // The code holds a quote, which is doubled inside the SQL literal, so the
                // drop-down's rows include a value with a quote in it.
                fx.Execute("INSERT INTO Cities VALUES ('D''A', 'Dealu')");
                fx.Open();
                // The cell uses the private cn field of the control that fx.Open created, read by
                // reflection.
                DataGridViewMultiColumnComboCell cell = new DataGridViewMultiColumnComboCell(
                    (OleDbConnection)typeof(SymetiaControl).GetField("cn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fx.Control),
                    "", "", "", "", "SELECT Code, Name FROM Cities");
                // The colour differs from white so that the pixel checks can tell alternate rows
                // from plain ones.
                cell.AlternateColor = Color.FromArgb(255, 200, 0, 0);
                DataGridView grid = new DataGridView();
                grid.Columns.Add("V", "V");
                fx.Form.Controls.Add(grid);
                grid.Rows.Add();
                grid.Rows[0].Cells[0] = cell;
                grid.CurrentCell = cell;
                // The editing control exists only while the cell is in edit mode, so BeginEdit
                // must come before the cast.
                grid.BeginEdit(true);
                DataGridViewMultiColumnComboEditingControl combo = (DataGridViewMultiColumnComboEditingControl)grid.EditingControl;
                Assert.Equal(DrawMode.OwnerDrawFixed, combo.DrawMode);
                combo.DroppedDown = true;
                Bitmap bitmap = new Bitmap(300, 40);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    var draw = typeof(ComboBox).GetMethod("OnDrawItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    // Index 3 is drawn in the same rectangle that the item 0 call then paints
                    // over, so only items 0 and 1 are checked.
                    draw.Invoke(combo, new object[] { new DrawItemEventArgs(g, grid.Font, new Rectangle(0, 0, 300, 20), 3, DrawItemState.None) });
                    draw.Invoke(combo, new object[] { new DrawItemEventArgs(g, grid.Font, new Rectangle(0, 0, 300, 20), 0, DrawItemState.None) });
                    draw.Invoke(combo, new object[] { new DrawItemEventArgs(g, grid.Font, new Rectangle(0, 20, 300, 20), 1, DrawItemState.None) });
                }
                combo.DroppedDown = false;
                // Pixel (290, 10) lies in the first 20-pixel band, item 0, drawn in
                // AlternateColor. Pixel (290, 30) lies in item 1's band, which stays white.
                Assert.Equal(cell.AlternateColor.ToArgb(), bitmap.GetPixel(290, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(290, 30).ToArgb());
            }
        }
    }
}
