/*
 * Converts a WPF key and its modifier state into a single Windows Forms Keys value, as an
 * extension method on Key.
 */
using System.Windows.Forms;
using System.Windows.Input;
using Keys = System.Windows.Forms.Keys;

namespace JetBrains.Standalone.TextControl.TextControl
{
  internal static class KeyHelper
  {
    public static Keys ToWinFormKeys(this Key key, ModifierKeys keyStates)
    {
      // The virtual-key code fills the low bits, and each pressed modifier ORs in its flag. For
      // example, A with Control and Shift gives Keys.A | Keys.Shift | Keys.Control.
      Keys keys = (Keys) KeyInterop.VirtualKeyFromKey(key);
      if ((keyStates & ModifierKeys.Alt) != 0) keys |= Keys.Alt;
      if ((keyStates & ModifierKeys.Shift) != 0) keys |= Keys.Shift;
      if ((keyStates & ModifierKeys.Control) != 0) keys |= Keys.Control;

      return keys;
    }
  }
}
