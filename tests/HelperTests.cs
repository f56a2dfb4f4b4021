/*
 * Tests the static Helper methods: listing tables and primary keys through an OLE DB connection,
 * string joining and array comparison, key values and display names in key order, and the
 * row-number painting of a grid. Tests that open modal windows wrap the call in Dialogs, and the
 * Fixture supplies the database and working directory.
 */
extern alias symetia;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using OleDbConnection = symetia::System.Data.OleDb.OleDbConnection;

namespace Symetia.Tests
{
    public class HelperTests
    {
        [Fact]
        public void TablesAndPrimaryKeys()
        {
            using (Fixture fx = new Fixture())
            using (OleDbConnection cn = new OleDbConnection(fx.ConnectionString))
            {
                Assert.Equal(new[] { "Cities", "Notes", "Persons" },
                    Helper.GetTables(fx.ConnectionString).Rows.Cast<DataRow>().Select(r => r["TABLE_NAME"]).ToArray());
                // Dialogs with no steps closes each modal window it finds and keeps its message,
                // so the message box from a closed connection doesn't block the test.
                using (Dialogs d = new Dialogs())
                {
                    Assert.Null(Helper.GetPrimaryKeys(cn, "Persons"));
                    Assert.Equal(new[] { "GetPrimaryKeys - connection is closed" }, d.Messages);
                }
                cn.Open();
                // A bracketed table name gives the same key columns, in key order.
                Assert.Equal(new[] { "DeptId", "PersonNo" }, Helper.GetPrimaryKeys(cn, "[Persons]"));
                Assert.Empty(Helper.GetPrimaryKeys(cn, "Notes"));
            }
        }

        [Fact]
        public void ConcatAndEquals()
        {
            // A leading empty entry adds no separator, yet an empty entry in the middle still gets
            // both separators.
            Assert.Equal("a; b", Helper.Concat(new[] { "", "a", "b" }, "; "));
            Assert.Equal("a,,b", Helper.Concat(new[] { "a", "", "b" }, ','));
            Assert.True(Helper.Equals(new object[] { 1, "x" }, new object[] { 1, "x" }));
            Assert.False(Helper.Equals(new object[] { 1, "x" }, new object[] { 1, "y" }));
            Assert.False(Helper.Equals(new object[] { 1 }, new object[] { 1, "x" }));
        }

        [Fact]
        public void KeyValuesAndDisplayedNamesInKeyOrder()
        {
            using (Fixture fx = new Fixture())
            {
                DataTable tbl = new DataTable("Keys");
                tbl.Columns.Add("Name");
                tbl.Columns.Add("Line", typeof(int));
                tbl.Columns.Add("Id", typeof(int));
                // The key order (Id, Line) is the reverse of the column order, so the results
                // below must follow the key, not the columns.
                tbl.PrimaryKey = new[] { tbl.Columns["Id"], tbl.Columns["Line"] };
                DataRow row = tbl.Rows.Add("a", 2, 7);
                Config config = new Config("Keys");
                config.CreateSettings(tbl);
                // Only Id gets a header text, so Line keeps its column name in the displayed
                // names.
                config.getFieldRow("Id")["formHeaderText"] = "Number";
                Assert.Equal(new object[] { 7, 2 }, Helper.GetPrimayKeyValueFromDataRow(tbl, row));
                Assert.Equal(new[] { "Number", "Line" }, Helper.GetPrimayKeyDisplayedNames(tbl, config));
            }
        }

        [Fact]
        public void RowNumbersArePaddedToTheRowCount()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                int width = 0;
                using (new Dialogs(f =>
                {
                    // Runs when the config window opened by mnuConfig is on top.
                    DataGridView fields = Dialogs.Find<DataGridView>(f, "gridConfigFields");
                    for (int i = 0; i < 95; i++)
                        ((DataTable)fields.DataSource).Rows.Add("Persons", "Field" + i);
                    // A narrow width that GridRowPostPaint has to widen, so the new width shows
                    // the padding it used.
                    fields.RowHeadersWidth = 4;
                    using (Bitmap bitmap = new Bitmap(100, 100))
                    using (Graphics g = Graphics.FromImage(bitmap))
                        Helper.GridRowPostPaint(fields, new DataGridViewRowPostPaintEventArgs(fields, g, new Rectangle(0, 0, 100, 100),
                            new Rectangle(0, 0, 100, 20), 4, DataGridViewElementStates.Visible, "", fields.RowsDefaultCellStyle, true, false));
                    // Row index 4 paints as number 5; the expected width is the text "005" plus
                    // 20, so the number is padded to three digits for a row count that has three
                    // digits.
                    width = fields.RowHeadersWidth - (int)(fields.CreateGraphics().MeasureString("005", fields.Font).Width + 20);
                    Dialogs.Press(f, "Cancel");
                }))
                    fx.Click("mnuConfig");
                Assert.Equal(0, width);
            }
        }
    }
}
