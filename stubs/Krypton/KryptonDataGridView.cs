// Stand-in for the Krypton Toolkit's data grid: a DataGridView with the members the library sets.
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum DataGridViewStyle
    {
        List,
        Sheet
    }

    public enum GridStyle
    {
        List,
        Sheet
    }

    public class DataGridViewStyles
    {
        public DataGridViewStyle Style { get; set; }

        public GridStyle StyleColumn { get; set; }

        public GridStyle StyleRow { get; set; }
    }

    public class KryptonDataGridView : DataGridView
    {
        /// <summary>
        /// Only stored: nothing in this stub paints the grid by these styles, as Krypton does.
        /// </summary>
        private DataGridViewStyles gridStyles = new DataGridViewStyles();

        public DataGridViewStyles GridStyles
        {
            get { return gridStyles; }
        }

        public bool HideOuterBorders
        {
            get { return BorderStyle == BorderStyle.None; }
            set { BorderStyle = value ? BorderStyle.None : BorderStyle.FixedSingle; }
        }
    }

    public class KryptonDataGridViewCheckBoxCell : DataGridViewCheckBoxCell
    {
    }
}
