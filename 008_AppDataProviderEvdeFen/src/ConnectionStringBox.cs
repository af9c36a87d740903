using System.Windows.Forms;

namespace App.DataProvider.EvdeFen {
    /// <summary>The connection-string editor the connection dialog hosts: a property grid over the Excel builder.</summary>
    internal class ConnectionStringBox : UserControl {
        private PropertyGrid grid = new PropertyGrid();

        public ConnectionStringBox() {
            grid.Dock = DockStyle.Fill;
            // Each box edits its own builder.
            grid.SelectedObject = new System.Data.CData.Excel.ExcelConnectionStringBuilder();
            Controls.Add(grid);
        }
    }
}
