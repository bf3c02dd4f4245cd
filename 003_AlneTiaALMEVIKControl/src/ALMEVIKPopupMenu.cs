/*
 * Extends a ContextMenuStrip so a list of commands can be stepped through by a scanner: ScanNext
 * moves a highlight, ScanDecide clicks the highlighted item, and the chosen item's command XML is
 * handed out through ScanEnd. Setup reads colors, font, layout and scan-out options from XML
 * settings. LoadMenu builds the items from a Menu element, or from a string array turned into one,
 * and keeps command, help and readout lists indexed like Items. ShowLayout places the menu beside
 * the sender and keeps it on screen. StopScan waits for the window recorded by LoadMenu to be
 * foreground again, then hides the menu, raises ScanEnd and clears the items. The expected call
 * order is Setup, LoadMenu, ShowLayout, then ScanNext and ScanDecide.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using AlneTia.DenUtil;
using System.Collections.Generic;

namespace AlneTia.ALMEVIKControl
{
	public class ALMEVIKPopupMenu : System.Windows.Forms.ContextMenuStrip, IKEDScanGroup
	{
        //In WndProc
        const int WM_MOUSEACTIVATE = 0x0021;
        /// <summary>
        /// Returned from WndProc for WM_MOUSEACTIVATE so that a mouse click on the menu does not
        /// activate its window.
        /// </summary>
        const int MA_NOACTIVATE = 3;

        //In SetWindowPos
        private const int SWP_NOSIZE = 0x0001;
        /// <summary>
        /// StopScan combines SWP_NOMOVE with SWP_NOSIZE so that SetWindowPos changes only the Z
        /// order.
        /// </summary>
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_NOREDRAW = 0x0008;
        private const int SWP_NOACTIVATE = 0x0010;
        private const int SWP_FRAMECHANGED = 0x0020;  /* The frame changed: send WM_NCCALCSIZE */
        private const int SWP_SHOWWINDOW = 0x0040;
        private const int SWP_HIDEWINDOW = 0x0080;
        private const int SWP_NOCOPYBITS = 0x0100;
        private const int SWP_NOOWNERZORDER = 0x0200;  /* Don't do owner Z ordering */
        private const int SWP_NOSENDCHANGING = 0x0400;  /* Don't send WM_WINDOWPOSCHANGING */

        //In GetWindowLong
        private const int WS_EX_TOPMOST = 0x00000008;
        /// <summary>
        /// ORed into CreateParams together with WS_EX_TOPMOST, so the menu window is created
        /// topmost and non-activating.
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private SettingInfoManager settingManager;

        /// <summary>
        /// The plain colors are restored on an item when the highlight leaves it, and the selected
        /// colors mark the scanned item. Empty colors are stored too, and SelectItem assigns them
        /// exactly as stored.
        /// </summary>
        protected System.Drawing.Color textColor;
        protected System.Drawing.Color selectedTextColor;
        protected System.Drawing.Color backColor;
        protected System.Drawing.Color selectedBackColor;
        protected System.Drawing.Font textFont;

        /// <summary>
        /// Counts completed passes through the item list. ScanNext compares it with ScanoutCount,
        /// and LoadMenu and a resume in ScanDecide reset it to 0.
        /// </summary>
        protected int scanCount;

        /// <summary>
        /// These three lists are parallel to Items, one entry per Item element in the same order,
        /// and LoadMenu rebuilds them. An item with no Commands element stores a null command.
        /// </summary>
        protected List<XmlElement> commandNodes;
        protected List<string> helpTexts;
        protected List<string> readoutTexts;

        /// <summary>
        /// While true, ScanNext does nothing, and ScanDecide resumes at item 0 instead of clicking.
        /// </summary>
        protected bool pausing;

        /// <summary>
        /// Raised by StopScan with the decided command element, or with null when no item was
        /// chosen.
        /// </summary>
        public event EventHandler ScanEnd;

        /// <summary>
        /// CheckGuideArea subtracts this from the working-area height. The default of −20 therefore
        /// lets the menu's bottom sit up to 20 pixels below the working area.
        /// </summary>
        private int workAreaHeightYOffset;

		AlneTia.DenUtil.CustomTrace m_Trace = new AlneTia.DenUtil.CustomTrace();
        /// <summary>
        /// The foreground window captured in LoadMenu. StopScan compares against it and raises it
        /// again if focus moved elsewhere.
        /// </summary>
        IntPtr m_MyWnd = IntPtr.Zero;
        /// <summary>
        /// These are the standard insert-after handle values for SetWindowPos; StopScan passes
        /// HWND_TOP.
        /// </summary>
        IntPtr HWND_TOP = (IntPtr)(0);
        IntPtr HWND_BOTTOM = (IntPtr)(1);
        IntPtr HWND_TOPMOST = (IntPtr)(-1);
        IntPtr HWND_NOTOPMOST = (IntPtr)(-2);

        /// <summary>
        /// The index currently painted with the selected colors, or −1 when none is.
        /// </summary>
        protected int selectedIndex = -1;
        /// <summary>
        /// The current scan position. A value of −1 means no scan is running, so ScanNext returns
        /// false and the Get*Text methods return null.
        /// </summary>
        protected int scanIndex = -1;
        /// <summary>
        /// The index of the clicked item. Only LoadMenu resets it, so it survives StopScan.
        /// </summary>
        protected int decidedIndex = -1;
        /// <summary>
        /// The step ScanNext adds on each move: positive moves forward from item 0, and negative
        /// moves backward from the last item.
        /// </summary>
        protected int scanOrder = 1;

        [ DllImport( "user32.dll", EntryPoint = "GetForegroundWindow" ) ]
        public static extern IntPtr GetForegroundWindow();

        [ DllImport( "user32.dll", EntryPoint = "GetWindowThreadProcessId" ) ]
        private static extern UInt32 GetWindowThreadProcessId( IntPtr hWnd, out UInt32 lpdwProcessId);

        [ DllImport( "user32.dll", EntryPoint = "SetWindowPos")]
        private static extern System.Int32 SetWindowPos(IntPtr hWnd, IntPtr hWndTargetAfter,
            System.Int32 x, System.Int32 y, System.Int32 cx, System.Int32 cy,
            System.Int32 flags);
        
        public enum PopupLayout:int
        {
            UP,
            LEFT,
            RIGHT,
            DOWN,
            ABOVE
        };

        /// <summary>
        /// Filled from the "Layout" setting in Setup, and replaced by the Menu element's Layout
        /// attribute whenever LoadMenu gets a non-null node. A missing attribute yields an empty
        /// string, which ShowLayout treats as RIGHT.
        /// </summary>
        protected string m_Layout = "";

        /// <summary>
        /// Reused by the string-array LoadMenu. The command elements it produces belong to this
        /// document and are removed on the next call.
        /// </summary>
        protected XmlDocument tempMenuRoot = new XmlDocument();

        public ALMEVIKPopupMenu() : base()
		{
		}

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEACTIVATE)
            {
                m.Result = new IntPtr(MA_NOACTIVATE);
                return;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Applies the topmost and no-activate extended styles each time the window handle is
        /// created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TOPMOST;
                cp.ExStyle |= WS_EX_NOACTIVATE;
                return cp;
            }
        }

		/// <summary>
		/// Setup the control using the provided Control Setting and Default Control Settings.
		/// </summary>
		/// <param name="type">Type Setting Filter format:"Settings[@Type='type']" If set to null,
		/// no filtering is done.</param>
		/// <param name="controlSetting">Control Setting node</param>
		/// <param name="defaults">Default button settings.</param>
		public void Setup(string type, XmlElement controlSetting,List<XmlElement> defaults)
		{
            // A null type turns off settings filtering. Otherwise it builds the XPath filter, for
            // example "Settings[@Type='default']" for type "default".
            string filter;
            if (type== null)
			{
				filter = null;
			}
			else
			{
                filter = "Settings[@Type='" + type + "']";
			}
            settingManager = new SettingInfoManager(filter, controlSetting, defaults);
			
			Color tempColor;

            tempColor = settingManager.QueryColor("TextColor");
			textColor = tempColor;
			if(!tempColor.IsEmpty)
			{
				ForeColor = textColor;
			}

            tempColor = settingManager.QueryColor("SelectedTextColor");
            selectedTextColor = tempColor;

            tempColor = settingManager.QueryColor("BackColor");
            backColor = tempColor;
			if(!tempColor.IsEmpty)
			{
				BackColor = backColor;
			}

            tempColor = settingManager.QueryColor("SelectedBackColor");
            selectedBackColor = tempColor;

            textFont = settingManager.QueryFont("TextFont", 1.0);
            if(textFont != null)
            {
                this.Font = textFont;
            }

            m_Layout = settingManager.QueryString("Layout");

            // When the setting is absent, the offset defaults to −20.
            workAreaHeightYOffset = settingManager.QueryInt("WorkAreaHeightOverOffsetY", -20);

            // Boolean.Parse throws on a null or unrecognised string, and that falls back to 2
            // passes with scan-out on. The ScanoutCount setter ignores values outside 1 to 1000.
            try
            {
                ScanoutCount = ALMEVIKUtils.GetApplicationPropertyInt("ScanoutCount", 2);
                string strScanOut = ALMEVIKUtils.GetApplicationPropertyString("UseScanout");
                Scanout = Boolean.Parse(strScanOut);
            }
            catch(Exception)
            {
                ScanoutCount = 2;
                Scanout = true;
            }
        }

        /// <summary>
        /// Load the menu data from the specified menu node.
        /// </summary>
        /// <param name="menuNode">An XmlElement Menu Node containing the menu items to load.</param>
        public void LoadMenu(XmlElement menuNode)
        {
            m_Trace.TraceOut("ALMEVIKPopupMenu::LoadMenu", CustomTraceCategory.Function);

            System.Diagnostics.Process p;
            UInt32 pid = 0;
            IntPtr hwnd = IntPtr.Zero;

            // Records the current foreground window before the menu appears. The process lookup
            // only feeds the trace output.
            hwnd = GetForegroundWindow();
            GetWindowThreadProcessId(hwnd, out pid);

            p = System.Diagnostics.Process.GetProcessById((int)pid);

            m_MyWnd = hwnd;

            m_Trace.TraceOut(" hwnd=" + hwnd.ToString(), CustomTraceCategory.Variable);
            m_Trace.TraceOut(" pid=" + pid.ToString(), CustomTraceCategory.Variable);
            m_Trace.TraceOut(" p=" + p.ProcessName, CustomTraceCategory.Variable);
            if (menuNode != null)
            {
                m_Layout = menuNode.GetAttribute("Layout");
            }
            
            commandNodes = new List<XmlElement>();
            helpTexts = new List<string>();
            readoutTexts = new List<string>();
            string menuItemText, helpText,readoutText;

            // Items and all three lists restart empty, so index i refers to the same item in each
            // of them.
            this.Items.Clear();
            if(menuNode != null)
            {
                // GetElementsByTagName returns Item elements at any depth below menuNode, in
                // document order.
                XmlNodeList items = menuNode.GetElementsByTagName("Item");
                foreach(XmlNode itemNode in items)
                {
                    XmlElement command = (XmlElement)itemNode.SelectSingleNode("Commands");

                    XmlElement itemSetting = (XmlElement)itemNode.SelectSingleNode("MenuItem");
                    SettingInfoManager settings = new SettingInfoManager(null, itemSetting, null);

                    menuItemText = settings.QueryString("Text");
                    Image image = settings.QueryImage("Image");
                    helpText = settings.QueryString("HelpText");
                    readoutText = settings.QueryString("ReadoutText");

                    helpTexts.Add(helpText);
                    readoutTexts.Add(readoutText);

                    commandNodes.Add(command);

                    ToolStripMenuItem item = new ToolStripMenuItem();
                    if(menuItemText != null)
                    {
                        item.Text = menuItemText;
                    }
                    if(image != null)
                    {
                        item.Image = image;
                    }
                    // Both mouse clicks and ScanDecide's PerformClick end up in Item_Click.
                    item.Click += new EventHandler(Item_Click);
                    this.Items.Add(item);
                }
            }
            decidedIndex = -1;
            selectedIndex = -1;
            // Forward scans start at item 0 and backward scans at the last item; with 4 items and
            // a negative order, that is index 3. SelectItem then highlights it.
            scanIndex = scanOrder > 0 ? 0 : this.Items.Count - 1;
            scanCount = 0;

            pausing = false;
            SelectItem();

            m_Trace.TraceOut("ALMEVIKPopupMenu::LoadMenu", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// Load the menu data from the specified menu info.
        /// </summary>
        /// <param name="menuInfo">An Double String Array containing the menu items to load.</param>
        public void LoadMenu(string[][] menuInfo)
        {
            // Each row maps to LocalCommand, Text, HelpText and ReadoutText in that order. Shorter
            // rows leave out the later elements, and entries past the fourth are ignored. For
            // example, {"OPEN", "Open"} gives an item with command OPEN, text Open, and no help or
            // readout text.
            tempMenuRoot.RemoveAll();
            XmlElement menu = tempMenuRoot.CreateElement("Menu");
            tempMenuRoot.AppendChild(menu);
            foreach(string[] menuItem in menuInfo)
            {
                //Create item, Menuitem, and commands element.
                XmlElement item = tempMenuRoot.CreateElement("Item");
                menu.AppendChild(item);
                XmlElement menuItemElement = tempMenuRoot.CreateElement("MenuItem");
                item.AppendChild(menuItemElement);
                XmlElement commandsElement = tempMenuRoot.CreateElement("Commands");
                item.AppendChild(commandsElement);

                if(menuItem.Length > 0)
                {
                    //Add local command
                    XmlElement localCommand = tempMenuRoot.CreateElement("LocalCommand");
                    localCommand.InnerText = menuItem[0];
                    commandsElement.AppendChild(localCommand);
                }
                if(menuItem.Length > 1)
                {
                    //Add text
                    XmlElement textElement = tempMenuRoot.CreateElement("Text");
                    textElement.InnerText = menuItem[1];
                    menuItemElement.AppendChild(textElement);
                }
                if(menuItem.Length > 2)
                {
                    //Add HelpText node
                    XmlElement helpTextElement = tempMenuRoot.CreateElement("HelpText");
                    helpTextElement.InnerText = menuItem[2];
                    menuItemElement.AppendChild(helpTextElement);
                }
                if(menuItem.Length > 3)
                {
                    //Add ReadoutText node
                    XmlElement readoutTextElement = tempMenuRoot.CreateElement("ReadoutText");
                    readoutTextElement.InnerText = menuItem[3];
                    menuItemElement.AppendChild(readoutTextElement);
                }
           }
           LoadMenu(menu);
        }

        /// <summary>
        /// Show the menu at the appropriate location, specified by its layout setting.
        /// </summary>
        /// <param name="sender">The control where this menu is being activated from.</param>
        public void ShowLayout(Control sender)
        {
            // The comparison ignores case, and an unknown or empty layout falls back to RIGHT.
            switch(m_Layout.ToUpper())
            {
                case "UP":
                    ShowLayout(sender, PopupLayout.UP);
                    break;
                case "DOWN":
                    ShowLayout(sender, PopupLayout.DOWN);
                    break;
                case "LEFT":
                    ShowLayout(sender, PopupLayout.LEFT);
                    break;
                case "RIGHT":
                    ShowLayout(sender, PopupLayout.RIGHT);
                    break;
                case "ABOVE":
                    ShowLayout(sender, PopupLayout.ABOVE);
                    break;
                default:
                    ShowLayout(sender, PopupLayout.RIGHT);
                    break;
            }
        }

        /// <summary>
        /// Identical to ShowLayout(Control, PopupLayout) except for RIGHT: it tests the right edge
        /// against the full primary-screen width, but it still clamps to the working-area width.
        /// </summary>
        public void ShowLayout2(Control sender, PopupLayout layout)
        {
			Rectangle screenBounds = Screen.PrimaryScreen.Bounds ;
            switch (layout)
            {
                case PopupLayout.UP:
                    // Offsets are relative to the sender's top-left corner. UP uses minus the
                    // menu's own height, so the menu's bottom edge lands on the sender's top edge.
                    this.Show(sender, new Point(0, -this.Size.Height));
                    this.Show(sender, new Point(0, -this.Size.Height));
                    if (this.Top < 0)
                    {
                        this.Top = 0;
                    }
                    break;
                // LEFT uses minus the menu's width, so the menu's right edge meets the sender's
                // left edge; then it clamps Left at 0.
                case PopupLayout.LEFT:
                    this.Show(sender, new Point(-this.Size.Width, 0));
                    this.Show(sender, new Point(-this.Size.Width, 0));
                    if (this.Left < 0)
                    {
                        this.Left = 0;
                    }
                    break;
                // RIGHT starts at the sender's width, so the menu's left edge meets the sender's
                // right edge.
                case PopupLayout.RIGHT:
                    this.Show(sender, new Point(sender.Size.Width, 0));
                    this.Show(sender, new Point(sender.Size.Width, 0));
                    if (this.Right > screenBounds.Width)
                    {
                        this.Left = Screen.PrimaryScreen.WorkingArea.Width - this.Width;
                    }
                    break;
                // DOWN moves by the menu's own height, not the sender's, and is then pulled up to
                // end at the bottom of the working area.
                case PopupLayout.DOWN:
                    this.Show(sender, new Point(0, this.Size.Height));
                    this.Show(sender, new Point(0, this.Size.Height));
                    if (this.Bottom > Screen.PrimaryScreen.WorkingArea.Height)
                    {
                        this.Top = Screen.PrimaryScreen.WorkingArea.Height - this.Height;
                    }
                    break;
                case PopupLayout.ABOVE:
                default:
                    this.Show(sender, new Point(0, 0));
                    break;
            }
            CheckGuideArea();
        }

        /// <summary>
        /// Places the menu around sender for the given layout, clamping each side to the screen.
        /// CheckGuideArea then gets the final say on the vertical position.
        /// </summary>
        public void ShowLayout(Control sender, PopupLayout layout)
        {
            switch (layout)
            {
                case PopupLayout.UP:
                    this.Show(sender, new Point(0, -this.Size.Height));
                    this.Show(sender, new Point(0, -this.Size.Height));
                    if (this.Top < 0)
                    {
                        this.Top = 0;
                    }
                    break;
                case PopupLayout.LEFT:
                    this.Show(sender, new Point(-this.Size.Width, 0));
                    this.Show(sender, new Point(-this.Size.Width, 0));
                    if (this.Left < 0)
                    {
                        this.Left = 0;
                    }
                    break;
                case PopupLayout.RIGHT:
                    this.Show(sender, new Point(sender.Size.Width, 0));
                    this.Show(sender, new Point(sender.Size.Width, 0));
                    // For example, with a working-area width of 1920, a menu width of 300 and a
                    // right edge at 2000, Left becomes 1620.
                    if (this.Right > Screen.PrimaryScreen.WorkingArea.Width)
                    {
                        this.Left = Screen.PrimaryScreen.WorkingArea.Width - this.Width;
                    }
                    break;
                case PopupLayout.DOWN:
                    this.Show(sender, new Point(0, this.Size.Height));
                    this.Show(sender, new Point(0, this.Size.Height));
                    if (this.Bottom > Screen.PrimaryScreen.WorkingArea.Height)
                    {
                        this.Top = Screen.PrimaryScreen.WorkingArea.Height - this.Height;
                    }
                    break;
                case PopupLayout.ABOVE:
                default:
                    this.Show(sender, new Point(0, 0));
                    break;
            }
            CheckGuideArea();
        }

        /// <summary>
        /// Moves the highlight: the previously selected item gets the plain colors back, then
        /// scanIndex is painted with the selected colors. A scanIndex of −1 leaves nothing
        /// highlighted. Both indexes must be valid positions in Items.
        /// </summary>
        protected void SelectItem()
        {
            //Unselect	current item
            if (selectedIndex >= 0 && this.Items.Count > 0)
            {
                this.Items[selectedIndex].BackColor = backColor;
                this.Items[selectedIndex].ForeColor = textColor;
                selectedIndex = -1;
            }

            //Select scan item
            selectedIndex = scanIndex;
            if (scanIndex >= 0 && this.Items.Count > 0)
            {
                this.Items[selectedIndex].BackColor = selectedBackColor;
                this.Items[selectedIndex].ForeColor = selectedTextColor;
            }
        }

		/// <summary>
		/// Ends the scan whether or not an item was chosen. It restores the recorded foreground
		/// window, hides the menu, raises ScanEnd, then empties Items. Handlers therefore still see
		/// the items, but scanIndex is already −1.
		/// </summary>
		protected void StopScan()
		{
			m_Trace.TraceOut("ALMEVIKPopupMenu::StopScan", CustomTraceCategory.Function);

			System.Diagnostics.Process p;
			UInt32 pid = 0;
			IntPtr hwnd = IntPtr.Zero;

			hwnd = GetForegroundWindow();
			GetWindowThreadProcessId(hwnd, out pid);

			p = System.Diagnostics.Process.GetProcessById((int)pid);

			m_Trace.TraceOut(" hwnd=" + hwnd.ToString(), CustomTraceCategory.Variable);
			m_Trace.TraceOut(" pid=" + pid.ToString(), CustomTraceCategory.Variable);
			m_Trace.TraceOut(" p=" + p.ProcessName, CustomTraceCategory.Variable);

			if (m_MyWnd != hwnd)
			{
				m_Trace.TraceOut(" !!!!!!!!!! window changed !!!!!!!!!!", CustomTraceCategory.Variable);
				// Brings the recorded window to the top of the Z order without moving or resizing
				// it.
				SetWindowPos(m_MyWnd, HWND_TOP, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
			}
			// Polls up to 10 times at 100 ms, so it waits at most about one second for the
			// recorded window to be foreground. It continues either way.
			for (int i = 0; i < 10; i++)
			{
				hwnd = GetForegroundWindow();
				GetWindowThreadProcessId(hwnd, out pid);

				if (m_MyWnd == hwnd)
				{
					break;
				}

				System.Threading.Thread.Sleep(100);
			}

			scanIndex = -1;
			selectedIndex = -1;
			this.Hide();

			if(this.ScanEnd != null)
			{
				PopupMenuEventArgs e = new PopupMenuEventArgs(this, null, GetDecidedCommand());
				ScanEnd(this, e);
			}
			this.Items.Clear();

			m_Trace.TraceOut("ALMEVIKPopupMenu::StopScan", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// Returns true after moving the highlight one step. For example, with 3 items, a forward
        /// order and ScanoutCount 2, successive calls visit 1, 2, 0, 1, 2, 0, and the next call
        /// calls StopScan and returns false.
        /// </summary>
        public bool ScanNext()
        {
            if(scanIndex < 0)
            {
                return false;
            }

            if(pausing)
            {
                return false;
            }
            
            // scanCount counts completed passes. After ScanoutCount passes the scan ends without a
            // choice when Scanout is on, and restarts at 0 otherwise.
            if(scanCount >= this.ScanoutCount)
            {
                if(scanout)
                {
                    StopScan();
                    return false;
                }
                scanCount = 0;
            }

            // Stepping past either end wraps to the other end and counts one completed pass.
            scanIndex += scanOrder;

            if(scanIndex >= this.Items.Count)
            {
                scanIndex = 0;
                scanCount++;
            }
            else if(scanIndex < 0)
            {
                scanIndex = this.Items.Count - 1;
                scanCount++;
            }

            SelectItem();

            return true;
        }

        /// <summary>
        /// When paused, this resumes at item 0 with the pass count cleared, even if scanOrder is
        /// negative. Otherwise it clicks the scanned item, which routes through Item_Click to
        /// StopScan.
        /// </summary>
        public void ScanDecide()
        {
            if(pausing)
            {
                pausing = false;
                scanCount = 0;
                scanIndex = 0;
                SelectItem();
            }
            else
            {
                if(scanIndex >= 0 && this.Items.Count > 0)
                {
                    this.Items[scanIndex].PerformClick();
                }
            }
        }

        /// <summary>
        /// The Contains check ignores clicks from items that are not in this menu. decidedIndex is
        /// set before StopScan so that ScanEnd carries the chosen command.
        /// </summary>
        private void Item_Click(object sender, EventArgs e)
        {
            if(this.Items.Contains((ToolStripItem)sender))
            {
                decidedIndex = this.Items.IndexOf((ToolStripItem)sender);
                StopScan();
            }
        }

        /// <summary>
        /// Cancels closing caused by clicks elsewhere in the application, so such clicks do not
        /// dismiss the menu.
        /// </summary>
        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            m_Trace.TraceOut("ALMEVIKPopupMenu::OnClosing", CustomTraceCategory.Function);

            m_Trace.TraceOut(" - e.CloseReason = " + e.CloseReason, CustomTraceCategory.Variable);

            if(e.CloseReason == ToolStripDropDownCloseReason.AppClicked)
            {
                e.Cancel = true;
            }
            m_Trace.TraceOut("ALMEVIKPopupMenu::OnClosing", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// A close with no decision and a reason other than an application click or an item click
        /// ends the scan through StopScan, so ScanEnd still fires with a null command.
        /// </summary>
        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            m_Trace.TraceOut("ALMEVIKPopupMenu::OnClosed", CustomTraceCategory.Function);

            m_Trace.TraceOut(" - e.CloseReason = " + e.CloseReason, CustomTraceCategory.Variable);

            if(decidedIndex == -1)
            {
                if(e.CloseReason != ToolStripDropDownCloseReason.AppClicked
                    && e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
                {
                    StopScan();
                }
            }
            m_Trace.TraceOut("ALMEVIKPopupMenu::OnClosed", CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// These getters read the entry at scanIndex from the lists built by LoadMenu, and return
        /// null when no scan is running or there are no items.
        /// </summary>
        public string GetReadoutText()
        {
            if(scanIndex >= 0 && this.Items.Count > 0)
            {
                return readoutTexts[scanIndex];
            }
            return null;
        }

        public string GetHelpText()
        {
            if(scanIndex >= 0 && this.Items.Count > 0)
            {
                return helpTexts[scanIndex];
            }
            return null;
        }

        public string GetShortText()
        {
            if(scanIndex >= 0 && this.Items.Count > 0)
            {
                return this.Items[scanIndex].Text;
            }
            return null;
        }

        /// <summary>
        /// Stays valid after StopScan because only LoadMenu resets decidedIndex.
        /// </summary>
        public XmlElement GetDecidedCommand()
        {
            if(decidedIndex >= 0 && this.Items.Count > 0)
            {
                return commandNodes[decidedIndex];
            }
            return null;
        }
        /// <summary>
        /// Keeps the bottom edge at or above the working-area height minus the offset, and never
        /// above the screen top. For example, a height of 1040 and an offset of −20 give a limit of
        /// 1060, so a 300-high menu ending at 1100 moves to Top 760.
        /// </summary>
        public void CheckGuideArea()
        {
            int bottomline = Screen.PrimaryScreen.WorkingArea.Height - this.workAreaHeightYOffset;
            if (this.Bottom > bottomline)
            {
                this.Top = bottomline - this.Height;
                this.Top = this.Top < 0 ? 0 : this.Top;
            }
        }


        /// <summary>
        /// The setter accepts only values from 1 to 1000. Anything else is ignored, so setting 0
        /// keeps the previous count.
        /// </summary>
        protected int scanoutCount = 2;
        public int ScanoutCount
        {
            get { return scanoutCount; }
            set
            {
                if(0 < value && 1000 >= value)
                {
                    scanoutCount = value;
                }
            }
        }

        /// <summary>
        /// When true, the scan stops after ScanoutCount passes with no choice made. When false, the
        /// pass count resets and scanning continues indefinitely.
        /// </summary>
        protected bool scanout = true;
        public bool Scanout
        {
            get { return scanout; }
            set { scanout = value; }
        }
    }
}
