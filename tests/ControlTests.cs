using System.Linq;
using Xunit;

namespace Symetia.Tests
{
    public class ControlTests
    {
        [Fact]
        public void InitShowsRowsSortedByKey()
        {
            using (Fixture fx = new Fixture())
            {
                SymetiaControl control = fx.Open();
                string[] names = control.grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>()
                    .Select(r => r.Cells["Name"].Value.ToString()).ToArray();
                Assert.Equal(new[] { "Ana", "Ion", "Maria" }, names);
            }
        }
    }
}
