// Stand-in for the Krypton Toolkit: each class is the WinForms control that does the work, with
// only the members the library calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    /// <summary>
    /// While one of its buttons is clicked, DialogResult holds the button's result, and a Click
    /// handler that sets it back to None keeps the dialog open.
    /// </summary>
    public class KryptonForm : Form
    {
        internal DialogResult? clickResult = null;

        public new DialogResult DialogResult
        {
            get { return clickResult ?? base.DialogResult; }
            set
            {
                if (clickResult.HasValue)
                    clickResult = value;
                else
                    base.DialogResult = value;
            }
        }
    }

    public class KryptonManager : Component
    {
        public KryptonManager(IContainer container)
        {
            container.Add(this);
        }
    }

    public class KryptonPanel : Panel, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// The caption of a button or label, set through Values.Text.
    /// </summary>
    public class ContentValues
    {
        private Control owner;

        public ContentValues(Control owner)
        {
            this.owner = owner;
        }

        public string Text
        {
            get { return owner.Text; }
            set { owner.Text = value; }
        }
    }

    public class KryptonButton : Button
    {
        public KryptonButton()
        {
            Values = new ContentValues(this);
        }

        public ContentValues Values { get; private set; }

        /// <summary>
        /// The form's result is set after the Click handlers, not before them: mono's form closes
        /// as soon as its result is set, so a handler could not keep the dialog open.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            KryptonForm form = FindForm() as KryptonForm;
            DialogResult result = DialogResult;
            if (form == null || result == DialogResult.None)
            {
                base.OnClick(e);
                return;
            }
            form.clickResult = result;
            DialogResult = DialogResult.None;
            try
            {
                base.OnClick(e);
            }
            finally
            {
                DialogResult = result;
                result = (DialogResult)form.clickResult;
                form.clickResult = null;
            }
            if (result != DialogResult.None)
                form.DialogResult = result;
        }
    }

    public class KryptonLabel : Label
    {
        public KryptonLabel()
        {
            Values = new ContentValues(this);
        }

        public ContentValues Values { get; private set; }
    }

    public class ColorEventArgs : EventArgs
    {
        public ColorEventArgs(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    public class KryptonColorButton : KryptonButton
    {
        private Color selectedColor = Color.Red;

        public event EventHandler<ColorEventArgs> SelectedColorChanged;

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                if (selectedColor == value) return;
                selectedColor = value;
                Invalidate();
                if (SelectedColorChanged != null)
                    SelectedColorChanged(this, new ColorEventArgs(value));
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = selectedColor;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    SelectedColor = dialog.Color;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A strip of the selected colour along the bottom of the button.
            using (SolidBrush brush = new SolidBrush(selectedColor))
                e.Graphics.FillRectangle(brush, 4, Height - 8, Width - 8, 4);
        }
    }

    public class KryptonTextBox : TextBox
    {
    }

    public class KryptonRichTextBox : RichTextBox
    {
    }

    /// <summary>
    /// A one-pixel line; the designer code docks it to an edge of its panel.
    /// </summary>
    public class KryptonBorderEdge : Control
    {
        public KryptonBorderEdge()
        {
            BackColor = SystemColors.ControlDark;
        }

        public Orientation Orientation { get; set; }
    }
}
