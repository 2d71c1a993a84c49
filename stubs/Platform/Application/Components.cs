// Stand-in for the host platform's component container: builds [ShellComponent] classes lazily by constructor injection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.DataFlow;

namespace JetBrains.Application.Components
{
  public interface IComponentContainer
  {
    T GetComponent<T>() where T : class;
  }

  // One instance per component class, created on first request by its constructor with the most parameters.
  public class ComponentContainer : IComponentContainer
  {
    private readonly Lifetime myLifetime;
    private readonly Type[] myTypes;
    private readonly Dictionary<Type, object> myInstances = new Dictionary<Type, object>();
    private readonly HashSet<Type> myCreating = new HashSet<Type>();

    // Scans the assemblies for classes marked [ShellComponent].
    public ComponentContainer(Lifetime lifetime, IEnumerable<Assembly> assemblies)
      : this(lifetime, assemblies.SelectMany(GetLoadableTypes).Where(t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(ShellComponentAttribute), false)))
    {
    }

    // Takes the given classes as the components.
    public ComponentContainer(Lifetime lifetime, IEnumerable<Type> componentTypes)
    {
      if (lifetime == null) throw new ArgumentNullException("lifetime");
      myLifetime = lifetime;
      myTypes = componentTypes.Distinct().ToArray();
    }

    public T GetComponent<T>() where T : class { return (T) Resolve(typeof(T), "GetComponent"); }

    internal object Resolve(Type type, string requester)
    {
      if (type == typeof(Lifetime)) return myLifetime;
      if (type.IsInstanceOfType(this)) return this;
      if (type.IsGenericType)
      {
        var definition = type.GetGenericTypeDefinition();
        if (definition == typeof(IEnumerable<>) || definition == typeof(IViewable<>))
          return Activator.CreateInstance(typeof(Components<>).MakeGenericType(type.GetGenericArguments()), this);
      }
      var candidates = TypesAssignableTo(type);
      if (candidates.Length == 0)
        throw new InvalidOperationException(string.Format("No component of type {0} is registered (needed by {1}).", type.FullName, requester));
      if (candidates.Length > 1)
        throw new InvalidOperationException(string.Format("Several components of type {0} ({1}) are registered (needed by {2}).",
          type.FullName, string.Join(", ", candidates.Select(t => t.Name)), requester));
      return GetOrCreate(candidates[0]);
    }

    private Type[] TypesAssignableTo(Type type) { return myTypes.Where(t => IsAssignable(type, t)).ToArray(); }

    private static bool IsAssignable(Type target, Type candidate)
    {
      try
      {
        return target.IsAssignableFrom(candidate);
      }
      catch (Exception)
      {
        // A class whose fields need assemblies missing here (e.g. UI frameworks) cannot be checked, and is skipped.
        return false;
      }
    }

    private object GetOrCreate(Type type)
    {
      lock (myInstances)
      {
        object instance;
        if (myInstances.TryGetValue(type, out instance)) return instance;
        if (!myCreating.Add(type))
          throw new InvalidOperationException("Circular component dependency through " + type.FullName);
        try
        {
          instance = Construct(type, p => Resolve(p.ParameterType, type.FullName));
          myInstances.Add(type, instance);
          return instance;
        }
        finally
        {
          myCreating.Remove(type);
        }
      }
    }

    internal static object Construct(Type type, Func<ParameterInfo, object> resolveParameter)
    {
      var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
        .OrderByDescending(c => c.IsPublic).ThenByDescending(c => c.GetParameters().Length).FirstOrDefault();
      if (constructor == null) throw new InvalidOperationException("No constructor on " + type.FullName);
      var args = constructor.GetParameters().Select(resolveParameter).ToArray();
      try
      {
        return constructor.Invoke(args);
      }
      catch (TargetInvocationException e)
      {
        throw new InvalidOperationException("Failed to create " + type.FullName + ": " + e.InnerException.Message, e.InnerException);
      }
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
      try
      {
        return assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        // Types whose base types cannot load here (e.g. UI types) are skipped.
        return e.Types.Where(t => t != null);
      }
    }

    // All components assignable to T, each created when enumerated or viewed.
    private class Components<T> : IEnumerable<T>, IViewable<T>
    {
      private readonly ComponentContainer myContainer;
      public Components(ComponentContainer container) { myContainer = container; }

      public IEnumerator<T> GetEnumerator()
      {
        return myContainer.TypesAssignableTo(typeof(T)).Select(t => (T) myContainer.GetOrCreate(t)).GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

      public void View(Lifetime lifetime, Action<T> onAdd, Action<T> onRemove)
      {
        var items = this.ToArray();
        foreach (var item in items) onAdd(item);
        lifetime.AddAction(() => { foreach (var item in items.Reverse()) onRemove(item); });
      }
    }
  }

  public static class FactoryComponentContainer
  {
    // Fills T's constructor from the given objects by type first (a Lifetime parameter gets the given lifetime), then from the container.
    public static T CreateInstance<T>(Lifetime lifetime, IComponentContainer container, object[] args)
    {
      var componentContainer = (ComponentContainer) container;
      return (T) ComponentContainer.Construct(typeof(T), p =>
      {
        if (p.ParameterType == typeof(Lifetime)) return lifetime;
        var given = args.FirstOrDefault(a => a != null && p.ParameterType.IsInstanceOfType(a));
        return given ?? componentContainer.Resolve(p.ParameterType, typeof(T).FullName);
      });
    }
  }
}
