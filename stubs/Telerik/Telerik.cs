// Stand-in for Telerik WinControls, a commercial UI library that no registry serves. It holds
// only the types and members that ERP_Serialize's forms use, each built on the plain Windows
// Forms control that does the same work. Members that only style a Telerik control are accepted
// and change nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible }

    public enum RadDropDownStyle { DropDown, DropDownList }

    /// <summary>Styling of a control's element tree; accepted and ignored.</summary>
    public class RootRadElement
    {
        public bool ApplyShapeToControl { set { } }
        public Rectangle ControlBounds { set { } }
        public bool StretchVertically { set { } }
    }

    /// <summary>A menu entry whose sub-items open beneath it.</summary>
    public class RadItem : ToolStripMenuItem
    {
        public ToolStripItemCollection Items
        {
            get { return DropDownItems; }
        }

        public ElementVisibility Visibility
        {
            set { Available = value == ElementVisibility.Visible; }
        }
    }
}

namespace Telerik.WinControls.Data
{
    internal static class Namespace { }
}

namespace Telerik.WinControls.Primitives
{
    internal static class Namespace { }
}

namespace Telerik.WinControls.UI
{
    public class RadForm : Form, ISupportInitialize
    {
        private readonly RootRadElement root = new RootRadElement();
        public RootRadElement RootElement { get { return root; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadLabel : Label, ISupportInitialize
    {
        public RadLabel() { AutoSize = true; }
        public ContentAlignment TextAlignment
        {
            set { TextAlign = value; }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadTextBox : TextBox, ISupportInitialize
    {
        private readonly RootRadElement root = new RootRadElement();
        public RootRadElement RootElement { get { return root; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadButton : Button, ISupportInitialize
    {
        private readonly RootRadElement root = new RootRadElement();
        public RootRadElement RootElement { get { return root; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class StateChangedEventArgs : EventArgs { }

    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs args);

    public class RadCheckBox : CheckBox, ISupportInitialize
    {
        public event StateChangedEventHandler ToggleStateChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (ToggleStateChanged != null) ToggleStateChanged(this, new StateChangedEventArgs());
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadListDataItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
        public object Tag { get; set; }
        public override string ToString() { return Text; }
    }

    /// <summary>A drop-down list of RadListDataItems.</summary>
    public class RadDropDownList : ComboBox, ISupportInitialize
    {
        public RadDropDownList() { base.DropDownStyle = ComboBoxStyle.DropDownList; }

        public bool DropDownAnimationEnabled { set { } }
        public bool ShowImageInEditorArea { set { } }

        public new RadDropDownStyle DropDownStyle
        {
            set { base.DropDownStyle = value == RadDropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
        }

        public new RadListDataItem SelectedItem
        {
            get { return base.SelectedItem as RadListDataItem; }
        }

        /// <summary>The Value of the selected item; setting it selects the first item with that Value.</summary>
        public new object SelectedValue
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set
            {
                foreach (object o in Items)
                {
                    RadListDataItem item = o as RadListDataItem;
                    if (item != null && Equals(item.Value, value))
                    {
                        base.SelectedItem = item;
                        return;
                    }
                }
            }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Grid settings of the master template; accepted and ignored.</summary>
    public class MasterGridViewTemplate : ISupportInitialize
    {
        public bool AllowDragToGroup { set { } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GridViewDataColumn
    {
        private readonly DataGridViewColumn column;
        internal GridViewDataColumn(DataGridViewColumn column) { this.column = column; }

        public string FieldName { get { return column.DataPropertyName; } }
        public int Width
        {
            set { column.Width = value; }
        }
        public bool AllowResize
        {
            set { column.Resizable = value ? DataGridViewTriState.True : DataGridViewTriState.False; }
        }
    }

    public class GridViewColumnCollection
    {
        private readonly DataGridView grid;
        internal GridViewColumnCollection(DataGridView grid) { this.grid = grid; }
        public GridViewDataColumn this[string name] { get { return new GridViewDataColumn(grid.Columns[name]); } }
    }

    public class GridViewCellCancelEventArgs : CancelEventArgs
    {
        public GridViewCellCancelEventArgs(GridViewDataColumn column) { Column = column; }
        public GridViewDataColumn Column { get; private set; }
    }

    public class GridViewCellEventArgs : EventArgs
    {
        public GridViewCellEventArgs(GridViewDataColumn column, object value) { Column = column; Value = value; }
        public GridViewDataColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    public delegate void GridViewCellCancelEventHandler(object sender, GridViewCellCancelEventArgs e);

    public delegate void GridViewCellEventHandler(object sender, GridViewCellEventArgs e);

    /// <summary>A grid that shows and edits its DataSource; new rows can be added.</summary>
    public class RadGridView : DataGridView, ISupportInitialize
    {
        private readonly MasterGridViewTemplate template = new MasterGridViewTemplate();

        public MasterGridViewTemplate MasterTemplate { get { return template; } }
        public bool ShowGroupPanel { set { } }

        public new GridViewColumnCollection Columns { get { return new GridViewColumnCollection(this); } }

        public new event GridViewCellCancelEventHandler CellBeginEdit;
        public new event GridViewCellEventHandler CellValueChanged;

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            base.OnCellBeginEdit(e);
            if (CellBeginEdit == null) return;
            GridViewCellCancelEventArgs args = new GridViewCellCancelEventArgs(new GridViewDataColumn(base.Columns[e.ColumnIndex]));
            CellBeginEdit(this, args);
            e.Cancel = args.Cancel;
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (CellValueChanged == null || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            // A bound cell's new value is read from its row: Mono's grid raises this event before
            // the cell shows a value that was set in code.
            DataGridViewColumn column = base.Columns[e.ColumnIndex];
            System.Data.DataRowView bound = base.Rows[e.RowIndex].DataBoundItem as System.Data.DataRowView;
            object value = bound != null && column.DataPropertyName != "" ? bound[column.DataPropertyName] : this[e.ColumnIndex, e.RowIndex].Value;
            CellValueChanged(this, new GridViewCellEventArgs(new GridViewDataColumn(column), value));
        }
        /// <summary>
        /// Mono's grid adds a blank row to its table each time the current cell leaves the new
        /// row. When the grid loses focus, rows with every cell empty are taken out, as no user
        /// made them.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            EndEdit();
            System.Data.DataTable table = DataSource as System.Data.DataTable;
            if (table == null) return;
            foreach (System.Data.DataRow row in table.Select().Where(r => r.ItemArray.All(v => v == DBNull.Value)).ToList()) table.Rows.Remove(row);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadMenu : MenuStrip, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadMenuItem : RadItem { }
}
