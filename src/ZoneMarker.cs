/*
 * Marks the zone of this namespace as requiring the text controls zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.TextControl;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<ITextControlsZone>
  {
  }
}
