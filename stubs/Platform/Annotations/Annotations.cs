// Stand-in for the host platform's code annotations: markers with no behaviour.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All)] public sealed class NotNullAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.All)] public sealed class CanBeNullAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.All)] public sealed class UsedImplicitlyAttribute : Attribute { }
}
