// Dialogs on a screen nobody sees: a WinForms timer finds each modal dialog that opens (MessageBox,
// the folder Properties dialog), prints its title, text, fields and buttons, and answers it with the
// lines it reads: "field=value" fills a field, any other line clicks the button of that caption. As with a
// user's typing and clicking, the field or button takes the focus first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Stubs.Office
{
    public class DialogAnswerer : IDisposable
    {
        readonly Func<string> readLine;
        readonly Action<string> print;
        readonly Timer timer = new Timer { Interval = 50 };
        readonly HashSet<Form> seen = new HashSet<Form>();

        public DialogAnswerer(Func<string> readLine, Action<string> print)
        {
            this.readLine = readLine;
            this.print = print;
            timer.Tick += (s, e) => Check();
            timer.Start();
        }

        void Check()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Modal || !form.Visible || !seen.Add(form))
                    continue;
                print("[dialog] " + form.Text);
                var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                    print("  " + ((string)text.GetValue(form)).Replace("\n", "\n  "));
                List<Control> controls = All(form).ToList();
                foreach (Control c in controls.Where(c => c.Visible))
                {
                    if (c is TextBox || c is CheckBox)
                        print("  field " + c.Name + " = " + (c is CheckBox cb ? cb.Checked.ToString() : c.Text));
                    else if (c is ComboBox combo)
                        print("  field " + c.Name + " = " + combo.Text + "  (" + string.Join(" | ", combo.Items.Cast<object>()) + ")");
                    else if (c is Label && c.Text != "")
                        print("  " + c.Text);
                }
                print("  buttons: " + string.Join(" | ", controls.OfType<Button>().Where(b => b.Visible).Select(Caption)));
                Answer(form, controls);
            }
        }

        void Answer(Form form, List<Control> controls)
        {
            while (form.DialogResult == DialogResult.None && form.Visible && !form.IsDisposed)
            {
                string line = readLine();
                if (line == null)
                {
                    form.DialogResult = DialogResult.Cancel;
                    return;
                }
                print("  > " + line);
                int eq = line.IndexOf('=');
                Control field = eq > 0 ? controls.FirstOrDefault(c => c.Name == line.Substring(0, eq).Trim()) : null;
                field?.Focus();
                if (field is CheckBox cb)
                    cb.Checked = bool.Parse(line.Substring(eq + 1).Trim());
                else if (field is ComboBox combo)
                    combo.SelectedItem = combo.Items.Cast<object>().FirstOrDefault(i => i.ToString() == line.Substring(eq + 1).Trim());
                else if (field != null)
                    field.Text = line.Substring(eq + 1);
                else
                {
                    Button button = controls.OfType<Button>().FirstOrDefault(b => b.Visible && string.Equals(Caption(b), line.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (button == null)
                        print("  no such field or button");
                    else if (button.Enabled)
                    {
                        button.Focus();
                        typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
                    }
                    else
                        print("  " + Caption(button) + " is disabled");
                }
            }
        }

        static string Caption(Button b) { return b.Text.Replace("&", ""); }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
