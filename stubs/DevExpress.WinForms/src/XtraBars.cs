// Stand-in for DevExpress XtraBars (a commercial library no registry serves): the bar manager puts
// each top bar into its top dock control as a WinForms ToolStrip, one button per linked item. Only
// the members 002_PatternBuilder calls are here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom }

    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public class BarItemImageOptions
    {
        private readonly BarItem _owner;
        private Image _image;

        internal BarItemImageOptions(BarItem owner)
        {
            _owner = owner;
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; _owner.Update(); }
        }
    }

    public abstract class BarItem : Component
    {
        private string _caption;
        private BarItemVisibility _visibility;
        private bool _enabled = true;
        private BarItemPaintStyle _paintStyle;

        protected BarItem()
        {
            ImageOptions = new BarItemImageOptions(this);
        }

        public event ItemClickEventHandler ItemClick;

        public int Id { get; set; }

        public string Name { get; set; }

        public BarItemImageOptions ImageOptions { get; }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; Update(); }
        }

        public BarItemVisibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; Update(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Update(); }
        }

        public BarItemPaintStyle PaintStyle
        {
            get { return _paintStyle; }
            set { _paintStyle = value; Update(); }
        }

        /// <summary>The toolbar button showing this item, once the manager has built it.</summary>
        internal ToolStripButton Button { get; set; }

        internal void Update()
        {
            if (Button == null)
            {
                return;
            }

            Button.Text = Caption;
            Button.Image = ImageOptions.Image;
            // Only CaptionGlyph with an image shows the image here. A Standard item shows its
            // caption alone, whereas in a DevExpress toolbar a Standard item with an image shows
            // just the image.
            Button.DisplayStyle = PaintStyle == BarItemPaintStyle.CaptionGlyph && ImageOptions.Image != null
                ? ToolStripItemDisplayStyle.ImageAndText
                : ToolStripItemDisplayStyle.Text;
            Button.Visible = Visibility == BarItemVisibility.Always || Visibility == BarItemVisibility.OnlyInRuntime;
            Button.Enabled = Enabled;
        }

        internal void OnClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public class LinksInfo : List<LinkPersistInfo>
    {
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool DrawSizeGrip { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar
    {
        public string BarName { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public string Text { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarOptions OptionsBar { get; } = new BarOptions();
    }

    public class BarDockControl : Panel
    {
        public BarManager Manager { get; set; }
    }

    public class BarManager : Component, ISupportInitialize
    {
        public List<Bar> Bars { get; } = new List<Bar>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public Control Form { get; set; }
        public int MaxItemId { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Builds a ToolStrip for each bar in the dock control on the bar's side.
        /// </summary>
        public void EndInit()
        {
            foreach (Bar bar in Bars)
            {
                // A bar with BarDockStyle.None goes to the top dock control here. In DevExpress
                // such a bar floats.
                DockStyle side = bar.DockStyle == BarDockStyle.Left ? DockStyle.Left
                    : bar.DockStyle == BarDockStyle.Right ? DockStyle.Right
                    : bar.DockStyle == BarDockStyle.Bottom ? DockStyle.Bottom : DockStyle.Top;
                BarDockControl dock = DockControls.FirstOrDefault(d => d.Dock == side);
                if (dock == null)
                {
                    continue;
                }

                ToolStrip strip = new ToolStrip { Name = bar.BarName, Text = bar.Text, Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden };
                foreach (LinkPersistInfo link in bar.LinksPersistInfo)
                {
                    BarItem item = link.Item;
                    ToolStripButton button = new ToolStripButton { Name = item.Name };
                    button.Click += (s, e) => item.OnClick();
                    item.Button = button;
                    item.Update();
                    strip.Items.Add(button);
                }
                dock.Controls.Add(strip);
            }
        }
    }
}
