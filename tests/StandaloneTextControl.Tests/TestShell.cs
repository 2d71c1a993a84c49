using System;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.DataFlow;
using JetBrains.Standalone.TextControl.TextControl;
using Xunit;

// The editor's style registry and the guard depth are static, and one test watches the console log.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StandaloneTextControl.Tests
{
  /// <summary>
  /// The components as the program builds them: the library's and the platform's shell components in one
  /// container, whose lifetime ends on Dispose.
  /// </summary>
  internal sealed class TestShell : IDisposable
  {
    private readonly LifetimeDefinition myLifetime = Lifetimes.Define(EternalLifetime.Instance, "TestShell");

    public TestShell()
    {
      Container = new ComponentContainer(myLifetime.Lifetime,
        new[] { typeof(StandaloneTextControlSettings).Assembly, typeof(ShellLocks).Assembly });
    }

    public ComponentContainer Container { get; private set; }
    public Lifetime Lifetime { get { return myLifetime.Lifetime; } }

    public T Get<T>() where T : class { return Container.GetComponent<T>(); }

    public void Dispose() { myLifetime.Terminate(); }
  }
}
