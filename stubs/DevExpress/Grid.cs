// Stand-in for the DevExpress XtraGrid (commercial, not served by any registry): a DataGridView over a
// DataView of the bound DataTable, with only the members this project calls. Row handles are visible
// row indexes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.Data
{
    /// <summary>
    /// Only a DataTable gets rows here. A DataView, list or any other source leaves List null and
    /// the view empty, while XtraGrid binds any IList or IListSource.
    /// </summary>
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}

namespace DevExpress.XtraGrid
{
    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public LinearGradientMode GradientMode { get; set; }
    }

    public class ControlNavigator
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        public AppearanceObject Appearance { get { return this.appearance; } }
    }

    public class ViewCollection : List<BaseView>
    {
    }

    public class GridControl : Control, ISupportInitialize
    {
        private object dataSource;
        private BaseView mainView;
        private readonly ControlNavigator navigator = new ControlNavigator();
        private readonly ViewCollection views = new ViewCollection();
        internal readonly DataGridView Grid = new DataGridView();
        internal DataView List;

        public GridControl()
        {
            this.Grid.Dock = DockStyle.Fill;
            this.Grid.AutoGenerateColumns = false;
            this.Grid.AllowUserToAddRows = false;
            this.Grid.AllowUserToDeleteRows = false;
            this.Grid.MultiSelect = false;
            this.Grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.Grid.RowHeadersWidth = 24;
            this.Controls.Add(this.Grid);
        }

        public event EventHandler DataSourceChanged;
        public ControlNavigator EmbeddedNavigator { get { return this.navigator; } }
        public ViewCollection ViewCollection { get { return this.views; } }
        public BaseView MainView
        {
            get { return this.mainView; }
            set { this.mainView = value; if (value != null) value.Attach(this); }
        }

        public object DataSource
        {
            get { return this.dataSource; }
            set
            {
                if (object.ReferenceEquals(this.dataSource, value)) return;
                this.dataSource = value;
                DataTable table = value as DataTable;
                this.List = table == null ? null : new DataView(table);
                GridView view = this.mainView as GridView;
                if (view != null) view.Bind(this.List);
                if (this.DataSourceChanged != null) this.DataSourceChanged(this, EventArgs.Empty);
                if (view != null) view.AfterBind();
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public OptionsColumn() { this.AllowEdit = true; }
        public bool AllowEdit { get; set; }
    }

    /// <summary>
    /// The summary type is only stored, and no total is ever computed from it, unlike XtraGrid.
    /// </summary>
    public class GridSummaryItem
    {
        public DevExpress.Data.SummaryItemType SummaryType { get; set; }
    }

    public class GridColumn
    {
        internal DataGridViewColumn Column;
        private readonly OptionsColumn options = new OptionsColumn();
        private readonly GridSummaryItem summary = new GridSummaryItem();

        internal GridColumn(DataGridViewColumn column, string fieldName)
        {
            this.Column = column;
            this.FieldName = fieldName;
        }
        public string FieldName { get; private set; }
        public OptionsColumn OptionsColumn { get { return this.options; } }
        public GridSummaryItem SummaryItem { get { return this.summary; } }
        public RepositoryItem ColumnEdit { get; set; }
        public string Caption { get { return this.Column.HeaderText; } set { this.Column.HeaderText = value; } }
        public bool Visible { get { return this.Column.Visible; } set { this.Column.Visible = value; } }
        public int Width { get { return this.Column.Width; } set { this.Column.Width = value; } }
        public int VisibleIndex { get { return this.Column.DisplayIndex; } set { this.Column.DisplayIndex = value; } }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string fieldName] { get { return this.ColumnByFieldName(fieldName); } }
        public GridColumn ColumnByFieldName(string fieldName)
        {
            return this.Find(delegate(GridColumn c) { return string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase); });
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            this.PrevFocusedRowHandle = prevFocusedRowHandle;
            this.FocusedRowHandle = focusedRowHandle;
        }
        public int PrevFocusedRowHandle { get; private set; }
        public int FocusedRowHandle { get; private set; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            this.RowHandle = rowHandle;
            this.Column = column;
            this.Value = value;
        }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        internal abstract void Attach(GridControl control);
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) { this.RowHandle = rowHandle; }
        public int RowHandle { get; private set; }
    }
    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class OptionsBehavior { public bool Editable { get; set; } public DevExpress.Utils.EditorShowMode EditorShowMode { get; set; } }
    public class OptionsCustomization { public bool AllowSort { get; set; } }
    public class OptionsNavigation { public bool AutoFocusNewRow { get; set; } public bool EnterMoveNextColumn { get; set; } }
    public class OptionsSelection { public bool InvertSelection { get; set; } }
    /// <summary>
    /// These flags are only stored. This stub never draws a footer, group panel or filter panel and
    /// never fits columns to the control's width, all of which XtraGrid does when they are set.
    /// </summary>
    public class OptionsView
    {
        public bool ColumnAutoWidth { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowGroupPanel { get; set; }
    }

    public class GridView : BaseView
    {
        public const int InvalidRowHandle = int.MinValue;
        private readonly GridColumnCollection columns = new GridColumnCollection();
        private int focused = InvalidRowHandle;
        private DataRow focusedRow;
        private GridColumn focusedColumn;
        private bool syncing;
        private object editOld;
        private DataView list;

        public GridView()
        {
            this.OptionsBehavior = new OptionsBehavior();
            this.OptionsBehavior.Editable = true;
            this.OptionsCustomization = new OptionsCustomization();
            this.OptionsNavigation = new OptionsNavigation();
            this.OptionsSelection = new OptionsSelection();
            this.OptionsView = new OptionsView();
        }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event EventHandler DoubleClick;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event KeyEventHandler KeyDown;
        public event InitNewRowEventHandler InitNewRow;
        public event CellValueChangedEventHandler CellValueChanged;

        public OptionsBehavior OptionsBehavior { get; private set; }
        public OptionsCustomization OptionsCustomization { get; private set; }
        public OptionsNavigation OptionsNavigation { get; private set; }
        public OptionsSelection OptionsSelection { get; private set; }
        public OptionsView OptionsView { get; private set; }
        public GridColumnCollection Columns { get { return this.columns; } }
        public int RowCount { get { return this.list == null ? 0 : this.list.Count; } }
        /// <summary>Row filter of the visible rows (DataView.RowFilter syntax).</summary>
        public string ActiveFilterString
        {
            get { return this.list == null ? "" : this.list.RowFilter; }
            set { if (this.list != null) this.list.RowFilter = value; }
        }

        public GridColumn FocusedColumn
        {
            get { return this.focusedColumn; }
            set { this.focusedColumn = value; this.ShowFocus(); }
        }

        public int FocusedRowHandle
        {
            get { return this.focused; }
            set { this.SetFocus(value, false); }
        }

        internal override void Attach(GridControl control)
        {
            this.GridControl = control;
            DataGridView g = control.Grid;
            g.CurrentCellChanged += delegate
            {
                if (this.syncing || g.CurrentCell == null) return;
                this.focusedColumn = this.ColumnOf(g.CurrentCell.ColumnIndex);
                this.SetFocus(g.CurrentCell.RowIndex, false);
            };
            g.CellBeginEdit += delegate(object s, DataGridViewCellCancelEventArgs e)
            {
                GridColumn c = this.ColumnOf(e.ColumnIndex);
                e.Cancel = !this.OptionsBehavior.Editable || c == null || !c.OptionsColumn.AllowEdit;
                this.editOld = e.Cancel ? null : this.GetDataRow(e.RowIndex)[c.FieldName];
            };
            g.CellValueChanged += delegate(object s, DataGridViewCellEventArgs e)
            {
                if (e.RowIndex < 0 || this.syncing || this.editOld == null) return;
                // 与DevExpress一样在保存输入值之前验证：先恢复原值再引发ValidatingEditor
                DataRow r = this.GetDataRow(e.RowIndex);
                GridColumn c = this.ColumnOf(e.ColumnIndex);
                object typed = r[c.FieldName], old = this.editOld;
                this.editOld = null;
                this.syncing = true;
                r[c.FieldName] = old;
                this.syncing = false;
                this.SetFocus(e.RowIndex, false);
                this.focusedColumn = c;
                BaseContainerValidateEditorEventArgs a = new BaseContainerValidateEditorEventArgs(typed);
                if (this.ValidatingEditor != null) this.ValidatingEditor(this, a);
                if (!a.Valid && !string.IsNullOrEmpty(a.ErrorText)) MessageBox.Show(a.ErrorText);
                r[c.FieldName] = a.Valid ? a.Value ?? DBNull.Value : old;
                this.RaiseCellValueChanged(e.RowIndex, c);
            };
            g.CellDoubleClick += delegate(object s, DataGridViewCellEventArgs e)
            {
                if (e.RowIndex < 0) return;
                this.focusedColumn = this.ColumnOf(e.ColumnIndex);
                this.SetFocus(e.RowIndex, false);
                RepositoryItemButtonEdit button = this.focusedColumn == null ? null : this.focusedColumn.ColumnEdit as RepositoryItemButtonEdit;
                if (button != null && this.OptionsBehavior.Editable) button.PerformClick(new EditorButton());
                if (this.DoubleClick != null) this.DoubleClick(this, EventArgs.Empty);
            };
            g.KeyDown += delegate(object s, KeyEventArgs e) { this.OnKeyDown(e); };
        }

        internal void Bind(DataView view)
        {
            if (this.list != null) this.list.ListChanged -= this.List_ListChanged;
            this.list = view;
            DataGridView g = this.GridControl.Grid;
            this.syncing = true;
            g.DataSource = null;
            // Each bind drops all columns and builds one per table column, captioned with its bare
            // name, whereas XtraGrid keeps columns already defined on the view and fills only an
            // empty column list.
            g.Columns.Clear();
            this.columns.Clear();
            if (view != null)
            {
                foreach (DataColumn dc in view.Table.Columns)
                {
                    DataGridViewColumn col = dc.DataType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                    col.DataPropertyName = dc.ColumnName;
                    col.Name = dc.ColumnName;
                    col.HeaderText = dc.ColumnName;
                    // Header sorting is always off here and OptionsCustomization.AllowSort is
                    // never read. XtraGrid sorts on a header click unless AllowSort is false.
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                    g.Columns.Add(col);
                    this.columns.Add(new GridColumn(col, dc.ColumnName));
                }
                g.DataSource = view;
                view.ListChanged += this.List_ListChanged;
            }
            this.syncing = false;
            this.focusedColumn = null;
        }

        internal void AfterBind()
        {
            this.focusedRow = null;
            this.focused = InvalidRowHandle;
            this.SetFocus(this.RowCount > 0 ? 0 : InvalidRowHandle, true);
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged) return;
            int handle = this.focusedRow == null ? -1 : this.GetRowHandleByRow(this.focusedRow);
            if (handle < 0) handle = Math.Min(Math.Max(this.focused, 0), this.RowCount - 1);
            this.SetFocus(handle < 0 ? InvalidRowHandle : handle, false);
        }

        private void SetFocus(int handle, bool force)
        {
            if (handle != InvalidRowHandle && (handle < 0 || handle >= this.RowCount)) return;
            DataRow row = this.GetDataRow(handle);
            int prev = this.focused;
            this.focused = handle;
            if (!force && object.ReferenceEquals(row, this.focusedRow) && prev == handle) return;
            this.focusedRow = row;
            this.ShowFocus();
            if (this.FocusedRowChanged != null) this.FocusedRowChanged(this, new FocusedRowChangedEventArgs(prev, handle));
        }

        private void ShowFocus()
        {
            DataGridView g = this.GridControl == null ? null : this.GridControl.Grid;
            if (g == null || this.syncing || this.focused < 0 || this.focused >= g.Rows.Count) return;
            int col = this.focusedColumn != null && this.focusedColumn.Visible ? this.focusedColumn.Column.Index : -1;
            for (int i = 0; col < 0 && i < g.Columns.Count; i++) if (g.Columns[i].Visible) col = i;
            if (col < 0) return;
            this.syncing = true;
            try { g.CurrentCell = g.Rows[this.focused].Cells[col]; }
            catch (InvalidOperationException) { }
            finally { this.syncing = false; }
        }

        private GridColumn ColumnOf(int index)
        {
            return index < 0 || index >= this.GridControl.Grid.Columns.Count ? null : this.columns.ColumnByFieldName(this.GridControl.Grid.Columns[index].DataPropertyName);
        }

        private int GetRowHandleByRow(DataRow row)
        {
            for (int i = 0; i < this.RowCount; i++) if (object.ReferenceEquals(this.list[i].Row, row)) return i;
            return InvalidRowHandle;
        }

        protected void RaiseInitNewRow(int rowHandle)
        {
            if (this.InitNewRow != null) this.InitNewRow(this, new InitNewRowEventArgs(rowHandle));
        }

        private void RaiseCellValueChanged(int rowHandle, GridColumn column)
        {
            if (this.CellValueChanged != null && column != null) this.CellValueChanged(this, new CellValueChangedEventArgs(rowHandle, column, this.GetDataRow(rowHandle)[column.FieldName]));
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            if (this.KeyDown != null) this.KeyDown(this, e);
        }

        public DataRow GetDataRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < this.RowCount ? this.list[rowHandle].Row : null;
        }
        public DataRow GetFocusedDataRow() { return this.GetDataRow(this.focused); }
        public object GetFocusedRowCellValue(string fieldName)
        {
            DataRow r = this.GetFocusedDataRow();
            return r == null ? null : r[fieldName];
        }
        /// <summary>Handle of the row at this index of the table's rows.</summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            return this.list == null || dataSourceIndex < 0 || dataSourceIndex >= this.list.Table.Rows.Count ? InvalidRowHandle : this.GetRowHandleByRow(this.list.Table.Rows[dataSourceIndex]);
        }
        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            DataRow r = this.GetDataRow(rowHandle);
            if (r == null) return;
            // 正在编辑的单元格放弃编辑器里的值，显示设置的值
            DataGridView g = this.GridControl.Grid;
            if (g.IsCurrentCellInEditMode && g.CurrentCell.RowIndex == rowHandle && this.ColumnOf(g.CurrentCell.ColumnIndex) == this.columns[fieldName])
            {
                this.editOld = null;
                g.CancelEdit();
            }
            r[fieldName] = value ?? DBNull.Value;
            this.RaiseCellValueChanged(rowHandle, this.columns[fieldName]);
        }
        public void DeleteRow(int rowHandle)
        {
            DataRow r = this.GetDataRow(rowHandle);
            if (r != null) r.Delete();
        }
        public void BestFitColumns()
        {
            if (this.GridControl != null) this.GridControl.Grid.AutoResizeColumns();
        }
        /// <summary>Commits the cell being edited.</summary>
        public void PostEditor()
        {
            if (this.GridControl != null && this.GridControl.Grid.IsCurrentCellInEditMode) this.GridControl.Grid.EndEdit();
        }
    }
}
