// Stand-in for DevComponents.DotNetBar (a commercial control suite that is not to be had):
// the items of a bar, each shown through a plain Windows Forms ToolStripItem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// Each bar item is shown through a ToolStripItem that is made the first time Strip is used: a
    /// ToolStripMenuItem for ButtonItem, a ToolStripControlHost for ControlContainerItem, and a
    /// ToolStripLabel for the rest. A DockContainerItem's strip is never built by the manager; its
    /// Control is placed straight into a side panel. Text, Visible and Enabled are stored and then
    /// pushed to the strip. A SubItemsCollection inserts new items into its owner's strips at once,
    /// with a separator placed before items that begin a group.
    /// </summary>
    public enum eBarState { Docked, AutoHide }

    public class PopupOpenEventArgs : EventArgs
    {
    }

    public class BaseItem : System.ComponentModel.Component
    {
        private string _text = string.Empty;
        private bool _visible = true;
        private bool _enabled = true;
        private ToolStripItem _strip;

        public BaseItem()
        {
            SubItems = new SubItemsCollection(this);
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public bool BeginGroup { get; set; }
        public SubItemsCollection SubItems { get; private set; }
        internal DotNetBarManager Manager { get; set; }
        /// <summary>The separator that a BeginGroup item's strip stands behind; hidden with the item.</summary>
        internal ToolStripSeparator Separator { get; set; }

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; if (_strip != null) _strip.Text = _text; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; if (_strip != null) _strip.Available = value; if (Separator != null) Separator.Available = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; if (_strip != null) _strip.Enabled = value; }
        }

        public virtual object Clone()
        {
            BaseItem copy = (BaseItem)Activator.CreateInstance(GetType());
            copy.Name = Name;
            copy.Text = Text;
            copy.Visible = Visible;
            copy.Enabled = Enabled;
            copy.BeginGroup = BeginGroup;
            copy.Tag = Tag;
            foreach (BaseItem item in SubItems)
            {
                copy.SubItems.Add((BaseItem)item.Clone());
            }
            return copy;
        }

        /// <summary>The control that shows this item, made on first use.</summary>
        internal ToolStripItem Strip
        {
            get
            {
                if (_strip == null)
                {
                    _strip = CreateStrip();
                    _strip.Name = Name;
                    _strip.Text = _text;
                    _strip.Available = _visible;
                    _strip.Enabled = _enabled;
                    _strip.Tag = this;
                    _strip.Click += (s, e) => OnStripClick();
                }
                return _strip;
            }
        }

        protected virtual ToolStripItem CreateStrip()
        {
            return new ToolStripLabel();
        }

        protected virtual void OnStripClick()
        {
            if (Manager != null)
            {
                Manager.RaiseItemClick(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _strip != null)
            {
                _strip.Dispose();
                _strip = null;
            }
            base.Dispose(disposing);
        }
    }

    public class ButtonItem : BaseItem
    {
        private Image _image;

        public event EventHandler Click;

        public Icon Icon { get; set; }

        public Image Image
        {
            get { return _image ?? (Icon == null ? null : Icon.ToBitmap()); }
            set { _image = value; ((ToolStripMenuItem)Strip).Image = value; }
        }

        protected override ToolStripItem CreateStrip()
        {
            ToolStripMenuItem menu = new ToolStripMenuItem();
            menu.Image = Image;
            menu.DropDownOpening += (s, e) => { if (Manager != null) Manager.RaisePopupOpen(this); };
            foreach (BaseItem item in SubItems)
            {
                SubItems.AddStrip(menu.DropDownItems, item, menu.DropDownItems.Count);
            }
            return menu;
        }

        protected override void OnStripClick()
        {
            if (SubItems.Count > 0)
            {
                return;
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
            base.OnStripClick();
        }

        internal ToolStripItemCollection DropDownItems
        {
            get { return ((ToolStripMenuItem)Strip).DropDownItems; }
        }
    }

    public class LabelItem : BaseItem
    {
        public Image Image
        {
            get { return Strip.Image; }
            set { Strip.Image = value; }
        }
    }

    public class ControlContainerItem : BaseItem
    {
        public Control Control { get; set; }

        protected override ToolStripItem CreateStrip()
        {
            return new ToolStripControlHost(Control ?? new Control());
        }
    }

    public class DockContainerItem : BaseItem
    {
        public Control Control { get; set; }
    }

    /// <summary>
    /// The sub-items of an item or the items of a bar. Changes show at once in the owner's menu.
    /// </summary>
    public class SubItemsCollection : IEnumerable
    {
        private readonly List<BaseItem> _items = new List<BaseItem>();
        private readonly BaseItem _owner;
        internal ToolStripItemCollection Target;

        internal SubItemsCollection(BaseItem owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public BaseItem this[int index]
        {
            get { return _items[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public int IndexOf(BaseItem item)
        {
            return _items.IndexOf(item);
        }

        public void Add(BaseItem item)
        {
            Insert(_items.Count, item);
        }

        public void Insert(int index, BaseItem item)
        {
            if (index < 0 || index > _items.Count)
            {
                index = _items.Count;
            }
            _items.Insert(index, item);
            if (_owner != null && _owner.Manager != null)
            {
                item.Manager = _owner.Manager;
            }
            ToolStripItemCollection target = Target ?? ((_owner as ButtonItem) != null && _owner.Manager != null ? ((ButtonItem)_owner).DropDownItems : null);
            if (target != null)
            {
                AddStrip(target, item, StripIndex(target, index));
            }
        }

        public void Remove(BaseItem item)
        {
            if (_items.Remove(item) && item.Strip.Owner != null)
            {
                ToolStripItemCollection owner = item.Strip.Owner.Items;
                if (item.Separator != null)
                {
                    owner.Remove(item.Separator);
                    item.Separator = null;
                }
                owner.Remove(item.Strip);
            }
        }

        private int StripIndex(ToolStripItemCollection target, int index)
        {
            if (index < _items.Count - 1)
            {
                int at = target.IndexOf(_items[index + 1].Strip);
                if (at > 0 && target[at - 1] is ToolStripSeparator && _items[index + 1].BeginGroup)
                {
                    at--;
                }
                return at < 0 ? target.Count : at;
            }
            return target.Count;
        }

        internal void AddStrip(ToolStripItemCollection target, BaseItem item, int index)
        {
            if (item.BeginGroup && index > 0)
            {
                target.Insert(index++, item.Separator = new ToolStripSeparator { Available = item.Visible });
            }
            target.Insert(index, item.Strip);
        }
    }
}
