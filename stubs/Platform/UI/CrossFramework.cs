// Stand-in for the host platform's helpers between the two UI frameworks: point conversion at 96 DPI and adding children.
using System;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Application.UI.CrossFramework
{
  // At 96 DPI one device-independent unit is one pixel.
  public static class SizeAndLength
  {
    public static System.Drawing.Point ToWinFormsPoint96(this Point point)
    {
      return new System.Drawing.Point((int) Math.Round(point.X), (int) Math.Round(point.Y));
    }

    public static Point ToAvalonPoint96(this System.Drawing.Point point) { return new Point(point.X, point.Y); }
  }
}

namespace JetBrains.UI.CrossFramework
{
  public static class UiElementEx
  {
    // Adds the child to a Panel, Decorator or ContentControl host.
    public static void AddChild(this object host, UIElement child, OnError onError)
    {
      try
      {
        var panel = host as Panel;
        var decorator = host as Decorator;
        var contentControl = host as ContentControl;
        if (panel != null) panel.Children.Add(child);
        else if (decorator != null) decorator.Child = child;
        else if (contentControl != null) contentControl.Content = child;
        else throw new InvalidOperationException("Cannot add a child to " + host);
      }
      catch (Exception e)
      {
        if (onError == OnError.Throw) throw;
        if (onError == OnError.LogException) Logger.LogException(e);
      }
    }
  }
}
