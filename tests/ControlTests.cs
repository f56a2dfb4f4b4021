/*
 * Drives SymetiaControl end to end through Fixture and Dialogs. The tests cover loading rows,
 * adding, editing and deleting records from the context menu, the configuration dialog and its
 * colour helper, design versus run mode, and filtering. Each Dialogs gets its actions in the order
 * the edit form and message boxes are expected to appear, and its Messages are compared with the
 * message box texts. SQLite triggers that call RAISE(ABORT) make the database refuse a write, so
 * the tests can check that the error is reported and that a later attempt still succeeds.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Symetia.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// In the edit form each field is a grid row whose header cell Tag holds the field name,
        /// and the value sits in column 0. First throws if no visible row has that field.
        /// </summary>
        internal static void Set(DataGridView grid, string field, object value)
        {
            grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.HeaderCell.Tag == field).Cells[0].Value = value;
        }

        /// <summary>
        /// fieldsAndValues alternates field names and values, so it must have an even length; the
        /// returned action fills them all and then presses ok.
        /// </summary>
        internal static Action<Form> Fill(params object[] fieldsAndValues)
        {
            return f =>
            {
                DataGridView grid = Dialogs.Find<DataGridView>(f, "grid");
                for (int i = 0; i < fieldsAndValues.Length; i += 2)
                    Set(grid, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
                Dialogs.Find<Button>(f, "ok").PerformClick();
            };
        }

        [Fact]
        public void InitShowsRowsSortedByKey()
        {
            using (Fixture fx = new Fixture())
            {
                SymetiaControl control = fx.Open();
                string[] names = control.grid.Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells["Name"].Value.ToString()).ToArray();
                // The rows come in key order (DeptId, PersonNo), not in the order they were
                // inserted.
                Assert.Equal(new[] { "Ana", "Ion", "Maria" }, names);
            }
        }

        [Fact]
        public void InitWithConditionAndTableWithoutKey()
        {
            using (Fixture fx = new Fixture())
            {
                // The condition keeps the two persons of department 1.
                Assert.Equal(2, fx.Open("Persons", "[DeptId] = 1").grid.Rows.Count);
                // The form is disposed so the next Open builds a new control.
                fx.Form.Dispose();
                using (Dialogs d = new Dialogs())
                {
                    fx.Open("Notes");
                    // Notes has no primary key, so the control reports it and binds no data.
                    Assert.Equal(new[] { "Table Notes primary key missing" }, d.Messages);
                }
                Assert.Null(fx.Control.grid.DataSource);
            }
        }

        [Fact]
        public void AddStoresRowAndSelectsIt()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                // The trigger makes any insert with Name 'Bad' fail inside the database.
                fx.Execute("CREATE TRIGGER refuse BEFORE INSERT ON Persons WHEN new.Name = 'Bad' BEGIN SELECT RAISE(ABORT, 'Bad refused'); END");
                // Sorting by Name descending puts the new row somewhere other than the end, so the
                // selection check below shows the control finds the stored row.
                fx.Control.grid.Sort(fx.Control.grid.Columns["Name"], System.ComponentModel.ListSortDirection.Descending);
                // The first OK is refused because DeptId is empty. The second reaches the database
                // and the trigger refuses it. The last Fill changes only Name, so the PersonNo and
                // BirthDate typed earlier stay in the form.
                using (Dialogs d = new Dialogs(Fill("PersonNo", "5", "Name", "Bad", "BirthDate", "2001-02-03"), f => Dialogs.Press(f, "OK"),
                    Fill("DeptId", "1"), f => Dialogs.Press(f, "OK"), Fill("Name", "Dan")))
                {
                    fx.Click("mnuAddRecord");
                    Assert.Equal(2, d.Messages.Count);
                    Assert.Contains("DeptId", d.Messages[0]);
                    Assert.Contains("Bad refused", d.Messages[1]);
                }
                // Concatenating with '' reads BirthDate back as stored text, which has a time part
                // added to the entered date.
                Assert.Equal("Dan 2001-02-03 00:00:00", string.Join(" ", fx.Query("SELECT Name, BirthDate || '' FROM Persons WHERE DeptId = 1 AND PersonNo = 5")[0]));
                Assert.Equal(4, fx.Control.grid.Rows.Count);
                Assert.Equal("Dan", fx.Control.grid.SelectedRows[0].Cells["Name"].Value);
            }
        }
    
        /// <summary>
        /// Clears the selection first so that exactly one row is selected, since edit and delete
        /// act on the selected row.
        /// </summary>
        private static void Select(SymetiaControl control, int row)
        {
            control.grid.ClearSelection();
            control.grid.Rows[row].Selected = true;
        }

        [Fact]
        public void EditWritesChanges()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                fx.Execute("CREATE TRIGGER refuse BEFORE UPDATE ON Persons WHEN new.Name = 'Bad' BEGIN SELECT RAISE(ABORT, 'Bad refused'); END");
                Select(fx.Control, 0);
                object shown = null;
                // The third step runs after the refused update, so it records what the grid shows
                // at that point.
                using (new Dialogs(Fill("Name", "Bad"), f => Dialogs.Press(f, "OK"),
                    f => { shown = fx.Control.grid.Rows[0].Cells["Name"].Value; Fill("Name", "Anna", "Salary", "4600.75")(f); }))
                    fx.Click("mnuEditRecord");
                // After the refused update the grid still shows the old name.
                Assert.Equal("Ana", shown);
                Assert.Equal("Anna 4600.75", string.Join(" ", fx.Query("SELECT Name, Salary FROM Persons WHERE DeptId = 1 AND PersonNo = 1")[0]));
            }
        }

        [Fact]
        public void DeleteAsksThenRemovesRow()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                Select(fx.Control, 1);
                using (Dialogs d = new Dialogs(f => Dialogs.Press(f, "Yes")))
                {
                    fx.Click("mnuDeleteRecord");
                    // Deleting asks for confirmation first, and Yes goes ahead.
                    Assert.Equal(new[] { "You are sure?" }, d.Messages);
                }
                Assert.Equal(2, fx.Control.grid.Rows.Count);
                Assert.Empty(fx.Query("SELECT * FROM Persons WHERE DeptId = 1 AND PersonNo = 2"));

                // With this trigger every delete fails.
                fx.Execute("CREATE TRIGGER keep BEFORE DELETE ON Persons BEGIN SELECT RAISE(ABORT, 'Kept'); END");
                Select(fx.Control, 0);
                using (Dialogs d = new Dialogs(f => Dialogs.Press(f, "Yes")))
                {
                    fx.Click("mnuDeleteRecord");
                    // Messages[0] is the confirmation question, and Messages[1] is the database's
                    // refusal.
                    Assert.Contains("Kept", d.Messages[1]);
                }
                Assert.Equal(2, fx.Control.grid.Rows.Count);
            }
        }

        [Fact]
        public void ConfigSavesAndAppliesSettings()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                using (new Dialogs(f =>
                {
                    DataGridView fields = Dialogs.Find<DataGridView>(f, "gridConfigFields");
                    // Changes the width of the Name field in the dialog's field list.
                    fields.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["fieldName"].Value == "Name").Cells["gridWidth"].Value = 150;
                    Dialogs.Find<DataGridView>(f, "gridConfigGridForm").Rows[0].Cells["gridAlternateColor"].Value = -256;
                    Dialogs.Find<Button>(f, "ok").PerformClick();
                }))
                    fx.Click("mnuConfig");
                Assert.Equal(150, fx.Control.grid.Columns["Name"].Width);
                Assert.Equal(-256, fx.Control.grid.AlternatingRowsDefaultCellStyle.BackColor.ToArgb());
                // A fresh Config reads the new width, so OK both applies the settings and stores
                // them.
                Assert.Equal(150, new Config("Persons").getFieldRow("Name")["gridWidth"]);
            }
        }

        [Fact]
        public void ColorHelperTurnsNumberIntoColourAndBack()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                int fromNumber = 0;
                string fromColour = null;
                // The steps press Color in the configuration dialog, work in the colour helper,
                // and then cancel the configuration dialog.
                using (new Dialogs(f => Dialogs.Press(f, "Color"), f =>
                {
                    // Typing a number sets the button's colour to that ARGB value; choosing a
                    // colour writes its ARGB value back.
                    Dialogs.Find<TextBox>(f, "tbColor").Text = "-16776961";
                    ComponentFactory.Krypton.Toolkit.KryptonColorButton button = Dialogs.Find<ComponentFactory.Krypton.Toolkit.KryptonColorButton>(f, "btnColor");
                    fromNumber = button.SelectedColor.ToArgb();
                    // The colour (255, 0, 128, 0) is 0xFF008000, which is -16744448 as a signed
                    // int.
                    button.SelectedColor = System.Drawing.Color.FromArgb(255, 0, 128, 0);
                    fromColour = Dialogs.Find<TextBox>(f, "tbColor").Text;
                    f.Close();
                }, f => Dialogs.Press(f, "Cancel")))
                    fx.Click("mnuConfig");
                Assert.Equal(-16776961, fromNumber);
                Assert.Equal("-16744448", fromColour);
            }
        }

        [Fact]
        public void DesignModeSavesLayoutAndRunModeDoesNot()
        {
            using (Fixture fx = new Fixture())
            {
                // Run mode disables the configuration menu and leaves column widths unsaved, so
                // the stored width stays 0.
                fx.Open().SetMode(false);
                fx.Control.grid.Columns["Name"].Width = 90;
                Assert.False(fx.Control.ctxMenu.Items["mnuConfig"].Enabled);
                Assert.Equal(0, new Config("Persons").getFieldRow("Name")["gridWidth"]);

                fx.Control.SetMode(true);
                fx.Control.grid.Columns["Name"].Width = 120;
                fx.Control.grid.Columns["Name"].DisplayIndex = 0;
                // The grid's actual display index is recorded so the reopened control can be
                // compared against it.
                int moved = fx.Control.grid.Columns["Name"].DisplayIndex;
                fx.Form.Dispose();
                fx.Open();
                Assert.Equal(120, fx.Control.grid.Columns["Name"].Width);
                Assert.NotEqual(2, moved);
                Assert.Equal(moved, fx.Control.grid.Columns["Name"].DisplayIndex);
            }
        }

        [Fact]
        public void FilterReloadsMatchingRows()
        {
            using (Fixture fx = new Fixture())
            {
                fx.Open();
                // ResetTable runs before SetFilter; SetFilter takes a condition and a sort order,
                // and reloads only the Cities rows that match.
                fx.Control.ResetTable();
                fx.Control.SetFilter("[City] = 'CJ'", "[Name]");
                Assert.Equal(new[] { "Ana", "Ion" }, fx.Control.grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value).ToArray());
            }
        }
    }
}
