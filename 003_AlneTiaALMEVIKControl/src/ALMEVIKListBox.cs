/*
 * Provides an owner-drawn WinForms list control that a single switch can drive by scanning.
 * ScanNext moves a highlight (scanIndex) through the items, and ScanDecide either starts that
 * highlight or opens a popup menu whose chosen commands ParseCommands carries out. Setup loads the
 * fonts, colors and popup menu definition from XML settings, and ListItem and the draw handler
 * read them. scanIndex, scanningOrder, scanCount and poppingUp are shared by the scan methods, the
 * draw and help-text methods and the selection handlers. While poppingUp is set, the scan calls go
 * to the popup menu, and focus moves on through apControl when scanning ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AlneTia.DenUtil;

namespace AlneTia.ALMEVIKControl
{
	/// <summary>
	/// Event data for the Command event, holding the command text and the control that produced it.
	/// In ParseCommands that control is the popup menu's sender, not this list.
	/// </summary>
	public class ListBoxEventArgs : EventArgs
	{
		protected string command;
		protected object sender;

		public ListBoxEventArgs(object sender, string command)
		{
			this.command = command;
			this.sender = sender;
		}

		public string Command
		{
			get { return command; }
		}

		public object Sender
		{
			get{ return sender; }
		}
	}

	/// <summary>
	/// The WinForms ListBox does the storing, selecting and scrolling. This control adds the scan
	/// highlight, item drawing and the popup command menu on top of it.
	/// </summary>
	public class ALMEVIKListBox : UserControl, IKEDControl, IKEDScanGroup
	{
		private CustomTrace m_Trace = new CustomTrace();

		/// <summary>
		/// Counts how many times the highlight has wrapped past an end of the list since the count
		/// was last reset. ScanNext compares it with ScanoutCount.
		/// </summary>
		protected int scanCount;
		/// <summary>
		/// Step added to scanIndex on each ScanNext: 1 scans forward and -1 scans backward.
		/// </summary>
		protected int scanningOrder = 1;
		/// <summary>
		/// Index of the highlighted item. Any negative value means scanning is stopped (see
		/// ScanStopping).
		/// </summary>
		protected int scanIndex = -1;
		/// <summary>
		/// Position saved by PauseScan. ScanDecide resumes from it and then resets it to -1.
		/// </summary>
		protected int oldscanIndex = -1;

		private bool canFocus = true;
		public bool CanFocus
		{
			get { return this.canFocus; }
			set { this.canFocus = value; }
		}

		/// <summary>
		/// One entry in the list. Its colors come from the parent control's settings unless
		/// TextColor is set on the item itself. listBox1 stores the ListItem objects directly, so
		/// ToString supplies the text the ListBox uses.
		/// </summary>
		public class ListItem
		{
			protected string text;
			public string helpText;
			public string readoutText;
			protected Image image;
			protected Image selectedImage;
			protected ALMEVIKListBox parent;
			protected Font textFont;
			protected Color textColor;
			protected object tag;

			public Font TextFont
			{
				get { return textFont; }
				set { textFont = value; }
			}

			public Color TextColor
			{
				get { return textColor; }
				set { textColor = value; }
			}

			public string Text
			{
				get { return text; }
			}

			public Image Image
			{
				get { return image; }
			}
			public Image SelectedImage
			{
				get { return selectedImage; }
			}
			public bool Selected
			{
				// Asks the parent's ListBox whether this object is in its selection, so an item
				// that has not been added reads as not selected.
				get { return this.parent.listBox1.SelectedItems.Contains(this); }
			}

			public object Tag
			{
				get { return tag; }
				set { tag = value; }		// tag に 設定
			}

			public ALMEVIKListBox Parent
			{
				get { return parent; }
			}

			public ListItem(ALMEVIKListBox parent)
			{
				this.parent = parent;
			}
			public ListItem(ALMEVIKListBox parent, string text, Image image)
			{
				this.parent = parent;
				this.text = text;
				this.image = image;
			}
			public ListItem(ALMEVIKListBox parent, string text, Image image, Image simage)
			{
				this.parent = parent;
				this.text = text;
				this.image = image;
				this.selectedImage = simage;
			}
			public ListItem(ALMEVIKListBox parent, string text, string helpText, string readoutText, Image image, Image simage)
			{
				this.parent = parent;
				this.text = text;
				this.helpText = helpText;
				this.readoutText = readoutText;
				this.image = image;
				this.selectedImage = simage;
			}

			/// <summary>
			/// テキスト表示色を返す.
			/// </summary>
			public Color GetTextColor(bool scanning)
			{
				Color color;

				// 項目個別の色が設定されていればそれを使う
				if (this.textColor.IsEmpty == false) { return this.textColor; }

				if (scanning == true)
				{
					if (Selected == true)
					{
						color = this.parent.scanningSelectedTextColor;
					}
					else
					{
						color = this.parent.scanningTextColor;
					}
				}
				else
				{
					if (Selected == true)
					{
						color = this.parent.selectedTextColor;
					}
					else
					{
						color = this.parent.textColor;
					}
				}

				return color;
			}

			/// <summary>
			/// 表示色を返す.
			/// </summary>
			public Color GetBackColor(bool scanning)
			{
				Color color;
				if (scanning == true)
				{
					if (Selected == true)
					{
						color = this.parent.scanningSelectedBackColor;
					}
					else
					{
						color = this.parent.scanningBackColor;
					}
				}
				else
				{
					if (Selected == true)
					{
						color = this.parent.selectedBackColor;
					}
					else
					{
						color = this.parent.backColor;
					}
				}

				return color;
			}

			public override string ToString()
			{
				return this.text;
			}
			/// <summary>
			/// テキストを返す.
			/// </summary>
			public string GetShortText()
			{
				return this.text;
			}
			/// <summary>
			/// HelpText を返す.
			/// </summary>
			public string GetHelpText()
			{
				return this.helpText;
			}
			/// <summary>
			/// ReadoutText を返す.
			/// </summary>
			public string GetReadoutText()
			{
				return this.readoutText;
			}

			/// <summary>
			/// The row height is the tallest of the list font's height and the two images. Example:
			/// a 12-pixel font with a 32-pixel image gives 32.
			/// </summary>
			public int GetItemHeight()
			{
				int height = parent.listBox1.Font.Height;
				if (image != null && height < image.Height) { height = image.Height; }
				if (selectedImage != null && height < selectedImage.Height) { height = selectedImage.Height; }

				return height;
			}
		}

		protected Font textFont;
		/// <summary>
		/// In Setup this falls back to TextFont queried with scaleRatio when SizedTextFont is not
		/// configured.
		/// </summary>
		protected Font sizedTextFont;	// （縮小表示時の）テキストフォント

		protected Color textColor;
		protected Color selectedTextColor;
		protected Color scanningTextColor;
		protected Color scanningSelectedTextColor;

		protected Color backColor;
		protected Color selectedBackColor;
		protected Color scanningBackColor;
		protected Color scanningSelectedBackColor;

		protected static int imageMargin = 10;

		/// <summary>
		/// Read by listBox1_DrawItem to paint every row in scanning colors while scanning is
		/// stopped. ScanGetFocus and ScanLoseFocus clear it.
		/// </summary>
		protected bool fullControlSelected = false;
		protected string helpText;

		protected double scaleRatio;
		protected bool scalable = false;

		/// <summary>
		/// Width of the widest image among the added items. DrawItem uses it as the text's left
		/// offset so that all texts line up. It only grows until Clear resets it.
		/// </summary>
		protected int imageWidth = 0;

		protected bool scanout = true;
		/// <summary>
		/// Number of wraps after which ScanNext ends the scan. The ScanoutCount setter limits it to
		/// 1..1000.
		/// </summary>
		protected int scanoutCount = 2;

		protected XmlElement applicationSetting;
		protected XmlElement controlSetting;
		protected List<XmlElement> defaults;

		protected ALMEVIKPopupMenu popupMenuControl = new ALMEVIKPopupMenu();
		/// <summary>
		/// True while the popup menu is shown. ScanNext, ScanDecide and the text getters then
		/// forward to popupMenuControl, and listBox1_SelectedIndexChanged ignores selection
		/// changes.
		/// </summary>
		protected bool poppingUp = false;
		protected List<XmlElement> defaultsForPopup;

		protected bool multiSelectable;
		protected bool sortItem;

		/// <summary>
		/// Set between BeginUpdate and EndUpdate so Redraw skips invalidating. It is a plain flag,
		/// so a single EndUpdate clears it.
		/// </summary>
		protected bool stopUpdate = false;

		protected Form form;
		protected SettingInfoManager settingManager;
		protected IKEDAPControl apControl;

		/// <summary>
		/// ParseCommands compares these strings with the InnerText of each LocalCommand node, so
		/// menu XML must use exactly these texts for the built-in behaviors.
		/// </summary>
		public static string decideStr = "確定";
		public static string nextDecideStr = "次候補";
		public static string prevDecideStr = "前候補";
		public static string returnStr = "戻る";
		public static string readoutStr = "音声";
		public static string delTeikeiStr = "句削除";
		public static string nextPageStr = "次頁";
		public static string prevPageStr = "前頁";

		/* イベント */
		private EventHandler selectedItemChangedHandler;
		/// <summary>
		/// The add and remove accessors swap the delegate with Interlocked.CompareExchange. If
		/// another thread changes the field between the read and the swap, the loop retries with
		/// the new value, so no subscription is lost.
		/// </summary>
		public event EventHandler SelectedItemChanged
		{
			add
			{
				EventHandler eh_old;
				EventHandler eh_new;

				do
				{
					eh_old = this.selectedItemChangedHandler;
					eh_new = (EventHandler)System.Delegate.Combine(eh_old, value);
				}
				while(System.Threading.Interlocked.CompareExchange(ref this.selectedItemChangedHandler, eh_new, eh_old) != eh_old);
			}
			remove
			{
				EventHandler eh_old;
				EventHandler eh_new;

				do
				{
					eh_old = this.selectedItemChangedHandler;
					eh_new = (EventHandler)System.Delegate.Remove(eh_old, value);
				}
				while(System.Threading.Interlocked.CompareExchange(ref this.selectedItemChangedHandler, eh_new, eh_old) != eh_old);
			}

		}

		private EventHandler commandHandler;
		public event EventHandler Command
		{
			add
			{
				EventHandler eh_old;
				EventHandler eh_new;

				do
				{
					eh_old = this.commandHandler;
					eh_new = (EventHandler)System.Delegate.Combine(eh_old, value);
				}
				while(System.Threading.Interlocked.CompareExchange(ref this.commandHandler, eh_new, eh_old) != eh_old);
			}
			remove
			{
				EventHandler eh_old;
				EventHandler eh_new;

				do
				{
					eh_old = this.commandHandler;
					eh_new = (EventHandler)System.Delegate.Remove(eh_old, value);
				}
				while(System.Threading.Interlocked.CompareExchange(ref this.commandHandler, eh_new, eh_old) != eh_old);
			}
		}

		/* 決定イベントが発生した時に必ず呼ばれるデリゲート */
		private EventHandler scanDecideHandler;
		public event EventHandler GetScanDecide
		{
			add
			{
				EventHandler eh_old;
				EventHandler eh_new;

				do
				{
					eh_old = this.scanDecideHandler;
					eh_new = (EventHandler)System.Delegate.Combine(eh_old, value);
				}
				while(System.Threading.Interlocked.CompareExchange(ref this.scanDecideHandler, eh_new, eh_old) != eh_old);
			}
			remove
			{
				EventHandler eh_old;
				EventHandler eh_new;
	
				do
				{
					eh_old = this.scanDecideHandler;
					eh_new = (EventHandler)System.Delegate.Remove(eh_old, value);
				}
				while(System.Threading.Interlocked.CompareExchange(ref this.scanDecideHandler, eh_new, eh_old) != eh_old);
			}
		}

		/// <summary>
		/// When true, a mouse click on an item acts like ScanDecide on that item (see
		/// listBox1_Click).
		/// </summary>
		bool mouseClickMenu = false;

		protected XmlElement popupMenuInfo;
		/// <summary>
		/// Menu that PopupMenu loads. SetPopupMenuInfo can replace it, and passing null restores
		/// popupMenuInfo.
		/// </summary>
		private XmlElement activePopupMenuInfo;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ListBox listBox1;

		public ALMEVIKListBox()
		{
			InitializeComponent();

			// Variable owner drawing makes the ListBox ask listBox1_MeasureItem for each row's
			// height and listBox1_DrawItem for its painting.
			this.listBox1.DrawMode = DrawMode.OwnerDrawVariable;
		}

		/// <summary>
		/// form and apControl are stored before the inner Setup runs because it reads form's name
		/// for the popup defaults. The ScanEnd handler and the registration with apControl happen
		/// only when a form is given.
		/// </summary>
		public void Setup(Form newForm, IKEDAPControl newApControl, string type, XmlElement newApplicationSetting, XmlElement newControlSetting, List<XmlElement> newDefaults)
		{
			if (newForm != null)
			{
				form = newForm;
				apControl = newApControl;
			}

			this.Setup(type, newApplicationSetting, newControlSetting, newDefaults);

			if (newForm != null)
			{
				this.popupMenuControl.ScanEnd += new System.EventHandler(this.popupMenu_ScanStop);

				if (apControl != null)
				{
					apControl.RegisterControl(form, this);
				}
			}
		}

		public void Setup(string type, XmlElement newApplicationSetting, XmlElement newControlSetting, List<XmlElement> newDefaults)
		{
			applicationSetting = newApplicationSetting;
			controlSetting = newControlSetting;
			defaults = newDefaults;

			// A null type gives a null group path. Otherwise settings come from the Settings
			// element whose Type attribute matches.
			string groupPath = type == null ? null : "Settings[@Type='" + type + "']";

			// The form's own defaults are used only when a form is set.
			defaultsForPopup = ALMEVIKUtils.GetDefaultsForControl(form?.Name, "PopupMenu");
			XmlElement settingBase = null;
			settingBase = controlSetting;
			if (settingBase != null)
			{
				XmlElement popup = (XmlElement)settingBase.SelectSingleNode("AppearanceDefaults/PopupMenu");
				if (popup != null)
				{
					// Inserted at index 0 so that the control's own PopupMenu appearance comes
					// before the form-level defaults in the list passed to the popup.
					defaultsForPopup.Insert(0, popup);
				}
			}
			popupMenuControl.Setup(type, null, defaultsForPopup);

			settingManager = new SettingInfoManager(groupPath, settingBase, defaults);

			scaleRatio = settingManager.QueryDouble("ScaleRatio", 1.0);

			textFont = settingManager.QueryFont("TextFont", 1.0);
			sizedTextFont = settingManager.QueryFont("SizedTextFont", 1.0);
			// When only TextFont is configured, the reduced font is TextFont queried again with
			// scaleRatio in place of 1.0.
			if (sizedTextFont == null && textFont != null)
			{
				sizedTextFont = settingManager.QueryFont("TextFont", scaleRatio);
			}

			textColor = settingManager.QueryColor("TextColor");
			selectedTextColor = settingManager.QueryColor("SelectedTextColor");
			// Each selected or scanning variant falls back to the base color when unset. Example:
			// with only TextColor and BackColor configured, all four text colors and all four back
			// colors are those two.
			if (selectedTextColor.IsEmpty) { selectedTextColor = textColor; }

			scanningTextColor = settingManager.QueryColor("ScanningTextColor");
			if (scanningTextColor.IsEmpty) { scanningTextColor = textColor; }

			scanningSelectedTextColor = settingManager.QueryColor("ScanningSelectedTextColor");
			if (scanningSelectedTextColor.IsEmpty) { scanningSelectedTextColor = textColor; }

			backColor = settingManager.QueryColor("BackColor");
			selectedBackColor = settingManager.QueryColor("SelectedBackColor");
			if (selectedBackColor.IsEmpty) { selectedBackColor = backColor; }

			scanningBackColor = settingManager.QueryColor("ScanningBackColor");
			if (scanningBackColor.IsEmpty) { scanningBackColor = backColor; }

			scanningSelectedBackColor = settingManager.QueryColor("ScanningSelectedBackColor");
			if (scanningSelectedBackColor.IsEmpty) { scanningSelectedBackColor = backColor; }

			// 視線入力切替対応
			string useGazeInput = ALMEVIKUtils.GetApplicationPropertyString("UseGazeInputDevice");
			// The property matches case-insensitively, so "TRUE" also picks the gaze-input popup.
			// Null, empty or any other value picks decidePopup.
			if (!string.IsNullOrEmpty(useGazeInput) && string.Compare(useGazeInput, "true", true) == 0)
			{
				popupMenuInfo = settingManager.Query("Menu[@Name='GazeInputDecidePopup']");
			}
			else
			{
				popupMenuInfo = settingManager.Query("Menu[@Name='decidePopup']");
			}
			activePopupMenuInfo = popupMenuInfo;

			scaleRatio = settingManager.QueryDouble("ScaleRatio", 1.0);

			multiSelectable = settingManager.QueryBool("MultiSelectable");
			scalable = settingManager.QueryBool("ExpandItem");
			sortItem = settingManager.QueryBool("SortItems");
			helpText = settingManager.QueryString("HelpText");

			listBox1.Sorted = sortItem;
			// MultiSimple lets each click toggle an item, and One allows a single selection.
			listBox1.SelectionMode = multiSelectable ? SelectionMode.MultiSimple : SelectionMode.One;
			listBox1.BackColor = backColor;
			listBox1.ForeColor = textColor;
			listBox1.Font = textFont;
		}

		/// <summary>
		/// Resets imageWidth along with the items because AdjustSize only ever widens it.
		/// </summary>
		public void Clear()
		{
			listBox1.Items.Clear();
			imageWidth = 0;
		}

		public ListItem GetListItem()
		{
			return new ListItem(this);
		}

		public ListItem GetListItem(string text, Image image)
		{
			return new ListItem(this, text, image);
		}

		public ListItem GetListItem(string text, Image image, Image simage)
		{
			return new ListItem(this, text, image, simage);
		}

		public ListItem GetListItem(string text, string helpText, string readoutText, Image image, Image simage)
		{
			return new ListItem(this, text, helpText, readoutText, image, simage);
		}

		/// <summary>
		/// Widens imageWidth to fit the item's normal or selected image. Example: items with 16-
		/// and 24-pixel-wide images leave it at 24.
		/// </summary>
		protected void AdjustSize(ListItem item)
		{
			if (item.Image != null && item.Image.Width > imageWidth) { imageWidth = item.Image.Width; }
			if (item.SelectedImage != null && item.SelectedImage.Width > imageWidth) { imageWidth = item.SelectedImage.Width; }
		}

		public void Add(ListItem item)
		{
			listBox1.Items.Add(item);
			AdjustSize(item);
			// Redraw does nothing while BeginUpdate is in effect, so a batch of Adds repaints once
			// at EndUpdate.
			Redraw();
		}

		public void Add(string text, Image image)
		{
			ListItem item = GetListItem(text, image);
			Add(item);
		}

		public void Add(string text, Image image, Image simage)
		{
			ListItem item = GetListItem(text, image, simage);
			Add(item);
		}

		public void Add(string text, string helpText, string readoutText, Image image, Image simage)
		{
			ListItem item = GetListItem(text, helpText, readoutText, image, simage);
			Add(item);
		}

		public void AddTop(string text, Image image)
		{
			ListItem item = GetListItem(text, image);
			AddTop(item);
		}

		public void AddTop(ListItem item)
		{
			listBox1.Items.Insert(0, item);
			AdjustSize(item);
			Redraw();
		}

		public void AddTop(string text, string helpText, string readoutText, Image image, Image simage)
		{
			ListItem item = GetListItem(text, helpText, readoutText, image, simage);
			AddTop(item);
		}

		public void Insert(int index, ListItem item)
		{
			listBox1.Items.Insert(index, item);
			AdjustSize(item);
			Redraw();
		}

		/// <summary>
		/// TopIndex is saved before the removal and restored afterwards so the visible part of the
		/// list does not jump. It is restored only while enough items remain. scanIndex is pulled
		/// back onto the last item if it now points past the end. Example: 5 items, scanIndex 4,
		/// remove index 2: 4 items left, so scanIndex becomes 3. An emptied list gives -1, which
		/// means stopped.
		/// </summary>
		public void RemoveAt(int index)
		{
			int top = listBox1.TopIndex;

			listBox1.Items.RemoveAt(index);
			if (listBox1.Items.Count <= scanIndex) { scanIndex = listBox1.Items.Count - 1; }
			Redraw();

			if (0 < listBox1.Items.Count && listBox1.Items.Count > top)
			{
				listBox1.TopIndex = top;
			}
		}

		public void Remove(ListItem item)
		{
			RemoveAt(IndexOf(item));
		}

		public int IndexOf(ListItem item)
		{
			return listBox1.Items.IndexOf(item);
		}

		public int GetCount()
		{
			return listBox1.Items.Count;
		}

		public ListItem GetItem(int index)
		{
			// Out-of-range indexes, including -1, give null instead of throwing. The draw and text
			// methods rely on this.
			if (index < 0 || index >= listBox1.Items.Count) { return null; }
			return (ListItem)listBox1.Items[index];
		}

		public ListItem GetSelectedItem()
		{
			// With multiple selection the ListBox reports its first selected item here.
			// GetSelectedItems returns all of them.
			return (ListItem)listBox1.SelectedItem;
		}

		public int GetSelectedItemIndex()
		{
			ListItem item = GetSelectedItem();
			if (item == null) { return -1; }
			return listBox1.Items.IndexOf(item);
		}

		public string GetSelectedItemText()
		{
			ListItem item = GetSelectedItem();
			if (item == null) { return null; }
			return item.Text;
		}

		public List<ListItem> GetSelectedItems()
		{
			List<ListItem> items = new List<ListItem>();
			foreach(ListItem item in listBox1.SelectedItems)
			{
				items.Add(item);
			}
			return items;
		}

		/// <summary>
		/// Indexes outside the list are ignored. This includes the -1 that the ListItem overload
		/// gets for an item that is not in the list.
		/// </summary>
		public void SetSelected(int index, bool selected)
		{
			if (index >= 0 && index < listBox1.Items.Count)
			{
				listBox1.SetSelected(index, selected);
			}
		}

		public void SetSelected(ListItem item, bool selected)
		{
			SetSelected(listBox1.Items.IndexOf(item), selected);
		}

		public void BeginUpdate()
		{
			this.stopUpdate = true;
			listBox1.BeginUpdate();
		}

		public void EndUpdate()
		{
			this.stopUpdate = false;
			listBox1.EndUpdate();
		}

		private void popupMenu_ScanStop(object sender, System.EventArgs e)
		{
			// The popup raises ScanEnd with PopupMenuEventArgs. A null Commands means the menu was
			// cancelled.
			PopupMenuEventArgs popupe = (PopupMenuEventArgs)e;
			if (popupe.Commands != null)
			{
				ParseCommands((XmlElement)popupe.Commands, (Control)sender);
			}

			if (popupe.Commands == null)
			{
				/* キャンセル */
				this.scanIndex = this.listBox1.SelectedIndex;
				this.listBox1.SelectedIndex = -1;
			}

			// Cleared after ParseCommands and the cancel, so SelectedIndex changes made by either are
			// ignored by listBox1_SelectedIndexChanged.
			this.poppingUp = false;
		}

		/// <summary>
		/// Only LocalCommand children are acted on. The built-in texts change scanning here, and
		/// any other text is passed unchanged to the Command event. This runs while poppingUp is
		/// still set, because popupMenu_ScanStop clears it afterwards.
		/// </summary>
		protected void ParseCommands(XmlElement commandNode, Control sender)
		{
			if (commandNode == null) { return; }

			foreach (XmlNode node in commandNode.ChildNodes)
			{
				string name = node.Name;

				if (name == "LocalCommand")
				{
					if (node.InnerText == decideStr)
					{
						this.scanningOrder = 1;
						// Selects the highlighted item before raising Command so handlers can read
						// it through GetSelectedItem. Scanning then stops and focus moves to the
						// next control.
						this.listBox1.SetSelected(scanIndex, true);

						if (this.commandHandler != null)
						{
							ListBoxEventArgs eventArgs = new ListBoxEventArgs(sender, node.InnerText);
							this.commandHandler(this, eventArgs);
						}
						this.StopScan();
						this.MoveToNextControl();
					}
					else if (node.InnerText == nextDecideStr)
					{
						this.listBox1.SelectedIndex = -1;
						this.scanningOrder = 1;
						// scanCount is reset before and after the step. ScanNext is called while
						// poppingUp is still set, so that call is forwarded to
						// popupMenuControl.ScanNext.
						this.scanCount = 0;
						ScanNext();
						this.scanCount = 0;
					}
					else if (node.InnerText == prevDecideStr)
					{
						this.listBox1.SelectedIndex = -1;
						this.scanningOrder = -1;
						this.scanCount = 0;
						ScanNext();
						this.scanCount = 0;

					}
					else if (node.InnerText == returnStr)
					{
						this.scanningOrder = 1;

						if (this.commandHandler != null)
						{
							ListBoxEventArgs eventArgs = new ListBoxEventArgs(sender, node.InnerText);
							this.commandHandler(this, eventArgs);
						}
						this.StopScan();
						this.MoveToNextControl();
					}
					else if (node.InnerText == readoutStr)
					{
						this.listBox1.SelectedIndex = -1;
						ListBoxEventArgs eventArgs = new ListBoxEventArgs(sender, node.InnerText);
						if (this.commandHandler != null)
						{
							this.commandHandler(this, eventArgs);
						}
					}
					else if (node.InnerText == delTeikeiStr)
					{
						this.listBox1.SelectedIndex = -1;
						ListBoxEventArgs eventArgs = new ListBoxEventArgs(sender, node.InnerText);
						if (this.commandHandler != null)
						{
							this.commandHandler(this, eventArgs);
						}
					}
					else if (node.InnerText == nextPageStr)
					{
						this.listBox1.SelectedIndex = -1;
						this.scanningOrder = 1;
						// ScanNextPage does not check poppingUp, so this jumps the list page
						// forward (or backward below) directly.
						this.ScanNextPage();
						this.scanCount = 0;
					}
					else if (node.InnerText == prevPageStr)
					{
						this.listBox1.SelectedIndex = -1;
						this.scanningOrder = -1;
						this.ScanNextPage();
						this.scanCount = 0;
					}
					else
					{
						if (this.commandHandler != null)
						{
							ListBoxEventArgs eventArgs = new ListBoxEventArgs(sender, node.InnerText);
							this.commandHandler(this, eventArgs);
						}
					}
				}
			}
		}

		/// <summary>
		/// Invalidating makes the ListBox repaint, which runs listBox1_DrawItem for each visible
		/// row.
		/// </summary>
		protected void Redraw()
		{

			if (this.stopUpdate == false)
			{
				listBox1.Invalidate();
			}
		}

		protected bool ScanStopping()
		{
			return scanIndex < 0;
		}

		public void StopScan()
		{
			scanIndex = -1;
			Redraw();
		}
		/// <summary>
		/// Unlike StopScan, the position is kept in oldscanIndex so the next ScanDecide resumes
		/// there instead of at an end.
		/// </summary>
		public void PauseScan()
		{
			oldscanIndex = scanIndex;
			scanIndex = -1;
			Redraw();
		}
		/// <summary>
		/// Does nothing when no apControl was given to Setup.
		/// </summary>
		public void MoveToNextControl()
		{
			if (apControl != null)
			{
				apControl.AdvanceControlFocus(form, this);
			}
		}

		/// <summary>
		/// True when every row from top through index fits in the client height. A partly shown row
		/// counts as not visible. Example: rows 20 high in a 50-pixel list: top 0, index 1 sums to
		/// 40 (true), and index 2 sums to 60 (false).
		/// </summary>
		protected bool isVisible(int top, int index, int[] heights)
		{
			if (index < top) { return false; }

			int height = 0;
			for (int i = top; i <= index; i++)
			{
				height += heights[i];
			}

			if (height <= this.listBox1.ClientSize.Height) { return true; }
			return false;
		}

		/// <summary>
		/// Counts how many rows fit starting from row 0, not from TopIndex, and ScanNextPage uses
		/// it as the page size. Example: ten 20-pixel rows in a 50-pixel list give 2. If all rows
		/// fit, the item count is returned.
		/// </summary>
		private int GetDrawItemCount()
		{
			int itemCount = this.GetCount();
			if (itemCount <= 0) { return 0; }

			int[] heights = new int[itemCount];
			for (int i = 0; i < this.listBox1.Items.Count; i++)
			{
				heights[i] = this.listBox1.GetItemHeight(i);
			}

			//１つ目の要素が入るかどうかは確認しないのでforループは１から開始
			for (int count = 1; count < itemCount; count++)
			{
				if (this.isVisible(0, count, heights) == false)
				{
					return count;
				}
			}
			return itemCount;
		}
		/// <summary>
		/// Scrolls so that the highlighted row and its neighbor in the scan direction are both
		/// fully shown, so the next step is already visible. Row 0 always scrolls to the top.
		/// </summary>
		protected void EnsureItem()
		{
			if (scanIndex == 0)
			{
				listBox1.TopIndex = 0;
				return;
			}
			else if (scanningOrder < 0 && scanIndex <= listBox1.TopIndex)
			{
				listBox1.TopIndex = scanIndex - 1;
				return;
			}

			int[] heights = new int[listBox1.Items.Count];
			int i;
			for (i = 0; i < listBox1.Items.Count; i++)
			{
				heights[i] = listBox1.GetItemHeight(i);
			}

			if (this.scanningOrder < 0)
			{
				if(this.isVisible(this.listBox1.TopIndex, this.scanIndex - 1, heights) == true && 
					this.isVisible(this.listBox1.TopIndex, this.scanIndex, heights) == true)
				{
					//画面がスクロールされていない
					return;
				}
				// Searches for the first top index, starting from the current one, at which both
				// the highlighted row and the row before it fit.
				for(int index = this.listBox1.TopIndex;index < this.listBox1.Items.Count;index++)
				{
					if(this.isVisible(index, this.scanIndex - 1, heights) == true &&
						this.isVisible(index, this.scanIndex, heights) == true)
					{
						this.listBox1.TopIndex = index;
						break;
					}
				}
			}
			else
			{
				// The forward neighbor is clamped to the last row, so at the end only the
				// highlighted row itself has to fit.
				int index = this.scanIndex + 1;
				if(index >= this.listBox1.Items.Count)
				{
					index = this.listBox1.Items.Count - 1;
				}
				if (this.isVisible(this.listBox1.TopIndex, index, heights) == true && 
					this.isVisible(this.listBox1.TopIndex, this.scanIndex, heights) == true)
				{
					//画面がスクロールされていない
					return;
				}
				// Searches from row 0 for the smallest top index at which both rows fit, so
				// scrolling back is also possible.
				for (int all = 0; all < this.listBox1.Items.Count; all++)
				{
					if (this.isVisible(all, index, heights) == true &&
						this.isVisible(all, this.scanIndex, heights) == true)
					{
						this.listBox1.TopIndex = all;
						break;
					}
				}
			}
			return;
		}

		/// <summary>
		/// poppingUp is set before the menu is shown so that scan input arriving from then on goes
		/// to the popup.
		/// </summary>
		protected void PopupMenu(Control sender)
		{
			this.poppingUp = true;
			this.popupMenuControl.LoadMenu(this.activePopupMenuInfo);
			this.popupMenuControl.ShowLayout(sender);
		}

		public bool ScanNext()
		{

			if (poppingUp == true)
			{
				return popupMenuControl.ScanNext();
			}

			else
			{

				if (ScanStopping())
				{
					MoveToNextControl();
					return false;
				}

				// Ends the scan once the highlight has wrapped ScanoutCount times. Example: 3
				// items, ScanoutCount 2, starting from index 0 going forward: calls give 1, 2, 0
				// (count 1), 1, 2, 0 (count 2), and the seventh call stops the scan and moves
				// focus. With Scanout off, the count just restarts.
				if (scanCount >= ScanoutCount)
				{
					if (scanout)
					{
						StopScan();
						MoveToNextControl();
						return true;
					}
					else { scanCount = 0; }
				}

				scanIndex += scanningOrder;
				// Stepping past either end wraps to the other end and counts one wrap.
				if (scanIndex >= listBox1.Items.Count) { scanIndex = 0; scanCount++; }
				else if (scanIndex < 0) { scanIndex = listBox1.Items.Count - 1; scanCount++; }
				EnsureItem();
				Redraw();

			}

			return true;
		}

		/// <summary>
		/// 次ページ or 前ページ に切り替える.
		/// </summary>
		private bool ScanNextPage()
		{
			int drawitem = this.GetDrawItemCount();
			if (drawitem <= 0)
			{
				this.scanIndex = 0;
				this.listBox1.TopIndex = 0;
				this.Redraw();
				return true;
			}
			int itemCount = this.GetCount();
			// When every item fits there is only one page, so the jump always goes to the first
			// item.
			if (itemCount == drawitem)
			{
				this.scanIndex = 0;
				this.listBox1.TopIndex = 0;
				this.Redraw();
				return true;
			}
			int max = itemCount - drawitem;
			int number = 0;
			if (this.scanningOrder > 0)
			{
				number = this.listBox1.TopIndex + drawitem;
				number = number >= itemCount ? 0 : number;
				number = number > max ? max : number;
			}
			else
			{
				number = this.listBox1.TopIndex - drawitem;
				if (number < 0)
				{
					number = this.listBox1.TopIndex != 0 ? 0 : max;
				}
			}
			this.scanIndex = number;
			this.listBox1.TopIndex = this.scanIndex;
			this.Redraw();
			return true;
		}

		/// <summary>
		/// GetScanDecide is raised on every call, before any other work. A stopped control starts
		/// or resumes scanning, a scanning control opens its popup menu, and an open popup receives
		/// the decision.
		/// </summary>
		public void ScanDecide()
		{

			// フォーカス移動時にかな漢字候補欄の設定を行うイベント
			if (this.scanDecideHandler != null)
			{
				this.scanDecideHandler(this, EventArgs.Empty);
			}

			if (this.poppingUp == true)
			{
				this.popupMenuControl.ScanDecide();
			}
			else
			{
				if (ScanStopping())
				{
					if (-1 == this.oldscanIndex)
					{
						// A fresh forward scan highlights item 0 at once. A fresh backward scan
						// starts one past the end, so the first ScanNext wraps nothing and lands
						// on the last item.
						if (this.scanningOrder == 1)
						{
							scanIndex = 0;
						}
						else
						{
							scanIndex = listBox1.Items.Count;
						}
					}
					else
					{
						this.scanIndex = this.oldscanIndex;
						this.oldscanIndex = -1;
					}
					scanCount = 0;
					Redraw();
				}
				else { PopupMenu(this); }
			}
		}
		public void ScanGetFocus()
		{
			this.BringToFront();
			fullControlSelected = false;
			Redraw();
		}
		public void ScanLoseFocus()
		{
			// poppingUp is cleared before the selection is cleared, so
			// listBox1_SelectedIndexChanged does process that change.
			if (poppingUp == true)
			{
				this.poppingUp = false;
				this.popupMenuControl.Hide();
				this.listBox1.SelectedIndex = -1;
			}

			fullControlSelected = false;
			StopScan();
		}

		public string GetHelpText()
		{
			if (poppingUp == true)
			{
				return popupMenuControl.GetHelpText();
			}

			else
			{
				// scanIndex is normally -1 or a valid row. Any other value, such as the item count
				// set by a backward ScanDecide, returns the control-level HelpText.
				if (scanIndex >= 0 && scanIndex < listBox1.Items.Count)
				{
					return GetItem(scanIndex).GetHelpText();
				}
				else if (-1 == scanIndex)
				{
					return null;
				}
				else
				{
					return helpText;
				}
			}
		}
		public string GetReadoutText()
		{
			if (poppingUp == true)
			{
				return popupMenuControl.GetReadoutText();
			}

			else
			{
				if (scanIndex >= 0 && scanIndex < listBox1.Items.Count)
				{
					return GetItem(scanIndex).GetReadoutText();
				}
				else
				{
					return null;
				}
			}
		}
		public string GetShortText()
		{
			if (poppingUp == true)
			{
				return popupMenuControl.GetShortText();
			}
			else
			{
				if (scanIndex >= 0 && scanIndex < listBox1.Items.Count)
				{
					return GetItem(scanIndex).GetShortText();
				}
				return null;
			}
		}

		private void listBox1_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			ListItem item = GetItem(e.Index);
			if (item == null) { return; }

			// A row is drawn in scanning colors when it is the highlighted row, or when
			// fullControlSelected is set while scanning is stopped.
			Color backColor = item.GetBackColor(e.Index == scanIndex || (fullControlSelected && ScanStopping()));
			Color textColor = item.GetTextColor(e.Index == scanIndex || (fullControlSelected && ScanStopping()));

			Brush backBrush = new SolidBrush(backColor);
			Brush textBrush = new SolidBrush(textColor);
			Font font = item.TextFont;
			if (font == null) { font = e.Font; }

			e.Graphics.FillRectangle(backBrush, e.Bounds);
			// A selected row shows its selected image and falls back to the normal image if it has
			// none.
			if (item.Selected)
			{
				if (item.SelectedImage != null)
				{
					e.Graphics.DrawImage(item.SelectedImage, new Point(e.Bounds.Left, e.Bounds.Top));
				}
				else if (item.Image != null)
				{
					e.Graphics.DrawImage(item.Image, new Point(e.Bounds.Left, e.Bounds.Top));
				}
			}
			else if (item.Image != null)
			{
				e.Graphics.DrawImage(item.Image, new Point(e.Bounds.Left, e.Bounds.Top));
			}
			if (item.Text != null)
			{
				// Text starts after imageWidth, the widest image in the list, not after this row's
				// own image, so all texts align.
				e.Graphics.DrawString(item.Text, font, textBrush, e.Bounds.Left + item.Parent.imageWidth, e.Bounds.Top);
			}
			backBrush.Dispose();
			textBrush.Dispose();
		}

		/// <summary>
		/// Called for each row because of OwnerDrawVariable. The height is the tallest of the font
		/// and the row's images.
		/// </summary>
		private void listBox1_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			ListItem item = GetItem(e.Index);
			e.ItemHeight = item.GetItemHeight();
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_Trace.TraceOut("ALMEVIKListBox::listBox1_SelectedIndexChanged", CustomTraceCategory.Function);

			if (poppingUp == true)
			{
				m_Trace.TraceOut("ALMEVIKListBox::listBox1_SelectedIndexChanged", CustomTraceCategory.RetValue);
				return;
			}

			// A selection made while another control holds scan focus takes the focus for this
			// control and resets the scan state.
			if (apControl != null && apControl.GetActiveControl() != this)
			{
				apControl.DemandScanFocus(form, this, false);
				scanCount = 0;
				scanIndex = -1;
				scanningOrder = 1;
			}
			// scanIndex follows the selection, and StopScan then clears it, so a mouse selection
			// ends any running scan before SelectedItemChanged is raised.
			if (listBox1.SelectedIndex != scanIndex)
			{
				scanIndex = listBox1.SelectedIndex;
			}
			if (!ScanStopping())
			{
				StopScan();
			}
			Redraw();

			if (this.selectedItemChangedHandler != null)
			{
				this.selectedItemChangedHandler(this, e);
			}

			m_Trace.TraceOut("ALMEVIKListBox::listBox1_SelectedIndexChanged", CustomTraceCategory.RetValue);
		}

		/// <summary>
		/// Click arrives after SelectedIndexChanged has stopped the scan. Setting scanIndex to the
		/// clicked row makes ScanDecide find scanning active, so it opens the popup menu for that
		/// row. With no selection, ScanDecide starts scanning instead.
		/// </summary>
		private void listBox1_Click(object sender, EventArgs e)
		{
			m_Trace.TraceOut("ALMEVIKListBox::listBox1_Click", CustomTraceCategory.Function);
			m_Trace.TraceOut(" - EventArgs = " + e.ToString(), CustomTraceCategory.Variable);

			if (mouseClickMenu == true)
			{
				scanIndex = listBox1.SelectedIndex;
				Redraw();
				ScanDecide();
			}

			m_Trace.TraceOut("ALMEVIKListBox::listBox1_Click", CustomTraceCategory.RetValue);
		}

		/// <summary>
		/// Returns the previous setting so a caller can restore it later.
		/// </summary>
		public bool SetMouseClickMenu(bool enable)
		{
			bool ret = mouseClickMenu;
			mouseClickMenu = enable;
			return ret;
		}

		public void ScanReleaseButton()
		{
		}

		public void SetPopupMenuInfo(XmlElement popinfo)
		{
			if (popinfo == null)
			{
				activePopupMenuInfo = popupMenuInfo;
			}
			else
			{
				activePopupMenuInfo = popinfo;
			}
		}

		/// <summary>
		/// The getter also writes the clamp back into scanIndex. Example: a scanIndex equal to the
		/// item count becomes count-1.
		/// </summary>
		public int ScanIndex
		{
			get
			{
				if (this.listBox1.Items.Count <= scanIndex)
				{
					scanIndex = this.listBox1.Items.Count - 1;
				}
				return scanIndex;
			}
		}
		public ScanOrder ScanOrder
		{
			// The enum's underlying value becomes the step added to scanIndex in ScanNext.
			get { return (ScanOrder)scanningOrder; }
			set { scanningOrder = (int)value; }
		}
		public int ScanoutCount
		{
			get { return scanoutCount; }
			// Values outside 1..1000 are ignored and the old count is kept.
			set { if (0 < value && 1000 >= value) { scanoutCount = value; } }
		}
		public bool Scanout
		{
			get { return scanout; }
			set { scanout = value; }
		}

		bool IKEDControl.Visible
		{
			get { return this.Visible; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);

			// The popup is disposed whatever the value of disposing, and then set to null so a
			// second Dispose call skips it.
			if (popupMenuControl != null)
			{
				popupMenuControl.Dispose();
				popupMenuControl = null;
			}
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.FormattingEnabled = true;
			this.listBox1.ItemHeight = 12;
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(150, 150);
			this.listBox1.TabIndex = 0;
			this.listBox1.Click += new System.EventHandler(this.listBox1_Click);
			this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			this.listBox1.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBox1_MeasureItem);
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// ALMEVIKListBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listBox1);
			this.Name = "ALMEVIKListBox";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
