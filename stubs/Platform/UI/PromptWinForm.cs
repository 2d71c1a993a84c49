// Stand-in for the host platform's prompt dialog: a small Windows Forms form with a label, a text box, OK and Cancel.
using System;
using System.Windows.Forms;
using JetBrains.Application;
using JetBrains.Application.Interop.NativeHook;
using JetBrains.UI.Application;
using JetBrains.UI.Validation;

namespace JetBrains.UI.Validation
{
  [ShellComponent]
  public class FormValidators { }
}

namespace JetBrains.UI.CommonDialogs
{
  // OK closes the form only when the validator returns null; otherwise its message is shown under the text box.
  public class PromptWinForm : IDisposable
  {
    private readonly IWin32Window myOwner;
    private readonly Form myForm;
    private readonly TextBox myTextBox;
    private readonly Label myError;
    private readonly Func<string, string> myValidate;

    public PromptWinForm(IWin32Window owner, string title, string label, string initialValue, Func<string, string> validate,
      IWindowsHookManager hookManager, FormValidators formValidators, IUIApplication application)
    {
      myOwner = owner;
      myValidate = validate;
      myForm = new Form
      {
        Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
        MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, ClientSize = new System.Drawing.Size(320, 120)
      };
      var caption = new Label { Text = label, Left = 10, Top = 10, Width = 300 };
      myTextBox = new TextBox { Text = initialValue ?? "", Left = 10, Top = 32, Width = 300 };
      myError = new Label { Left = 10, Top = 58, Width = 300, ForeColor = System.Drawing.Color.Red };
      var ok = new Button { Text = "OK", Left = 150, Top = 84, Width = 75 };
      var cancel = new Button { Text = "Cancel", Left = 235, Top = 84, Width = 75, DialogResult = DialogResult.Cancel };
      ok.Click += (sender, args) =>
      {
        var message = myValidate == null ? null : myValidate(myTextBox.Text);
        myError.Text = message ?? "";
        if (message == null) myForm.DialogResult = DialogResult.OK;
      };
      myForm.Controls.AddRange(new Control[] { caption, myTextBox, myError, ok, cancel });
      myForm.AcceptButton = ok;
      myForm.CancelButton = cancel;
    }

    public string Value { get { return myTextBox.Text; } }

    // True when closed with OK.
    public bool ShowDialog() { return myForm.ShowDialog(myOwner) == DialogResult.OK; }

    public void Dispose() { myForm.Dispose(); }
  }
}
