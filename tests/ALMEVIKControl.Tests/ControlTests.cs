/*
 * Exercises the list box, combo box, button, edit and ALMEVIKUtils on real Windows Forms windows.
 * ListForm builds a form from an inline settings string in which both list controls share one
 * three-entry decide pop-up. It registers its KEDAPControl in ALMEVIKUtils and clears it on
 * Dispose, so each test builds and disposes its own form. The scan tests call ScanDecide and
 * ScanNext directly and read the result through GetReadoutText. Reflection reaches private members
 * where nothing public shows them. The classes share the "UI" xUnit collection, so they never run
 * in parallel on the same static ALMEVIKUtils settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using AlneTia.ALMEVIKControl;
using Xunit;

namespace ALMEVIKControl.Tests
{
    /// <summary>A form with a KEDAPControl, a list box and a combo box with their decide pop-ups, as the example joins them.</summary>
    public sealed class ListForm : IDisposable
    {
        /// <summary>
        /// The pop-up entries come in the order 確定, 次候補, 戻る, and each LocalCommand equals its text.
        /// The tests expect 確定 to be read out as soon as the pop-up opens, and 次候補 after one
        /// ScanNext.
        /// </summary>
        private const string Decide = "<Menu Name='decidePopup'>"
            + "<Item><MenuItem><Text>確定</Text><ReadoutText>確定</ReadoutText></MenuItem><Commands><LocalCommand>確定</LocalCommand></Commands></Item>"
            + "<Item><MenuItem><Text>次候補</Text><ReadoutText>次候補</ReadoutText></MenuItem><Commands><LocalCommand>次候補</LocalCommand></Commands></Item>"
            + "<Item><MenuItem><Text>戻る</Text><ReadoutText>戻る</ReadoutText></MenuItem><Commands><LocalCommand>戻る</LocalCommand></Commands></Item></Menu>";
        /// <summary>
        /// The Form element has only a Name and no Controls. The Setup calls below therefore pass
        /// null for the control's own setting and depend on the ListBox and ComboBox defaults.
        /// </summary>
        public const string Settings = "<ApplicationSetting><AppearanceDefaults>"
            + "<ListBox><TextColor>Black</TextColor>" + Decide + "</ListBox><ComboBox><TextColor>Black</TextColor>" + Decide + "</ComboBox>"
            + "</AppearanceDefaults><Forms><Form Name='ListForm'/></Forms></ApplicationSetting>";

        public readonly Form Form = new Form { Name = "ListForm", Width = 500, Height = 300 };
        public readonly KEDAPControl Ap = new KEDAPControl { Visible = false };
        public readonly ALMEVIKListBox List = new ALMEVIKListBox { Name = "list" };
        public readonly ALMEVIKComboBox Combo = new ALMEVIKComboBox { Name = "combo" };

        /// <summary>
        /// Show and DoEvents let the windows be created and pending messages be handled before a
        /// test starts scanning.
        /// </summary>
        public ListForm()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Settings);
            ALMEVIKUtils.SetApplicationSetting(doc.DocumentElement);
            ALMEVIKUtils.setApControl(Ap);
            List.SetBounds(10, 10, 200, 150);
            Combo.SetBounds(250, 10, 200, 28);
            Form.Controls.AddRange(new Control[] { Ap, List, Combo });
            List.Setup(Form, Ap, null, doc.DocumentElement, null, ALMEVIKUtils.GetDefaultsForControl("ListForm", "ListBox"));
            Combo.Setup(Form, Ap, null, doc.DocumentElement, null, ALMEVIKUtils.GetDefaultsForControl("ListForm", "ComboBox"));
            foreach (string text in new[] { "りんご", "みかん", "ぶどう" })
            {
                List.Add(text, text, text, null, null);
                Combo.Add(text, text, text, null);
            }
            Form.Show();
            Ap.SelectForm(Form);
            Application.DoEvents();
        }

        /// <summary>
        /// Clearing the registered KEDAPControl keeps the next test's form from starting with this
        /// one's.
        /// </summary>
        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            ALMEVIKUtils.setApControl(null);
        }
    }

    [Collection("UI")]
    public class ListControlTests
    {
        /// <summary>
        /// With Ascending order, one ScanDecide and then one ScanNext read out みかん, the second of
        /// りんご, みかん, ぶどう.
        /// </summary>
        [Fact]
        public void AscendingScanMovesDownTheList()
        {
            using (ListForm f = new ListForm())
            {
                f.List.ScanOrder = ScanOrder.Ascending;
                f.List.ScanDecide();
                f.List.ScanNext();
                Assert.Equal("みかん", f.List.GetReadoutText());
            }
        }

        /// <summary>
        /// SetSelected picks みかん at index 1. OnClick invoked on the inner list box plays the mouse
        /// click, which opens the decide pop-up on 確定. The test then scans until みかん is read again,
        /// and ScanIndex 1 shows that the list resumed on the clicked item.
        /// </summary>
        [Fact]
        public void PopupThatScansOutWithoutChoiceResumesTheListOnTheClickedItem()
        {
            using (ListForm f = new ListForm())
            {
                f.List.SetMouseClickMenu(true);
                f.List.SetSelected(1, true);
                // listBox1 is a private field of ALMEVIKListBox. If it is renamed, GetField gives
                // null and the test fails here.
                Control inner = (Control)typeof(ALMEVIKListBox).GetField("listBox1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f.List);
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inner, new object[] { EventArgs.Empty });
                Assert.Equal("確定", f.List.GetReadoutText());
                // The bound of 20 passes ends the loop even if the list never comes back to みかん.
                // The asserts below then report the failure.
                for (int i = 0; i < 20 && f.List.GetReadoutText() != "みかん"; i++)
                {
                    f.List.ScanNext();   // the pop-up's passes run out (ScanoutCount 2): it ends without a choice
                }
                Assert.Equal("みかん", f.List.GetReadoutText());
                Assert.Equal(1, f.List.ScanIndex);
            }
        }

        /// <summary>
        /// Setup with four arguments gets no form and no KEDAPControl. The controls are only
        /// children of the form. One ScanDecide alone makes the list read 赤, while the combo needs
        /// ScanDecide and then ScanNext, the same start as in the combo test below.
        /// </summary>
        [Fact]
        public void ListAndComboSetUpWithoutAFormScanTheirItems()
        {
            using (ListForm f = new ListForm())
            {
                ALMEVIKListBox list = new ALMEVIKListBox();
                ALMEVIKComboBox combo = new ALMEVIKComboBox();
                f.Form.Controls.AddRange(new Control[] { list, combo });
                list.Setup(null, ALMEVIKUtils.GetApplicationSetting(), null, ALMEVIKUtils.GetDefaultsForControl("ListForm", "ListBox"));
                combo.Setup(null, ALMEVIKUtils.GetApplicationSetting(), null, ALMEVIKUtils.GetDefaultsForControl("ListForm", "ComboBox"));
                list.Add("赤", "赤", "赤", null, null);
                combo.Add("青", "青", "青", null);
                list.ScanDecide();
                combo.ScanDecide();
                combo.ScanNext();
                Assert.Equal("赤", list.GetReadoutText());
                Assert.Equal("青", combo.GetReadoutText());
            }
        }

        /// <summary>
        /// Trace: ScanDecide starts the item scan and ScanNext reaches りんご. The second ScanDecide
        /// opens the pop-up on 確定, and ScanNext moves to 次候補. Deciding that entry moves the combo's
        /// own scan on to みかん.
        /// </summary>
        [Fact]
        public void NextCandidateFromThePopupMovesTheComboScan()
        {
            using (ListForm f = new ListForm())
            {
                f.Combo.ScanDecide();   // starts the item scan
                f.Combo.ScanNext();
                Assert.Equal("りんご", f.Combo.GetReadoutText());
                f.Combo.ScanDecide();   // the decide pop-up
                f.Combo.ScanNext();
                Assert.Equal("次候補", f.Combo.GetReadoutText());
                f.Combo.ScanDecide();
                Assert.Equal("みかん", f.Combo.GetReadoutText());
            }
        }
    }

    [Collection("UI")]
    public class ButtonEditAndUtilsTests
    {
        /// <summary>
        /// The bitmap is 20×10 and SelectScale is 1.5, so the scaled image must be 30×15, each side
        /// times 1.5. Only a SelectedImage is given. The finally block deletes the temp file even
        /// when an assert fails.
        /// </summary>
        [Fact]
        public void ButtonWithOnlyASelectedImageIsSetUpWithItsScaledImage()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bitmap = new Bitmap(20, 10))
            {
                bitmap.Save(file);
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<Button><Alignment>2</Alignment><SelectedImage><FileName>" + file + "</FileName></SelectedImage></Button>");
                ALMEVIKButton button = new ALMEVIKButton { SelectScale = 1.5 };
                button.Setup(null, 1.0, doc.DocumentElement, null);
                // scaleImage is private, so this line breaks if the field is renamed.
                Image scaled = (Image)typeof(ALMEVIKButton).GetField("scaleImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button);
                Assert.Equal(new Size(30, 15), scaled.Size);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TypingInTheEditRaisesTextChanged()
        {
            using (Form form = new Form())
            {
                ALMEVIKEdit edit = new ALMEVIKEdit();
                form.Controls.Add(edit);
                form.Show();
                int changes = 0;
                edit.TextBox.TextChanged += (s, e) => changes++;
                edit.TextBox.Text = "あ";
                Assert.Equal(1, changes);
            }
        }

        /// <summary>
        /// A nonzero timeout is required beforehand; a zero value there would make the equality
        /// check after ForceActivateWindow prove nothing.
        /// </summary>
        [Fact]
        public void ForceActivateWindowPutsTheForegroundLockTimeoutBack()
        {
            using (Form form = new Form())
            {
                form.Show();
                int before = 0, after = 0;
                ALMEVIKUtils.SystemParametersInfo(ALMEVIKUtils.SPI_GETFOREGROUNDLOCKTIMEOUT, 0, ref before, 0);
                ALMEVIKUtils.ForceActivateWindow(form.Handle, IntPtr.Zero);
                ALMEVIKUtils.SystemParametersInfo(ALMEVIKUtils.SPI_GETFOREGROUNDLOCKTIMEOUT, 0, ref after, 0);
                Assert.NotEqual(0, before);
                Assert.Equal(before, after);
            }
        }
    }
}
