/*
 * Dialog for editing a Config object's settings for one DataTable. The constructor fetches two
 * tables from the config once, and Load binds them to the two grids and puts the table's name in
 * the title. OK tells the config to update everything, and the button's DialogResult then closes
 * the form. Cancel closes it without that call.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Symetia
{
    public  class ConfigGridForm : KryptonForm
    {
        public ConfigGridForm(Config config, DataTable tbl)

        {
            InitializeComponent();

            this.tbl = tbl;
            this.config = config;

            // The grids bind to these same instances in Load, so edits made in the grids land
            // directly in them.
            tblConfigFileds = config.GetTblConfgFields();
            tblConfigGridForm = config.GetTblConfgGridForm();
        }

        DataTable tblConfigFileds = null;
        DataTable tblConfigGridForm = null;
        /// <summary>
        /// Used only for its TableName in the window title.
        /// </summary>
        DataTable tbl = null;
        Config config = null;

        private void ConfigGridForm_Load(object sender, EventArgs e)
        {
            gridConfigGridForm.DataSource = tblConfigGridForm;
            // The first column of each table is hidden from the user, but the grid still binds it.
            gridConfigGridForm.Columns[0].Visible = false;

            gridConfigFields.DataSource = tblConfigFileds;
            gridConfigFields.Columns[0].Visible = false;

            this.Text = "Config - " + tbl.TableName;
        }

        /// <summary>
        /// Updating happens only on OK. Because ok has DialogResult.OK, the dialog closes with that
        /// result after this handler returns.
        /// </summary>
        private void ok_Click(object sender, EventArgs e)
        {
            config.UpdateAll();
        }

        /// <summary>
        /// Only gridConfigFields is wired to this handler, and the painting itself is left to
        /// Helper.GridRowPostPaint.
        /// </summary>
        private void gridConfig_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            Helper.GridRowPostPaint(sender, e);
        }

        private void btnColorPick_Click(object sender, EventArgs e)
        {
            // Shown modally and then disposed, because a form closed after ShowDialog is hidden
            // rather than disposed. Nothing is read back from it.
            ConfigGridColorForm f = new ConfigGridColorForm();
            f.ShowDialog();
            f.Dispose();
        }

        private KryptonPanel pnlForm;
        private KryptonButton cancel;
        private KryptonButton ok;
        private KryptonDataGridView gridConfigFields;
        private KryptonSplitContainer kryptonSplitContainer1;
        private KryptonBorderEdge kryptonBorderEdge8;
        private KryptonBorderEdge kryptonBorderEdge7;
        private KryptonBorderEdge kryptonBorderEdge6;
        private KryptonBorderEdge kryptonBorderEdge5;
        private KryptonBorderEdge kryptonBorderEdge10;
        private KryptonBorderEdge kryptonBorderEdge9;
        private KryptonBorderEdge kryptonBorderEdge11;
        private KryptonBorderEdge kryptonBorderEdge12;
        private KryptonDataGridView gridConfigGridForm;
        private ColorDialog colorDialog;
        private KryptonButton btnColorPick;

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlForm = new KryptonPanel();
            this.kryptonSplitContainer1 = new KryptonSplitContainer();
            this.kryptonBorderEdge8 = new KryptonBorderEdge();
            this.kryptonBorderEdge7 = new KryptonBorderEdge();
            this.kryptonBorderEdge6 = new KryptonBorderEdge();
            this.kryptonBorderEdge5 = new KryptonBorderEdge();
            this.gridConfigFields = new KryptonDataGridView();
            this.gridConfigGridForm = new KryptonDataGridView();
            this.kryptonBorderEdge12 = new KryptonBorderEdge();
            this.kryptonBorderEdge11 = new KryptonBorderEdge();
            this.kryptonBorderEdge10 = new KryptonBorderEdge();
            this.kryptonBorderEdge9 = new KryptonBorderEdge();
            this.cancel = new KryptonButton();
            this.ok = new KryptonButton();
            this.colorDialog = new ColorDialog();
            this.btnColorPick = new KryptonButton();
            ((ISupportInitialize)(this.pnlForm)).BeginInit();
            this.pnlForm.SuspendLayout();
            ((ISupportInitialize)(this.kryptonSplitContainer1)).BeginInit();
            ((ISupportInitialize)(this.kryptonSplitContainer1.Panel1)).BeginInit();
            this.kryptonSplitContainer1.Panel1.SuspendLayout();
            ((ISupportInitialize)(this.kryptonSplitContainer1.Panel2)).BeginInit();
            this.kryptonSplitContainer1.Panel2.SuspendLayout();
            this.kryptonSplitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.gridConfigFields)).BeginInit();
            ((ISupportInitialize)(this.gridConfigGridForm)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlForm
            // 
            this.pnlForm.Controls.Add(this.btnColorPick);
            this.pnlForm.Controls.Add(this.kryptonSplitContainer1);
            this.pnlForm.Controls.Add(this.cancel);
            this.pnlForm.Controls.Add(this.ok);
            this.pnlForm.Dock = DockStyle.Fill;
            this.pnlForm.Location = new Point(0, 0);
            this.pnlForm.Name = "pnlForm";
            this.pnlForm.Size = new Size(808, 486);
            this.pnlForm.TabIndex = 0;
            // 
            // kryptonSplitContainer1
            // 
            this.kryptonSplitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.kryptonSplitContainer1.Cursor = Cursors.Default;
            this.kryptonSplitContainer1.Location = new Point(12, 12);
            this.kryptonSplitContainer1.Name = "kryptonSplitContainer1";
            this.kryptonSplitContainer1.Orientation = Orientation.Horizontal;
            // 
            // kryptonSplitContainer1.Panel1
            // 
            this.kryptonSplitContainer1.Panel1.Controls.Add(this.kryptonBorderEdge8);
            this.kryptonSplitContainer1.Panel1.Controls.Add(this.kryptonBorderEdge7);
            this.kryptonSplitContainer1.Panel1.Controls.Add(this.kryptonBorderEdge6);
            this.kryptonSplitContainer1.Panel1.Controls.Add(this.kryptonBorderEdge5);
            this.kryptonSplitContainer1.Panel1.Controls.Add(this.gridConfigFields);
            // 
            // kryptonSplitContainer1.Panel2
            // 
            this.kryptonSplitContainer1.Panel2.Controls.Add(this.gridConfigGridForm);
            this.kryptonSplitContainer1.Panel2.Controls.Add(this.kryptonBorderEdge12);
            this.kryptonSplitContainer1.Panel2.Controls.Add(this.kryptonBorderEdge11);
            this.kryptonSplitContainer1.Panel2.Controls.Add(this.kryptonBorderEdge10);
            this.kryptonSplitContainer1.Panel2.Controls.Add(this.kryptonBorderEdge9);
            this.kryptonSplitContainer1.Size = new Size(688, 462);
            this.kryptonSplitContainer1.SplitterDistance = 392;
            this.kryptonSplitContainer1.TabIndex = 4;
            // 
            // kryptonBorderEdge8
            // 
            this.kryptonBorderEdge8.Dock = DockStyle.Bottom;
            this.kryptonBorderEdge8.Location = new Point(1, 391);
            this.kryptonBorderEdge8.Name = "kryptonBorderEdge8";
            this.kryptonBorderEdge8.Size = new Size(686, 1);
            this.kryptonBorderEdge8.Text = "kryptonBorderEdge8";
            // 
            // kryptonBorderEdge7
            // 
            this.kryptonBorderEdge7.Dock = DockStyle.Right;
            this.kryptonBorderEdge7.Location = new Point(687, 1);
            this.kryptonBorderEdge7.Name = "kryptonBorderEdge7";
            this.kryptonBorderEdge7.Orientation = Orientation.Vertical;
            this.kryptonBorderEdge7.Size = new Size(1, 391);
            this.kryptonBorderEdge7.Text = "kryptonBorderEdge7";
            // 
            // kryptonBorderEdge6
            // 
            this.kryptonBorderEdge6.Dock = DockStyle.Top;
            this.kryptonBorderEdge6.Location = new Point(1, 0);
            this.kryptonBorderEdge6.Name = "kryptonBorderEdge6";
            this.kryptonBorderEdge6.Size = new Size(687, 1);
            this.kryptonBorderEdge6.Text = "kryptonBorderEdge6";
            // 
            // kryptonBorderEdge5
            // 
            this.kryptonBorderEdge5.Dock = DockStyle.Left;
            this.kryptonBorderEdge5.Location = new Point(0, 0);
            this.kryptonBorderEdge5.Name = "kryptonBorderEdge5";
            this.kryptonBorderEdge5.Orientation = Orientation.Vertical;
            this.kryptonBorderEdge5.Size = new Size(1, 392);
            this.kryptonBorderEdge5.Text = "kryptonBorderEdge5";
            // 
            // gridConfigFields
            // 
            this.gridConfigFields.AllowUserToAddRows = false;
            this.gridConfigFields.Dock = DockStyle.Fill;
            this.gridConfigFields.Location = new Point(0, 0);
            this.gridConfigFields.Name = "gridConfigFields";
            this.gridConfigFields.Size = new Size(688, 392);
            this.gridConfigFields.TabIndex = 2;
            this.gridConfigFields.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.gridConfig_RowPostPaint);
            // 
            // gridConfigGridForm
            // 
            this.gridConfigGridForm.AllowUserToAddRows = false;
            this.gridConfigGridForm.AllowUserToDeleteRows = false;
            this.gridConfigGridForm.AllowUserToResizeRows = false;
            this.gridConfigGridForm.Dock = DockStyle.Fill;
            this.gridConfigGridForm.HideOuterBorders = true;
            this.gridConfigGridForm.Location = new Point(1, 1);
            this.gridConfigGridForm.Name = "gridConfigGridForm";
            this.gridConfigGridForm.Size = new Size(686, 63);
            this.gridConfigGridForm.TabIndex = 4;
            // 
            // kryptonBorderEdge12
            // 
            this.kryptonBorderEdge12.Dock = DockStyle.Bottom;
            this.kryptonBorderEdge12.Location = new Point(1, 64);
            this.kryptonBorderEdge12.Name = "kryptonBorderEdge12";
            this.kryptonBorderEdge12.Size = new Size(686, 1);
            this.kryptonBorderEdge12.Text = "kryptonBorderEdge12";
            // 
            // kryptonBorderEdge11
            // 
            this.kryptonBorderEdge11.Dock = DockStyle.Right;
            this.kryptonBorderEdge11.Location = new Point(687, 1);
            this.kryptonBorderEdge11.Name = "kryptonBorderEdge11";
            this.kryptonBorderEdge11.Orientation = Orientation.Vertical;
            this.kryptonBorderEdge11.Size = new Size(1, 64);
            this.kryptonBorderEdge11.Text = "kryptonBorderEdge11";
            // 
            // kryptonBorderEdge10
            // 
            this.kryptonBorderEdge10.Dock = DockStyle.Top;
            this.kryptonBorderEdge10.Location = new Point(1, 0);
            this.kryptonBorderEdge10.Name = "kryptonBorderEdge10";
            this.kryptonBorderEdge10.Size = new Size(687, 1);
            this.kryptonBorderEdge10.Text = "kryptonBorderEdge10";
            // 
            // kryptonBorderEdge9
            // 
            this.kryptonBorderEdge9.Dock = DockStyle.Left;
            this.kryptonBorderEdge9.Location = new Point(0, 0);
            this.kryptonBorderEdge9.Name = "kryptonBorderEdge9";
            this.kryptonBorderEdge9.Orientation = Orientation.Vertical;
            this.kryptonBorderEdge9.Size = new Size(1, 65);
            this.kryptonBorderEdge9.Text = "kryptonBorderEdge9";
            // 
            // cancel
            // 
            this.cancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cancel.DialogResult = DialogResult.Cancel;
            this.cancel.Location = new Point(706, 43);
            this.cancel.Name = "cancel";
            this.cancel.Size = new Size(90, 25);
            this.cancel.TabIndex = 1;
            this.cancel.Values.Text = "Cancel";
            // 
            // ok
            // 
            this.ok.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ok.DialogResult = DialogResult.OK;
            this.ok.Location = new Point(706, 12);
            this.ok.Name = "ok";
            this.ok.Size = new Size(90, 25);
            this.ok.TabIndex = 0;
            this.ok.Values.Text = "OK";
            this.ok.Click += new EventHandler(this.ok_Click);
            // 
            // colorDialog
            // 
            this.colorDialog.AnyColor = true;
            this.colorDialog.FullOpen = true;
            // 
            // btnColorPick
            // 
            this.btnColorPick.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnColorPick.Location = new Point(706, 449);
            this.btnColorPick.Name = "btnColorPick";
            this.btnColorPick.Size = new Size(90, 25);
            this.btnColorPick.TabIndex = 5;
            this.btnColorPick.Values.Text = "Color";
            this.btnColorPick.Click += new EventHandler(this.btnColorPick_Click);
            // 
            // ConfigGridForm
            // 
            this.AcceptButton = this.ok;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new Size(808, 486);
            this.Controls.Add(this.pnlForm);
            this.Name = "ConfigGridForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Config";
            this.Load += new EventHandler(this.ConfigGridForm_Load);
            ((ISupportInitialize)(this.pnlForm)).EndInit();
            this.pnlForm.ResumeLayout(false);
            ((ISupportInitialize)(this.kryptonSplitContainer1.Panel1)).EndInit();
            this.kryptonSplitContainer1.Panel1.ResumeLayout(false);
            this.kryptonSplitContainer1.Panel1.PerformLayout();
            ((ISupportInitialize)(this.kryptonSplitContainer1.Panel2)).EndInit();
            this.kryptonSplitContainer1.Panel2.ResumeLayout(false);
            this.kryptonSplitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)(this.kryptonSplitContainer1)).EndInit();
            this.kryptonSplitContainer1.ResumeLayout(false);
            ((ISupportInitialize)(this.gridConfigFields)).EndInit();
            ((ISupportInitialize)(this.gridConfigGridForm)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
