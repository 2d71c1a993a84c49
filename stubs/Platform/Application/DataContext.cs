// Stand-in for the host platform's data context: named data values plus access to the components.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Components;

namespace JetBrains.Application.DataContext
{
  public abstract class DataConstant
  {
    protected DataConstant(string name) { Name = name; }
    public string Name { get; private set; }
  }

  public class DataConstant<T> : DataConstant where T : class
  {
    public DataConstant(string name) : base(name) { }
  }

  public interface IDataContext
  {
    T GetData<T>(DataConstant<T> constant) where T : class;
    T GetComponent<T>() where T : class;
    bool CheckAllNotNull(params DataConstant[] constants);
  }

  // A context over a component container with the values given through Set.
  public class ComponentDataContext : IDataContext
  {
    private readonly IComponentContainer myContainer;
    private readonly Dictionary<DataConstant, object> myData = new Dictionary<DataConstant, object>();

    public ComponentDataContext(IComponentContainer container) { myContainer = container; }

    public ComponentDataContext Set<T>(DataConstant<T> constant, T value) where T : class
    {
      myData[constant] = value;
      return this;
    }

    public T GetData<T>(DataConstant<T> constant) where T : class
    {
      object value;
      return myData.TryGetValue(constant, out value) ? (T) value : null;
    }

    public T GetComponent<T>() where T : class { return myContainer.GetComponent<T>(); }

    public bool CheckAllNotNull(params DataConstant[] constants)
    {
      object value;
      return constants.All(c => myData.TryGetValue(c, out value) && value != null);
    }
  }
}
