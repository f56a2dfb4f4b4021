/*
 * Gives each test its own SQLite database file and working directory, hosts a SymetiaControl on a
 * shown form, and drives modal windows from a timer. Fixture builds and seeds the database in its
 * constructor, Open then hosts the control, and Execute, Query and Click act on that state.
 * Dispose tears it down and rethrows any exceptions gathered in the static Errors list. Dialogs
 * polls for modal forms every 100 ms and hands each new top window to the next queued step, posted
 * to the message loop. Exceptions from steps go into Fixture.Errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Symetia.Tests
{
    /// <summary>
    /// A SQLite database of the test's own in a new working directory (where the settings files
    /// go), and a SymetiaControl hosted as the example hosts it.
    /// </summary>
    public class Fixture : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance, so no two fixtures share a directory or database file.
        /// </summary>
        public string Folder = Path.Combine(Path.GetTempPath(), "symetia-" + Guid.NewGuid().ToString("N"));
        public string ConnectionString;
        public Form Form;
        public SymetiaControl Control;

        /// <summary>
        /// Static and shared by every fixture and by Dialogs; Dispose empties it after each test.
        /// </summary>
        public static List<Exception> Errors = new List<Exception>();

        static Fixture()
        {
            // An exception in a handler is kept for the test to see, not shown in a dialog.
            Application.ThreadException += (s, e) => Errors.Add(e.Exception);
        }

        public Fixture()
        {
            Directory.CreateDirectory(Folder);
            // Moving the working directory here puts any settings files the control writes inside
            // Folder, so Dispose removes them too.
            Environment.CurrentDirectory = Folder;
            ConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.Combine(Folder, "test.db");
            Execute("CREATE TABLE Persons (DeptId SMALLINT NOT NULL, PersonNo INT NOT NULL, Name TEXT NOT NULL, CNP TEXT, BirthDate DATETIME, Salary DECIMAL, Rating DOUBLE, City TEXT, Active BOOLEAN, Photo BLOB, PRIMARY KEY (DeptId, PersonNo))",
                "CREATE TABLE Cities (Code TEXT PRIMARY KEY, Name TEXT)",
                "CREATE TABLE Notes (Text TEXT)",
                "INSERT INTO Cities VALUES ('CJ', 'Cluj-Napoca'), ('B', 'Bucharest'), ('IS', 'Iasi')",
                "INSERT INTO Persons VALUES (2, 3, 'Maria', '2920720334455', '1992-07-20 00:00:00', 3900.25, 4.9, 'IS', 0, NULL)",
                "INSERT INTO Persons VALUES (1, 2, 'Ion', NULL, NULL, NULL, NULL, 'CJ', NULL, NULL)",
                "INSERT INTO Persons VALUES (1, 1, 'Ana', '2850101123456', '1985-01-01 00:00:00', 4500.5, 4.5, 'CJ', 1, NULL)");
        }

        public SymetiaControl Open(string table = "Persons", string where = null)
        {
            Form = new Form();
            Control = new SymetiaControl();
            Control.Dock = DockStyle.Fill;
            Form.Controls.Add(Control);
            // Show runs before Init, so Init works on a control already placed on a visible form.
            Form.Show();
            if (where == null)
                Control.Init(ConnectionString, table);
            else
                Control.Init(ConnectionString, table, where);
            return Control;
        }

        /// <summary>
        /// Each string runs as its own command on one connection, in order; a failing statement
        /// throws, and the statements after it are not run.
        /// </summary>
        public void Execute(params string[] sql)
        {
            using (SqliteConnection cn = new SqliteConnection("Data Source=" + Path.Combine(Folder, "test.db")))
            {
                cn.Open();
                foreach (string text in sql)
                    using (SqliteCommand cmd = new SqliteCommand(text, cn))
                        cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each result row is read into a new array of FieldCount values; a query with no rows
        /// gives an empty list.
        /// </summary>
        public List<object[]> Query(string sql)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteConnection cn = new SqliteConnection("Data Source=" + Path.Combine(Folder, "test.db")))
            {
                cn.Open();
                using (SqliteCommand cmd = new SqliteCommand(sql, cn))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
            }
            return rows;
        }

        public void Click(string menuItem)
        {
            // Items are looked up by item name, not by displayed text.
            Control.ctxMenu.Items[menuItem].PerformClick();
        }

        public void Dispose()
        {
            if (Form != null)
                Form.Dispose();
            // The working directory is moved out of Folder first, since the directory can't be
            // deleted while it is the current one.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(Folder, true);
            // The list is copied and cleared before throwing, so the next test starts with no
            // errors even when this one fails.
            Exception[] errors = Errors.ToArray();
            Errors.Clear();
            if (errors.Length > 0)
                throw new AggregateException(errors);
        }
    }

    /// <summary>
    /// Answers the modal windows a test opens: each time another window comes on top, the next
    /// step gets it, run from the message loop so that it may open another. A window no step is
    /// left for is closed, so no test waits.
    /// </summary>
    public class Dialogs : IDisposable
    {
        public List<string> Messages = new List<string>();
        private Queue<Action<Form>> steps;
        private List<Form> seen = new List<Form>();
        private Form current = null;
        /// <summary>
        /// Counts ticks with the same top window; 30 ticks of 100 ms make the three seconds.
        /// </summary>
        private int idle = 0;
        private Timer timer = new Timer();

        public Dialogs(params Action<Form>[] steps)
        {
            this.steps = new Queue<Action<Form>>(steps);
            timer.Interval = 100;
            timer.Tick += Tick;
            timer.Start();
        }

        private void Tick(object sender, EventArgs e)
        {
            // seen only grows, in the order the windows were first found, so its last live,
            // visible entry is the most recently opened modal window still showing.
            seen.AddRange(Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !seen.Contains(f)).ToList());
            Form top = seen.LastOrDefault(f => !f.IsDisposed && f.Visible);
            // A window left on top for three seconds after its step is given the next one.
            if (top == null || (top == current && ++idle < 30)) return;
            current = top;
            idle = 0;
            // The text is recorded before the step runs, because the step may close the window.
            string message = Message(top);
            if (message != null) Messages.Add(message);
            Action<Form> step = steps.Count > 0 ? steps.Dequeue() : (f => f.Close());
            // BeginInvoke lets Tick return first, so a step that opens another modal window does
            // not block the timer inside this handler.
            top.BeginInvoke((Action)(() =>
            {
                try
                {
                    step(top);
                }
                catch (Exception ex)
                {
                    Fixture.Errors.Add(ex);
                }
            }));
        }

        /// <summary>
        /// Reads a private instance field by reflection; gives null when the form's type has no
        /// such field.
        /// </summary>
        public static string Message(Form f)
        {
            var field = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field == null ? null : (string)field.GetValue(f);
        }

        public static T Find<T>(Form f, string name) where T : Control
        {
            // Searches all nested controls and takes the first match; with no match the indexing
            // throws.
            return (T)f.Controls.Find(name, true)[0];
        }

        public static void Press(Form f, string text)
        {
            // Descendants walks depth-first, each parent before its children, so the first
            // matching button in that order is clicked.
            foreach (Button b in Descendants(f).OfType<Button>())
                if (b.Text == text)
                {
                    b.PerformClick();
                    return;
                }
            throw new InvalidOperationException("No button " + text + " on " + f.Text);
        }

        private static IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Descendants(child))
                    yield return d;
            }
        }

        public void Dispose()
        {
            // Only the timer stops; any window still open stays open.
            timer.Dispose();
        }
    }
}
