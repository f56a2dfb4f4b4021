using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Symetia.Tests
{
    public class EditFormTests
    {
        /// <summary>
        /// Opens the control once to make its settings, changes them, and opens it again.
        /// </summary>
        private static void Configure(Fixture fx, Action<Config> change)
        {
            fx.Open();
            fx.Form.Dispose();
            Config config = new Config("Persons");
            change(config);
            config.UpdateAll();
            fx.Open();
        }

        private static DataGridViewRow Row(DataGridView grid, string field)
        {
            return grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.HeaderCell.Tag == field);
        }

        private static void Edit(Fixture fx, int row, params Action<Form>[] steps)
        {
            fx.Control.grid.ClearSelection();
            fx.Control.grid.Rows[row].Selected = true;
            using (new Dialogs(steps))
                fx.Click("mnuEditRecord");
        }

        private static void Type(DataGridView grid, string field, string text)
        {
            grid.CurrentCell = Row(grid, field).Cells[0];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        [Fact]
        public void DuplicateKeyAndRequiredFieldKeepDialogOpen()
        {
            using (Fixture fx = new Fixture())
            {
                // The key fields are shown in the other order than the key's.
                Configure(fx, c =>
                {
                    c.getFieldRow("PersonNo")["formIndex"] = 0;
                    c.getFieldRow("CNP")["formRequired"] = true;
                });
                bool openAfterDuplicate = false;
                bool openAfterRequired = false;
                using (Dialogs d = new Dialogs(
                    ControlTests.Fill("DeptId", "2", "PersonNo", "3", "Name", "Dup", "CNP", "1"),
                    f => Dialogs.Press(f, "OK"),
                    f => { openAfterDuplicate = f.Visible; ControlTests.Fill("DeptId", "2", "PersonNo", "1", "CNP", null)(f); },
                    f => Dialogs.Press(f, "OK"),
                    f => { openAfterRequired = f.Visible; ControlTests.Fill("CNP", "123")(f); }))
                {
                    fx.Click("mnuAddRecord");
                    Assert.Equal(new[] { "Duplicate value for DeptId; PersonNo", "Enter value for CNP" }, d.Messages);
                }
                Assert.True(openAfterDuplicate);
                Assert.True(openAfterRequired);
                Assert.Equal("Dup", fx.Query("SELECT Name FROM Persons WHERE DeptId = 2 AND PersonNo = 1")[0][0]);
                Assert.Single(fx.Query("SELECT Name FROM Persons WHERE DeptId = 2 AND PersonNo = 3"));
            }
        }

        [Fact]
        public void ValuesAreParsedByStoredTypeAndEmptyIsNull()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                Edit(fx, 0, ControlTests.Fill("BirthDate", "2001-02-03", "Salary", "abc", "Rating", "1.5", "CNP", string.Empty));
                object[] row = fx.Query("SELECT BirthDate || '', Salary, typeof(Rating), Rating, CNP FROM Persons WHERE DeptId = 1 AND PersonNo = 1")[0];
                Assert.Equal(new object[] { "2001-02-03 00:00:00", 0m, "real", 1.5, DBNull.Value }, row);
            }
        }

        [Fact]
        public void ChangedFieldTurnsBoldAndClosingAsks()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                FontStyle changed = FontStyle.Regular, restored = FontStyle.Bold;
                bool openAfterNo = false;
                using (Dialogs d = new Dialogs(
                    f =>
                    {
                        DataGridView grid = Dialogs.Find<DataGridView>(f, "grid");
                        Type(grid, "Name", "Anna");
                        changed = Row(grid, "Name").HeaderCell.Style.Font.Style;
                        Type(grid, "Name", "Ana");
                        restored = Row(grid, "Name").HeaderCell.Style.Font.Style;
                        Type(grid, "Name", "Anna");
                        Dialogs.Press(f, "Cancel");
                    },
                    f => Dialogs.Press(f, "No"),
                    f => { openAfterNo = f.Visible; Dialogs.Press(f, "Cancel"); },
                    f => Dialogs.Press(f, "Yes")))
                {
                    Edit(fx, 0);
                    Assert.Equal(new[] { "Are you sure?", "Are you sure?" }, d.Messages);
                }
                Assert.Equal(FontStyle.Bold, changed);
                Assert.Equal(FontStyle.Regular, restored);
                Assert.True(openAfterNo);
                Assert.Equal("Ana", fx.Query("SELECT Name FROM Persons WHERE DeptId = 1 AND PersonNo = 1")[0][0]);
            }
        }
    }
}
