// Stand-in for the host platform's settings store: entries keyed by (key class, member), defaults from [SettingsEntry], live values.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.DataFlow;

namespace JetBrains.Application.Settings
{
  [AttributeUsage(AttributeTargets.Class)]
  public class SettingsKeyAttribute : Attribute
  {
    public SettingsKeyAttribute(Type parent, string description) { Parent = parent; Description = description; }
    public Type Parent { get; private set; }
    public string Description { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class SettingsEntryAttribute : Attribute
  {
    public SettingsEntryAttribute(object defaultValue, string description) { DefaultValue = defaultValue; Description = description; }
    public object DefaultValue { get; private set; }
    public string Description { get; private set; }
  }

  [SettingsKey(null, "Environment settings")]
  public class EnvironmentSettings { }

  // Only the application-wide context exists here.
  public class ContextRange
  {
    private ContextRange() { }
    public static readonly ContextRange ApplicationWide = new ContextRange();
  }

  public interface ISettingsStore
  {
    IContextBoundSettingsStore BindToContextTransient(ContextRange range);
    IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange range);
  }

  public interface IContextBoundSettingsStore
  {
    TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry);
    void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value);
  }

  public interface IContextBoundSettingsStoreLive : IContextBoundSettingsStore
  {
    // A property that follows later SetValue calls on the store.
    IProperty<TValue> GetValueProperty<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry);
  }
}

namespace JetBrains.Application.Settings.Store.Implementation
{
  [ShellComponent]
  public class SettingsStore : ISettingsStore
  {
    private readonly Dictionary<string, object> myValues = new Dictionary<string, object>();
    private readonly Signal<string> myChanged = new Signal<string>(null, "SettingsStore.Changed");

    /// <summary>
    /// Both bindings ignore the range, and the live one also ignores its lifetime, so every bound
    /// store shares this store's single set of values. In the platform, the range selects the
    /// settings context that is read and written.
    /// </summary>
    public IContextBoundSettingsStore BindToContextTransient(ContextRange range) { return new BoundStore(this); }
    public IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange range) { return new BoundStore(this); }

    private static MemberInfo GetEntry(LambdaExpression entry, out string key)
    {
      var body = entry.Body is UnaryExpression ? ((UnaryExpression) entry.Body).Operand : entry.Body;
      var member = body is MemberExpression ? ((MemberExpression) body).Member : null;
      var keyType = entry.Parameters[0].Type;
      if (member == null || !keyType.IsDefined(typeof(SettingsKeyAttribute), false) || !member.IsDefined(typeof(SettingsEntryAttribute), false))
        throw new ArgumentException("Not a settings entry of a settings key class: " + entry);
      key = keyType.FullName + "." + member.Name;
      return member;
    }

    private TValue GetValue<TValue>(LambdaExpression entry)
    {
      string key;
      var member = GetEntry(entry, out key);
      object value;
      if (!myValues.TryGetValue(key, out value))
        value = ((SettingsEntryAttribute) member.GetCustomAttributes(typeof(SettingsEntryAttribute), false)[0]).DefaultValue;
      return (TValue) value;
    }

    private void SetValue<TValue>(LambdaExpression entry, TValue value)
    {
      string key;
      GetEntry(entry, out key);
      myValues[key] = value;
      myChanged.Fire(key);
    }

    private class BoundStore : IContextBoundSettingsStoreLive
    {
      private readonly SettingsStore myStore;
      public BoundStore(SettingsStore store) { myStore = store; }

      public TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry) { return myStore.GetValue<TValue>(entry); }
      public void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value) { myStore.SetValue(entry, value); }

      public IProperty<TValue> GetValueProperty<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry)
      {
        string key;
        GetEntry(entry, out key);
        var property = new Property<TValue>(lifetime, key, GetValue(entry));
        myStore.myChanged.Advise(lifetime, changed => { if (changed == key) property.Value = GetValue(entry); });
        return property;
      }
    }
  }
}
