/*
 * Tests Config, which stores per-table settings for each field and for the grid and form. Config
 * is also edited through the configuration dialog opened from the control's menu. The first test
 * checks that a new Config for the same table reads back what an earlier one stored and adds a row
 * for a column that appeared later. The second test reorders the grid's columns through the
 * dialog.
 */
using System.Linq;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Symetia.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void SettingsSavedByOneConfigAreReadByTheNext()
        {
            using (Fixture fx = new Fixture())
            {
                DataTable tbl = new DataTable("Items");
                tbl.Columns.Add("Code");
                Config first = new Config("Items");
                // CreateSettings makes one settings row per column of tbl; new rows start with
                // defaults such as white colours.
                first.CreateSettings(tbl);
                Assert.Equal(Color.White, first.getFormColor(first.getFieldRow("Code")));
                Assert.Equal(Color.White, first.getGridAlternateColor());
                // Colours are stored as ARGB integers.
                first.getFieldRow("Code")["formColor"] = -256;
                first.SaveColumnWidth("Code", 80);
                first.setFormSize(new Size(300, 200));
                first.setFormSplitDistance(120);
                first.setFormRowHeaderWidth(90);

                tbl.Columns.Add("Price", typeof(decimal));
                // No UpdateAll call comes before this second Config, yet every value set on first
                // is expected back.
                Config next = new Config("Items");
                next.CreateSettings(tbl);
                DataRow code = next.getFieldRow("Code");
                Assert.Equal(-256, next.getFormColor(code).ToArgb());
                Assert.Equal(80, code["gridWidth"]);
                // Price has no stored row yet, so it gets defaults: its own name as header text
                // and MiddleLeft alignment.
                Assert.Equal("Price", next.getFieldRow("Price")["formHeaderText"]);
                Assert.Equal(DataGridViewContentAlignment.MiddleLeft, next.getFormAlign(next.getFieldRow("Price")));
                Assert.Equal(new Size(300, 200), next.getFormSize());
                Assert.Equal(120, next.getFormSplitDistance());
                Assert.Equal(90, next.getFormRowHeaderWidth());
                // One field row for each of the two columns, and a single row for the grid and
                // form settings.
                Assert.Equal(2, next.GetTblConfgFields().Rows.Count);
                Assert.Equal(1, next.GetTblConfgGridForm().Rows.Count);
            }
        }

        [Fact]
        public void ConfigDialogColumnOrderIsAppliedToTheGrid()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                using (new Dialogs(f =>
                {
                    DataGridView fields = Dialogs.Find<DataGridView>(f, "gridConfigFields");
                    // City gets display index 0 and every other row gets 9 minus its row index, so
                    // the remaining columns appear in reverse row order.
                    foreach (DataGridViewRow row in fields.Rows)
                        row.Cells["gridDisplayIndex"].Value = row.Cells["fieldName"].Value.ToString() == "City" ? 0 : 9 - row.Index;
                    Dialogs.Find<Button>(f, "ok").PerformClick();
                }))
                    fx.Click("mnuConfig");
                Assert.Equal(new[] { "City", "Active", "Rating", "Salary", "BirthDate", "CNP", "Name", "PersonNo", "DeptId" },
                    fx.Control.grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => c.Name).ToArray());
            }
        }
    }
}
