using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Simple modal dialog that asks the user for a text value
/// </summary>
public class InputBox
{
    public static DialogResult Show(string title, string promptText, ref string value)
    {
        // Without a validator, any text is accepted on OK.
        return InputBox.Show(title, promptText, ref value, null);
    }

    public static DialogResult Show(string title, string promptText, ref string value, InputBoxValidation validation)
    {
        Form form = new Form();
        Label label = new Label();
        TextBox textBox = new TextBox();
        Button buttonOk = new Button();
        Button buttonCancel = new Button();

        form.Text = title;
        label.Text = promptText;
        textBox.Text = value;
        buttonOk.Text = "OK";
        buttonCancel.Text = "Cancel";
        buttonOk.DialogResult = DialogResult.OK;
        buttonCancel.DialogResult = DialogResult.Cancel;

        label.SetBounds(9, 20, 372, 13);
        textBox.SetBounds(12, 36, 372, 20);
        buttonOk.SetBounds(228, 72, 75, 23);
        buttonCancel.SetBounds(309, 72, 75, 23);

        label.AutoSize = true;
        textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
        buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

        // The client size is set before the controls are added, so the anchored controls keep
        // their positions relative to this size.
        form.ClientSize = new Size(396, 107);
        form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
        // The width is the larger of 300 and the measured label's right edge plus 10, so a long
        // prompt widens the dialog.
        form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.StartPosition = FormStartPosition.CenterScreen;
        form.MinimizeBox = false;
        form.MaximizeBox = false;
        form.AcceptButton = buttonOk;
        form.CancelButton = buttonCancel;

        if (validation != null)
        {
            form.FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                // Validation runs only when closing with OK; Cancel and the close box skip it.
                if (form.DialogResult == DialogResult.OK)
                {
                    String message = validation(textBox.Text);
                    // A non-empty message, or null, cancels the close so the user can correct the
                    // text.
                    if (e.Cancel = (message != ""))
                    {
                        MessageBox.Show(form, message, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        textBox.Focus();
                    }
                }
            };
        }

        DialogResult dialogResult = form.ShowDialog();
        // The text is copied back even when the dialog is cancelled, so callers should check the
        // result first.
        value = textBox.Text;
        return dialogResult;
    }
}//class InputBox

/// <summary>
/// Type for a delegate that validates the contents of the InputBox.
/// </summary>
/// <param name="inputText">The contents of the InputBox.</param>
/// <returns>A message to be displayed if the contents are invalid. An empty string indicates that the contents are valid.</returns>
public delegate String InputBoxValidation(String inputText);
