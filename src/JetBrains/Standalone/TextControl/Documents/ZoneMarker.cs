/*
 * Makes this zone depend on the document model zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.DocumentModel;

namespace JetBrains.Standalone.TextControl.Documents
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDocumentModelZone> 
  {
  }
}
