using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;

namespace JetBrains.Standalone.TextControl.Src.TextControl.Services.Syntax.SyntaxResources
{
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCode]
  public class SyntaxResources
  {
    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal SyntaxResources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager
    {
      get
      {
        if (ReferenceEquals(resourceMan, null))
        {
          var manager = new ResourceManager("JetBrains.Standalone.TextControl.Src.TextControl.Services.Syntax.SyntaxResources.SyntaxResources", typeof(SyntaxResources).Assembly);
          resourceMan = manager;
        }
        return resourceMan;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture
    {
      get { return resourceCulture; }
      set { resourceCulture = value; }
    }

    public static UnmanagedMemoryStream CSharp
    {
      get { return ResourceManager.GetStream("CSharp", resourceCulture); }
    }

    public static UnmanagedMemoryStream Html
    {
      get { return ResourceManager.GetStream("Html", resourceCulture); }
    }

    public static UnmanagedMemoryStream VB
    {
      get { return ResourceManager.GetStream("VB", resourceCulture); }
    }

    public static UnmanagedMemoryStream Xaml
    {
      get { return ResourceManager.GetStream("Xaml", resourceCulture); }
    }

    public static UnmanagedMemoryStream Xml
    {
      get { return ResourceManager.GetStream("Xml", resourceCulture); }
    }
  }
}
