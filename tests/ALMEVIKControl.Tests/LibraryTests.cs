/*
 * Drives ALMEVIKButtonPanel, KEDAPControl and ALMEVIKUtils the way the host system would.
 * PanelForm loads a settings string with three menus, registers its KEDAPControl and sets up a
 * panel that starts on Main. Host and Deliver push messages straight into the KEDAPControl's
 * private WndProc and then pump the queue, so each notification is fully handled before the next
 * assert. Tests either send notifications or click buttons with PerformClick, then read
 * CurrentMenuName, readout text or the recorded commands. One test points USER32_STUB_LOG at a
 * temp file to see what is sent to the system window.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using AlneTia.ALMEVIKControl;
using Xunit;

namespace ALMEVIKControl.Tests
{
    /// <summary>A form with a KEDAPControl and a button panel, joined as the programs join them.</summary>
    public sealed class PanelForm : IDisposable
    {
        /// <summary>
        /// Main holds Hello, whose LocalCommand only looks like a menu move, and Next, which moves
        /// to Second. In Second, Pop opens the one-entry Choices pop-up. DisplaySize 1 by 2 stacks
        /// the two buttons, and BottomButtonHeightRatio 1.5 makes the lower one taller, which the
        /// resize test checks.
        /// </summary>
        public const string Settings = @"<ApplicationSetting>
  <ApplicationProperties><UseGazeInputDevice>false</UseGazeInputDevice></ApplicationProperties>
  <AppearanceDefaults><Button><Settings Type='default'>
    <TextColor>Black</TextColor><SelectedTextColor>White</SelectedTextColor><SelectedBackColor>Blue</SelectedBackColor>
  </Settings></Button></AppearanceDefaults>
  <Forms><Form Name='TestForm'><Controls><ButtonPanel Name='panel'><Settings Type='default'>
    <InitialMenu>Main</InitialMenu><DisplaySize><X>1</X><Y>2</Y></DisplaySize><BottomButtonHeightRatio>1.5</BottomButtonHeightRatio>
  </Settings></ButtonPanel></Controls></Form></Forms>
  <Menus>
    <Menu Name='Main'>
      <Item><Button><Settings Type='default'><Text>Hello</Text><ReadoutText>say hello</ReadoutText></Settings></Button>
        <Commands><LocalCommand>MoveMenu:Other</LocalCommand></Commands></Item>
      <Item><Button><Settings Type='default'><Text>Next</Text><ReadoutText>go next</ReadoutText></Settings></Button>
        <Commands><MoveMenu>Second</MoveMenu></Commands></Item>
    </Menu>
    <Menu Name='Second'>
      <Item><Button><Settings Type='default'><Text>Back</Text></Settings></Button><Commands><MoveMenu>Main</MoveMenu></Commands></Item>
      <Item><Button><Settings Type='default'><Text>Pop</Text></Settings></Button><Commands><PopupMenu>Choices</PopupMenu></Commands></Item>
    </Menu>
    <Menu Name='Choices'>
      <Item><MenuItem><Text>One</Text><ReadoutText>one</ReadoutText></MenuItem><Commands><LocalCommand>One</LocalCommand></Commands></Item>
    </Menu>
  </Menus>
</ApplicationSetting>";

        public readonly Form Form = new Form { Name = "TestForm", Width = 400, Height = 300 };
        public readonly KEDAPControl Ap = new KEDAPControl { Visible = false };
        public readonly ALMEVIKButtonPanel Panel = new ALMEVIKButtonPanel { Name = "panel", Width = 300, Height = 200 };
        /// <summary>
        /// This collects the Command strings the panel raises, in the order they are raised.
        /// </summary>
        public readonly System.Collections.Generic.List<string> Commands = new System.Collections.Generic.List<string>();

        public PanelForm()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Settings);
            ALMEVIKUtils.SetApplicationSetting(doc.DocumentElement);
            ALMEVIKUtils.setApControl(Ap);
            Form.Controls.Add(Ap);
            Form.Controls.Add(Panel);
            // "default" is the same string as the Type attribute on every Settings element above.
            Panel.Setup(Form, Ap, "default", doc.DocumentElement, ALMEVIKUtils.GetControlSetting("TestForm", "panel"),
                ALMEVIKUtils.GetDefaultsForControl("TestForm", "ButtonPanel"));
            Panel.Command += (s, e) => Commands.Add(((ButtonPanelEventArgs)e).Command);
            Form.Show();
            Ap.SelectForm(Form);
            Application.DoEvents();
        }

        /// <summary>Delivers a host message to the KEDAPControl's window procedure.</summary>
        public void Host(ALMEVIKUtils.ALMEVIKGenericCommand command, int lParam = 0)
        {
            Deliver(ALMEVIKUtils.almevikGenericMessage, new IntPtr((int)command), new IntPtr(lParam));
        }

        /// <summary>Delivers a message to the KEDAPControl's window procedure, as the system program's would arrive.</summary>
        public void Deliver(int msg, IntPtr wParam, IntPtr lParam)
        {
            Message m = Message.Create(Ap.Handle, msg, wParam, lParam);
            typeof(KEDAPControl).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ap, new object[] { m });
            Application.DoEvents();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            ALMEVIKUtils.setApControl(null);
        }
    }

    [Collection("UI")]
    public class ButtonPanelTests
    {
        /// <summary>
        /// The variable is set before the form is built and cleared in finally. The single
        /// NotifyScan puts the scan on Next, and NotifyDecide followed by the release picks it, so
        /// the menu becomes Second. The log must hold a WM_COPYDATA (0x4A) line to hwnd 4660 ending
        /// in text=0:go next, which is Next's ReadoutText.
        /// </summary>
        [Fact]
        public void SwitchStepsAndDecidesPanel_ReadsOutToSystemWindow()
        {
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("USER32_STUB_LOG", log);
            try
            {
                using (PanelForm f = new PanelForm())
                {
                    f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifySystemControlHandle, 4660);
                    f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);   // the scan enters the panel, on to the second button
                    Assert.Same(f.Panel, f.Ap.GetActiveControl());
                    f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
                    f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyButtonRelease);
                    Assert.Equal("Second", f.Panel.CurrentMenuName);
                }
                string[] lines = File.ReadAllLines(log);
                Assert.Contains(lines, l => l.Contains("hwnd=4660 msg=0x4A") && l.EndsWith("text=0:go next"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("USER32_STUB_LOG", null);
                File.Delete(log);
            }
        }

        /// <summary>
        /// The control setting here is the first ButtonPanel element in the document, found by
        /// XPath. Clicking Next moves the panel to Second. Clicking Pop then shows the Choices
        /// pop-up, whose only entry reads one.
        /// </summary>
        [Fact]
        public void PanelSetUpWithoutFormOrApControlMovesMenuAndPopsUp()
        {
            using (PanelForm f = new PanelForm())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(PanelForm.Settings);
                ALMEVIKButtonPanel panel = new ALMEVIKButtonPanel { Width = 300, Height = 200 };
                f.Form.Controls.Add(panel);
                panel.Setup("default", doc.DocumentElement, (XmlElement)doc.SelectSingleNode("//ButtonPanel"), null);
                panel.Controls.OfType<ALMEVIKButton>().First(b => b.Button.Text == "Next").Button.PerformClick();
                Assert.Equal("Second", panel.CurrentMenuName);
                panel.Controls.OfType<ALMEVIKButton>().First(b => b.Button.Text == "Pop").Button.PerformClick();
                Assert.Equal("one", panel.GetReadoutText());
            }
        }

        /// <summary>
        /// After resizing to 250, the buttons ordered by Top must keep the lower one 1.5 times as
        /// tall, truncated to int: a 100-pixel top button needs a 150-pixel bottom one. After
        /// SetArrangement to 2 by 1, Main's two buttons must still be there, compared sorted
        /// because their order is not checked.
        /// </summary>
        [Fact]
        public void ResizeAndNewArrangementKeepTheButtonsAndTheTallerBottomRow()
        {
            using (PanelForm f = new PanelForm())
            {
                f.Panel.Height = 250;
                ALMEVIKButton[] buttons = f.Panel.Controls.OfType<ALMEVIKButton>().OrderBy(b => b.Top).ToArray();
                Assert.Equal((int)(buttons[0].Height * 1.5), buttons[1].Height);

                f.Panel.SetArrangement(new System.Drawing.Size(2, 1), new System.Drawing.Size(2, 1));
                Assert.Equal(new[] { "Hello", "Next" }, f.Panel.Controls.OfType<ALMEVIKButton>().Select(b => b.Button.Text).OrderBy(t => t));
            }
        }

        /// <summary>
        /// Hello's LocalCommand reaches the Command event as the exact text MoveMenu:Other, and the
        /// menu stays Main. A LocalCommand does not move the menu; a MoveMenu command such as
        /// Next's does.
        /// </summary>
        [Fact]
        public void ClickedLocalCommandRaisesCommandVerbatim()
        {
            using (PanelForm f = new PanelForm())
            {
                ALMEVIKButton hello = f.Panel.Controls.OfType<ALMEVIKButton>().First(b => b.Button.Text == "Hello");
                hello.Button.PerformClick();
                Assert.Equal(new[] { "MoveMenu:Other" }, f.Commands);
                Assert.Equal("Main", f.Panel.CurrentMenuName);
            }
        }

        /// <summary>
        /// While the scan is stopped, the decide is dropped and the menu stays Main. After
        /// StartControlScan, the same decide moves to Second, so the scan still sat on Next across
        /// the stop.
        /// </summary>
        [Fact]
        public void StoppedScanIgnoresSwitch()
        {
            using (PanelForm f = new PanelForm())
            {
                f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
                f.Ap.StopControlScan();
                f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
                Assert.Equal("Main", f.Panel.CurrentMenuName);
                f.Ap.StartControlScan();
                f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
                Assert.Equal("Second", f.Panel.CurrentMenuName);
            }
        }
    
        /// <summary>
        /// With no answer before the timeout argument of 300, the box returns Cancel. In the second
        /// call, the box is answered No by switch before the 5000 timeout. Afterwards the panel's
        /// form must be the KEDAPControl's active form again.
        /// </summary>
        [Fact]
        public void MessageBoxAnswersBySwitchOrTimesOut()
        {
            using (PanelForm f = new PanelForm())
            {
                Assert.Equal(DialogResult.Cancel, ALMEVIKUtils.YesNoMessageBox(f.Form, "title", "text", 300, null));

                // This Windows Forms timer ticks on the UI thread. Its handler therefore runs
                // inside the message box's modal loop, while YesNoMessageBox is still waiting.
                Timer timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    // No window manager runs under Xvfb to activate the box: raise its Activated as one would.
                    typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(Application.OpenForms.OfType<ALMEVIKMessageBox>().Single(), new object[] { EventArgs.Empty });
                    Assert.IsType<ALMEVIKMessageBox>(f.Ap.ActiveForm);
                    f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);   // from "はい" on to "いいえ"
                    f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
                };
                timer.Start();
                Assert.Equal(DialogResult.No, ALMEVIKUtils.YesNoMessageBox(f.Form, "title", "text", 5000, null));
                Assert.Same(f.Form, f.Ap.ActiveForm);
            }
        }

        /// <summary>
        /// Two buttons are added after the panel. Advancing from the panel passes over the hidden
        /// one and lands on last. The second advance starts with last and the panel both hidden, so
        /// no control can take the scan.
        /// </summary>
        [Fact]
        public void AdvanceSkipsControlsThatCannotTakeTheScan()
        {
            using (PanelForm f = new PanelForm())
            {
                ALMEVIKButton hidden = new ALMEVIKButton(), last = new ALMEVIKButton();
                foreach (ALMEVIKButton b in new[] { hidden, last })
                {
                    f.Form.Controls.Add(b);
                    b.Setup(f.Form, f.Ap, "default", 1.0, null, ALMEVIKUtils.GetDefaultsForControl("TestForm", "Button"));
                }
                hidden.Hide();
                f.Ap.AdvanceControlFocus(f.Form, f.Panel);
                Assert.Same(last, f.Ap.GetActiveControl());
                last.Hide();
                f.Panel.Hide();
                f.Ap.AdvanceControlFocus(f.Form, last);   // nothing can take the scan: it stays, and returns
                Assert.Same(last, f.Ap.GetActiveControl());
            }
        }
    
        /// <summary>
        /// SystemSettingChanged must fire once. The status text arrives by WM_COPYDATA as a Unicode
        /// string: the SetStatusText number, a colon, then the text. cbData counts bytes including
        /// the terminating null, (length + 1) * 2. Only the first colon splits the string, so
        /// "help: text" reaches the label whole. The buffers can be freed right after Deliver
        /// because the call is synchronous. A close request must fire CloseRequest once and leave
        /// the form not visible.
        /// </summary>
        [Fact]
        public void HostNotificationsRaiseEventsAndSetStatusText()
        {
            using (PanelForm f = new PanelForm())
            {
                ToolStripStatusLabel help = new ToolStripStatusLabel();
                f.Ap.SetHelpWindow(help);
                int changed = 0, closeRequests = 0;
                f.Ap.SystemSettingChanged += (s, e) => changed++;
                f.Ap.CloseRequest += (s, e) => closeRequests++;

                f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifySystemSettingChanged);
                Assert.Equal(1, changed);

                ALMEVIKUtils.Win32COPYDATASTRUCT cds = new ALMEVIKUtils.Win32COPYDATASTRUCT();
                string data = (int)ALMEVIKUtils.ALMEVIKStringCommand.SetStatusText + ":help: text";
                cds.lpData = Marshal.StringToHGlobalUni(data);
                cds.cbData = (data.Length + 1) * 2;
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
                Marshal.StructureToPtr(cds, p, false);
                f.Deliver(ALMEVIKUtils.WM_COPYDATA, IntPtr.Zero, p);
                Marshal.FreeHGlobal(cds.lpData);
                Marshal.FreeHGlobal(p);
                Assert.Equal("help: text", help.Text);

                f.Host(ALMEVIKUtils.ALMEVIKGenericCommand.RequestApplicationClose);
                Assert.Equal(1, closeRequests);
                Assert.False(f.Form.Visible);
            }
        }
    }
}
