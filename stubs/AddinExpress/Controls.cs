// Stand-in for Add-in Express's command bars, ribbon and context menu. Each component puts its buttons
// into the Outlook stand-in as that Outlook version shows them: ribbons where Outlook has them
// (inspector from 2007, 12; explorer from 2010, 14), command bars where it has none (in 2010 and later
// only while UseForRibbon is true), the context menu always. A click raises Click or OnClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Stubs.Office;

namespace AddinExpress.MSO
{
    public delegate void ADXClick_EventHandler(object sender);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public enum ADXMsoButtonStyle { adxMsoButtonIconAndCaption = 3 }
    public enum ADXMsoButtonState { adxMsoButtonUp = 0, adxMsoButtonDown = -1 }
    [Flags] public enum ADXRibbons { msrOutlookMailRead = 0x1, msrOutlookExplorer = 0x80000 }
    public enum ADXRibbonXControlSize { ADXRibbonXControlSizeRegular, ADXRibbonXControlSizeLarge }

    public interface IRibbonControl
    {
    }

    /// <summary>
    /// This class has no members here, so the control handed to OnClick carries no Id, Tag or
    /// Context, unlike Office's IRibbonControl, which provides them.
    /// </summary>
    class RibbonControl : IRibbonControl
    {
    }

    public class ADXCommandBarButton : Component
    {
        public ADXCommandBarButton(IContainer container) { container.Add(this); }
        public string Caption { get; set; }
        public string ControlTag { get; set; }
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool BeginGroup { get; set; }
        public ADXMsoButtonState State { get; set; }
        public event ADXClick_EventHandler Click;

        /// <summary>
        /// Only the caption, visibility, enabled state and down state reach the Outlook control.
        /// Image, ImageList, Style, BeginGroup and Temporary are kept but never shown, unlike
        /// Add-in Express, which draws them.
        /// </summary>
        internal OutlookControl Show(string place, Func<bool> barShown)
        {
            return new OutlookControl
            {
                Place = place,
                Caption = () => Caption,
                Visible = () => barShown() && Visible,
                Enabled = () => Enabled,
                Pressed = () => State == ADXMsoButtonState.adxMsoButtonDown,
                Click = () => Click?.Invoke(this)
            };
        }
    }

    public abstract class ADXCommandBarBase : Component, IADXHostComponent
    {
        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public List<ADXCommandBarButton> Controls { get; } = new List<ADXCommandBarButton>();
        public string Description { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool Visible { get; set; } = true;

        protected abstract string Place { get; }
        protected abstract bool Shown(OutlookApplication app);

        void IADXHostComponent.Connect(ADXAddinModule module, OutlookApplication app)
        {
            foreach (ADXCommandBarButton button in Controls)
                app.Controls.Add(button.Show(Place, () => Visible && Shown(app)));
        }
    }

    public class ADXOlExplorerCommandBar : ADXCommandBarBase
    {
        public ADXOlExplorerCommandBar(IContainer container) { container.Add(this); }
        public bool UseForRibbon { get; set; } = true;
        protected override string Place { get { return "explorer command bar"; } }
        protected override bool Shown(OutlookApplication app) { return app.MajorVersion < 14 || UseForRibbon; }
    }

    public class ADXOlInspectorCommandBar : ADXCommandBarBase
    {
        public ADXOlInspectorCommandBar(IContainer container) { container.Add(this); }
        protected override string Place { get { return "inspector command bar"; } }
        protected override bool Shown(OutlookApplication app) { return app.MajorVersion < 12 && app.Inspector != null; }
    }

    public class ADXContextMenu : ADXCommandBarBase
    {
        public ADXContextMenu(IContainer container) { container.Add(this); }
        public ADXOfficeHostApp SupportedApp { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        protected override string Place { get { return "context menu"; } }
        protected override bool Shown(OutlookApplication app) { return true; }
    }

    public class ADXRibbonButton : Component
    {
        public ADXRibbonButton(IContainer container) { container.Add(this); }
        public string Caption { get; set; }
        public string Id { get; set; }
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public event ADXRibbonOnAction_EventHandler OnClick;

        internal void Connect(OutlookApplication app)
        {
            bool explorer = (Ribbons & ADXRibbons.msrOutlookExplorer) != 0;
            if (!explorer && (Ribbons & ADXRibbons.msrOutlookMailRead) == 0)
                return;
            app.Controls.Add(new OutlookControl
            {
                Place = explorer ? "explorer ribbon" : "inspector ribbon",
                Caption = () => Caption,
                Visible = () => Visible && app.MajorVersion >= (explorer ? 14 : 12) && (explorer || app.Inspector != null),
                Enabled = () => Enabled,
                Pressed = () => false,
                Click = () => OnClick?.Invoke(this, new RibbonControl(), false)
            });
        }
    }

    public class ADXRibbonGroup : Component
    {
        public ADXRibbonGroup(IContainer container) { container.Add(this); }
        public string Caption { get; set; }
        public List<ADXRibbonButton> Controls { get; } = new List<ADXRibbonButton>();
        public string Id { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonTab : Component, IADXHostComponent
    {
        public ADXRibbonTab(IContainer container) { container.Add(this); }
        public string Caption { get; set; }
        public List<ADXRibbonGroup> Controls { get; } = new List<ADXRibbonGroup>();
        public string Id { get; set; }
        public string IdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }

        /// <summary>
        /// Every button of every group is handed to Connect, and each button's own Ribbons flags
        /// decide where it shows. The Ribbons, Caption and Id of this tab and its groups are not
        /// used, whereas Add-in Express builds the tab and groups on the ribbons they name.
        /// </summary>
        void IADXHostComponent.Connect(ADXAddinModule module, OutlookApplication app)
        {
            foreach (ADXRibbonGroup group in Controls)
                foreach (ADXRibbonButton button in group.Controls)
                    button.Connect(app);
        }
    }
}
