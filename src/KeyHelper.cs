using System.Windows.Forms;
using System.Windows.Input;
using Keys = System.Windows.Forms.Keys;

namespace JetBrains.Standalone.TextControl.TextControl
{
  internal static class KeyHelper
  {
    /// <summary>
    /// The virtual-key code forms the low bits and each set modifier is ORed in. For example, Key.A
    /// with Control|Shift gives Keys.A | Keys.Shift | Keys.Control.
    /// </summary>
    public static Keys ToWinFormKeys(this Key winFormKey, ModifierKeys keyStates)
    {
      Keys freakyKeyState = (Keys) KeyInterop.VirtualKeyFromKey(winFormKey);
      if ((keyStates & ModifierKeys.Alt) != 0) freakyKeyState |= Keys.Alt;
      if ((keyStates & ModifierKeys.Shift) != 0) freakyKeyState |= Keys.Shift;
      if ((keyStates & ModifierKeys.Control) != 0) freakyKeyState |= Keys.Control;

      return freakyKeyState;
    }
  }
}
