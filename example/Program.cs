using System;
using System.Windows.Forms;
using Symetia;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Shows one table in a SymetiaControl: the connection string and the table come from
        /// the command line, by default the sample database and its Persons table.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string connectionString = args.Length > 0 ? args[0] : "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=sample.db";
            string table = args.Length > 1 ? args[1] : "Persons";

            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "Symetia - " + table;
            form.Size = new System.Drawing.Size(800, 450);
            SymetiaControl control = new SymetiaControl();
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            // Mono's grid binds again when its window is made and then drops the columns it
            // generated, so the window is shown before Init binds the table.
            form.Show();
            control.Init(connectionString, table);
            Application.Run(form);
        }
    }
}
