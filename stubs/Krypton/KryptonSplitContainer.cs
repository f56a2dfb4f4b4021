// Stand-in for the Krypton Toolkit's split container: two panels of its own, since WinForms'
// SplitterPanel is sealed and is not ISupportInitialize.
using System.ComponentModel;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public class KryptonSplitterPanel : KryptonPanel
    {
    }

    public class KryptonSplitContainer : Control, ISupportInitialize
    {
        private Splitter splitter = new Splitter();
        private Orientation orientation = Orientation.Vertical;
        private bool panel2Collapsed = false;

        public KryptonSplitContainer()
        {
            Panel1 = new KryptonSplitterPanel();
            Panel2 = new KryptonSplitterPanel();
            Panel2.Dock = DockStyle.Fill;
            // Docking runs from the last control added, so Panel1 and then the splitter take
            // their edge before Panel2 fills the rest.
            Controls.Add(Panel2);
            Controls.Add(splitter);
            Controls.Add(Panel1);
            ArrangePanels();
        }

        public KryptonSplitterPanel Panel1 { get; private set; }

        public KryptonSplitterPanel Panel2 { get; private set; }

        public Orientation Orientation
        {
            get { return orientation; }
            set
            {
                int distance = SplitterDistance;
                orientation = value;
                ArrangePanels();
                SplitterDistance = distance;
            }
        }

        public int SplitterDistance
        {
            get { return orientation == Orientation.Horizontal ? Panel1.Height : Panel1.Width; }
            set
            {
                // No range check is made here, where WinForms' SplitContainer throws for a
                // distance that breaks the panels' minimum sizes.
                if (orientation == Orientation.Horizontal)
                    Panel1.Height = value;
                else
                    Panel1.Width = value;
            }
        }

        public bool Panel2Collapsed
        {
            get { return panel2Collapsed; }
            set
            {
                panel2Collapsed = value;
                ArrangePanels();
            }
        }

        private void ArrangePanels()
        {
            DockStyle edge = orientation == Orientation.Horizontal ? DockStyle.Top : DockStyle.Left;
            Panel1.Dock = panel2Collapsed ? DockStyle.Fill : edge;
            splitter.Dock = edge;
            splitter.Visible = !panel2Collapsed;
            Panel2.Visible = !panel2Collapsed;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
