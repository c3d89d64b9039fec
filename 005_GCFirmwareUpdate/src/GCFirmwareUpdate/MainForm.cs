/*
 * Loads the instrument list from Instruments.xml at startup and runs a stack-based navigation
 * inside panel1. Clicking one of the three category pictures builds a SelectionPanel of matching
 * instrument types. A selection either pushes a nested SelectionPanel or creates a control from a
 * type name via Type.GetType and pushes that. Push and Pop keep m_panels and panel1's controls in
 * step. Firmware UIs set a lock flag on Connected and clear it on Disconnected; while it is set,
 * Back and Home are refused and closing the form needs confirmation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using System.Xml;
using System.Xml.Serialization;
using System.Globalization;

namespace GCFirmwareUpdate {
	public partial class MainForm : System.Windows.Forms.Form {
		/// <summary>
		/// The top of the stack is the control currently shown in panel1; Push and Pop change the
		/// stack and panel1.Controls together.
		/// </summary>
		Stack<UserControl> m_panels = new Stack<UserControl>();
		/// <summary>
		/// Set by Lock and cleared by Unlock; read by the Back and Home handlers and by
		/// OnFormClosing.
		/// </summary>
		bool m_uiLocked = false;
		/// <summary>
		/// Filled once in OnLoad and only read afterwards by the category filters.
		/// </summary>
		List<InstrumentTypesInstrumentType> m_instrumentTypes = new List<InstrumentTypesInstrumentType>();

		public MainForm() {
			InitializeComponent();

            gcPB.Click += new EventHandler(gc_Click);
			hsPB.Click += new EventHandler(hs_Click);
			wbOther.Click += new EventHandler(wbOther_Click);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			XmlTextReader reader = new XmlTextReader("file://" + Path.Combine(Application.StartupPath, "Instruments.xml"));
			// DTD processing is prohibited, so a document containing a DTD is rejected instead of
			// processed.
			reader.DtdProcessing = DtdProcessing.Prohibit;

			var instrumentTypes = new XmlSerializer(typeof(InstrumentTypes)).Deserialize(reader);
			if (instrumentTypes != null) {
				// Appends every InstrumentType element in document order, which is the order items
				// later appear in the selectors.
				m_instrumentTypes.AddRange((instrumentTypes as InstrumentTypes).InstrumentType);
			}
		}

		/// <summary>
		/// Earlier pushed controls stay in panel1, so BringToFront is what makes the new one cover
		/// them and the category pictures.
		/// </summary>
		public void Push(UserControl item) {
			btnBack.Visible = true;
			
			item.Dock = DockStyle.Fill;

			m_panels.Push(item);

			panel1.SuspendLayout();
			panel1.Controls.Add(item);
			panel1.ResumeLayout();

			item.BringToFront();
		}

		/// <summary>
		/// The as-cast yields null if the created object is not a UserControl, and the caller skips
		/// pushing in that case.
		/// </summary>
		UserControl CreateControlFromAqn(string aqn) {
			return Activator.CreateInstance(Type.GetType(aqn)) as UserControl;
		}

		/// <summary>
		/// Removing the top control uncovers the one pushed before it. Callers pop only when the
		/// stack is non-empty: Back is hidden at zero and Home loops while Count is positive.
		/// </summary>
		public void Pop() {
			UserControl c = m_panels.Pop();

			panel1.SuspendLayout();
			panel1.Controls.Remove(c);
			panel1.ResumeLayout();

			if (m_panels.Count == 0) {
				btnBack.Visible = false;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			if (m_uiLocked) {
				// Answering No cancels the close; Yes lets it continue even though the UI is
				// locked.
				e.Cancel = (MessageBox.Show(Properties.Resources.UpdateInProgressConfirm, Properties.Resources.UpdateInProgress, MessageBoxButtons.YesNo) == DialogResult.No);
			}

			base.OnFormClosing(e);
		}

		delegate void LockOnUIThread();
		delegate void UnlockOnUIThread();

		void LockUI() {
			m_uiLocked = true;
		}

		void UnlockUI() {
			m_uiLocked = false;
		}

		/// <summary>
		/// Connected can be raised off the UI thread, so InvokeRequired routes the flag change onto
		/// the form's thread.
		/// </summary>
		public void Lock() {
			if (this.InvokeRequired) {
				this.Invoke(new LockOnUIThread(LockUI));
			} else {
				LockUI();
			}
		}

		public void Unlock() {
			if (this.InvokeRequired) {
				this.Invoke(new UnlockOnUIThread(UnlockUI));
			} else {
				UnlockUI();
			}
		}

		private void LoadFilteredInstrumentType(SelectionPanel selector, List<InstrumentTypesInstrumentType> filteredInstrumentTypes) {
			// The flag depends only on how many types are in the list: 3 types give true, 4 give
			// false. It is passed unchanged to every item added below.
			bool bOnlyAddFirmwareUI = filteredInstrumentTypes.Count < 4;

			foreach (InstrumentTypesInstrumentType instrumentType in filteredInstrumentTypes) {
				string displayName = GetInstrumentTypeDisplayName(instrumentType);

				FileInfo imageFileInfo = new FileInfo(Path.Combine(Application.StartupPath, instrumentType.image));

				Image image = imageFileInfo.Exists ? Image.FromFile(imageFileInfo.FullName) : Properties.Resources.Blank;

				//If none of the other UI elements exist, then only use the firmwareUIAqn
				if (String.IsNullOrEmpty(instrumentType.fritUIAqn) &&
					String.IsNullOrEmpty(instrumentType.pidUIAqn) &&
					String.IsNullOrEmpty(instrumentType.serialNumUIAqn) &&
                    String.IsNullOrEmpty(instrumentType.networkConfigUIAqn) &&
                    String.IsNullOrEmpty(instrumentType.deviceSettingsUIAqn) &&
					String.IsNullOrEmpty(instrumentType.featuresUIAqn)) {
					// A type with no extra UIs becomes a direct leaf item that opens its firmware
					// UI.
					selector.AddSelectionItem(displayName, image, instrumentType.firmwareUIAqn, bOnlyAddFirmwareUI);
				} else {
					// Otherwise a sub-panel is built with the firmware item first, then PID, FRIT,
					// device settings and features when present. serialNumUIAqn and
					// networkConfigUIAqn only decide whether a sub-panel is built; no item is
					// added for them.
					SelectionPanel panel = new SelectionPanel();
					panel.DisplayText = displayName;

					panel.AddSelectionItem(Properties.Resources.FirmwareUpdate, Properties.Resources.ram, instrumentType.firmwareUIAqn, bOnlyAddFirmwareUI);

					if (!String.IsNullOrEmpty(instrumentType.pidUIAqn)) {
						panel.AddSelectionItem(Properties.Resources.PIDUpdate, Properties.Resources.PID, instrumentType.pidUIAqn, bOnlyAddFirmwareUI);
					}

					if (!String.IsNullOrEmpty(instrumentType.fritUIAqn)) {
						panel.AddSelectionItem(Properties.Resources.FRITUpdate, Properties.Resources.frit, instrumentType.fritUIAqn, bOnlyAddFirmwareUI);
					}

                    if (!String.IsNullOrEmpty(instrumentType.deviceSettingsUIAqn)) {
				        panel.AddSelectionItem(Properties.Resources.DeviceSettings, Properties.Resources.UpdateSN, instrumentType.deviceSettingsUIAqn, bOnlyAddFirmwareUI);
                    }

                    if (!String.IsNullOrEmpty(instrumentType.featuresUIAqn)) {
					    panel.AddSelectionItem(Properties.Resources.FeatureSettings, Properties.Resources.ram, instrumentType.featuresUIAqn, bOnlyAddFirmwareUI);
                    }

                    // The sub-panel needs its own handler so that selecting its items pushes their
                    // UIs.
                    HookSelectorEvents(panel);

					selector.AddSelectionItem(displayName, image, panel, bOnlyAddFirmwareUI);

				}
			}
		}

		/// <summary>
		/// Exact, case-sensitive string comparison; XML order is kept.
		/// </summary>
		void LoadSelectorWithCategory(SelectionPanel selector, string category) {
			List<InstrumentTypesInstrumentType> filteredInstrumentTypes = new List<InstrumentTypesInstrumentType>();

			foreach (InstrumentTypesInstrumentType instrumentType in m_instrumentTypes) {
				if (instrumentType.category == category) {
					filteredInstrumentTypes.Add(instrumentType);
				}
			}

			LoadFilteredInstrumentType(selector, filteredInstrumentTypes);
		}

		/// <summary>
		/// Keeps every type whose category equals none of the given strings, including types with
		/// no category.
		/// </summary>
		void LoadSelectorWithoutCategories(SelectionPanel selector, string[] categories) {
			List<InstrumentTypesInstrumentType> filteredInstrumentTypes = new List<InstrumentTypesInstrumentType>();

			foreach (InstrumentTypesInstrumentType instrumentType in m_instrumentTypes) {
				bool hasCategory = false;
				foreach (string category in categories) {
					if (instrumentType.category == category) {
						hasCategory = true;
						break;
					}
				}

				if (!hasCategory) {
					filteredInstrumentTypes.Add(instrumentType);
				}
			}

			LoadFilteredInstrumentType(selector, filteredInstrumentTypes);
		}

		private string GetInstrumentTypeDisplayName(InstrumentTypesInstrumentType instrumentType) {
			return GetInstrumentTypeDisplayName(instrumentType, CultureInfo.CurrentUICulture);
		}

		private string GetInstrumentTypeDisplayName(InstrumentTypesInstrumentType instrumentType, CultureInfo culture) {
			foreach (InstrumentTypesInstrumentTypeDisplayname name in instrumentType.displaynames) {
				// Any of six name forms of the culture may match the language attribute; the first
				// matching entry wins.
				if ((name.language == culture.TwoLetterISOLanguageName) ||
					(name.language == culture.ThreeLetterWindowsLanguageName) ||
					(name.language == culture.ThreeLetterISOLanguageName) ||
					(name.language == culture.NativeName) ||
					(name.language == culture.Name) ||
					(name.language == culture.EnglishName)) {
					return name.value;
				}
			}

			//Try the parent culture if it exists and isn't invariant
			if ((culture.Parent != null) && (culture.Parent.TwoLetterISOLanguageName != "iv")) {
				// Example: for de-AT with no match, this recurses to de; de's parent is the
				// invariant culture, whose two-letter name is "iv", so recursion stops there and
				// the English fallback below runs.
				return GetInstrumentTypeDisplayName(instrumentType, culture.Parent);
			}

			//Default to English
			foreach (InstrumentTypesInstrumentTypeDisplayname name in instrumentType.displaynames) {
				if (name.language == "en" || name.language == "en-US") {
					return name.value;
				}
			}

			// Returned when no culture in the chain and no en or en-US entry matches.
			return String.Empty;
		}

		private void HookSelectorEvents(SelectionPanel instrumentSelector) {
			// A null ItemUI marks a leaf that holds only a type name; a non-null ItemUI is a
			// ready-made control such as a sub-panel.
			instrumentSelector.ItemSelected += delegate(object sender, ItemSelectedEventArgs args) {
				// User Selected a Firmware Update UI Item
				if (args.Item.ItemUI == null) {
					System.Windows.Forms.UserControl ui = CreateControlFromAqn(args.Item.ItemUIAqn);

					if (ui != null) {
						Agilent.Analytical.FirmwareUpdate.FirmwareUpdateControlUI firmwareUI = ui as Agilent.Analytical.FirmwareUpdate.FirmwareUpdateControlUI;

						if (firmwareUI != null) {
							//Set title bar
							if (!String.IsNullOrEmpty(args.Item.ParentItemText)) {
								firmwareUI.TitleText = string.Format(Properties.Resources.ParentItemTextPattern, args.Item.ParentItemText, args.Item.ItemText);

								//Set device type
								firmwareUI.InstrumentType = args.Item.ParentItemText;
							} else {
								firmwareUI.TitleText = string.Format(Properties.Resources.FirmwareUpdatePattern, args.Item.ItemText);

								//Set device type
								firmwareUI.InstrumentType = args.Item.ItemText;
							}

							//Set device image
							if (args.Item.ParentItemImage != null) {
								firmwareUI.InstrumentImage = args.Item.ParentItemImage;
							} else {
								firmwareUI.InstrumentImage = args.Item.ItemImage;
							}

							//Hook up device connect and disconnect events
							firmwareUI.Connected += delegate(object sender2, EventArgs args2) {
								Lock();
							};

							firmwareUI.Disconnected += delegate(object sender2, EventArgs args2) {
								Unlock();
							};
						}

						Push(ui);
					}
				} else {
					// If a SelectionPanel, track the parent device as we go in to let the child panel or SM update send the correct type up
					if (args.Item.ItemUI is SelectionPanel) {
						SelectionPanel childSelectorPanel = args.Item.ItemUI as SelectionPanel;
						childSelectorPanel.ParentDeviceType = args.Item.ItemText;
						childSelectorPanel.ParentDeviceImage = args.Item.ItemImage;
					}

					// The same sub-panel instance is pushed again each time its item is chosen,
					// reusing the handler hooked when it was built.
					Push(args.Item.ItemUI);
				}
			};
		}

		/// <summary>
		/// Each click builds a fresh panel, titled with the text of the label beside the picture.
		/// </summary>
		void gc_Click(object sender, System.EventArgs e) {
			SelectionPanel panel = new SelectionPanel();
			panel.DisplayText = label4.Text;
            LoadSelectorWithCategory(panel, "GC");
			HookSelectorEvents(panel);
			Push(panel);
		}
		
		void hs_Click(object sender, EventArgs e) {
			SelectionPanel panel = new SelectionPanel();
			panel.DisplayText = label3.Text;
			LoadSelectorWithCategory(panel, "HS");
			HookSelectorEvents(panel);
			Push(panel);
		}

		void wbOther_Click(object sender, EventArgs e) {
			SelectionPanel panel = new SelectionPanel();
			panel.DisplayText = label5.Text;
			// Collects every type outside the GC and HS categories.
			LoadSelectorWithoutCategories(panel, new string[] { "GC", "HS"});
			HookSelectorEvents(panel);
			Push(panel);
		}

		/// <summary>
		/// Goes back one level, or only shows a message while locked.
		/// </summary>
		private void button3_Click(object sender, EventArgs e) {
			if (!m_uiLocked) {
				Pop();
			} else {
				MessageBox.Show(Properties.Resources.UpdateInProgress);
			}
		}

		/// <summary>
		/// Pops until the category pictures are uncovered, unless locked.
		/// </summary>
		private void btnHome_Click(object sender, EventArgs e) {
			if (!m_uiLocked) {
				while (m_panels.Count > 0) {
					Pop();
				}
			} else {
				MessageBox.Show(Properties.Resources.UpdateInProgress);
			}
		}

		private void pbHelp_Click(object sender, EventArgs e) {
			// Shown modally and disposed as soon as it closes.
			using (AboutBox aboutBox = new AboutBox()) {
				aboutBox.ShowDialog();
			}
		}
	}
}
