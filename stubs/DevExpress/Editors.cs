// Stand-in for the DevExpress WinForms editors (commercial, not served by any registry):
// plain WinForms controls with only the members this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Utils
{
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo, Glyph }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { this.Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class BaseContainerValidateEditorEventArgs : CancelEventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { this.Value = value; this.Valid = true; }
        public object Value { get; set; }
        public bool Valid { get; set; }
        public string ErrorText { get; set; }
    }
    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { this.Button = button; }
        public EditorButton Button { get; private set; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor settings; the owner re-applies them on change.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;
        internal event EventHandler Changed;
        public RepositoryItem()
        {
            this.Mask = new MaskProperties();
            this.Buttons = new List<EditorButton>();
            this.AllowFocused = true;
        }
        public bool ReadOnly { get { return this.readOnly; } set { this.readOnly = value; if (this.Changed != null) this.Changed(this, EventArgs.Empty); } }
        public bool AllowFocused { get; set; }
        public string Caption { get; set; }
        public MaskProperties Mask { get; private set; }
        public List<EditorButton> Buttons { get; private set; }
        public RepositoryItem CalendarTimeProperties { get { return this.calendar ?? (this.calendar = new RepositoryItem()); } }
        private RepositoryItem calendar;
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class MaskProperties
    {
        /// <summary>
        /// EditMask is only stored, and no editor here reads it, so typed text is neither
        /// restricted nor formatted, unlike DevExpress, where the mask governs input.
        /// </summary>
        public string EditMask { get; set; }
    }

    /// <summary>A cell editor with a button; in the grid stand-in a double-click on the cell presses it.</summary>
    public class RepositoryItemButtonEdit : RepositoryItem
    {
        public event ButtonPressedEventHandler ButtonClick;
        public void PerformClick(EditorButton button)
        {
            if (this.ButtonClick != null) this.ButtonClick(this, new ButtonPressedEventArgs(button));
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>Base of the editors: a bindable EditValue shown by an inner control.</summary>
    public abstract class BaseEdit : Control
    {
        private object editValue;
        private bool pushing;
        protected BaseEdit()
        {
            this.Properties = new RepositoryItem();
            this.Properties.Changed += delegate { this.ApplyReadOnly(this.Properties.ReadOnly); };
            this.Size = new Size(100, 20);
        }
        public event EventHandler EditValueChanged;
        public RepositoryItem Properties { get; private set; }
        public bool EnterMoveNextControl { get; set; }

        [Bindable(true)]
        public virtual object EditValue
        {
            get { return this.editValue; }
            set
            {
                if (object.Equals(this.editValue, value)) return;
                this.editValue = value;
                this.ShowValue(value);
                this.OnEditValueChanged();
            }
        }

        protected void OnEditValueChanged()
        {
            if (this.EditValueChanged != null) this.EditValueChanged(this, EventArgs.Empty);
            if (this.pushing) return;
            // 与DevExpress一样即时写回数据源，工具栏按钮不取得焦点也能保存
            this.pushing = true;
            try
            {
                foreach (Binding b in this.DataBindings)
                    if (b.PropertyName == "EditValue" && b.BindingManagerBase != null && b.BindingManagerBase.Count > 0) b.WriteValue();
            }
            finally { this.pushing = false; }
        }

        /// <summary>Value typed by the user.</summary>
        protected void SetEditValueFromUser(object value)
        {
            if (object.Equals(this.editValue, value)) return;
            this.editValue = value;
            this.OnEditValueChanged();
        }
        protected abstract void ShowValue(object value);
        protected abstract void ApplyReadOnly(bool readOnly);

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter && this.EnterMoveNextControl && this.Parent != null)
            {
                this.Parent.SelectNextControl(this, true, true, false, true);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>The focus goes on to the inner control that takes the keys.</summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (this.Controls.Count > 0) this.Controls[0].Focus();
        }
    }

    public class TextEdit : BaseEdit
    {
        protected readonly TextBox box = new TextBox();
        public TextEdit()
        {
            this.box.Dock = DockStyle.Fill;
            this.box.TextChanged += delegate { if (!this.showing) this.SetEditValueFromUser(this.ParseText(this.box.Text)); };
            this.box.KeyPress += delegate(object s, KeyPressEventArgs e) { this.OnKeyPress(e); };
            this.box.Validated += delegate { this.OnValidated(EventArgs.Empty); };
            this.Controls.Add(this.box);
        }
        private bool showing;
        public override string Text
        {
            get { return this.box == null ? "" : this.box.Text; }
            set { this.box.Text = value; }
        }
        protected virtual object ParseText(string text) { return text; }
        protected virtual string FormatValue(object value) { return Convert.ToString(value); }
        protected override void ShowValue(object value)
        {
            this.showing = true;
            this.box.Text = value == null || value is DBNull ? "" : this.FormatValue(value);
            this.showing = false;
        }
        protected override void ApplyReadOnly(bool readOnly) { this.box.ReadOnly = readOnly; }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { this.box.Multiline = true; }
    }

    /// <summary>A date box: EditValue is a DateTime or null.</summary>
    public class DateEdit : TextEdit
    {
        public DateTime DateTime
        {
            get { return this.EditValue is DateTime ? (DateTime)this.EditValue : DateTime.MinValue; }
            set { this.EditValue = value; }
        }
        protected override object ParseText(string text)
        {
            DateTime d;
            return DateTime.TryParse(text, out d) ? (object)d : null;
        }
        protected override string FormatValue(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Convert.ToString(value);
        }
    }

    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox box = new CheckBox();
        public CheckEdit()
        {
            this.box.Dock = DockStyle.Fill;
            this.box.CheckedChanged += delegate { this.SetEditValueFromUser(this.box.Checked); };
            this.Controls.Add(this.box);
        }
        public bool Checked { get { return this.box.Checked; } set { this.EditValue = value; } }
        protected override void ShowValue(object value)
        {
            this.box.Checked = value is bool && (bool)value;
            this.box.Text = this.Properties.Caption;
        }
        protected override void ApplyReadOnly(bool readOnly) { this.box.AutoCheck = !readOnly; }
    }

    public class SimpleButton : Button
    {
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public enum SplitPanelVisibility { Both, Panel1, Panel2 }
    public enum SplitFixedPanel { None, Panel1, Panel2 }

    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        public new SplitFixedPanel FixedPanel
        {
            get { return (SplitFixedPanel)base.FixedPanel; }
            set { base.FixedPanel = (FixedPanel)value; }
        }
        /// <summary>false: the panels lie one above the other.</summary>
        public bool Horizontal
        {
            get { return this.Orientation == Orientation.Vertical; }
            set { this.Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }
        /// <summary>Size of the fixed panel.</summary>
        public int SplitterPosition { get; set; }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            int distance = (this.Horizontal ? this.Width : this.Height) - this.SplitterPosition - this.SplitterWidth;
            if (this.FixedPanel == SplitFixedPanel.Panel2 && this.SplitterPosition > 0 && distance > this.Panel1MinSize) this.SplitterDistance = distance;
        }
        public SplitPanelVisibility PanelVisibility
        {
            get { return this.Panel2Collapsed ? SplitPanelVisibility.Panel1 : this.Panel1Collapsed ? SplitPanelVisibility.Panel2 : SplitPanelVisibility.Both; }
            set
            {
                this.Panel1Collapsed = value == SplitPanelVisibility.Panel2;
                this.Panel2Collapsed = value == SplitPanelVisibility.Panel1;
            }
        }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // This stub shows the standard Windows message box; DevExpress XtraMessageBox shows
            // its own skinned dialog.
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
