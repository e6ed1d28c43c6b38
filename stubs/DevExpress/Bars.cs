// Stand-in for the DevExpress XtraBars and XtraTab controls (commercial, not served by any registry):
// a ToolStrip toolbar, a ContextMenuStrip popup menu and a TabControl, with only the members this
// project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { this.Item = item; this.Link = link; }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>One appearance of an item on a bar or in a popup menu.</summary>
    public class BarItemLink
    {
        internal readonly ToolStripItem Tool;
        private bool beginGroup;
        internal BarItemLink(BarItem item, ToolStripItem tool) { this.Item = item; this.Tool = tool; }
        public BarItem Item { get; private set; }
        public bool BeginGroup
        {
            get { return this.beginGroup; }
            set
            {
                ToolStrip owner = this.Tool.Owner;
                if (value && !this.beginGroup && owner != null) owner.Items.Insert(owner.Items.IndexOf(this.Tool), new ToolStripSeparator());
                this.beginGroup = value;
            }
        }
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        private readonly ToolStrip owner;
        internal BarItemLinkCollection(ToolStrip owner) { this.owner = owner; }
        /// <summary>Adds a link of the item at the end, or before the given index.</summary>
        public BarItemLink Add(BarItem item) { return this.Insert(this.Count, item); }
        public BarItemLink Insert(int index, BarItem item)
        {
            BarItemLink link = item.CreateLink(this.owner is ToolStripDropDown);
            this.owner.Items.Insert(index < this.Count ? this.owner.Items.IndexOf(this[index].Tool) : this.owner.Items.Count, link.Tool);
            base.Insert(index, link);
            return link;
        }
        public new void Remove(BarItemLink link)
        {
            this.owner.Items.Remove(link.Tool);
            link.Item.Links.Remove(link);
            base.Remove(link);
        }
    }

    public class BarItem : Component
    {
        private string caption;
        private Image glyph;
        private bool enabled = true;
        private BarItemVisibility visibility;
        private readonly List<BarItemLink> links = new List<BarItemLink>();

        public event ItemClickEventHandler ItemClick;
        public string Name { get; set; }
        public object Tag { get; set; }
        public List<BarItemLink> Links { get { return this.links; } }
        public string Caption { get { return this.caption; } set { this.caption = value; this.Update(); } }
        public Image Glyph { get { return this.glyph; } set { this.glyph = value; this.Update(); } }
        public bool Enabled { get { return this.enabled; } set { this.enabled = value; this.Update(); } }
        public BarItemVisibility Visibility { get { return this.visibility; } set { this.visibility = value; this.Update(); } }

        /// <summary>Raises ItemClick as a click on the item does, when the item is enabled and shown.</summary>
        public void PerformClick()
        {
            if (this.enabled && this.visibility != BarItemVisibility.Never) this.OnClick(this.links.Count > 0 ? this.links[0] : null);
        }
        protected void OnClick(BarItemLink link)
        {
            if (this.ItemClick != null) this.ItemClick(this, new ItemClickEventArgs(this, link));
        }
        protected virtual ToolStripItem CreateTool(bool inMenu)
        {
            return inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
        }
        internal BarItemLink CreateLink(bool inMenu)
        {
            ToolStripItem tool = this.CreateTool(inMenu);
            tool.Name = this.Name;
            BarItemLink link = new BarItemLink(this, tool);
            if (tool is ToolStripSplitButton) ((ToolStripSplitButton)tool).ButtonClick += delegate { this.OnClick(link); };
            else tool.Click += delegate { this.OnClick(link); };
            this.links.Add(link);
            this.Update();
            return link;
        }
        private void Update()
        {
            foreach (BarItemLink link in this.links)
            {
                link.Tool.Text = this.caption;
                link.Tool.Image = this.glyph;
                link.Tool.Enabled = this.enabled;
                // Only Never hides a link here; OnlyInCustomizing still shows it at run time,
                // whereas DevExpress shows such items only while the bars are being customized.
                link.Tool.Available = this.visibility != BarItemVisibility.Never;
            }
        }
    }

    public class BarButtonItem : BarItem
    {
        public Component DropDownControl { get; set; }
        protected override ToolStripItem CreateTool(bool inMenu)
        {
            PopupMenu popup = this.DropDownControl as PopupMenu;
            if (popup == null || inMenu) return base.CreateTool(inMenu);
            ToolStripSplitButton button = new ToolStripSplitButton();
            button.DropDown = popup.Menu;
            return button;
        }
    }

    public class BarStaticItem : BarItem
    {
        protected override ToolStripItem CreateTool(bool inMenu) { return new ToolStripLabel(); }
    }

    /// <summary>A toolbar or status bar.</summary>
    public class Bar : ToolStrip
    {
        private readonly BarItemLinkCollection links;
        public Bar() { this.links = new BarItemLinkCollection(this); }
        public BarItemLinkCollection ItemLinks { get { return this.links; } }
        public BarItemLink AddItem(BarItem item) { return this.links.Add(item); }
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        internal readonly ContextMenuStrip Menu = new ContextMenuStrip();
        private readonly BarItemLinkCollection links;
        public PopupMenu() { this.links = new BarItemLinkCollection(this.Menu); }
        public BarItemLinkCollection ItemLinks { get { return this.links; } }
        public BarItemLink AddItem(BarItem item) { return this.links.Add(item); }
        public void ShowPopup(Point position) { this.Menu.Show(position); }
        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, whereas DevExpress uses them to defer the
        /// component's setup until initialization ends.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraTab
{
    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { this.PrevPage = prevPage; this.Page = page; }
        public XtraTabPage PrevPage { get; private set; }
        public XtraTabPage Page { get; private set; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class XtraTabPage : TabPage
    {
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private XtraTabPage selected;
        public event TabPageChangedEventHandler SelectedPageChanged;
        public int SelectedTabPageIndex { get { return this.SelectedIndex; } set { this.SelectedIndex = value; } }
        public XtraTabPage SelectedTabPage
        {
            get { return (this.SelectedTab ?? (this.TabCount > 0 ? this.TabPages[0] : null)) as XtraTabPage; }
            set { this.SelectedTab = value; }
        }
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            XtraTabPage prev = this.selected;
            this.selected = this.SelectedTabPage;
            if (this.SelectedPageChanged != null) this.SelectedPageChanged(this, new TabPageChangedEventArgs(prev, this.selected));
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
