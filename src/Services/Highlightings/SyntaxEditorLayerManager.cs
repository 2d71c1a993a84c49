/*
 * Creates numbered Actipro tagging layers on demand, one family for classification tags and one
 * for custom adornment tags, and returns a document's tagger for a given layer. The first request
 * for a layer number builds a descriptor, which registers a dynamic tagger provider with the
 * syntax language under a fresh key object. That descriptor's orderings place the new layer
 * relative to the Token layer and to the nearest existing layers of the same family. Descriptors
 * are cached in sorted lists, each guarded by locking the list itself. StartBatch separately
 * records at most one batch lifetime at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  public class SyntaxEditorLayerManager
  {
    /// <summary>
    /// Holds one layer's number, name, orderings and provider key; constructing it registers a
    /// provider with the language as a side effect.
    /// </summary>
    class LayerDescriptor<TTag> where TTag : class, ITag
    {
      private readonly int myLayer;
      private readonly string myLayerName;
      private readonly IEnumerable<Ordering> myOrderings;
      private readonly object myProviderKey;

      public static LayerDescriptor<TTag> CreateLayer(
        ISyntaxLanguage language, int layer, string layerName,
        IEnumerable<Ordering> orderings, object providerKey,
        LayerCreator<TTag> creator)
      {
        return new LayerDescriptor<TTag>(
          language, layer, layerName, orderings, providerKey, creator);
      }

      private LayerDescriptor(
        ISyntaxLanguage language, int layer, string layerName,
        IEnumerable<Ordering> orderings, object providerKey,
        LayerCreator<TTag> creator)
      {
        myLayer = layer;
        myLayerName = layerName;
        myProviderKey = providerKey;
        // Copying to an array evaluates the lazy ordering sequence once, against the layers that
        // exist at creation; a null argument leaves the field null.
        if (orderings != null)
          myOrderings = orderings.ToArray();

        try
        {
          language.RegisterService(
            providerKey,
            new ActiproDynamicTaggerProvider<TTag>(
              providerKey,
              doc => creator(myLayerName, myOrderings, doc))
            );
        }
        catch (MissingMethodException mme)
        {
          // The rethrown exception lists the language type's assembly-qualified name, runtime
          // version and each public method with its declaring type, keeping the original as inner
          // exception.
          var sb = new System.Text.StringBuilder();
          var t = language.GetType();
          sb.AppendFormat("{0} {1}\n", t.AssemblyQualifiedName, t.Assembly.ImageRuntimeVersion);
          foreach (var method in t.GetMethods())
            sb.AppendFormat("\t{0} ({1})\n", method, method.DeclaringType.AssemblyQualifiedName);

          throw new MissingMethodException(sb.ToString(), mme);
        }
      }

      public int Layer
      {
        get { return myLayer; }
      }

      public string LayerName
      {
        get { return myLayerName; }
      }

      public IRangeableTagger<TTag> GetTaggedLayer(PropertyDictionary properties)
      {
        IRangeableTagger<TTag> result;
        // Looks up the tagger under the same key the provider passes when caching; if none has
        // been stored in these properties, this throws.
        if (!properties.TryGetValue(myProviderKey, out result))
        {
          throw new ApplicationException(
            string.Format("{0} Tag's layer not found in actipro property dictionary", typeof(TTag)));
        }

        return result;
      }
    }

    /// <summary>
    /// Signature the descriptor uses to build a document's tagger from the layer's name and
    /// orderings.
    /// </summary>
    private delegate ITagger<TTag> LayerCreator<TTag>(string layerName, IEnumerable<Ordering> orderings, ICodeDocument document) where TTag: ITag;

    private readonly IShellLocks myLocks;
    private readonly ISyntaxLanguage myLanguage;
    /// <summary>
    /// Keyed by layer number, so enumeration runs from lowest to highest.
    /// </summary>
    private readonly SortedList<int, LayerDescriptor<IClassificationTag>> myActiveClassificationLayers = new SortedList<int, LayerDescriptor<IClassificationTag>>();
    private readonly SortedList<int, LayerDescriptor<ICustomAdornmentTag>> myActiveAdornmentLayers = new SortedList<int, LayerDescriptor<ICustomAdornmentTag>>();
    /// <summary>
    /// Non-null while a batch is running; cleared when that batch's lifetime ends.
    /// </summary>
    private Lifetime myBatchLifetime;

    public SyntaxEditorLayerManager([NotNull] IShellLocks locks, ISyntaxLanguage syntaxLanguage)
    {
      if (locks == null) throw new ArgumentNullException("locks");

      myLocks = locks;
      myLanguage = syntaxLanguage;

    }

    public void StartBatch(Lifetime batchLifetime)
    {
      // Must be called under the shell's reentrancy guard.
      myLocks.ReentrancyGuard.AssertGuarded();

      // Exchange stores the new lifetime and returns the old one; a non-null old value means a
      // batch was still open.
      var previous = Interlocked.Exchange(ref myBatchLifetime, batchLifetime);
      if (previous != null)
        throw new ApplicationException("Another batch allready started");

      // Ending the lifetime clears the field so the next StartBatch can proceed.
      batchLifetime.AddAction(() => myBatchLifetime = null);
    }

    /// <summary>
    /// Creates the layer descriptor on first use, which registers the provider; the tagger itself
    /// must already be present in the given properties.
    /// </summary>
    public IRangeableTagger<IClassificationTag> GetClassificationTaggerCollection(PropertyDictionary properties, int layer)
    {
      return GetClassificationLayerDescriptor(layer).GetTaggedLayer(properties);
    }

    public IRangeableTagger<ICustomAdornmentTag> GetAdornmentTaggerCollection(PropertyDictionary properties, int layer)
    {
      return GetAdornmentLayerDescriptor(layer).GetTaggedLayer(properties);
    }

    private LayerDescriptor<ICustomAdornmentTag> GetAdornmentLayerDescriptor(int layer)
    {
      lock (myActiveAdornmentLayers)
      {
        LayerDescriptor<ICustomAdornmentTag> desc;
        // Under the lock, a missing layer is created and added, so two threads asking for the same
        // number get one descriptor and one registration.
        if (!myActiveAdornmentLayers.TryGetValue(layer, out desc))
        {
          var layerName = string.Format("DotPeekCustomAdornmentLayer-{0}", layer);
          var orderings = BuildOrderingsShort(myActiveAdornmentLayers, layer);

          desc = LayerDescriptor<ICustomAdornmentTag>.CreateLayer(
            myLanguage, layer, layerName, orderings, new object(),
            (name, ordering, doc) => new ActiproAdornmentTagger(name, ordering, doc));

          myActiveAdornmentLayers.Add(layer, desc);
        }

        return desc;
      }
    }

    private LayerDescriptor<IClassificationTag> GetClassificationLayerDescriptor(int layer)
    {
      lock (myActiveClassificationLayers)
      {
        LayerDescriptor<IClassificationTag> desc;
        if (!myActiveClassificationLayers.TryGetValue(layer, out desc))
        {
          var layerName = string.Format("DotPeekCustomClassificationLayer-{0}", layer);
          var orderings = BuildOrderingsShort(myActiveClassificationLayers, layer);

          desc = LayerDescriptor<IClassificationTag>.CreateLayer(
            myLanguage, layer, layerName, orderings, new object(),
            (name, ordering, doc) => new ActiproClassificationTagger(name, ordering, doc));

          myActiveClassificationLayers.Add(layer, desc);
        }

        return desc;
      }
    }

    private static IEnumerable<Ordering> BuildOrderingsFull<TTag>(SortedList<int, LayerDescriptor<TTag>> activeLayers, int layer)
      where TTag : class, ITag
    {
      // Orders the layer after every lower-numbered active layer and before every higher one; an
      // equal number yields nothing.
      foreach (var activeLayer in activeLayers)
      {
        if (activeLayer.Key < layer)
          yield return new Ordering(activeLayer.Value.LayerName, OrderPlacement.After);

        if (activeLayer.Key > layer)
          yield return new Ordering(activeLayer.Value.LayerName, OrderPlacement.Before);
      }
    }

    private static IEnumerable<Ordering> BuildOrderingsShort<TTag>(SortedList<int, LayerDescriptor<TTag>> activeLayers, int layer)
      where TTag : class, ITag
    {
      LayerDescriptor<TTag> nearestBelow = null;
      LayerDescriptor<TTag> nearestAbove = null;
      foreach (var activeLayer in activeLayers)
      {
        // Keeps the highest key below the layer and the lowest key above it; an equal key matches
        // neither. Example: with active layers 1000 and 3000, layer 2500 is placed after Token,
        // after layer 1000 and before layer 3000.
        if (nearestBelow == null || activeLayer.Key > nearestBelow.Layer)
        {
          if (activeLayer.Key < layer)
            nearestBelow = activeLayer.Value;
        }

        if (nearestAbove == null || activeLayer.Key < nearestAbove.Layer)
        {
          if (activeLayer.Key > layer)
            nearestAbove = activeLayer.Value;
        }
      }

      // Layers numbered below 2000 go before the Token layer, all others after it.
      if (layer < 2000)
        yield return new Ordering("Token", OrderPlacement.Before);
      else
        yield return new Ordering("Token", OrderPlacement.After);

      if (nearestBelow != null)
        yield return new Ordering(nearestBelow.LayerName, OrderPlacement.After);

      if (nearestAbove != null)
        yield return new Ordering(nearestAbove.LayerName, OrderPlacement.Before);
    }

  }
}
