// Stand-in for the CAD host's ribbon and palette API (Bricscad.Windows, Bricscad.Ribbon): the
// ribbon is a tree of objects that the RIBBON line prints and CLICK presses.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Bricscad.Windows
{
    public enum RibbonButtonStyle { LargeWithText, LargeWithoutText, SmallWithText, SmallWithoutText }

    public enum RibbonSplitButtonBehavior { SplitFollow, SplitNoFollow, ToggleList }

    public class RibbonItem : INotifyPropertyChanged
    {
        private string id, text, toolTip;
        private bool isEnabled = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get => id; set => Set(ref id, value); }

        public string Text { get => text; set => Set(ref text, value); }

        public string ToolTip { get => toolTip; set => Set(ref toolTip, value); }

        public bool IsEnabled { get => isEnabled; set => Set(ref isEnabled, value); }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class RibbonButton : RibbonItem
    {
        private object commandParameter;
        private string imagePath;

        public object CommandParameter { get => commandParameter; set => Set(ref commandParameter, value); }

        public string ImagePath { get => imagePath; set => Set(ref imagePath, value); }

        public RibbonButtonStyle ButtonStyle { get; set; }
    }

    public class RibbonToggleButton : RibbonButton
    {
        private bool checkState;

        public bool CheckState { get => checkState; set => Set(ref checkState, value); }
    }

    public class RibbonSplitButton : RibbonButton
    {
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();

        public RibbonSplitButtonBehavior Behavior { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }

        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonTab
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();

        public RibbonPanel FindPanel(string id) => Panels.FirstOrDefault(p => p.Source?.Id == id);
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();

        public RibbonTab ActiveTab { get; set; }

        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    [Flags]
    public enum DockSides { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8 }

    public enum PaletteSetTitleBarLocation { Left, Right }

    [Flags]
    public enum PaletteSetStyles { ShowPropertiesMenu = 2, ShowAutoHideButton = 4, ShowCloseButton = 8, NameEditable = 16, Snappable = 32 }

    /// <summary>
    /// A palette holds WPF content, which this host cannot show.
    /// </summary>
    public class PaletteSet
    {
        /// <summary>
        /// The Guid is dropped here, whereas the host's PaletteSet keeps it to tell palette sets
        /// apart and to save and restore their state.
        /// </summary>
        public PaletteSet(string name, Guid id) { Name = name; }

        public string Name { get; set; }

        public string Text { get; set; }

        public bool Visible { get; set; }

        public DockSides Dock { get; set; }

        public PaletteSetTitleBarLocation TitleBarLocation { get; set; }

        public PaletteSetStyles Style { get; set; }

        /// <summary>
        /// The body is empty, so the content is lost; the host's PaletteSet adds the WPF element as
        /// a named page of the palette set.
        /// </summary>
        public void AddVisual(string name, System.Windows.UIElement control) { }
    }
}

namespace Bricscad.Ribbon
{
    public static class RibbonServices
    {
        public static object RibbonPaletteSet { get; private set; }

        public static void CreateRibbonPaletteSet() { RibbonPaletteSet = new object(); }
    }
}
