// Stand-in for the editor's adornments: layer definitions, plain layers that keep their adornments (nothing is
// drawn), and manager bases; a manager asks its view's document for taggers of its tag type.
using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments
{
  public class AdornmentLayerDefinition
  {
    private readonly string myKey;

    // The orderings place the layer among the others, which the stand-in does not draw.
    public AdornmentLayerDefinition(string key, params Ordering[] orderings)
    {
      myKey = key;
    }

    public string Key { get { return myKey; } }
  }

  public static class AdornmentLayerDefinitions
  {
    public static readonly AdornmentLayerDefinition
      TextBackground = new AdornmentLayerDefinition("TextBackground"), Squiggle = new AdornmentLayerDefinition("Squiggle"),
      TextForeground = new AdornmentLayerDefinition("TextForeground"), Caret = new AdornmentLayerDefinition("Caret"),
      CollapsedRegion = new AdornmentLayerDefinition("CollapsedRegion");
  }

  public interface IAdornment
  {
    void Translate(double x, double y);
  }

  public interface IAdornmentLayer
  {
    IAdornment AddAdornment(UIElement element, Point location, object tag, Action<IAdornment> removedCallback = null);
    void RemoveAdornment(IAdornment adornment);
    void RemoveAllAdornments();
  }

  public interface IAdornmentManager
  {
  }

  public interface IAdornmentManagerProvider
  {
    IAdornmentManager GetAdornmentManager(ITextView view);
  }

  internal sealed class AdornmentLayer : IAdornmentLayer
  {
    private readonly List<Adornment> myAdornments = new List<Adornment>();

    public IAdornment AddAdornment(UIElement element, Point location, object tag, Action<IAdornment> removedCallback = null)
    {
      var adornment = new Adornment(element, location, tag, removedCallback);
      myAdornments.Add(adornment);
      return adornment;
    }

    public void RemoveAdornment(IAdornment adornment)
    {
      var item = adornment as Adornment;
      if (item != null && myAdornments.Remove(item) && item.RemovedCallback != null)
        item.RemovedCallback(item);
    }

    public void RemoveAllAdornments()
    {
      foreach (var adornment in myAdornments.ToArray())
        RemoveAdornment(adornment);
    }

    private sealed class Adornment : IAdornment
    {
      public readonly UIElement Element;
      public readonly object Tag;
      public readonly Action<IAdornment> RemovedCallback;
      public Point Location;

      public Adornment(UIElement element, Point location, object tag, Action<IAdornment> removedCallback)
      {
        Element = element;
        Location = location;
        Tag = tag;
        RemovedCallback = removedCallback;
      }

      public void Translate(double x, double y) { Location = new Point(Location.X + x, Location.Y + y); }
    }
  }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation
{
  // The layer is not placed among other layers (nothing is drawn), so its definition and persistence go unused.
  public abstract class AdornmentManagerBase<TView> : IAdornmentManager where TView : class, ITextView
  {
    private readonly TView myView;
    private readonly IAdornmentLayer myAdornmentLayer = new AdornmentLayer();

    protected AdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition, bool isPersistent = false)
    {
      if (view == null) throw new ArgumentNullException("view");
      myView = view;
    }

    protected TView View { get { return myView; } }
    protected IAdornmentLayer AdornmentLayer { get { return myAdornmentLayer; } }

    // Views here never close, so nothing calls this.
    protected virtual void OnClosed()
    {
    }
  }

  public abstract class DecorationAdornmentManagerBase<TView, TTag> : AdornmentManagerBase<TView>
    where TView : class, ITextView where TTag : ITag
  {
    protected DecorationAdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition) : base(view, layerDefinition)
    {
      EditorDocument.RequestTaggers<TTag>(view);
    }

    // Called by a layout pass for each tag range on a laid-out line; the stand-in lays nothing out.
    protected abstract void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<TTag> tagRange, TextBounds bounds);
  }

  public abstract class IntraTextAdornmentManagerBase<TView, TTag> : AdornmentManagerBase<TView>
    where TView : class, ITextView where TTag : IIntraTextSpacerTag
  {
    protected IntraTextAdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition) : base(view, layerDefinition)
    {
      EditorDocument.RequestTaggers<IIntraTextSpacerTag>(view);
    }

    // Called by a layout pass for each spacer of type TTag on a laid-out line; the stand-in lays nothing out.
    protected abstract void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<TTag> tagRange, TextBounds bounds);
  }

  // Gives each view one manager of the given type, built through its (view) constructor.
  public class AdornmentManagerProvider<T> : IAdornmentManagerProvider where T : IAdornmentManager
  {
    private readonly Type myManagerType;

    public AdornmentManagerProvider(Type managerType)
    {
      if (managerType == null) throw new ArgumentNullException("managerType");
      myManagerType = managerType;
    }

    public IAdornmentManager GetAdornmentManager(ITextView view)
    {
      return view.Properties.GetOrCreateSingleton<IAdornmentManager>(this, () => (IAdornmentManager)Activator.CreateInstance(myManagerType, view));
    }
  }
}
