// Example for the control library (ALMEVIKControl.dll): one form with a KEDAPControl, a list box and
// a combo box with their decide popups, an edit, a dummy and a stand-alone button that starts the
// keyboard program. Their settings come from ALMEVIKExample.xml beside the program; the status
// line shows what each control reports.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace AlneTia.ALMEVIKControl.Example
{
    /// <summary>
    /// Builds every control in the constructor and joins them to one KEDAPControl. Main has to hand
    /// the settings file to ALMEVIKUtils before it constructs the form, because the constructor
    /// reads the application element and each control's element back from ALMEVIKUtils.
    /// </summary>
    public class ExampleForm : Form
    {
        private KEDAPControl apControl = new KEDAPControl();
        private ALMEVIKListBox listBox = new ALMEVIKListBox();
        private ALMEVIKComboBox comboBox = new ALMEVIKComboBox();
        private ALMEVIKEdit edit = new ALMEVIKEdit();
        private ALMEVIKDummy dummy = new ALMEVIKDummy();
        private ALMEVIKButton keyboardButton = new ALMEVIKButton();
        private ToolStripStatusLabel status = new ToolStripStatusLabel();

        public ExampleForm()
        {
            Name = "ExampleForm";
            Text = "ALMEVIKControl example";
            ClientSize = new System.Drawing.Size(480, 260);

            // The KEDAPControl is added to the form like the other controls but kept hidden. Every
            // other control is given it in its Setup call.
            apControl.Visible = false;
            listBox.Name = "listBox";
            listBox.SetBounds(12, 12, 200, 150);
            comboBox.Name = "comboBox";
            comboBox.SetBounds(230, 12, 200, 28);
            edit.Name = "edit";
            edit.SetBounds(230, 70, 230, 30);
            keyboardButton.Name = "keyboardButton";
            keyboardButton.SetSize(new System.Drawing.Size(160, 40));
            keyboardButton.SetPosition(new System.Drawing.Point(230, 122));
            dummy.Name = "dummy";
            dummy.Location = new System.Drawing.Point(12, 180);
            status.Text = "Click a list item, the combo box, the edit or the button.";
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(status);
            Controls.AddRange(new Control[] { apControl, listBox, comboBox, edit, keyboardButton, dummy, statusStrip });

            // This registers the KEDAPControl with ALMEVIKUtils before any control is set up, the
            // same order both test forms use.
            ALMEVIKUtils.setApControl(apControl);
            XmlElement app = ALMEVIKUtils.GetApplicationSetting();
            // Each control's own element is looked up by the form's Name and the control's Name.
            // The Name values set above must therefore match the names used in ALMEVIKExample.xml,
            // or that control gets no element of its own. The last argument is the appearance
            // defaults for its kind of control.
            listBox.Setup(this, apControl, null, app, ALMEVIKUtils.GetControlSetting(Name, listBox.Name), ALMEVIKUtils.GetDefaultsForControl(Name, "ListBox"));
            comboBox.Setup(this, apControl, null, app, ALMEVIKUtils.GetControlSetting(Name, comboBox.Name), ALMEVIKUtils.GetDefaultsForControl(Name, "ComboBox"));
            edit.Setup(this, apControl, null, app, ALMEVIKUtils.GetControlSetting(Name, edit.Name), ALMEVIKUtils.GetDefaultsForControl(Name, "Edit"));
            keyboardButton.Setup(this, apControl, null, 1.0, ALMEVIKUtils.GetControlSetting(Name, keyboardButton.Name), ALMEVIKUtils.GetDefaultsForControl(Name, "Button"));
            // The dummy only holds a place in the scan order; scanning passes over it.
            dummy.Setup(this, apControl);

            foreach (string fruit in new string[] { "りんご", "みかん", "ぶどう", "もも" })
            {
                listBox.Add(fruit, fruit, fruit, null, null);
            }
            foreach (string colour in new string[] { "赤", "青", "緑" })
            {
                comboBox.Add(colour, colour, colour, null);
            }
            // A mouse click on a list item opens its decide popup, as a scan decide would.
            listBox.SetMouseClickMenu(true);

            listBox.SelectedItemChanged += (s, e) => Report("ListBox SelectedItemChanged: " + listBox.GetSelectedItemText());
            // The Command event's arguments are cast to ListBoxEventArgs to read the command
            // string. The selected item's text is appended after it.
            listBox.Command += (s, e) => Report("ListBox Command: " + ((ListBoxEventArgs)e).Command + " " + listBox.GetSelectedItemText());
            comboBox.SelectedItemChanged += (s, e) => Report("ComboBox SelectedItemChanged: " + comboBox.GetSelectedItemText());
            // The edit is watched through its inner TextBox. Each assignment to its Text raises
            // TextChanged once, as a test checks.
            edit.TextBox.TextChanged += (s, e) => Report("Edit: " + edit.TextBox.Text);
            keyboardButton.Click += KeyboardButton_Click;

            // KEDAPControl.Setup is put off until Load, so it runs only after the constructor has
            // set up and added every control.
            apControl.SelectForm(this);
            Load += (s, e) => apControl.Setup();
        }

        /// <summary>
        /// A failure to start the keyboard arrives as an ApplicationException and is shown in the
        /// status line. Other exception types are not caught here.
        /// </summary>
        private void KeyboardButton_Click(object sender, EventArgs e)
        {
            try
            {
                Process keyboard = ALMEVIKUtils.InvokeSoftwareKeyboard();
                // Only the file name of the started program is shown, taken from its StartInfo.
                Report("Keyboard started: " + Path.GetFileName(keyboard.StartInfo.FileName));
            }
            catch (ApplicationException ex)
            {
                Report(ex.Message);
            }
        }

        private void Report(string text)
        {
            status.Text = text;
        }

        /// <summary>
        /// Windows Forms needs the UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            XmlDocument doc = new XmlDocument();
            // The file is read from the program's start folder. Load throws for a missing or
            // malformed file, which happens before any form exists.
            doc.Load(Path.Combine(Application.StartupPath, "ALMEVIKExample.xml"));
            // This must come before the form is constructed, since the constructor reads these
            // settings.
            ALMEVIKUtils.SetApplicationSetting(doc.DocumentElement);
            Application.Run(new ExampleForm());
        }
    }
}
