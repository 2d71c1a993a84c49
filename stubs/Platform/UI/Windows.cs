// Stand-in for the host platform's window services: frames, tooltips, anchors, popups, menus, tool windows and hooks. Plain,
// keeping the values they are given, except the bulb menu, which shows a real context menu.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JetBrains.Application;
using JetBrains.Application.Interop.NativeHook;
using JetBrains.DataFlow;
using JetBrains.UI.PopupWindowManager;
using JetBrains.UI.Theming;

namespace JetBrains.UI.WindowManagement
{
  // A frame that hosts a text control.
  public class WindowFrame
  {
    public WindowFrame(Lifetime lifetime)
    {
      UiElement = new Property<object>(lifetime, "WindowFrame.UiElement", null);
      IsVisibleOnScreen = new Property<bool>(lifetime, "WindowFrame.IsVisibleOnScreen", false);
      SwitchToFrameRequested = new SimpleSignal(lifetime, "WindowFrame.SwitchToFrameRequested");
    }

    // The WPF element that in-place text controls are added to: a Panel, Decorator or ContentControl.
    public IProperty<object> UiElement { get; private set; }
    public IProperty<bool> IsVisibleOnScreen { get; private set; }
    // Fired when someone wants this frame shown; the host reacts.
    public ISimpleSignal SwitchToFrameRequested { get; private set; }
  }
}

namespace JetBrains.UI
{
  public interface IAnchoringRect { }

  public class StaticAnchoringRect : IAnchoringRect
  {
    public StaticAnchoringRect(Lifetime lifetime, Rect rect) { Rect = rect; }
    public Rect Rect { get; private set; }
  }

  public class NestedAnchoringRect : IAnchoringRect
  {
    public NestedAnchoringRect(Lifetime lifetime, IAnchoringRect inner, IAnchoringRect outer) { }
  }

  public class AvalonAnchoringRect : IAnchoringRect
  {
    public AvalonAnchoringRect(Lifetime lifetime, FrameworkElement element, IWindowsHookManager hookManager) { Element = element; }
    public FrameworkElement Element { get; private set; }
  }

  public enum Anchoring2D { AnchorAside }

  public class DockingLayouter
  {
    public DockingLayouter(Lifetime lifetime, IAnchoringRect anchor, Anchoring2D anchoring) { Anchor = anchor; Anchoring = anchoring; }
    public IAnchoringRect Anchor { get; private set; }
    public Anchoring2D Anchoring { get; private set; }
  }

  public static class Rects
  {
    // a's vertical extent, widened horizontally to cover b too.
    public static Rect UniteHorizontally(Rect a, Rect b)
    {
      var left = Math.Min(a.Left, b.Left);
      return new Rect(left, a.Top, Math.Max(a.Right, b.Right) - left, a.Height);
    }
  }
}

namespace JetBrains.UI.Avalon
{
  public static class AvalonEx
  {
    public static void Dock(UIElement element, System.Windows.Controls.Dock dock) { System.Windows.Controls.DockPanel.SetDock(element, dock); }
  }
}

namespace JetBrains.UI.RichText
{
  public class RichText
  {
    public RichText(string text) { Text = text; }
    public string Text { get; private set; }
  }
}

namespace JetBrains.CommonControls
{
  public interface IWindowlessControl { }
}

namespace JetBrains.UI.PopupWindowManager
{
  public class PopupWindowContext
  {
    public PopupWindowContext(Lifetime lifetime) { Lifetime = lifetime; }
    public Lifetime Lifetime { get; private set; }
  }

  [ShellComponent]
  public class MainWindowPopupWindowContext
  {
    public PopupWindowContext Create(Lifetime lifetime) { return new PopupWindowContext(lifetime); }
  }
}

namespace JetBrains.UI.Tooltips
{
  public class TooltipInfo
  {
    // The content is a string, rich text or a windowless control.
    public TooltipInfo(object content, Rect toolArea) { Content = content; ToolArea = toolArea; }
    public object Content { get; private set; }
    public Rect ToolArea { get; private set; }
    public DockingLayouter Layouter { get; set; }
    public JetBrains.UI.PopupWindowManager.PopupWindowContext PopupWindowContext { get; set; }
  }
}

namespace JetBrains.UI.Avalon.Tooltips
{
  public delegate void GetJetTooltipEventHandler(object sender, GetJetTooltipEventArgs args);

  // Asks an element under the mouse for its tooltip.
  public class GetJetTooltipEventArgs : RoutedEventArgs
  {
    public Lifetime Lifetime { get; private set; }
    public Point ScreenPoint { get; private set; }
    public UIElement TooltipOwner { get; private set; }
    public JetBrains.UI.Tooltips.TooltipInfo Tooltip { get; private set; }

    public Point GetPointInVisual(System.Windows.Media.Visual visual) { return visual.PointFromScreen(ScreenPoint); }

    public void SetTooltip(UIElement owner, JetBrains.UI.Tooltips.TooltipInfo tooltip)
    {
      TooltipOwner = owner;
      Tooltip = tooltip;
    }
  }

  public static class AvalonTooltipManagerComponent
  {
    public static readonly RoutedEvent GetJetTooltipEvent = EventManager.RegisterRoutedEvent(
      "GetJetTooltip", RoutingStrategy.Bubble, typeof(GetJetTooltipEventHandler), typeof(AvalonTooltipManagerComponent));
  }
}

namespace JetBrains.UI.BulbMenu
{
  public class BulbMenuItem
  {
    public BulbMenuItem(string text, Action execute) { Text = text; Execute = execute; }
    public string Text { get; private set; }
    public Action Execute { get; private set; }
  }

  // Shows the items as a context menu at the mouse pointer until one is chosen or the lifetime ends.
  [ShellComponent]
  public class BulbMenuComponent
  {
    public void ShowBulbMenu(Lifetime lifetime, IEnumerable<BulbMenuItem> items, PopupWindowContext context)
    {
      var menu = new ContextMenu { Placement = PlacementMode.MousePoint };
      foreach (var item in items)
      {
        var menuItem = new MenuItem { Header = item.Text };
        var execute = item.Execute;
        menuItem.Click += (sender, args) => execute();
        menu.Items.Add(menuItem);
      }
      if (menu.Items.Count == 0) return;
      menu.IsOpen = true;
      lifetime.AddAction(() => menu.IsOpen = false);
    }
  }
}

namespace JetBrains.UI.ToolWindowManagement
{
  public enum ToolWindowType { InModalScope }
  public enum ToolWindowInitialDocking { AtLeftBottomOfMainWindow }

  // Marks a tool window descriptor, which is a component too.
  [AttributeUsage(AttributeTargets.Class)]
  public class ToolWindowDescriptorAttribute : ShellComponentAttribute
  {
    public string ProductNeutralId { get; set; }
    public string Text { get; set; }
    public ToolWindowType Type { get; set; }
    public ToolWindowInitialDocking InitialDocking { get; set; }
    public Type Icon { get; set; }
  }

  // Describes a tool window through its attribute.
  public abstract class ToolWindowDescriptor
  {
    protected ToolWindowDescriptor(IApplicationHost host) { }
  }

  // The windows of one descriptor.
  public class ToolWindowClass
  {
    public ToolWindowInstance RegisterInstance(Lifetime lifetime, object content) { return new ToolWindowInstance(); }
  }

  // A tool window; tool windows are not displayed here.
  public class ToolWindowInstance
  {
    public void Show() { }
  }

  [ShellComponent]
  public class ToolWindowManager
  {
    private readonly Dictionary<ToolWindowDescriptor, ToolWindowClass> myClasses = new Dictionary<ToolWindowDescriptor, ToolWindowClass>();

    public ToolWindowClass this[ToolWindowDescriptor descriptor]
    {
      get
      {
        ToolWindowClass result;
        if (!myClasses.TryGetValue(descriptor, out result)) myClasses.Add(descriptor, result = new ToolWindowClass());
        return result;
      }
    }

    // Indexed by descriptor: manager.Classes[descriptor].
    public ToolWindowManager Classes { get { return this; } }
  }
}

namespace JetBrains.UI.ActionSystem.ActionBar
{
  public interface IActionBarManager
  {
    void AttachPopupMenuToAvalonElement(Lifetime lifetime, FrameworkElement element, string actionGroupId, IShellLocks locks);
  }

  // No menus are built here; the request is only accepted.
  [ShellComponent]
  public class ActionBarManager : IActionBarManager
  {
    public void AttachPopupMenuToAvalonElement(Lifetime lifetime, FrameworkElement element, string actionGroupId, IShellLocks locks) { }
  }
}

namespace JetBrains.UI.Application
{
  public interface IUIApplication
  {
    ITheming Theming { get; }
  }

  [ShellComponent]
  public class UIApplication : IUIApplication
  {
    public UIApplication(ITheming theming) { Theming = theming; }
    public ITheming Theming { get; private set; }
  }
}
