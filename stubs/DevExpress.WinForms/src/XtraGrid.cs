// Stand-in for DevExpress XtraGrid (a commercial library no registry serves): GridControl shows its
// main GridView as a WinForms DataGridView bound to the DataSource, with the view's visible columns
// in VisibleIndex order. Only the members 002_PatternBuilder calls are here; the auto-filter row and
// the other view options are kept but not drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private readonly DataGridView _table;
        private object _dataSource;
        private BaseView _mainView;
        private bool _initializing;

        public GridControl()
        {
            _table = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                RowHeadersVisible = false
            };
            _table.CellFormatting += OnCellFormatting;
            _table.DoubleClick += (s, e) => OnDoubleClick(e);
            Controls.Add(_table);
        }

        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public object MenuManager { get; set; }

        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; _table.DataSource = value; RefreshRowHeights(); }
        }

        public BaseView MainView
        {
            get { return _mainView; }
            set { _mainView = value; RebuildColumns(); }
        }

        internal DataGridView Table => _table;

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            RebuildColumns();
        }

        /// <summary>Reads the data source again, so added, removed or changed rows show.</summary>
        public void RefreshDataSource()
        {
            if (_dataSource is BindingSource bindingSource)
            {
                bindingSource.ResetBindings(false);
            }
            else
            {
                _table.DataSource = null;
                _table.DataSource = _dataSource;
            }
            _table.Invalidate();
            RefreshRowHeights();
        }

        /// <summary>Makes one DataGridView column per visible GridColumn, in VisibleIndex order.</summary>
        internal void RebuildColumns()
        {
            GridView view = _mainView as GridView;
            if (_initializing || view == null)
            {
                return;
            }

            _table.Columns.Clear();
            // A column shows only when Visible is true and VisibleIndex is 0 or more, each set on
            // its own. In DevExpress, setting one updates the other.
            foreach (GridColumn column in view.Columns.Where(c => c.Visible && c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex))
            {
                DataGridViewColumn tableColumn = column.ColumnEdit is RepositoryItemCheckEdit
                    ? (DataGridViewColumn)new DataGridViewCheckBoxColumn()
                    : new DataGridViewTextBoxColumn();
                tableColumn.Name = column.Name;
                tableColumn.HeaderText = column.Caption;
                tableColumn.DataPropertyName = column.FieldName;
                tableColumn.Width = column.MaxWidth > 0 ? Math.Min(column.Width, column.MaxWidth) : column.Width;
                tableColumn.Tag = column;
                _table.Columns.Add(tableColumn);
            }
            _table.ReadOnly = view.OptionsBehavior.ReadOnly;
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            GridView view = _mainView as GridView;
            GridColumn column = _table.Columns[e.ColumnIndex].Tag as GridColumn;
            if (view == null || column == null || e.RowIndex < 0)
            {
                return;
            }

            // Only the display text can be changed here. The DevExpress event also gives Graphics,
            // Bounds, Appearance and Handled for drawing the cell oneself.
            RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(e.RowIndex, column, e.Value, Convert.ToString(e.Value));
            view.RaiseCustomDrawCell(args);
            if (!(_table.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn))
            {
                e.Value = args.DisplayText;
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// CalcRowHeight is raised only when DataSource is set or RefreshDataSource runs, not while
        /// initializing or at EndInit. DevExpress raises it whenever it lays out rows.
        /// </summary>
        private void RefreshRowHeights()
        {
            GridView view = _mainView as GridView;
            if (view == null || _initializing)
            {
                return;
            }

            foreach (DataGridViewRow row in _table.Rows)
            {
                RowHeightEventArgs args = new RowHeightEventArgs(row.Index, _table.RowTemplate.Height);
                view.RaiseCalcRowHeight(args);
                row.Height = Math.Max(args.RowHeight, row.MinimumHeight);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        private bool _visible;
        private int _visibleIndex = -1;

        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public int Width { get; set; } = 75;
        public int MaxWidth { get; set; }
        public RepositoryItem ColumnEdit { get; set; }

        internal GridView View { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; View?.ColumnsChanged(); }
        }

        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set { _visibleIndex = value; View?.ColumnsChanged(); }
        }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        private readonly GridView _view;

        internal GridColumnCollection(GridView view)
        {
            _view = view;
        }

        /// <summary>
        /// Only AddRange attaches columns to the view. Add, inherited from List, leaves View null,
        /// so that column's later changes rebuild nothing. DevExpress attaches a column however it
        /// is added.
        /// </summary>
        public new void AddRange(IEnumerable<GridColumn> columns)
        {
            foreach (GridColumn column in columns)
            {
                column.View = _view;
                Add(column);
            }
            _view.ColumnsChanged();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object cellValue, string displayText)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            DisplayText = displayText;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
    }

    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public GridControl GridControl { get; set; }

        public virtual void BeginInit()
        {
        }

        public virtual void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public delegate void RowHeightEventHandler(object sender, RowHeightEventArgs e);

    public class RowHeightEventArgs : EventArgs
    {
        public RowHeightEventArgs(int rowHandle, int rowHeight)
        {
            RowHandle = rowHandle;
            RowHeight = rowHeight;
        }

        public int RowHandle { get; }
        public int RowHeight { get; set; }
    }

    public class GridOptionsBehavior { public bool ReadOnly { get; set; } }
    public class GridOptionsCustomization { public bool AllowGroup { get; set; } }
    public class GridOptionsDetail { public bool EnableMasterViewMode { get; set; } }
    public class GridOptionsFilter { public bool AllowColumnMRUFilterList { get; set; } public bool AllowMRUFilterList { get; set; } }
    public class GridOptionsView { public bool ShowAutoFilterRow { get; set; } public bool ShowGroupPanel { get; set; } }

    /// <summary>Text measuring for the row appearance.</summary>
    public class AppearanceObject
    {
        public Font Font { get; set; } = Control.DefaultFont;

        public Size CalcTextSizeInt(Graphics g, string text, int width)
        {
            return Size.Ceiling(g.MeasureString(string.IsNullOrEmpty(text) ? " " : text, Font, width));
        }
    }

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    public class GraphicsInfo
    {
        public Graphics Graphics { get; internal set; }
    }

    public class GridViewInfo
    {
        public GraphicsInfo GInfo { get; } = new GraphicsInfo();
    }

    public class GridView : BaseView
    {
        private bool _initializing;
        private GridViewInfo _viewInfo;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        public event RowCellCustomDrawEventHandler CustomDrawCell;

        public event RowHeightEventHandler CalcRowHeight;

        public GridColumnCollection Columns { get; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridViewAppearances PaintAppearance { get; } = new GridViewAppearances();

        public override void BeginInit()
        {
            _initializing = true;
        }

        public override void EndInit()
        {
            _initializing = false;
            ColumnsChanged();
        }

        internal void ColumnsChanged()
        {
            if (!_initializing)
            {
                GridControl?.RebuildColumns();
            }
        }

        internal void RaiseCustomDrawCell(RowCellCustomDrawEventArgs e)
        {
            CustomDrawCell?.Invoke(this, e);
        }

        internal void RaiseCalcRowHeight(RowHeightEventArgs e)
        {
            CalcRowHeight?.Invoke(this, e);
        }

        /// <summary>The bound object of a row, or null for a handle outside the rows.</summary>
        public object GetRow(int rowHandle)
        {
            DataGridView table = GridControl?.Table;
            if (table == null || rowHandle < 0 || rowHandle >= table.Rows.Count)
            {
                return null;
            }

            return table.Rows[rowHandle].DataBoundItem;
        }

        public object GetFocusedRow()
        {
            DataGridViewRow row = GridControl?.Table.CurrentRow;
            return row == null ? null : row.DataBoundItem;
        }

        public int[] GetSelectedRows()
        {
            DataGridView table = GridControl?.Table;
            if (table == null)
            {
                return new int[0];
            }

            return table.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        }

        public void RefreshRow(int rowHandle)
        {
            DataGridView table = GridControl?.Table;
            if (table != null && rowHandle >= 0 && rowHandle < table.Rows.Count)
            {
                table.InvalidateRow(rowHandle);
            }
        }

        public GridViewInfo GetViewInfo()
        {
            if (_viewInfo == null)
            {
                _viewInfo = new GridViewInfo();
                _viewInfo.GInfo.Graphics = Graphics.FromImage(new Bitmap(1, 1));
            }

            return _viewInfo;
        }
    }
}
