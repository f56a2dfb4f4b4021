/*
 * Tests the record form that the control opens to add or edit a row. The tests cover key and
 * required-field checks, parsing by column type, change marking and the cancel confirmation,
 * layout and editors set by Config, display formats, and saving the layout. In the form each field
 * is a row of the grid named "grid", found by its header cell Tag, with the value in column 0.
 * Settings are changed through Configure: the control opens once to create them, they are edited
 * and stored, and the control opens again to read them.
 */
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
            // The form is disposed first so that the later Open builds a control that reads the
            // changed settings.
            fx.Form.Dispose();
            Config config = new Config("Persons");
            change(config);
            // UpdateAll stores the edited rows; without it the reopened control would not see the
            // change.
            config.UpdateAll();
            fx.Open();
        }

        private static DataGridViewRow Row(DataGridView grid, string field)
        {
            // Returns null when the field has no row, which is the case for a hidden field.
            return grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.HeaderCell.Tag == field);
        }

        /// <summary>
        /// Selects exactly one row, because the edit form opens for the selected row.
        /// </summary>
        private static void Edit(Fixture fx, int row, params Action<Form>[] steps)
        {
            fx.Control.grid.ClearSelection();
            fx.Control.grid.Rows[row].Selected = true;
            using (new Dialogs(steps))
                fx.Click("mnuEditRecord");
        }

        private static void Type(DataGridView grid, string field, string text)
        {
            // Typing goes through edit mode so the form's cell-edit handling runs, unlike Fill,
            // which sets Value directly.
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
                // Adding (2, 3) clashes with an existing key, and the message names the fields in
                // key order, not display order. The next try uses (2, 1) but leaves the required
                // CNP empty. The last try sets CNP and the row is saved. After each refusal the
                // form is still visible.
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
                // The new row was stored under the corrected key, and the existing (2, 3) row is
                // unchanged.
                Assert.Equal("Dup", fx.Query("SELECT Name FROM Persons WHERE DeptId = 2 AND PersonNo = 1")[0][0]);
                Assert.Single(fx.Query("SELECT Name FROM Persons WHERE DeptId = 2 AND PersonNo = 3"));

                // A hidden key field keeps the row's value in the search.
                fx.Form.Dispose();
                // DeptId is hidden, so the edit keeps row 0's DeptId 1. PersonNo 2 then clashes
                // with (1, 2) and is refused, while PersonNo 1 is saved.
                Configure(fx, c => c.getFieldRow("DeptId")["formVisible"] = false);
                using (Dialogs d = new Dialogs(ControlTests.Fill("PersonNo", "2"), f => Dialogs.Press(f, "OK"), ControlTests.Fill("PersonNo", "1", "Name", "Anne")))
                {
                    Edit(fx, 0);
                    Assert.Equal(new[] { "Duplicate value for DeptId; PersonNo" }, d.Messages);
                }
                Assert.Equal("Anne", fx.Query("SELECT Name FROM Persons WHERE DeptId = 1 AND PersonNo = 1")[0][0]);
            }
        }

        [Fact]
        public void ValuesAreParsedByStoredTypeAndEmptyIsNull()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                // The checks stop at the first invalid field. PersonNo is reported, then Salary
                // after PersonNo is fixed. BirthDate set to DBNull and CNP set to an empty string
                // are both stored as null.
                using (Dialogs d = new Dialogs(
                    ControlTests.Fill("PersonNo", "abc", "BirthDate", DBNull.Value, "Salary", "abc", "Rating", "1.5", "CNP", string.Empty),
                    f => Dialogs.Press(f, "OK"),
                    ControlTests.Fill("PersonNo", "1"),
                    f => Dialogs.Press(f, "OK"),
                    ControlTests.Fill("Salary", "4600.75")))
                {
                    Edit(fx, 0);
                    Assert.Equal(new[] { "Invalid value for PersonNo", "Invalid value for Salary" }, d.Messages);
                }
                object[] row = fx.Query("SELECT BirthDate, Salary, typeof(Rating), Rating, CNP FROM Persons WHERE DeptId = 1 AND PersonNo = 1")[0];
                // Rating typed as "1.5" is stored as an SQLite real, and Salary comes back as a
                // decimal.
                Assert.Equal(new object[] { DBNull.Value, 4600.75m, "real", 1.5, DBNull.Value }, row);
            }
        }

        [Fact]
        public void ChangedFieldTurnsBoldAndClosingAsks()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                // The starting values are the opposite of the expected ones, so the asserts fail
                // if the step never ran.
                FontStyle changed = FontStyle.Regular, restored = FontStyle.Bold;
                bool openAfterNo = false;
                using (Dialogs d = new Dialogs(
                    f =>
                    {
                        DataGridView grid = Dialogs.Find<DataGridView>(f, "grid");
                        // A field whose value differs from the loaded one gets a bold header;
                        // typing the original value back makes it regular again.
                        Type(grid, "Name", "Anna");
                        changed = Row(grid, "Name").HeaderCell.Style.Font.Style;
                        Type(grid, "Name", "Ana");
                        restored = Row(grid, "Name").HeaderCell.Style.Font.Style;
                        Type(grid, "Name", "Anna");
                        Type(grid, "CNP", "2850101123456");
                        // Cancel with unsaved changes asks "Are you sure?". No keeps the form
                        // open; the second Cancel asks again, and Yes closes it without saving, so
                        // Name stays Ana.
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
    
        [Fact]
        public void FieldLayoutFollowsSettings()
        {
            using (Fixture fx = new Fixture())
            {
                Configure(fx, c =>
                {
                    c.getFieldRow("Name")["formHeaderText"] = "Full name";
                    c.getFieldRow("CNP")["formVisible"] = false;
                    c.getFieldRow("PersonNo")["formEditable"] = false;
                    DataRow field = c.getFieldRow("Salary");
                    field["formAlign"] = "MiddleRight";
                    field["formCellWrap"] = true;
                    // formCellHeight sets the row's height in pixels.
                    field["formCellHeight"] = 40;
                    field["formColor"] = -256;
                    c.getFieldRow("City")["formInfo"] = "Where the person lives";
                });
                DataGridViewRow name = null, cnp = null, personNo = null, salary = null;
                string info = null;
                Edit(fx, 0, f =>
                {
                    DataGridView grid = Dialogs.Find<DataGridView>(f, "grid");
                    name = Row(grid, "Name");
                    cnp = Row(grid, "CNP");
                    personNo = Row(grid, "PersonNo");
                    salary = Row(grid, "Salary");
                    grid.CurrentCell = Row(grid, "City").Cells[0];
                    // Moving the current cell to City fills the info box with the field name and
                    // then its formInfo text.
                    info = Dialogs.Find<RichTextBox>(f, "krtbInfo").Text;
                    Dialogs.Press(f, "Cancel");
                });
                Assert.Equal("Full name", name.HeaderCell.Value);
                Assert.Null(cnp);
                Assert.True(personNo.ReadOnly);
                // A field that cannot be edited becomes a read-only row with a ControlLight
                // background.
                Assert.Equal(SystemColors.ControlLight, personNo.DefaultCellStyle.BackColor);
                Assert.Equal(DataGridViewContentAlignment.MiddleRight, salary.DefaultCellStyle.Alignment);
                Assert.Equal(DataGridViewTriState.True, salary.DefaultCellStyle.WrapMode);
                Assert.Equal(40, salary.Height);
                Assert.Equal(-256, salary.DefaultCellStyle.BackColor.ToArgb());
                Assert.Equal("City\nWhere the person lives", info.Trim());
            }
        }

        [Fact]
        public void DisplayFormatsByType()
        {
            using (Fixture fx = new Fixture())
            {
                // The pairs are field name and format. The text field Name is shown unchanged
                // despite its format "x".
                string[] formats = { "DeptId", "000", "PersonNo", "00", "BirthDate", "dd.MM.yyyy", "Salary", "0.00", "Rating", "0.0", "CNP", "0:# ###### ######", "Name", "x" };
                Configure(fx, c =>
                {
                    for (int i = 0; i < formats.Length; i += 2)
                        c.getFieldRow(formats[i])["formFormat"] = formats[i + 1];
                });
                string[] shown = null, empty = null;
                // The first seven rows in form order are DeptId, PersonNo, Name, CNP, BirthDate,
                // Salary and Rating.
                Func<Form, string[]> read = f => Dialogs.Find<DataGridView>(f, "grid").Rows.Cast<DataGridViewRow>()
                    .Take(7).Select(r => (string)r.Cells[0].FormattedValue).ToArray();
                Edit(fx, 0, f => { shown = read(f); Dialogs.Press(f, "Cancel"); });
                Edit(fx, 1, f => { empty = read(f); Dialogs.Press(f, "Cancel"); });
                Assert.Equal(new[] { "001", "01", "Ana", "2 850101 123456", "01.01.1985", "4500.50", "4.5" }, shown);
                // Row 1 has nulls in CNP, BirthDate, Salary and Rating, and these show as empty
                // strings whatever their format.
                Assert.Equal(new[] { "001", "02", "Ion", "", "", "", "" }, empty);
            }
        }

        [Fact]
        public void FieldEditorsFollowSettings()
        {
            using (Fixture fx = new Fixture())
            {
                Bitmap photo = new Bitmap(2, 2);
                System.IO.MemoryStream png = new System.IO.MemoryStream();
                photo.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                // Stores a 2x2 PNG in Photo as an SQLite hex blob literal, so the Photo row holds
                // an image.
                fx.Execute("UPDATE Persons SET Photo = X'" + BitConverter.ToString(png.ToArray()).Replace("-", "") + "' WHERE DeptId = 1 AND PersonNo = 1");
                Configure(fx, c =>
                {
                    // The combo's list comes from this query, and the selected value is the Code
                    // column.
                    c.getFieldRow("City")["formControl"] = "Combo";
                    c.getFieldRow("City")["formComboSQL"] = "SELECT Code, Name FROM Cities ORDER BY Name";
                    c.getFieldRow("BirthDate")["formControl"] = "Calendar";
                    c.getFieldRow("Active")["formControl"] = "Checkbox";
                    // Because Rating cannot be edited, Backspace later leaves it at 4.5, while the
                    // same key clears CNP to null.
                    c.getFieldRow("Rating")["formEditable"] = false;
                });
                Type[] types = null;
                object city = null;
                Edit(fx, 0, f =>
                {
                    DataGridView grid = Dialogs.Find<DataGridView>(f, "grid");
                    types = new[] { "City", "BirthDate", "Active", "Photo", "Name" }.Select(n => Row(grid, n).Cells[0].GetType()).ToArray();
                    // The first edit in a fresh dialog, as a click begins it.
                    grid.CurrentCell = Row(grid, "City").Cells[0];
                    grid.BeginEdit(true);
                    city = ((ComboBox)grid.EditingControl).SelectedValue;
                    grid.EndEdit();
                    grid.CurrentCell = Row(grid, "BirthDate").Cells[0];
                    grid.BeginEdit(true);
                    ((DateTimePicker)grid.EditingControl).Value = new DateTime(2003, 4, 5);
                    grid.EndEdit();
                    foreach (string field in new[] { "CNP", "Rating" })
                    {
                        grid.CurrentCell = Row(grid, field).Cells[0];
                        // Calls the protected OnKeyDown by reflection to send Backspace to the
                        // current cell.
                        typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(grid, new object[] { new KeyEventArgs(Keys.Back) });
                    }
                    Dialogs.Find<Button>(f, "ok").PerformClick();
                });
                // formControl picks the cell type. The binary Photo column gets an image cell, and
                // Name keeps the default text cell.
                Assert.Equal(new[] { typeof(DataGridViewMultiColumnComboCell), typeof(CalendarCell), typeof(ComponentFactory.Krypton.Toolkit.KryptonDataGridViewCheckBoxCell), typeof(DataGridViewImageCell), typeof(DataGridViewTextBoxCell) }, types);
                Assert.Equal("CJ", city);
                Assert.Equal(new object[] { "2003-04-05 00:00:00", DBNull.Value, "CJ", 4.5 }, fx.Query("SELECT BirthDate || '', CNP, City, Rating FROM Persons WHERE DeptId = 1 AND PersonNo = 1")[0]);
            }
        }

        [Fact]
        public void DesignModeSavesDialogLayoutAndRunModeDoesNot()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                Size size = Size.Empty;
                // The control opens in design mode, so OK in this edit stores the form's size,
                // split distance, header width, row order and row height.
                Edit(fx, 0, f =>
                {
                    DataGridView grid = Dialogs.Find<DataGridView>(f, "grid");
                    f.Size = new Size(620, 640);
                    Dialogs.Find<ComponentFactory.Krypton.Toolkit.KryptonSplitContainer>(f, "splitGridInfo").SplitterDistance = 300;
                    grid.RowHeadersWidth = 150;
                    DataGridViewRow first = grid.Rows[0];
                    grid.CurrentCell = first.Cells[0];
                    // Taking row 0 out and inserting it at 1 swaps the first two fields, so the
                    // stored order becomes PersonNo, DeptId.
                    grid.Rows.RemoveAt(0);
                    grid.Rows.Insert(1, first);
                    grid.Rows[0].Height = 40;
                    // The size is read back after setting it, because the form may adjust the size
                    // that was asked for.
                    size = f.Size;
                    Dialogs.Find<Button>(f, "ok").PerformClick();
                });
                int distance = 0, headerWidth = 0, height = 0;
                string[] order = null;
                Size reopened = Size.Empty;
                // In run mode the resize to 700 by 700 below is not stored, so the stored size
                // still equals the design-mode size.
                fx.Control.SetMode(false);
                Edit(fx, 0, f =>
                {
                    DataGridView grid = Dialogs.Find<DataGridView>(f, "grid");
                    reopened = f.Size;
                    distance = Dialogs.Find<ComponentFactory.Krypton.Toolkit.KryptonSplitContainer>(f, "splitGridInfo").SplitterDistance;
                    headerWidth = grid.RowHeadersWidth;
                    order = grid.Rows.Cast<DataGridViewRow>().Take(2).Select(r => (string)r.HeaderCell.Tag).ToArray();
                    height = grid.Rows[0].Height;
                    f.Size = new Size(700, 700);
                    Dialogs.Find<Button>(f, "ok").PerformClick();
                });
                // Fixture.Errors must be empty.
                Assert.Empty(Fixture.Errors);
                Assert.Equal(size, reopened);
                Assert.Equal(300, distance);
                Assert.Equal(150, headerWidth);
                Assert.Equal(new[] { "PersonNo", "DeptId" }, order);
                Assert.Equal(40, height);
                Assert.Equal(size, new Config("Persons").getFormSize());
            }
        }
    }
}
