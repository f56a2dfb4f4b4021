/*
 * Small dialog that keeps a text box holding an ARGB integer and a Krypton color button in step:
 * typing a number recolors the button, and picking a color rewrites the number.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Symetia
{
    public class ConfigGridColorForm : KryptonForm
    {
        public ConfigGridColorForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cleared while the button handler writes the text, so the TextChanged that follows does
        /// not push the value back into the button.
        /// </summary>
        bool applyText = true;

        private void tbColor_TextChanged(object sender, EventArgs e)
        {
            if (!applyText) return;

            int color = 0;
            // Text that does not parse leaves color at 0, so the button gets Color.FromArgb(0),
            // which is fully transparent black.
            int.TryParse(tbColor.Text, out color);
            Color c = Color.FromArgb(color);
            btnColor.SelectedColor = c;
        }

        private void btnColor_SelectedColorChanged(object sender, ColorEventArgs e)
        {
            applyText = false;
            tbColor.Text = e.Color.ToArgb().ToString();
            applyText = true;
        }

        private KryptonManager kryptonManager;
        private KryptonPanel kryptonPanel;
        private KryptonLabel kryptonLabel1;
        private KryptonColorButton btnColor;
        private KryptonTextBox tbColor;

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
            this.components = new Container();
            this.kryptonManager = new KryptonManager(this.components);
            this.kryptonPanel = new KryptonPanel();
            this.btnColor = new KryptonColorButton();
            this.tbColor = new KryptonTextBox();
            this.kryptonLabel1 = new KryptonLabel();
            ((ISupportInitialize)(this.kryptonPanel)).BeginInit();
            this.kryptonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // kryptonPanel
            // 
            this.kryptonPanel.Controls.Add(this.btnColor);
            this.kryptonPanel.Controls.Add(this.tbColor);
            this.kryptonPanel.Controls.Add(this.kryptonLabel1);
            this.kryptonPanel.Dock = DockStyle.Fill;
            this.kryptonPanel.Location = new Point(0, 0);
            this.kryptonPanel.Name = "kryptonPanel";
            this.kryptonPanel.Size = new Size(309, 84);
            this.kryptonPanel.TabIndex = 0;
            // 
            // btnColor
            // 
            this.btnColor.Location = new Point(140, 38);
            this.btnColor.Name = "btnColor";
            this.btnColor.Size = new Size(113, 25);
            this.btnColor.TabIndex = 2;
            this.btnColor.Values.Text = "kryptonColorButton1";
            this.btnColor.SelectedColorChanged += new EventHandler<ColorEventArgs>(this.btnColor_SelectedColorChanged);
            // 
            // tbColor
            // 
            this.tbColor.Location = new Point(140, 12);
            this.tbColor.Name = "tbColor";
            this.tbColor.Size = new Size(113, 20);
            this.tbColor.TabIndex = 1;
            this.tbColor.TextAlign = HorizontalAlignment.Right;
            this.tbColor.TextChanged += new EventHandler(this.tbColor_TextChanged);
            // 
            // kryptonLabel1
            // 
            this.kryptonLabel1.Location = new Point(12, 12);
            this.kryptonLabel1.Name = "kryptonLabel1";
            this.kryptonLabel1.Size = new Size(122, 20);
            this.kryptonLabel1.TabIndex = 0;
            this.kryptonLabel1.Values.Text = "Color number (argb)";
            // 
            // ConfigGridColorForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(309, 84);
            this.Controls.Add(this.kryptonPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigGridColorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Color";
            ((ISupportInitialize)(this.kryptonPanel)).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
