/*
 * Marks the zone of this namespace as requiring the standalone UI zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;

namespace JetBrains.Standalone.TextControl
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IStandaloneUIZone>
  {
  }
}
