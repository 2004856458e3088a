// Stand-in for DevComponents.DotNetBar (a commercial control suite that is not to be had):
// the manager reads a plain XML menu definition and builds real Windows Forms bars from it.
//   <definition>
//     <bar name="mainMenu" dock="Top"> <button name="File" text="&amp;File"> <button .../> </button> </bar>
//     <bar name="StatusBar" dock="Bottom"> <label .../> <container .../> </bar>
//     <bar name="FileExplorer" dock="Left" text="..."> <dock name="FileExplorerContainer"/> </bar>
//   </definition>
// Item attributes: name, text, visible, enabled, group (a separator before the item).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Sage")]

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// Reads a plain XML menu definition, either when the parent form loads or when it is set after
    /// that, and turns each bar into a MenuStrip, a StatusStrip or a 240-pixel side panel. Every
    /// item also goes into a flat lookup by name, and item click, popup and container load events
    /// are raised from those controls. In DotNetBar a DockSite docks, floats and lays out the bars
    /// itself; here the dock sites are empty panels that only receive the built control.
    /// </summary>
    public class DockSite : Panel
    {
    }

    public class Bar
    {
        private bool _visible = true;

        internal Bar(string name, string text)
        {
            Name = name;
            Text = text;
            Items = new SubItemsCollection(null);
        }

        public string Name { get; private set; }
        public string Text { get; private set; }
        public SubItemsCollection Items { get; private set; }
        public eBarState BarState { get; set; }
        internal Control Control;

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; if (Control != null) Control.Visible = value; }
        }

        public void RecalcLayout()
        {
            if (Control != null)
            {
                Control.PerformLayout();
                Control.Invalidate(true);
            }
        }
    }

    public class DotNetBarManager : Component
    {
        private readonly NamedCollection<BaseItem> _items = new NamedCollection<BaseItem>(i => i.Name);
        private readonly NamedCollection<Bar> _bars = new NamedCollection<Bar>(b => b.Name);
        private Form _parentForm;

        public DotNetBarManager()
        {
        }

        public DotNetBarManager(IContainer container)
        {
            container.Add(this);
        }

        public event EventHandler ItemClick;
        public event EventHandler ContainerLoadControl;
        public event EventHandler<PopupOpenEventArgs> PopupOpen;
        public event EventHandler DefinitionLoaded;

        public DockSite TopDockSite { get; set; }
        public DockSite BottomDockSite { get; set; }
        public DockSite LeftDockSite { get; set; }
        public DockSite RightDockSite { get; set; }
        private string _definition;

        /// <summary>The menu definition; it is loaded as soon as the form is there.</summary>
        public string Definition
        {
            get { return _definition; }
            set
            {
                _definition = value;
                if (_parentForm != null && !IsDefinitionLoaded)
                {
                    ForceDefinitionLoad();
                }
            }
        }
        public bool IsDefinitionLoaded { get; private set; }
        public bool IsDisposed { get; private set; }
        public NamedCollection<BaseItem> Items { get { return _items; } }
        public NamedCollection<Bar> Bars { get { return _bars; } }

        public Form ParentForm
        {
            get { return _parentForm; }
            set
            {
                _parentForm = value;
                _parentForm.Load += (s, e) => { if (!IsDefinitionLoaded) ForceDefinitionLoad(); };
            }
        }

        public BaseItem GetItem(string name)
        {
            return _items[name];
        }

        public BaseItem GetItem(string name, bool subItems)
        {
            // The subItems argument is ignored here. The items of every bar are searched in depth
            // whenever the flat lookup misses, whereas DotNetBar searches sub-items only when that
            // argument is true.
            BaseItem item = _items[name];
            foreach (Bar bar in _bars)
            {
                item = item ?? Find(bar.Items, name);
            }
            return item;
        }

        private static BaseItem Find(SubItemsCollection items, string name)
        {
            foreach (BaseItem item in items)
            {
                BaseItem found = item.Name == name ? item : Find(item.SubItems, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void ForceDefinitionLoad()
        {
            IsDefinitionLoaded = true;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Definition);
            foreach (XmlElement node in doc.DocumentElement.SelectNodes("bar"))
            {
                Bar bar = new Bar(node.GetAttribute("name"), node.GetAttribute("text"));
                ReadItems(node, bar.Items);
                _bars.Add(bar);
                BuildBar(bar, node.GetAttribute("dock"));
            }
            if (DefinitionLoaded != null)
            {
                DefinitionLoaded(this, EventArgs.Empty);
            }
        }

        private void ReadItems(XmlElement parent, SubItemsCollection items)
        {
            foreach (XmlElement node in parent.ChildNodes.OfType<XmlElement>())
            {
                BaseItem item;
                switch (node.Name)
                {
                    case "button": item = new ButtonItem(); break;
                    case "label": item = new LabelItem(); break;
                    case "container": item = new ControlContainerItem(); break;
                    case "dock": item = new DockContainerItem(); break;
                    default: continue;
                }
                item.Name = node.GetAttribute("name");
                item.Text = node.GetAttribute("text");
                item.Visible = node.GetAttribute("visible") != "false";
                item.Enabled = node.GetAttribute("enabled") != "false";
                item.BeginGroup = node.GetAttribute("group") == "true";
                ReadItems(node, item.SubItems);
                item.Manager = this;
                items.Add(item);
                if (!_items.Contains(item.Name))
                {
                    _items.Add(item);
                }
                if ((item is ControlContainerItem || item is DockContainerItem) && ContainerLoadControl != null)
                {
                    ContainerLoadControl(item, EventArgs.Empty);
                }
            }
        }

        private void BuildBar(Bar bar, string dock)
        {
            if (dock == "Left" || dock == "Right")
            {
                Panel panel = new Panel { Dock = DockStyle.Fill };
                foreach (BaseItem item in bar.Items)
                {
                    DockContainerItem container = item as DockContainerItem;
                    if (container != null && container.Control != null)
                    {
                        container.Control.Dock = DockStyle.Fill;
                        panel.Controls.Add(container.Control);
                    }
                }
                panel.Controls.Add(new Label { Text = bar.Text, Dock = DockStyle.Top, Height = 20, TextAlign = System.Drawing.ContentAlignment.MiddleLeft });
                DockSite site = dock == "Left" ? LeftDockSite : RightDockSite;
                site.Width = 240;
                bar.Control = panel;
                site.Controls.Add(panel);
                return;
            }
            ToolStrip strip = dock == "Bottom" ? (ToolStrip)new StatusStrip() : new MenuStrip();
            strip.Dock = DockStyle.Fill;
            strip.SuspendLayout();
            bar.Items.Target = strip.Items;
            foreach (BaseItem item in bar.Items)
            {
                bar.Items.AddStrip(strip.Items, item, strip.Items.Count);
            }
            strip.ResumeLayout();
            bar.Control = strip;
            DockSite dockSite = dock == "Bottom" ? BottomDockSite : TopDockSite;
            dockSite.Height = strip.PreferredSize.Height;
            dockSite.Controls.Add(strip);
        }

        internal void RaiseItemClick(BaseItem item)
        {
            if (ItemClick != null)
            {
                ItemClick(item, EventArgs.Empty);
            }
        }

        internal void RaisePopupOpen(ButtonItem item)
        {
            if (PopupOpen != null)
            {
                PopupOpen(item, new PopupOpenEventArgs());
            }
        }

        /// <summary>Saves which bars are visible; the items' visibility is the program's own.</summary>
        public void SaveLayout(string fileName)
        {
            // Only each bar's visibility is written, and LoadLayout reads only that back.
            // DotNetBar's layout also keeps where bars are docked and their sizes.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("layout");
            doc.AppendChild(root);
            foreach (Bar bar in _bars)
            {
                AddLayout(root, "bar", bar.Name, bar.Visible);
            }
            doc.Save(fileName);
        }

        private static void AddLayout(XmlElement root, string kind, string name, bool visible)
        {
            XmlElement node = root.OwnerDocument.CreateElement(kind);
            node.SetAttribute("name", name);
            node.SetAttribute("visible", visible ? "true" : "false");
            root.AppendChild(node);
        }

        public void LoadLayout(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            foreach (XmlElement node in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                bool visible = node.GetAttribute("visible") == "true";
                string name = node.GetAttribute("name");
                if (node.Name == "bar" && _bars.Contains(name))
                {
                    _bars[name].Visible = visible;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            IsDisposed = true;
            base.Dispose(disposing);
        }
    }

    /// <summary>Items or bars, found by name.</summary>
    public class NamedCollection<T> : IEnumerable where T : class
    {
        private readonly List<T> _list = new List<T>();
        private readonly Func<T, string> _name;

        internal NamedCollection(Func<T, string> name)
        {
            _name = name;
        }

        public int Count { get { return _list.Count; } }

        public T this[string name]
        {
            get { return _list.Find(i => _name(i) == name); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(T item)
        {
            _list.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
