/*
 * A modal dialog that lets the user pick a certificate or key from the machine or user certificate
 * stores, PFX, PEM or PPK files, public key or SSH public key data, a generic key file, or a
 * PKCS#11 security key. Each tab page's Tag holds the certificate chosen on that tab, and SetState
 * copies the active tab's Tag into selectedCert and enables OK and Clear to match. Listing goes
 * through CertificateManager: the form sets store type, content and password, calls a list method,
 * and the manager reports results back through the ICertEvents callbacks. Those callbacks fill the
 * shared certItems or storeNames buffers, which the calling method then reads and clears. While
 * the Security Key tab is showing and a library path is entered, a timer re-reads the PKCS#11 slot
 * list every 500 ms.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SftpClient
{
	/// <summary>
	/// Implements ICertEvents so the CertificateManager built in the constructor can report store
	/// names and certificates back to this form while a list call is running.
	/// </summary>
	internal class KeySelectorForm : System.Windows.Forms.Form, ICertEvents
	{
		// Certificate Helpers
		private static string X509DateToString(string value) { return DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", F).ToShortDateString(); }

		// Helpers
		private NativeCertificate selectedCert = null;
		/// <summary>
		/// Built in the constructor with this form passed for both arguments; every store listing,
		/// certificate load and PKCS#11 command goes through it.
		/// </summary>
		private CertificateManager certManager = null;
		/// <summary>
		/// Used only by the Change User button to impersonate another account, and to revert when
		/// that fails.
		/// </summary>
		private UserAccountService userSettings = null;
		/// <summary>
		/// Shared buffer that FireCertList appends to during a GetCertificates call; FillListView
		/// and buttonPkcs11Lib_Click clear it before listing and read it afterwards, so two
		/// listings must not overlap.
		/// </summary>
		private System.Collections.ArrayList certItems = new ArrayList();
		/// <summary>
		/// Filled by FireStoreList during a store listing; FillStoreDropdown clears it before and
		/// after, so it only ever holds the names from one call.
		/// </summary>
		private System.Collections.ArrayList storeNames = new ArrayList();
		/// <summary>
		/// Set once at construction; it removes the public key and SSH tabs, switches the PEM
		/// browse filter, and makes FireCertList keep only entries reported with more set.
		/// </summary>
		private bool keyOnly = false;
		/// <summary>
		/// When true, subject and issuer columns are passed through FormatDistinguishedName before
		/// display.
		/// </summary>
		private bool friendlyNames = false;
		/// <summary>
		/// When true, FillListView stops after adding one row to the PFX list.
		/// </summary>
		private bool firstPfxCertOnly = false;

		/// <summary>
		/// Opens in the mode that also offers the public key and SSH public key tabs.
		/// </summary>
		public KeySelectorForm() : this(false) { }
		/// <summary>
		/// key_only true turns the dialog into a private key picker with a different title and
		/// fewer tabs.
		/// </summary>
		public KeySelectorForm(bool key_only)
		{
			// Stored first so the tab removal below and later handlers see the chosen mode.
			keyOnly = key_only;

			// Creates every control; nothing below may touch a control before this runs.
			InitializeComponent();

			// Created after the controls but before the first tab refresh, because that refresh
			// lists stores through the manager.
			certManager = new CertificateManager(this, this);
			userSettings = new UserAccountService();

			// The generic key file tab is taken out in both modes, so this constructor never shows
			// it.
			MainTabs.TabPages.Remove(KeyFileTab);

			// Key-only mode drops the two tabs that only hold public data and renames the dialog.
			if (keyOnly)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				MainTabs.TabPages.Remove(PublicKeyTab);
				MainTabs.TabPages.Remove(SshTab);
			}

			// Show the User Store tab by default
			MainTabs.SelectedTab = UserStoreTab;

			// Calls the tab handler directly so the user name, store dropdown, certificate list
			// and button state are filled for the User Store tab before the dialog is shown.
			tabControl_SelectedIndexChanged(null, null);

			InitializeComponents();

			// The timer is created here rather than in InitializeComponent and runs for the life
			// of the form; the tick handler itself checks which tab is active.
			PollTimer = new System.Windows.Forms.Timer();
			// 500 ms means the slot list is re-read about twice a second while the Security Key
			// tab is active.
			PollTimer.Interval = 500;
			PollTimer.Tick += new System.EventHandler(this.PollTimer_Tick);
			PollTimer.Start();
		}

		/// <summary>
		/// Re-reads the slot list and only refills the dropdown when it differs, so the user's
		/// current selection is not reset on every tick.
		/// </summary>
		private void PollTimer_Tick(object sender, EventArgs e)
		{
			// Skips polling unless the Security Key tab is active and a library path has been
			// typed.
			if (MainTabs.SelectedTab == SecurityKeyTab && PkcsLibraryTextBox.Text.Length > 0)
			{
				try
				{
					// Get a list of slots from the PKCS11 key
					System.Collections.ArrayList slotList = GetPKCS11Slots();
					// Populate the dropdown
					bool HasChanged = PkcsSlotCombo.Items.Count != slotList.Count;
					// With equal counts, the entries are compared as text; for example, the single
					// "(No security key found)" placeholder against one real slot gives equal
					// counts but different strings, so the list is rebuilt.
					if (!HasChanged)
					{
						int i = 0;
						foreach (string[] slotprop in slotList)
						{
							string slot = SlotPropToString(slotprop);
							// The cast holds because this form only ever adds strings to the slot
							// combo.
							if ((string)PkcsSlotCombo.Items[i] != slot)
							{
								HasChanged = true;
								break;
							}
							++i;
						}
					}
					if (HasChanged)
					{
						// Rebuilding also selects the first slot and re-enables the PIN box and
						// Open button.
						this.FillSecurityKeyDropdown(slotList);
					}
				}
				catch (Exception)
				{
					// On any failure (bad library, malformed slot reply) the combo is emptied;
					// SetSecurityKeyDropdownState then restores the placeholder, disables the PIN
					// and Open controls and wipes the PIN.
					PkcsSlotCombo.Items.Clear();
					SetSecurityKeyDropdownState();
				}
			}
		}

		#region Windows Form Designer generated code
		protected System.Windows.Forms.CheckBox PfxShowPassword;
		protected System.Windows.Forms.CheckBox PpkShowPassword;
		protected System.Windows.Forms.CheckBox PemShowPassword;
		protected System.Windows.Forms.CheckBox KeyFileShowPassword;
		protected System.Windows.Forms.Label KeyFileHelpLabel;
		/// <summary>
		/// Not created by the designer code; the constructor builds and starts it.
		/// </summary>
		protected System.Windows.Forms.Timer PollTimer;
		/// <summary>
		/// Hides Form.CancelButton with a Button of the same name; InitializeComponent assigns
		/// base.CancelButton separately so Escape still closes the dialog.
		/// </summary>
		protected new System.Windows.Forms.Button CancelButton;
		protected System.Windows.Forms.Button OkButton;
		protected System.Windows.Forms.Button ClearButton;
		protected System.Windows.Forms.TabControl MainTabs;
		protected System.Windows.Forms.TabPage SystemStoreTab;
		protected System.Windows.Forms.TabPage UserStoreTab;
		protected System.Windows.Forms.TabPage PfxTab;
		protected System.Windows.Forms.TabPage PemTab;
		protected System.Windows.Forms.TabPage PpkTab;
		protected System.Windows.Forms.TabPage PublicKeyTab;
		protected System.Windows.Forms.TabPage SshTab;
		protected System.Windows.Forms.TabPage KeyFileTab;
		protected System.Windows.Forms.GroupBox SystemStoreGroup;
		protected System.Windows.Forms.GroupBox SystemCertificatesGroup;
		protected System.Windows.Forms.ComboBox SystemStoreCombo;
		protected System.Windows.Forms.ListView SystemCertList;
		protected System.Windows.Forms.ColumnHeader SystemIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader SystemIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader SystemExpirationColumn;
		protected System.Windows.Forms.ColumnHeader SystemThumbprintColumn;
		protected System.Windows.Forms.GroupBox UserCertificatesGroup;
		protected System.Windows.Forms.ListView UserCertList;
		protected System.Windows.Forms.ColumnHeader UserIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader UserIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader UserExpirationColumn;
		protected System.Windows.Forms.ColumnHeader UserThumbprintColumn;
		protected System.Windows.Forms.GroupBox UserStoreGroup;
		protected System.Windows.Forms.ComboBox UserStoreCombo;
		protected System.Windows.Forms.GroupBox UserAccountGroup;
		protected System.Windows.Forms.GroupBox PfxCertificatesGroup;
		protected System.Windows.Forms.ListView PfxCertList;
		protected System.Windows.Forms.ColumnHeader PfxIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader PfxIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader PfxExpirationColumn;
		protected System.Windows.Forms.ColumnHeader PfxThumbprintColumn;
		protected System.Windows.Forms.GroupBox PfxFileGroup;
		protected System.Windows.Forms.Button PfxBrowseButton;
		protected System.Windows.Forms.Button PfxOpenButton;
		protected System.Windows.Forms.GroupBox PemKeyDataGroup;
		protected System.Windows.Forms.TextBox PemKeyTextBox;
		protected System.Windows.Forms.GroupBox PpkKeyDataGroup;
		protected System.Windows.Forms.TextBox PpkKeyTextBox;
		protected System.Windows.Forms.TextBox PfxFilePathTextBox;
		protected System.Windows.Forms.GroupBox PublicKeyDataGroup;
		protected System.Windows.Forms.TextBox PublicKeyDataTextBox;
		protected System.Windows.Forms.GroupBox PublicKeyFileGroup;
		protected System.Windows.Forms.Button PublicKeyOpenButton;
		protected System.Windows.Forms.Button PublicKeyBrowseButton;
		protected System.Windows.Forms.TextBox PublicKeyFilePathTextBox;
		protected System.Windows.Forms.OpenFileDialog KeyFileDialog;
		protected System.Windows.Forms.Label CurrentUserLabel;
		protected System.Windows.Forms.Button ChangeUserButton;
		protected System.Windows.Forms.Label PfxPasswordLabel;
		protected System.Windows.Forms.TextBox PfxPasswordTextBox;
		protected System.Windows.Forms.Label PfxFileLabel;
		protected System.Windows.Forms.GroupBox PemFileGroup;
		protected System.Windows.Forms.Label PemPasswordLabel;
		protected System.Windows.Forms.TextBox PemPasswordTextBox;
		protected System.Windows.Forms.Label PemFileLabel;
		protected System.Windows.Forms.Button PemOpenButton;
		protected System.Windows.Forms.TextBox PemFilePathTextBox;
		protected System.Windows.Forms.Button PemBrowseButton;
		protected System.Windows.Forms.GroupBox PpkFileGroup;
		protected System.Windows.Forms.Label PpkPasswordLabel;
		protected System.Windows.Forms.TextBox PpkPasswordTextBox;
		protected System.Windows.Forms.Label PpkFileLabel;
		protected System.Windows.Forms.Button PpkOpenButton;
		protected System.Windows.Forms.TextBox PpkFilePathTextBox;
		protected System.Windows.Forms.Button PpkBrowseButton;
		protected System.Windows.Forms.GroupBox SshKeyDataGroup;
		protected System.Windows.Forms.TextBox SshKeyDataTextBox;
		protected System.Windows.Forms.GroupBox SshKeyFileGroup;
		protected System.Windows.Forms.Button SshOpenButton;
		protected System.Windows.Forms.Button SshBrowseButton;
		protected System.Windows.Forms.TextBox SshFilePathTextBox;
		protected System.Windows.Forms.GroupBox KeyFileGroup;
		protected System.Windows.Forms.Label KeyFilePasswordLabel;
		protected System.Windows.Forms.TextBox KeyFilePasswordTextBox;
		protected System.Windows.Forms.Label KeyFileLabel;
		protected System.Windows.Forms.Button KeyFileOpenButton;
		protected System.Windows.Forms.TextBox KeyFilePathTextBox;
		protected System.Windows.Forms.Button KeyFileBrowseButton;
		protected System.Windows.Forms.GroupBox KeyDataGroup;
		protected System.Windows.Forms.Label KeyFormatLabel;
		protected System.Windows.Forms.TextBox KeyFormatTextBox;
		protected System.Windows.Forms.TextBox KeyDataTextBox;
		protected System.Windows.Forms.TabPage SecurityKeyTab;
		protected System.Windows.Forms.GroupBox SecurityKeyGroup;
		protected System.Windows.Forms.GroupBox SecurityKeyCertsGroup;
		protected System.Windows.Forms.Label PkcsLibraryLabel;
		protected System.Windows.Forms.TextBox PkcsLibraryTextBox;
		protected System.Windows.Forms.Button PkcsBrowseButton;
		protected System.Windows.Forms.Label PkcsSlotLabel;
		protected System.Windows.Forms.ComboBox PkcsSlotCombo;
		protected System.Windows.Forms.Label PkcsPinLabel;
		protected System.Windows.Forms.TextBox PkcsPinTextBox;
		protected System.Windows.Forms.Button PkcsOpenButton;
		protected System.Windows.Forms.ListView PkcsCertList;
		protected System.Windows.Forms.ColumnHeader PkcsIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader PkcsIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader PkcsExpirationColumn;
		protected System.Windows.Forms.ColumnHeader PkcsThumbprintColumn;
		private System.Resources.ResourceManager resourceManager;

		/// <summary>
		/// Shown as the help text on the key file tab.
		/// </summary>
		private const string FILE_KEY_WARNING = "Use the Browse button below to select a private key file. Key files of all standard formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting a file enter the password (if any) and press Open to load the key.";

		// For string conversion
		private static System.IFormatProvider F = System.Globalization.CultureInfo.InvariantCulture;

		//////////////////////////////////////////////////////////
		/// Control initialization
		//////////////////////////////////////////////////////////
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeySelectorForm));
			this.CancelButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.ClearButton = new System.Windows.Forms.Button();
			this.KeyFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.MainTabs = new System.Windows.Forms.TabControl();
			this.SystemStoreTab = new System.Windows.Forms.TabPage();
			this.SystemCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.SystemCertList = new System.Windows.Forms.ListView();
			this.SystemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemStoreGroup = new System.Windows.Forms.GroupBox();
			this.SystemStoreCombo = new System.Windows.Forms.ComboBox();
			this.UserStoreTab = new System.Windows.Forms.TabPage();
			this.UserAccountGroup = new System.Windows.Forms.GroupBox();
			this.CurrentUserLabel = new System.Windows.Forms.Label();
			this.ChangeUserButton = new System.Windows.Forms.Button();
			this.UserCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.UserCertList = new System.Windows.Forms.ListView();
			this.UserIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.UserIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.UserExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.UserThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.UserStoreGroup = new System.Windows.Forms.GroupBox();
			this.UserStoreCombo = new System.Windows.Forms.ComboBox();
			this.PfxTab = new System.Windows.Forms.TabPage();
			this.PfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.PfxCertList = new System.Windows.Forms.ListView();
			this.PfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxFileGroup = new System.Windows.Forms.GroupBox();
			this.PfxOpenButton = new System.Windows.Forms.Button();
			this.PfxShowPassword = new System.Windows.Forms.CheckBox();
			this.PfxPasswordLabel = new System.Windows.Forms.Label();
			this.PfxFilePathTextBox = new System.Windows.Forms.TextBox();
			this.PfxPasswordTextBox = new System.Windows.Forms.TextBox();
			this.PfxBrowseButton = new System.Windows.Forms.Button();
			this.PfxFileLabel = new System.Windows.Forms.Label();
			this.PemTab = new System.Windows.Forms.TabPage();
			this.PemFileGroup = new System.Windows.Forms.GroupBox();
			this.PemShowPassword = new System.Windows.Forms.CheckBox();
			this.PemPasswordLabel = new System.Windows.Forms.Label();
			this.PemPasswordTextBox = new System.Windows.Forms.TextBox();
			this.PemFileLabel = new System.Windows.Forms.Label();
			this.PemOpenButton = new System.Windows.Forms.Button();
			this.PemFilePathTextBox = new System.Windows.Forms.TextBox();
			this.PemBrowseButton = new System.Windows.Forms.Button();
			this.PemKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.PemKeyTextBox = new System.Windows.Forms.TextBox();
			this.PpkTab = new System.Windows.Forms.TabPage();
			this.PpkFileGroup = new System.Windows.Forms.GroupBox();
			this.PpkShowPassword = new System.Windows.Forms.CheckBox();
			this.PpkPasswordLabel = new System.Windows.Forms.Label();
			this.PpkPasswordTextBox = new System.Windows.Forms.TextBox();
			this.PpkFileLabel = new System.Windows.Forms.Label();
			this.PpkOpenButton = new System.Windows.Forms.Button();
			this.PpkFilePathTextBox = new System.Windows.Forms.TextBox();
			this.PpkBrowseButton = new System.Windows.Forms.Button();
			this.PpkKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.PpkKeyTextBox = new System.Windows.Forms.TextBox();
			this.PublicKeyTab = new System.Windows.Forms.TabPage();
			this.PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.PublicKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.PublicKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.PublicKeyOpenButton = new System.Windows.Forms.Button();
			this.PublicKeyFilePathTextBox = new System.Windows.Forms.TextBox();
			this.PublicKeyBrowseButton = new System.Windows.Forms.Button();
			this.SshTab = new System.Windows.Forms.TabPage();
			this.SshKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.SshOpenButton = new System.Windows.Forms.Button();
			this.SshFilePathTextBox = new System.Windows.Forms.TextBox();
			this.SshBrowseButton = new System.Windows.Forms.Button();
			this.SshKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.SshKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.KeyFileTab = new System.Windows.Forms.TabPage();
			this.KeyFileGroup = new System.Windows.Forms.GroupBox();
			this.KeyFileShowPassword = new System.Windows.Forms.CheckBox();
			this.KeyFilePasswordLabel = new System.Windows.Forms.Label();
			this.KeyFilePasswordTextBox = new System.Windows.Forms.TextBox();
			this.KeyFileLabel = new System.Windows.Forms.Label();
			this.KeyFileOpenButton = new System.Windows.Forms.Button();
			this.KeyFilePathTextBox = new System.Windows.Forms.TextBox();
			this.KeyFileBrowseButton = new System.Windows.Forms.Button();
			this.KeyDataGroup = new System.Windows.Forms.GroupBox();
			this.KeyFormatLabel = new System.Windows.Forms.Label();
			this.KeyFormatTextBox = new System.Windows.Forms.TextBox();
			this.KeyDataTextBox = new System.Windows.Forms.TextBox();
			this.KeyFileHelpLabel = new System.Windows.Forms.Label();
			this.SecurityKeyTab = new System.Windows.Forms.TabPage();
			this.SecurityKeyGroup = new System.Windows.Forms.GroupBox();
			this.SecurityKeyCertsGroup = new System.Windows.Forms.GroupBox();
			this.PkcsLibraryLabel = new System.Windows.Forms.Label();
			this.PkcsLibraryTextBox = new System.Windows.Forms.TextBox();
			this.PkcsBrowseButton = new System.Windows.Forms.Button();
			this.PkcsSlotLabel = new System.Windows.Forms.Label();
			this.PkcsSlotCombo = new System.Windows.Forms.ComboBox();
			this.PkcsPinLabel = new System.Windows.Forms.Label();
			this.PkcsPinTextBox = new System.Windows.Forms.TextBox();
			this.PkcsOpenButton = new System.Windows.Forms.Button();
			this.PkcsCertList = new System.Windows.Forms.ListView();
			this.PkcsIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.PkcsIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.PkcsExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.PkcsThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.MainTabs.SuspendLayout();
			this.SystemStoreTab.SuspendLayout();
			this.SystemCertificatesGroup.SuspendLayout();
			this.SystemStoreGroup.SuspendLayout();
			this.UserStoreTab.SuspendLayout();
			this.UserAccountGroup.SuspendLayout();
			this.UserCertificatesGroup.SuspendLayout();
			this.UserStoreGroup.SuspendLayout();
			this.PfxTab.SuspendLayout();
			this.PfxCertificatesGroup.SuspendLayout();
			this.PfxFileGroup.SuspendLayout();
			this.PemTab.SuspendLayout();
			this.PemFileGroup.SuspendLayout();
			this.PemKeyDataGroup.SuspendLayout();
			this.PpkTab.SuspendLayout();
			this.PpkFileGroup.SuspendLayout();
			this.PpkKeyDataGroup.SuspendLayout();
			this.PublicKeyTab.SuspendLayout();
			this.PublicKeyDataGroup.SuspendLayout();
			this.PublicKeyFileGroup.SuspendLayout();
			this.SshTab.SuspendLayout();
			this.SshKeyFileGroup.SuspendLayout();
			this.SshKeyDataGroup.SuspendLayout();
			this.KeyFileTab.SuspendLayout();
			this.KeyFileGroup.SuspendLayout();
			this.KeyDataGroup.SuspendLayout();
			this.SecurityKeyTab.SuspendLayout();
			this.SecurityKeyGroup.SuspendLayout();
			this.SecurityKeyCertsGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// CancelButton
			// 
			this.CancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.CancelButton.DialogResult = DialogResult.Cancel;
			this.CancelButton.Location = new Point(525, 334);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.Size = new Size(75, 23);
			this.CancelButton.TabIndex = 6;
			this.CancelButton.Text = "&Cancel";
			// 
			// OkButton
			// 
			this.OkButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.OkButton.DialogResult = DialogResult.OK;
			this.OkButton.Enabled = false;
			this.OkButton.Location = new Point(444, 334);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new Size(75, 23);
			this.OkButton.TabIndex = 5;
			this.OkButton.Text = "&OK";
			this.OkButton.Click += new EventHandler(this.buttonOk_Click);
			// 
			// ClearButton
			// 
			this.ClearButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.ClearButton.Enabled = false;
			this.ClearButton.Location = new Point(12, 334);
			this.ClearButton.Name = "ClearButton";
			this.ClearButton.Size = new Size(75, 23);
			this.ClearButton.TabIndex = 6;
			this.ClearButton.Text = "Clea&r";
			this.ClearButton.Click += new EventHandler(this.OnClearClick);
			// 
			// MainTabs
			// 
			this.MainTabs.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.MainTabs.Controls.Add(this.SystemStoreTab);
			this.MainTabs.Controls.Add(this.UserStoreTab);
			this.MainTabs.Controls.Add(this.PfxTab);
			this.MainTabs.Controls.Add(this.PemTab);
			this.MainTabs.Controls.Add(this.PpkTab);
			this.MainTabs.Controls.Add(this.PublicKeyTab);
			this.MainTabs.Controls.Add(this.SshTab);
			this.MainTabs.Controls.Add(this.KeyFileTab);
			this.MainTabs.Controls.Add(this.SecurityKeyTab);
			this.MainTabs.Location = new Point(12, 12);
			this.MainTabs.Name = "MainTabs";
			this.MainTabs.SelectedIndex = 0;
			this.MainTabs.Size = new Size(588, 316);
			this.MainTabs.TabIndex = 7;
			this.MainTabs.SelectedIndexChanged += new EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// SystemStoreTab
			// 
			this.SystemStoreTab.Controls.Add(this.SystemCertificatesGroup);
			this.SystemStoreTab.Controls.Add(this.SystemStoreGroup);
			this.SystemStoreTab.Location = new Point(4, 22);
			this.SystemStoreTab.Name = "SystemStoreTab";
			this.SystemStoreTab.Size = new Size(580, 290);
			this.SystemStoreTab.TabIndex = 0;
			this.SystemStoreTab.Text = "System Store";
			// 
			// SystemCertificatesGroup
			// 
			this.SystemCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.SystemCertificatesGroup.Controls.Add(this.SystemCertList);
			this.SystemCertificatesGroup.Location = new Point(3, 55);
			this.SystemCertificatesGroup.Name = "SystemCertificatesGroup";
			this.SystemCertificatesGroup.Size = new Size(574, 232);
			this.SystemCertificatesGroup.TabIndex = 1;
			this.SystemCertificatesGroup.TabStop = false;
			this.SystemCertificatesGroup.Text = "Certificates";
			// 
			// SystemCertList
			// 
			this.SystemCertList.AllowColumnReorder = true;
			this.SystemCertList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.SystemCertList.Columns.AddRange(new ColumnHeader[] {
																		 this.SystemIssuedToColumn,
																		 this.SystemIssuedByColumn,
																		 this.SystemExpirationColumn,
																		 this.SystemThumbprintColumn});
			this.SystemCertList.FullRowSelect = true;
			this.SystemCertList.HideSelection = false;
			this.SystemCertList.Location = new Point(6, 19);
			this.SystemCertList.MultiSelect = false;
			this.SystemCertList.Name = "SystemCertList";
			this.SystemCertList.Size = new Size(562, 207);
			this.SystemCertList.TabIndex = 0;
			this.SystemCertList.UseCompatibleStateImageBehavior = false;
			this.SystemCertList.View = System.Windows.Forms.View.Details;
			this.SystemCertList.Click += new EventHandler(this.OnListViewClick);
			// 
			// SystemIssuedToColumn
			// 
			this.SystemIssuedToColumn.Text = "Issued To";
			this.SystemIssuedToColumn.Width = 178;
			// 
			// SystemIssuedByColumn
			// 
			this.SystemIssuedByColumn.Text = "Issued By";
			this.SystemIssuedByColumn.Width = 178;
			// 
			// SystemExpirationColumn
			// 
			this.SystemExpirationColumn.Text = "Expiration Date";
			this.SystemExpirationColumn.Width = 85;
			// 
			// SystemThumbprintColumn
			// 
			this.SystemThumbprintColumn.Text = "Thumbprint";
			this.SystemThumbprintColumn.Width = 120;
			// 
			// SystemStoreGroup
			// 
			this.SystemStoreGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.SystemStoreGroup.Controls.Add(this.SystemStoreCombo);
			this.SystemStoreGroup.Location = new Point(3, 3);
			this.SystemStoreGroup.Name = "SystemStoreGroup";
			this.SystemStoreGroup.Size = new Size(574, 46);
			this.SystemStoreGroup.TabIndex = 0;
			this.SystemStoreGroup.TabStop = false;
			this.SystemStoreGroup.Text = "Store";
			// 
			// SystemStoreCombo
			// 
			this.SystemStoreCombo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.SystemStoreCombo.Location = new Point(6, 19);
			this.SystemStoreCombo.Name = "SystemStoreCombo";
			this.SystemStoreCombo.Size = new Size(562, 21);
			this.SystemStoreCombo.TabIndex = 0;
			this.SystemStoreCombo.SelectedIndexChanged += new EventHandler(this.OnSysStoreChanged);
			// 
			// UserStoreTab
			// 
			this.UserStoreTab.Controls.Add(this.UserAccountGroup);
			this.UserStoreTab.Controls.Add(this.UserCertificatesGroup);
			this.UserStoreTab.Controls.Add(this.UserStoreGroup);
			this.UserStoreTab.Location = new Point(4, 22);
			this.UserStoreTab.Name = "UserStoreTab";
			this.UserStoreTab.Size = new Size(580, 290);
			this.UserStoreTab.TabIndex = 1;
			this.UserStoreTab.Text = "User Store";
			// 
			// UserAccountGroup
			// 
			this.UserAccountGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.UserAccountGroup.Controls.Add(this.CurrentUserLabel);
			this.UserAccountGroup.Controls.Add(this.ChangeUserButton);
			this.UserAccountGroup.Location = new Point(329, 3);
			this.UserAccountGroup.Name = "UserAccountGroup";
			this.UserAccountGroup.Size = new Size(248, 46);
			this.UserAccountGroup.TabIndex = 1;
			this.UserAccountGroup.TabStop = false;
			this.UserAccountGroup.Text = "User Account";
			// 
			// CurrentUserLabel
			// 
			this.CurrentUserLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.CurrentUserLabel.Location = new Point(6, 22);
			this.CurrentUserLabel.Name = "CurrentUserLabel";
			this.CurrentUserLabel.Size = new Size(155, 18);
			this.CurrentUserLabel.TabIndex = 0;
			this.CurrentUserLabel.Text = "Current User";
			// 
			// ChangeUserButton
			// 
			this.ChangeUserButton.Location = new Point(167, 17);
			this.ChangeUserButton.Name = "ChangeUserButton";
			this.ChangeUserButton.Size = new Size(75, 23);
			this.ChangeUserButton.TabIndex = 1;
			this.ChangeUserButton.Text = "Change...";
			this.ChangeUserButton.Click += new EventHandler(this.OnChangeUserClicked);
			// 
			// UserCertificatesGroup
			// 
			this.UserCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.UserCertificatesGroup.Controls.Add(this.UserCertList);
			this.UserCertificatesGroup.Location = new Point(3, 55);
			this.UserCertificatesGroup.Name = "UserCertificatesGroup";
			this.UserCertificatesGroup.Size = new Size(574, 232);
			this.UserCertificatesGroup.TabIndex = 2;
			this.UserCertificatesGroup.TabStop = false;
			this.UserCertificatesGroup.Text = "Certificates";
			// 
			// UserCertList
			// 
			this.UserCertList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.UserCertList.Columns.AddRange(new ColumnHeader[] {
																		  this.UserIssuedToColumn,
																		  this.UserIssuedByColumn,
																		  this.UserExpirationColumn,
																		  this.UserThumbprintColumn});
			this.UserCertList.FullRowSelect = true;
			this.UserCertList.HideSelection = false;
			this.UserCertList.Location = new Point(6, 19);
			this.UserCertList.MultiSelect = false;
			this.UserCertList.Name = "UserCertList";
			this.UserCertList.Size = new Size(562, 207);
			this.UserCertList.TabIndex = 0;
			this.UserCertList.UseCompatibleStateImageBehavior = false;
			this.UserCertList.View = System.Windows.Forms.View.Details;
			this.UserCertList.Click += new EventHandler(this.OnListViewClick);
			// 
			// UserIssuedToColumn
			// 
			this.UserIssuedToColumn.Text = "Issued To";
			this.UserIssuedToColumn.Width = 178;
			// 
			// UserIssuedByColumn
			// 
			this.UserIssuedByColumn.Text = "Issued By";
			this.UserIssuedByColumn.Width = 178;
			// 
			// UserExpirationColumn
			// 
			this.UserExpirationColumn.Text = "Expiration Date";
			this.UserExpirationColumn.Width = 85;
			// 
			// UserThumbprintColumn
			// 
			this.UserThumbprintColumn.Text = "Thumbprint";
			this.UserThumbprintColumn.Width = 120;
			// 
			// UserStoreGroup
			// 
			this.UserStoreGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.UserStoreGroup.Controls.Add(this.UserStoreCombo);
			this.UserStoreGroup.Location = new Point(3, 3);
			this.UserStoreGroup.Name = "UserStoreGroup";
			this.UserStoreGroup.Size = new Size(320, 46);
			this.UserStoreGroup.TabIndex = 0;
			this.UserStoreGroup.TabStop = false;
			this.UserStoreGroup.Text = "Store";
			// 
			// UserStoreCombo
			// 
			this.UserStoreCombo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.UserStoreCombo.Location = new Point(6, 19);
			this.UserStoreCombo.Name = "UserStoreCombo";
			this.UserStoreCombo.Size = new Size(308, 21);
			this.UserStoreCombo.TabIndex = 0;
			this.UserStoreCombo.SelectedIndexChanged += new EventHandler(this.OnUserStoreChanged);
			// 
			// PfxTab
			// 
			this.PfxTab.Controls.Add(this.PfxCertificatesGroup);
			this.PfxTab.Controls.Add(this.PfxFileGroup);
			this.PfxTab.Location = new Point(4, 22);
			this.PfxTab.Name = "PfxTab";
			this.PfxTab.Size = new Size(580, 290);
			this.PfxTab.TabIndex = 2;
			this.PfxTab.Text = "PFX File";
			// 
			// PfxCertificatesGroup
			// 
			this.PfxCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PfxCertificatesGroup.Controls.Add(this.PfxCertList);
			this.PfxCertificatesGroup.Location = new Point(3, 83);
			this.PfxCertificatesGroup.Name = "PfxCertificatesGroup";
			this.PfxCertificatesGroup.Size = new Size(574, 204);
			this.PfxCertificatesGroup.TabIndex = 1;
			this.PfxCertificatesGroup.TabStop = false;
			this.PfxCertificatesGroup.Text = "Certificates";
			// 
			// PfxCertList
			// 
			this.PfxCertList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PfxCertList.Columns.AddRange(new ColumnHeader[] {
																		 this.PfxIssuedToColumn,
																		 this.PfxIssuedByColumn,
																		 this.PfxExpirationColumn,
																		 this.PfxThumbprintColumn});
			this.PfxCertList.FullRowSelect = true;
			this.PfxCertList.HideSelection = false;
			this.PfxCertList.Location = new Point(6, 19);
			this.PfxCertList.MultiSelect = false;
			this.PfxCertList.Name = "PfxCertList";
			this.PfxCertList.Size = new Size(562, 179);
			this.PfxCertList.TabIndex = 0;
			this.PfxCertList.UseCompatibleStateImageBehavior = false;
			this.PfxCertList.View = System.Windows.Forms.View.Details;
			this.PfxCertList.Click += new EventHandler(this.OnListViewClick);
			// 
			// PfxIssuedToColumn
			// 
			this.PfxIssuedToColumn.Text = "Issued To";
			this.PfxIssuedToColumn.Width = 178;
			// 
			// PfxIssuedByColumn
			// 
			this.PfxIssuedByColumn.Text = "Issued By";
			this.PfxIssuedByColumn.Width = 178;
			// 
			// PfxExpirationColumn
			// 
			this.PfxExpirationColumn.Text = "Expiration Date";
			this.PfxExpirationColumn.Width = 85;
			// 
			// PfxThumbprintColumn
			// 
			this.PfxThumbprintColumn.Text = "Thumbprint";
			this.PfxThumbprintColumn.Width = 120;
			// 
			// PfxFileGroup
			// 
			this.PfxFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PfxFileGroup.Controls.Add(this.PfxOpenButton);
			this.PfxFileGroup.Controls.Add(this.PfxShowPassword);
			this.PfxFileGroup.Controls.Add(this.PfxPasswordLabel);
			this.PfxFileGroup.Controls.Add(this.PfxFilePathTextBox);
			this.PfxFileGroup.Controls.Add(this.PfxPasswordTextBox);
			this.PfxFileGroup.Controls.Add(this.PfxBrowseButton);
			this.PfxFileGroup.Controls.Add(this.PfxFileLabel);
			this.PfxFileGroup.Location = new Point(3, 3);
			this.PfxFileGroup.Name = "PfxFileGroup";
			this.PfxFileGroup.Size = new Size(574, 74);
			this.PfxFileGroup.TabIndex = 0;
			this.PfxFileGroup.TabStop = false;
			this.PfxFileGroup.Text = "PFX File";
			// 
			// PfxOpenButton
			// 
			this.PfxOpenButton.Location = new System.Drawing.Point(493, 45);
			this.PfxOpenButton.Name = "PfxOpenButton";
			this.PfxOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PfxOpenButton.TabIndex = 6;
			this.PfxOpenButton.Text = "Op&en";
			this.PfxOpenButton.UseVisualStyleBackColor = true;
			this.PfxOpenButton.Click += new EventHandler(this.OnOpenClick);
			// 
			// PfxShowPassword
			// 
			this.PfxShowPassword.AutoSize = true;
			this.PfxShowPassword.Location = new System.Drawing.Point(385, 49);
			this.PfxShowPassword.Name = "PfxShowPassword";
			this.PfxShowPassword.Size = new System.Drawing.Size(102, 17);
			this.PfxShowPassword.TabIndex = 5;
			this.PfxShowPassword.Text = "S&how Password";
			this.PfxShowPassword.UseVisualStyleBackColor = true;
			this.PfxShowPassword.CheckedChanged += new EventHandler(this.checkBoxShowKeyPwds);
			// 
			// PfxPasswordLabel
			// 
			this.PfxPasswordLabel.Location = new Point(6, 50);
			this.PfxPasswordLabel.Name = "PfxPasswordLabel";
			this.PfxPasswordLabel.Size = new Size(120, 13);
			this.PfxPasswordLabel.TabIndex = 3;
			this.PfxPasswordLabel.Text = "&Password (Optional):";
			// 
			// PfxFilePathTextBox
			// 
			this.PfxFilePathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PfxFilePathTextBox.Location = new Point(132, 18);
			this.PfxFilePathTextBox.Name = "PfxFilePathTextBox";
			this.PfxFilePathTextBox.Size = new Size(355, 20);
			this.PfxFilePathTextBox.TabIndex = 1;
			this.PfxFilePathTextBox.TextChanged += new EventHandler(this.OnPfxPathChanged);
			// 
			// PfxPasswordTextBox
			// 
			this.PfxPasswordTextBox.Location = new Point(132, 47);
			this.PfxPasswordTextBox.Name = "PfxPasswordTextBox";
			this.PfxPasswordTextBox.Size = new Size(200, 20);
			this.PfxPasswordTextBox.TabIndex = 4;
			this.PfxPasswordTextBox.UseSystemPasswordChar = true;
			// 
			// PfxBrowseButton
			// 
			this.PfxBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PfxBrowseButton.Location = new Point(493, 16);
			this.PfxBrowseButton.Name = "PfxBrowseButton";
			this.PfxBrowseButton.Size = new Size(75, 23);
			this.PfxBrowseButton.TabIndex = 2;
			this.PfxBrowseButton.Text = "&Browse...";
			this.PfxBrowseButton.Click += new EventHandler(this.OnBrowse);
			// 
			// PfxFileLabel
			// 
			this.PfxFileLabel.Location = new Point(6, 21);
			this.PfxFileLabel.Name = "PfxFileLabel";
			this.PfxFileLabel.Size = new Size(120, 13);
			this.PfxFileLabel.TabIndex = 0;
			this.PfxFileLabel.Text = "PFX &File Location:";
			// 
			// PemTab
			// 
			this.PemTab.Controls.Add(this.PemFileGroup);
			this.PemTab.Controls.Add(this.PemKeyDataGroup);
			this.PemTab.Location = new Point(4, 22);
			this.PemTab.Name = "PemTab";
			this.PemTab.Size = new Size(580, 290);
			this.PemTab.TabIndex = 3;
			this.PemTab.Text = "PEM";
			// 
			// PemFileGroup
			// 
			this.PemFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PemFileGroup.Controls.Add(this.PemShowPassword);
			this.PemFileGroup.Controls.Add(this.PemPasswordLabel);
			this.PemFileGroup.Controls.Add(this.PemPasswordTextBox);
			this.PemFileGroup.Controls.Add(this.PemFileLabel);
			this.PemFileGroup.Controls.Add(this.PemOpenButton);
			this.PemFileGroup.Controls.Add(this.PemFilePathTextBox);
			this.PemFileGroup.Controls.Add(this.PemBrowseButton);
			this.PemFileGroup.Location = new Point(3, 3);
			this.PemFileGroup.Name = "PemFileGroup";
			this.PemFileGroup.Size = new Size(574, 74);
			this.PemFileGroup.TabIndex = 0;
			this.PemFileGroup.TabStop = false;
			this.PemFileGroup.Text = "PEM File";
			// 
			// PemShowPassword
			// 
			this.PemShowPassword.AutoSize = true;
			this.PemShowPassword.Location = new System.Drawing.Point(385, 49);
			this.PemShowPassword.Name = "PemShowPassword";
			this.PemShowPassword.Size = new System.Drawing.Size(102, 17);
			this.PemShowPassword.TabIndex = 5;
			this.PemShowPassword.Text = "S&how Password";
			this.PemShowPassword.UseVisualStyleBackColor = true;
			this.PemShowPassword.CheckedChanged += new EventHandler(this.checkBoxShowKeyPwds);
			// 
			// PemPasswordLabel
			// 
			this.PemPasswordLabel.Location = new Point(6, 50);
			this.PemPasswordLabel.Name = "PemPasswordLabel";
			this.PemPasswordLabel.Size = new Size(120, 13);
			this.PemPasswordLabel.TabIndex = 3;
			this.PemPasswordLabel.Text = "&Password (Optional):";
			// 
			// PemPasswordTextBox
			// 
			this.PemPasswordTextBox.Location = new Point(132, 47);
			this.PemPasswordTextBox.Name = "PemPasswordTextBox";
			this.PemPasswordTextBox.Size = new Size(200, 20);
			this.PemPasswordTextBox.TabIndex = 4;
			this.PemPasswordTextBox.UseSystemPasswordChar = true;
			// 
			// PemFileLabel
			// 
			this.PemFileLabel.Location = new Point(6, 21);
			this.PemFileLabel.Name = "PemFileLabel";
			this.PemFileLabel.Size = new Size(120, 13);
			this.PemFileLabel.TabIndex = 0;
			this.PemFileLabel.Text = "PEM &File Location:";
			// 
			// PemOpenButton
			// 
			this.PemOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PemOpenButton.Location = new System.Drawing.Point(493, 45);
			this.PemOpenButton.Name = "PemOpenButton";
			this.PemOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PemOpenButton.TabIndex = 6;
			this.PemOpenButton.Text = "Op&en";
			this.PemOpenButton.Click += new EventHandler(this.OnOpenClick);
			// 
			// PemFilePathTextBox
			// 
			this.PemFilePathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PemFilePathTextBox.Location = new Point(132, 18);
			this.PemFilePathTextBox.Name = "PemFilePathTextBox";
			this.PemFilePathTextBox.Size = new Size(355, 20);
			this.PemFilePathTextBox.TabIndex = 1;
			this.PemFilePathTextBox.TextChanged += new EventHandler(this.OnPemPathChanged);
			// 
			// PemBrowseButton
			// 
			this.PemBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PemBrowseButton.Location = new Point(493, 16);
			this.PemBrowseButton.Name = "PemBrowseButton";
			this.PemBrowseButton.Size = new Size(75, 23);
			this.PemBrowseButton.TabIndex = 2;
			this.PemBrowseButton.Text = "&Browse...";
			this.PemBrowseButton.Click += new EventHandler(this.OnBrowse);
			// 
			// PemKeyDataGroup
			// 
			this.PemKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PemKeyDataGroup.Controls.Add(this.PemKeyTextBox);
			this.PemKeyDataGroup.Location = new Point(3, 83);
			this.PemKeyDataGroup.Name = "PemKeyDataGroup";
			this.PemKeyDataGroup.Size = new Size(574, 204);
			this.PemKeyDataGroup.TabIndex = 1;
			this.PemKeyDataGroup.TabStop = false;
			this.PemKeyDataGroup.Text = "PEM-Encoded Key";
			// 
			// PemKeyTextBox
			// 
			this.PemKeyTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PemKeyTextBox.Font = new Font("Courier New", 8.25F);
			this.PemKeyTextBox.Location = new Point(6, 19);
			this.PemKeyTextBox.Multiline = true;
			this.PemKeyTextBox.Name = "PemKeyTextBox";
			this.PemKeyTextBox.ScrollBars = ScrollBars.Both;
			this.PemKeyTextBox.Size = new Size(562, 179);
			this.PemKeyTextBox.TabIndex = 0;
			// 
			// PpkTab
			// 
			this.PpkTab.Controls.Add(this.PpkFileGroup);
			this.PpkTab.Controls.Add(this.PpkKeyDataGroup);
			this.PpkTab.Location = new Point(4, 22);
			this.PpkTab.Name = "PpkTab";
			this.PpkTab.Size = new Size(580, 290);
			this.PpkTab.TabIndex = 3;
			this.PpkTab.Text = "PPK";
			// 
			// PpkFileGroup
			// 
			this.PpkFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PpkFileGroup.Controls.Add(this.PpkShowPassword);
			this.PpkFileGroup.Controls.Add(this.PpkPasswordLabel);
			this.PpkFileGroup.Controls.Add(this.PpkPasswordTextBox);
			this.PpkFileGroup.Controls.Add(this.PpkFileLabel);
			this.PpkFileGroup.Controls.Add(this.PpkOpenButton);
			this.PpkFileGroup.Controls.Add(this.PpkFilePathTextBox);
			this.PpkFileGroup.Controls.Add(this.PpkBrowseButton);
			this.PpkFileGroup.Location = new Point(3, 3);
			this.PpkFileGroup.Name = "PpkFileGroup";
			this.PpkFileGroup.Size = new Size(574, 74);
			this.PpkFileGroup.TabIndex = 0;
			this.PpkFileGroup.TabStop = false;
			this.PpkFileGroup.Text = "PPK File";
			// 
			// PpkShowPassword
			// 
			this.PpkShowPassword.AutoSize = true;
			this.PpkShowPassword.Location = new System.Drawing.Point(385, 49);
			this.PpkShowPassword.Name = "PpkShowPassword";
			this.PpkShowPassword.Size = new System.Drawing.Size(102, 17);
			this.PpkShowPassword.TabIndex = 5;
			this.PpkShowPassword.Text = "S&how Password";
			this.PpkShowPassword.UseVisualStyleBackColor = true;
			this.PpkShowPassword.CheckedChanged += new EventHandler(this.checkBoxShowKeyPwds);
			// 
			// PpkPasswordLabel
			// 
			this.PpkPasswordLabel.Location = new Point(6, 50);
			this.PpkPasswordLabel.Name = "PpkPasswordLabel";
			this.PpkPasswordLabel.Size = new Size(120, 13);
			this.PpkPasswordLabel.TabIndex = 3;
			this.PpkPasswordLabel.Text = "&Password (Optional):";
			// 
			// PpkPasswordTextBox
			// 
			this.PpkPasswordTextBox.Location = new Point(132, 47);
			this.PpkPasswordTextBox.Name = "PpkPasswordTextBox";
			this.PpkPasswordTextBox.Size = new Size(200, 20);
			this.PpkPasswordTextBox.TabIndex = 4;
			this.PpkPasswordTextBox.UseSystemPasswordChar = true;
			// 
			// PpkFileLabel
			// 
			this.PpkFileLabel.Location = new Point(6, 21);
			this.PpkFileLabel.Name = "PpkFileLabel";
			this.PpkFileLabel.Size = new Size(120, 13);
			this.PpkFileLabel.TabIndex = 0;
			this.PpkFileLabel.Text = "PPK &File Location:";
			// 
			// PpkOpenButton
			// 
			this.PpkOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PpkOpenButton.Location = new System.Drawing.Point(493, 45);
			this.PpkOpenButton.Name = "PpkOpenButton";
			this.PpkOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PpkOpenButton.TabIndex = 6;
			this.PpkOpenButton.Text = "Op&en";
			this.PpkOpenButton.Click += new EventHandler(this.OnOpenClick);
			// 
			// PpkFilePathTextBox
			// 
			this.PpkFilePathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PpkFilePathTextBox.Location = new Point(132, 18);
			this.PpkFilePathTextBox.Name = "PpkFilePathTextBox";
			this.PpkFilePathTextBox.Size = new Size(355, 20);
			this.PpkFilePathTextBox.TabIndex = 1;
			this.PpkFilePathTextBox.TextChanged += new EventHandler(this.OnPpkPathChanged);
			// 
			// PpkBrowseButton
			// 
			this.PpkBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PpkBrowseButton.Location = new Point(493, 16);
			this.PpkBrowseButton.Name = "PpkBrowseButton";
			this.PpkBrowseButton.Size = new Size(75, 23);
			this.PpkBrowseButton.TabIndex = 2;
			this.PpkBrowseButton.Text = "&Browse...";
			this.PpkBrowseButton.Click += new EventHandler(this.OnBrowse);
			// 
			// PpkKeyDataGroup
			// 
			this.PpkKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PpkKeyDataGroup.Controls.Add(this.PpkKeyTextBox);
			this.PpkKeyDataGroup.Location = new Point(3, 83);
			this.PpkKeyDataGroup.Name = "PpkKeyDataGroup";
			this.PpkKeyDataGroup.Size = new Size(574, 204);
			this.PpkKeyDataGroup.TabIndex = 1;
			this.PpkKeyDataGroup.TabStop = false;
			this.PpkKeyDataGroup.Text = "PEM-Encoded Key";
			// 
			// PpkKeyTextBox
			// 
			this.PpkKeyTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PpkKeyTextBox.Font = new Font("Courier New", 8.25F);
			this.PpkKeyTextBox.Location = new Point(6, 19);
			this.PpkKeyTextBox.Multiline = true;
			this.PpkKeyTextBox.Name = "PpkKeyTextBox";
			this.PpkKeyTextBox.ScrollBars = ScrollBars.Both;
			this.PpkKeyTextBox.Size = new Size(562, 179);
			this.PpkKeyTextBox.TabIndex = 0;
			// 
			// PublicKeyTab
			// 
			this.PublicKeyTab.Controls.Add(this.PublicKeyDataGroup);
			this.PublicKeyTab.Controls.Add(this.PublicKeyFileGroup);
			this.PublicKeyTab.Location = new Point(4, 22);
			this.PublicKeyTab.Name = "PublicKeyTab";
			this.PublicKeyTab.Size = new Size(580, 290);
			this.PublicKeyTab.TabIndex = 4;
			this.PublicKeyTab.Text = "Public Key / Certificate";
			// 
			// PublicKeyDataGroup
			// 
			this.PublicKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PublicKeyDataGroup.Controls.Add(this.PublicKeyDataTextBox);
			this.PublicKeyDataGroup.Location = new Point(3, 55);
			this.PublicKeyDataGroup.Name = "PublicKeyDataGroup";
			this.PublicKeyDataGroup.Size = new Size(574, 232);
			this.PublicKeyDataGroup.TabIndex = 1;
			this.PublicKeyDataGroup.TabStop = false;
			this.PublicKeyDataGroup.Text = "Public Key Data";
			// 
			// PublicKeyDataTextBox
			// 
			this.PublicKeyDataTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PublicKeyDataTextBox.Font = new Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.PublicKeyDataTextBox.Location = new Point(6, 19);
			this.PublicKeyDataTextBox.Multiline = true;
			this.PublicKeyDataTextBox.Name = "PublicKeyDataTextBox";
			this.PublicKeyDataTextBox.ScrollBars = ScrollBars.Both;
			this.PublicKeyDataTextBox.Size = new Size(562, 207);
			this.PublicKeyDataTextBox.TabIndex = 0;
			this.PublicKeyDataTextBox.ModifiedChanged += new EventHandler(this.OnPublicKeyDataChanged);
			// 
			// PublicKeyFileGroup
			// 
			this.PublicKeyFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PublicKeyFileGroup.Controls.Add(this.PublicKeyOpenButton);
			this.PublicKeyFileGroup.Controls.Add(this.PublicKeyFilePathTextBox);
			this.PublicKeyFileGroup.Controls.Add(this.PublicKeyBrowseButton);
			this.PublicKeyFileGroup.Location = new Point(3, 3);
			this.PublicKeyFileGroup.Name = "PublicKeyFileGroup";
			this.PublicKeyFileGroup.Size = new Size(574, 46);
			this.PublicKeyFileGroup.TabIndex = 0;
			this.PublicKeyFileGroup.TabStop = false;
			this.PublicKeyFileGroup.Text = "Public Key";
			// 
			// PublicKeyOpenButton
			// 
			this.PublicKeyOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PublicKeyOpenButton.Location = new Point(493, 17);
			this.PublicKeyOpenButton.Name = "PublicKeyOpenButton";
			this.PublicKeyOpenButton.Size = new Size(75, 23);
			this.PublicKeyOpenButton.TabIndex = 2;
			this.PublicKeyOpenButton.Text = "Op&en";
			this.PublicKeyOpenButton.Click += new EventHandler(this.OnOpenClick);
			// 
			// PublicKeyFilePathTextBox
			// 
			this.PublicKeyFilePathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.PublicKeyFilePathTextBox.Location = new Point(6, 19);
			this.PublicKeyFilePathTextBox.Name = "PublicKeyFilePathTextBox";
			this.PublicKeyFilePathTextBox.Size = new Size(400, 20);
			this.PublicKeyFilePathTextBox.TabIndex = 0;
			// 
			// PublicKeyBrowseButton
			// 
			this.PublicKeyBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PublicKeyBrowseButton.Location = new Point(412, 17);
			this.PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
			this.PublicKeyBrowseButton.Size = new Size(75, 23);
			this.PublicKeyBrowseButton.TabIndex = 1;
			this.PublicKeyBrowseButton.Text = "&Browse...";
			this.PublicKeyBrowseButton.Click += new EventHandler(this.OnBrowse);
			// 
			// SshTab
			// 
			this.SshTab.Controls.Add(this.SshKeyFileGroup);
			this.SshTab.Controls.Add(this.SshKeyDataGroup);
			this.SshTab.Location = new Point(4, 22);
			this.SshTab.Name = "SshTab";
			this.SshTab.Size = new Size(580, 290);
			this.SshTab.TabIndex = 5;
			this.SshTab.Text = "SSH Public Key";
			// 
			// SshKeyFileGroup
			// 
			this.SshKeyFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.SshKeyFileGroup.Controls.Add(this.SshOpenButton);
			this.SshKeyFileGroup.Controls.Add(this.SshFilePathTextBox);
			this.SshKeyFileGroup.Controls.Add(this.SshBrowseButton);
			this.SshKeyFileGroup.Location = new Point(3, 3);
			this.SshKeyFileGroup.Name = "SshKeyFileGroup";
			this.SshKeyFileGroup.Size = new Size(574, 46);
			this.SshKeyFileGroup.TabIndex = 0;
			this.SshKeyFileGroup.TabStop = false;
			this.SshKeyFileGroup.Text = "SSH Public Key";
			// 
			// SshOpenButton
			// 
			this.SshOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.SshOpenButton.Location = new Point(493, 17);
			this.SshOpenButton.Name = "SshOpenButton";
			this.SshOpenButton.Size = new System.Drawing.Size(75, 23);
			this.SshOpenButton.TabIndex = 2;
			this.SshOpenButton.Text = "Op&en";
			this.SshOpenButton.Click += new EventHandler(this.OnOpenClick);
			// 
			// SshFilePathTextBox
			// 
			this.SshFilePathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.SshFilePathTextBox.Location = new Point(6, 19);
			this.SshFilePathTextBox.Name = "SshFilePathTextBox";
			this.SshFilePathTextBox.Size = new Size(400, 20);
			this.SshFilePathTextBox.TabIndex = 0;
			// 
			// SshBrowseButton
			// 
			this.SshBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.SshBrowseButton.Location = new Point(412, 17);
			this.SshBrowseButton.Name = "SshBrowseButton";
			this.SshBrowseButton.Size = new Size(75, 23);
			this.SshBrowseButton.TabIndex = 1;
			this.SshBrowseButton.Text = "&Browse...";
			this.SshBrowseButton.Click += new EventHandler(this.OnBrowse);
			// 
			// SshKeyDataGroup
			// 
			this.SshKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.SshKeyDataGroup.Controls.Add(this.SshKeyDataTextBox);
			this.SshKeyDataGroup.Location = new Point(3, 55);
			this.SshKeyDataGroup.Name = "SshKeyDataGroup";
			this.SshKeyDataGroup.Size = new Size(574, 232);
			this.SshKeyDataGroup.TabIndex = 1;
			this.SshKeyDataGroup.TabStop = false;
			this.SshKeyDataGroup.Text = "SSH Public Key Data";
			// 
			// SshKeyDataTextBox
			// 
			this.SshKeyDataTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.SshKeyDataTextBox.Font = new Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SshKeyDataTextBox.Location = new Point(6, 19);
			this.SshKeyDataTextBox.Multiline = true;
			this.SshKeyDataTextBox.Name = "SshKeyDataTextBox";
			this.SshKeyDataTextBox.ScrollBars = ScrollBars.Both;
			this.SshKeyDataTextBox.Size = new Size(562, 207);
			this.SshKeyDataTextBox.TabIndex = 0;
			this.SshKeyDataTextBox.ModifiedChanged += new EventHandler(this.OnSshPublicKeyDataChanged);
			//
			// KeyFileTab
			//
			this.KeyFileTab.Controls.Add(this.KeyFileGroup);
			this.KeyFileTab.Controls.Add(this.KeyDataGroup);
			this.KeyFileTab.Location = new Point(4, 22);
			this.KeyFileTab.Name = "KeyFileTab";
			this.KeyFileTab.Size = new Size(580, 290);
			this.KeyFileTab.TabIndex = 6;
			this.KeyFileTab.Text = "Key File";
			//
			// KeyFileGroup
			//
			this.KeyFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.KeyFileGroup.Controls.Add(this.KeyFileShowPassword);
			this.KeyFileGroup.Controls.Add(this.KeyFileHelpLabel);
			this.KeyFileGroup.Controls.Add(this.KeyFilePasswordLabel);
			this.KeyFileGroup.Controls.Add(this.KeyFilePasswordTextBox);
			this.KeyFileGroup.Controls.Add(this.KeyFileLabel);
			this.KeyFileGroup.Controls.Add(this.KeyFileOpenButton);
			this.KeyFileGroup.Controls.Add(this.KeyFilePathTextBox);
			this.KeyFileGroup.Controls.Add(this.KeyFileBrowseButton);
			this.KeyFileGroup.Location = new Point(3, 3);
			this.KeyFileGroup.Name = "KeyFileGroup";
			this.KeyFileGroup.Size = new Size(574, 105);
			this.KeyFileGroup.TabIndex = 0;
			this.KeyFileGroup.TabStop = false;
			this.KeyFileGroup.Text = "Key File";
			//
			// KeyFileShowPassword
			//
			this.KeyFileShowPassword.AutoSize = true;
			this.KeyFileShowPassword.Location = new System.Drawing.Point(385, 79);
			this.KeyFileShowPassword.Name = "KeyFileShowPassword";
			this.KeyFileShowPassword.Size = new System.Drawing.Size(102, 17);
			this.KeyFileShowPassword.TabIndex = 3;
			this.KeyFileShowPassword.Text = "S&how Password";
			this.KeyFileShowPassword.UseVisualStyleBackColor = true;
			this.KeyFileShowPassword.CheckedChanged += new System.EventHandler(this.checkBoxShowKeyPwds);
			// 
			// KeyFileHelpLabel
			// 
			this.KeyFileHelpLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.KeyFileHelpLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.KeyFileHelpLabel.Location = new Point(6, 16);
			this.KeyFileHelpLabel.Name = "KeyFileHelpLabel";
			this.KeyFileHelpLabel.Size = new System.Drawing.Size(562, 26);
			this.KeyFileHelpLabel.TabIndex = 6;
			this.KeyFileHelpLabel.Text = FILE_KEY_WARNING;
			// 
			// KeyFilePasswordLabel
			// 
			this.KeyFilePasswordLabel.Location = new Point(6, 80);
			this.KeyFilePasswordLabel.Name = "KeyFilePasswordLabel";
			this.KeyFilePasswordLabel.Size = new Size(120, 13);
			this.KeyFilePasswordLabel.TabIndex = 3;
			this.KeyFilePasswordLabel.Text = "&Password (Optional):";
			// 
			// KeyFilePasswordTextBox
			// 
			this.KeyFilePasswordTextBox.Location = new Point(132, 77);
			this.KeyFilePasswordTextBox.Name = "KeyFilePasswordTextBox";
			this.KeyFilePasswordTextBox.Size = new Size(200, 20);
			this.KeyFilePasswordTextBox.TabIndex = 2;
			this.KeyFilePasswordTextBox.UseSystemPasswordChar = true;
			// 
			// KeyFileLabel
			// 
			this.KeyFileLabel.Location = new Point(6, 51);
			this.KeyFileLabel.Name = "KeyFileLabel";
			this.KeyFileLabel.Size = new Size(120, 13);
			this.KeyFileLabel.TabIndex = 0;
			this.KeyFileLabel.Text = "&File Location:";
			// 
			// KeyFileOpenButton
			// 
			this.KeyFileOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.KeyFileOpenButton.Location = new Point(493, 75);
			this.KeyFileOpenButton.Name = "KeyFileOpenButton";
			this.KeyFileOpenButton.Size = new Size(75, 23);
			this.KeyFileOpenButton.TabIndex = 4;
			this.KeyFileOpenButton.Text = "Op&en";
			this.KeyFileOpenButton.Click += new EventHandler(this.OnOpenClick);
			// 
			// KeyFilePathTextBox
			// 
			this.KeyFilePathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.KeyFilePathTextBox.Location = new Point(132, 48);
			this.KeyFilePathTextBox.Name = "KeyFilePathTextBox";
			this.KeyFilePathTextBox.Size = new Size(355, 20);
			this.KeyFilePathTextBox.TabIndex = 0;
			this.KeyFilePathTextBox.TextChanged += new EventHandler(this.OnKeyPathChanged);
			// 
			// KeyFileBrowseButton
			// 
			this.KeyFileBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.KeyFileBrowseButton.Location = new Point(493, 46);
			this.KeyFileBrowseButton.Name = "KeyFileBrowseButton";
			this.KeyFileBrowseButton.Size = new Size(75, 23);
			this.KeyFileBrowseButton.TabIndex = 1;
			this.KeyFileBrowseButton.Text = "&Browse...";
			this.KeyFileBrowseButton.Click += new EventHandler(this.OnBrowse);
			// 
			// KeyDataGroup
			// 
			this.KeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.KeyDataGroup.Controls.Add(this.KeyFormatLabel);
			this.KeyDataGroup.Controls.Add(this.KeyFormatTextBox);
			this.KeyDataGroup.Controls.Add(this.KeyDataTextBox);
			this.KeyDataGroup.Location = new Point(3, 114);
			this.KeyDataGroup.Name = "KeyDataGroup";
			this.KeyDataGroup.Size = new Size(574, 173);
			this.KeyDataGroup.TabIndex = 1;
			this.KeyDataGroup.TabStop = false;
			this.KeyDataGroup.Text = "Key Data";
			// 
			// KeyFormatLabel
			// 
			this.KeyFormatLabel.Location = new Point(6, 16);
			this.KeyFormatLabel.Name = "KeyFormatLabel";
			this.KeyFormatLabel.Size = new Size(120, 13);
			this.KeyFormatLabel.TabIndex = 1;
			this.KeyFormatLabel.Text = "Key Format :";
			// 
			// KeyFormatTextBox
			// 
			this.KeyFormatTextBox.Location = new Point(132, 13);
			this.KeyFormatTextBox.Name = "KeyFormatTextBox";
			this.KeyFormatTextBox.ReadOnly = true;
			this.KeyFormatTextBox.Size = new Size(200, 20);
			this.KeyFormatTextBox.TabIndex = 2;
			// 
			// KeyDataTextBox
			// 
			this.KeyDataTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.KeyDataTextBox.Font = new Font("Courier New", 8.25F);
			this.KeyDataTextBox.Location = new Point(6, 39);
			this.KeyDataTextBox.Multiline = true;
			this.KeyDataTextBox.Name = "KeyDataTextBox";
			this.KeyDataTextBox.ScrollBars = ScrollBars.Both;
			this.KeyDataTextBox.Size = new Size(562, 128);
			this.KeyDataTextBox.TabIndex = 4;
			// 
			// SecurityKeyTab
			// 
			this.SecurityKeyTab.Controls.Add(this.SecurityKeyGroup);
			this.SecurityKeyTab.Controls.Add(this.SecurityKeyCertsGroup);
			this.SecurityKeyTab.Location = new Point(4, 22);
			this.SecurityKeyTab.Name = "SecurityKeyTab";
			this.SecurityKeyTab.Size = new Size(580, 290);
			this.SecurityKeyTab.TabIndex = 6;
			this.SecurityKeyTab.Text = "Security Key";
			// 
			// SecurityKeyGroup
			// 
			this.SecurityKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.SecurityKeyGroup.Controls.Add(this.PkcsLibraryLabel);
			this.SecurityKeyGroup.Controls.Add(this.PkcsLibraryTextBox);
			this.SecurityKeyGroup.Controls.Add(this.PkcsBrowseButton);
			this.SecurityKeyGroup.Controls.Add(this.PkcsSlotLabel);
			this.SecurityKeyGroup.Controls.Add(this.PkcsSlotCombo);
			this.SecurityKeyGroup.Controls.Add(this.PkcsPinLabel);
			this.SecurityKeyGroup.Controls.Add(this.PkcsPinTextBox);
			this.SecurityKeyGroup.Controls.Add(this.PkcsOpenButton);
			this.SecurityKeyGroup.Location = new Point(3, 3);
			this.SecurityKeyGroup.Name = "SecurityKeyGroup";
			this.SecurityKeyGroup.Size = new Size(574, 105);
			this.SecurityKeyGroup.TabIndex = 0;
			this.SecurityKeyGroup.TabStop = false;
			this.SecurityKeyGroup.Text = "Security Key";
			// 
			// PkcsLibraryLabel
			// 
			this.PkcsLibraryLabel.Location = new Point(6, 21);
			this.PkcsLibraryLabel.Name = "PkcsLibraryLabel";
			this.PkcsLibraryLabel.Size = new Size(130, 13);
			this.PkcsLibraryLabel.TabIndex = 0;
			this.PkcsLibraryLabel.Text = "PKCS#11 &Library:";
			// 
			// PkcsLibraryTextBox
			// 
			this.PkcsLibraryTextBox.Location = new Point(140, 18);
			this.PkcsLibraryTextBox.Name = "PkcsLibraryTextBox";
			this.PkcsLibraryTextBox.Size = new Size(347, 20);
			this.PkcsLibraryTextBox.TabIndex = 1;
			this.PkcsLibraryTextBox.TextChanged += new EventHandler(this.OnKeyFileSelectClick);
			// 
			// PkcsBrowseButton
			// 
			this.PkcsBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PkcsBrowseButton.Location = new Point(493, 16);
			this.PkcsBrowseButton.Name = "PkcsBrowseButton";
			this.PkcsBrowseButton.Size = new Size(75, 23);
			this.PkcsBrowseButton.TabIndex = 2;
			this.PkcsBrowseButton.Text = "&Browse...";
			this.PkcsBrowseButton.Click += new EventHandler(this.OnBrowse);
			// 
			// PkcsSlotLabel
			// 
			this.PkcsSlotLabel.Location = new Point(6, 51);
			this.PkcsSlotLabel.Name = "PkcsSlotLabel";
			this.PkcsSlotLabel.Size = new Size(130, 13);
			this.PkcsSlotLabel.TabIndex = 0;
			this.PkcsSlotLabel.Text = "Security Key (PKCS #11)";
			// 
			// PkcsSlotCombo
			// 
			this.PkcsSlotCombo.Location = new Point(140, 48);
			this.PkcsSlotCombo.Name = "PkcsSlotCombo";
			this.PkcsSlotCombo.Size = new Size(347, 20);
			this.PkcsSlotCombo.TabIndex = 1;
			this.PkcsSlotCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.PkcsSlotCombo.Items.Add("(No security key found)");
			this.PkcsSlotCombo.SelectedIndex = 0;
			this.PkcsSlotCombo.Enabled = false;
			// 
			// PkcsPinLabel
			// 
			this.PkcsPinLabel.Location = new Point(6, 81);
			this.PkcsPinLabel.Name = "PkcsPinLabel";
			this.PkcsPinLabel.Size = new Size(130, 13);
			this.PkcsPinLabel.TabIndex = 0;
			this.PkcsPinLabel.Text = "&PIN:";
			// 
			// PkcsPinTextBox
			// 
			this.PkcsPinTextBox.Location = new Point(140, 78);
			this.PkcsPinTextBox.Name = "PkcsPinTextBox";
			this.PkcsPinTextBox.Size = new Size(347, 20);
			this.PkcsPinTextBox.UseSystemPasswordChar = true;
			this.PkcsPinTextBox.TabIndex = 1;
			this.PkcsPinTextBox.Enabled = false;
			// 
			// PkcsOpenButton
			// 
			this.PkcsOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.PkcsOpenButton.Location = new Point(493, 76);
			this.PkcsOpenButton.Name = "bBrowsePKCS11Lib";
			this.PkcsOpenButton.Size = new Size(75, 23);
			this.PkcsOpenButton.TabIndex = 2;
			this.PkcsOpenButton.Text = "&Open";
			this.PkcsOpenButton.Enabled = false;
			this.PkcsOpenButton.Click += new EventHandler(this.buttonPkcs11Lib_Click);
			// 
			// SecurityKeyCertsGroup
			// 
			this.SecurityKeyCertsGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.SecurityKeyCertsGroup.Controls.Add(this.PkcsCertList);
			this.SecurityKeyCertsGroup.Location = new Point(3, 110);
			this.SecurityKeyCertsGroup.Name = "gbSecurityKeyData";
			this.SecurityKeyCertsGroup.Size = new Size(574, 184);
			this.SecurityKeyCertsGroup.TabIndex = 1;
			this.SecurityKeyCertsGroup.TabStop = false;
			this.SecurityKeyCertsGroup.Text = "Certificates";
			// 
			// PkcsCertList
			// 
			this.PkcsCertList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.PkcsCertList.Columns.AddRange(new ColumnHeader[] {
																			 this.PkcsIssuedToColumn,
																			 this.PkcsIssuedByColumn,
																			 this.PkcsExpirationColumn,
																			 this.PkcsThumbprintColumn});
			this.PkcsCertList.FullRowSelect = true;
			this.PkcsCertList.HideSelection = false;
			this.PkcsCertList.Location = new Point(6, 19);
			this.PkcsCertList.MultiSelect = false;
			this.PkcsCertList.Name = "PkcsCertList";
			this.PkcsCertList.Size = new Size(562, 156);
			this.PkcsCertList.TabIndex = 0;
			this.PkcsCertList.UseCompatibleStateImageBehavior = false;
			this.PkcsCertList.View = System.Windows.Forms.View.Details;
			this.PkcsCertList.Click += new EventHandler(this.OnListViewClick);
			// 
			// PkcsIssuedToColumn
			// 
			this.PkcsIssuedToColumn.Text = "Issued To";
			this.PkcsIssuedToColumn.Width = 178;
			// 
			// PkcsIssuedByColumn
			// 
			this.PkcsIssuedByColumn.Text = "Issued By";
			this.PkcsIssuedByColumn.Width = 178;
			// 
			// PkcsExpirationColumn
			// 
			this.PkcsExpirationColumn.Text = "Expiration Date";
			this.PkcsExpirationColumn.Width = 85;
			// 
			// PkcsThumbprintColumn
			// 
			this.PkcsThumbprintColumn.Text = "Thumbprint";
			this.PkcsThumbprintColumn.Width = 120;
			// 
			// KeySelectorForm
			// 
			this.AcceptButton = this.OkButton;
			base.CancelButton = this.CancelButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.MainTabs);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.ClearButton);
			this.Controls.Add(this.CancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "KeySelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select a Public Key or Certificate";
			this.MainTabs.ResumeLayout(false);
			this.SystemStoreTab.ResumeLayout(false);
			this.SystemCertificatesGroup.ResumeLayout(false);
			this.SystemStoreGroup.ResumeLayout(false);
			this.UserStoreTab.ResumeLayout(false);
			this.UserAccountGroup.ResumeLayout(false);
			this.UserCertificatesGroup.ResumeLayout(false);
			this.UserStoreGroup.ResumeLayout(false);
			this.PfxTab.ResumeLayout(false);
			this.PfxCertificatesGroup.ResumeLayout(false);
			this.PfxFileGroup.ResumeLayout(false);
			this.PfxFileGroup.PerformLayout();
			this.PemTab.ResumeLayout(false);
			this.PemFileGroup.ResumeLayout(false);
			this.PemFileGroup.PerformLayout();
			this.PemKeyDataGroup.ResumeLayout(false);
			this.PemKeyDataGroup.PerformLayout();
			this.PpkTab.ResumeLayout(false);
			this.PpkFileGroup.ResumeLayout(false);
			this.PpkFileGroup.PerformLayout();
			this.PpkKeyDataGroup.ResumeLayout(false);
			this.PpkKeyDataGroup.PerformLayout();
			this.PublicKeyTab.ResumeLayout(false);
			this.PublicKeyDataGroup.ResumeLayout(false);
			this.PublicKeyDataGroup.PerformLayout();
			this.PublicKeyFileGroup.ResumeLayout(false);
			this.PublicKeyFileGroup.PerformLayout();
			this.SshTab.ResumeLayout(false);
			this.SshKeyFileGroup.ResumeLayout(false);
			this.SshKeyFileGroup.PerformLayout();
			this.SshKeyDataGroup.ResumeLayout(false);
			this.SshKeyDataGroup.PerformLayout();
			this.KeyFileTab.ResumeLayout(false);
			this.KeyFileGroup.ResumeLayout(false);
			this.KeyFileGroup.PerformLayout();
			this.KeyDataGroup.ResumeLayout(false);
			this.KeyDataGroup.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Clears every selection and path, then nulls every tab's Tag so SetState disables OK and
		/// Clear.
		/// </summary>
		private void OnClearClick(object sender, EventArgs e)
		{
			SystemCertList.SelectedItems.Clear();
			UserCertList.SelectedItems.Clear();
			PfxCertList.SelectedItems.Clear();
			// Each path assignment that changes the text fires that box's TextChanged handler,
			// which also resets the matching password box, key text and Tag.
			PfxFilePathTextBox.Text = PemFilePathTextBox.Text = PpkFilePathTextBox.Text = KeyFilePathTextBox.Text = "";
			// Covers the tabs not reached above, such as the public key, SSH and security key
			// tabs.
			foreach (TabPage tabPage in MainTabs.TabPages)
				tabPage.Tag = null;
			SetState();
		}
		/// <summary>
		/// OK is enabled by SetState when a file path exists even if nothing has been loaded, so
		/// this handler first opens the active tab's file to obtain a certificate.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			// if no certificate was selected, try to create one:
			if(selectedCert == null)
			{
				// The active file tab's file is opened here so OK can pick up its certificate.
				if(MainTabs.SelectedTab == PfxTab)
					OnOpenClick(PfxOpenButton, null);
				else if(MainTabs.SelectedTab == PemTab)
					OnOpenClick(PemOpenButton, null);
				else if(MainTabs.SelectedTab == PpkTab)
					OnOpenClick(PpkOpenButton, null);
				else if(MainTabs.SelectedTab == PublicKeyTab)
					OnOpenClick(PublicKeyOpenButton, null);
				else if(MainTabs.SelectedTab == SshTab)
					OnOpenClick(SshOpenButton, null);
				else if (MainTabs.SelectedTab == KeyFileTab)
					OnOpenClick(KeyFileOpenButton, null);
			}

			// Approve the dialog only when a certificate is selected; otherwise keep it open
			DialogResult = selectedCert != null ? DialogResult.OK : DialogResult.None;
		}

		/// <summary>
		/// Refreshes the newly shown tab and reselects whatever certificate that tab remembered in
		/// its Tag, then updates the buttons.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips store access while the form is hosted in the designer.
			if(this.DesignMode)
				return;

			if(MainTabs.SelectedTab == SystemStoreTab)
			{
				// Selecting the first store inside FillStoreDropdown raises OnSysStoreChanged,
				// which lists that store's certificates before the reselect below runs.
				FillStoreDropdown(1, SystemStoreCombo);
				// The listing builds new certificate objects, so the remembered one is found again
				// by issuer and serial number.
				FillListView(SystemCertList, SystemStoreTab.Tag as NativeCertificate);
			}
			else if(MainTabs.SelectedTab == UserStoreTab)
			{
				// Filling the user name also refills the user store dropdown, which lists the
				// first user store.
				FillUserName();
				FillListView(UserCertList, UserStoreTab.Tag as NativeCertificate);
			}
			else if(MainTabs.SelectedTab == PfxTab)
			{
				// The PFX list is not reloaded here; the rows from the last open stay and only the
				// selection is restored.
				FillListView(PfxCertList, PfxTab.Tag as NativeCertificate);
			}
			
			// Runs for every tab, including those with no list, so OK and Clear always follow the
			// new tab.
			SetState();
		}

		void ICertEvents.FireCertChain(byte[] certificate, string type, string location, string store, int index, int total)
		{
		}
		/// <summary>
		/// In key-only mode only entries reported with more set are kept; otherwise every reported
		/// certificate becomes a list item.
		/// </summary>
		void ICertEvents.FireCertList(byte[] certificate, string type, string location, string store, bool more)
		{
			if(!keyOnly || more)
			{
				// In general, we are creating and adding the item to the list of certificates here.
				if (certManager.GetCertStoreType() == 20)
				{
					// For store type 20, which buttonPkcs11Lib_Click sets for the security key,
					// the certificate bytes are passed as the item's store content as well.
					certItems.Add(new CertListItem(certManager.GetCertStoreType(), certificate, certManager.GetStorePassword(), certificate));
				}
				else
				{
					// Other store types give each item the manager's current store content and
					// password alongside the certificate bytes.
					certItems.Add(new CertListItem(certManager.GetCertStoreType(), certManager.GetStoreContent(), certManager.GetStorePassword(), certificate));
				}
			}
		}
		void ICertEvents.FireKeyList(string location, int keytype, string subject, int hassshpublic)
		{
		}
		void ICertEvents.FireError(int errorcode, string message)
		{
		}
		/// <summary>
		/// Only collects the name; FillStoreDropdown moves the collected names into the combo after
		/// the listing returns.
		/// </summary>
		void ICertEvents.FireStoreList(string storeName)
		{
			storeNames.Add(storeName);
		}
		void ICertEvents.FireLog(int logLevel, string message, string logType)
		{
		}

		// Helper methods
		////////////////////////////////////////////////////////////
		protected NativeCertificate GetSelectedCert()
		{
			// Returns the value SetState last copied from the active tab's Tag, which can be null.
			return selectedCert;
		}
		/// <summary>
		/// Switches to the tab that matches the certificate's store type, refreshes it, then loads
		/// the certificate into that tab; store types with no case leave the tab as it is and load
		/// nothing.
		/// </summary>
		protected void SetSelectedCert(NativeCertificate value)
		{
			try
			{
				// Store types 8 and 9 share the public key tab, and 10 and 13 share the SSH tab.
				if(value != null)
				{
					// Select the correct tab, then select the certificate
					switch(value.GetStoreType())
					{
						case 0:
							MainTabs.SelectedTab = UserStoreTab;
							break;
						case 1:
							MainTabs.SelectedTab = SystemStoreTab;
							break;
						case 2:
							MainTabs.SelectedTab = PfxTab;
							break;
						case 6:
							MainTabs.SelectedTab = PemTab;
							break;
						case 14:
							MainTabs.SelectedTab = PpkTab;
							break;
						case 8:
						case 9:
							MainTabs.SelectedTab = PublicKeyTab;
							break;
						case 10:
						case 13:
							MainTabs.SelectedTab = SshTab;
							break;
						case 20:
							MainTabs.SelectedTab = SecurityKeyTab;
							break;
					}
				}
				else
				{
					// With no certificate, the dialog opens on the System Store tab.
					MainTabs.SelectedTab = SystemStoreTab;
				}

				// Refresh the selected tab
				tabControl_SelectedIndexChanged(null, null);
				// The second switch runs after the refresh so store tabs reselect the certificate
				// in freshly listed rows, while file tabs reopen it from its stored path and
				// password.
				if(value != null)
				{
					switch(value.GetStoreType())
					{
						case 0:
							FillListView(UserCertList, value);
							break;
						case 1:
							FillListView(SystemCertList, value);
							break;
						case 2:
							FillPfxFileForm(value);
							break;
						case 6:
							FillPemFileForm(value);
							break;
						case 14:
							FillPpkFileForm(value);
							break;
						case 8:
						case 9:
							FillPublicKeyFileForm(value);
							break;
						case 10:
						case 13:
							FillSshPublicKeyFileForm(value);
							break;
						case 20:
							// Re-parses the security key store to restore library, slot, PIN and
							// the matching certificate; that method shows its own error message.
							LoadKeyFromPKCS11(value);
							break;
					}
				}
			}
			catch(Exception ex)
			{
				// A failed reload (missing file, wrong password) is reported, and the tab switch
				// made above stays in place.
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
			
		private void FillUserName()
		{
			string domainName = Environment.UserDomainName;
			string userName = Environment.UserName;
			if(domainName.Length > 0)
				CurrentUserLabel.Text = domainName + "\\" + userName;
			else 
				CurrentUserLabel.Text = userName;
			// Refilling the dropdown selects its first store, which lists that store's
			// certificates.
			FillStoreDropdown(0, UserStoreCombo);
		}
		/// <summary>
		/// which 0 lists user stores and 1 lists machine stores; any other value leaves the combo
		/// empty.
		/// </summary>
		private void FillStoreDropdown(int which, ComboBox storelist)
		{
			// Cleared first because FireStoreList appends during the listing call.
			storeNames.Clear();
			storelist.Items.Clear();
			// Store type 0 lists user stores and 1 lists machine stores.
			certManager.SetCertStoreType(which);
			switch(which)
			{
				case 0:
					this.ListUserStores();
					break;
				case 1:
					this.ListSystemStores();
					break;
			}
			foreach(string storeName in storeNames)
			{
				storelist.Items.Add(storeName);
			}
			// Setting the index raises the combo's SelectedIndexChanged, so the first store's
			// certificates are listed; with no stores nothing is selected and the list is not
			// refreshed.
			if(storelist.Items.Count > 0)
				storelist.SelectedIndex = 0;
			storeNames.Clear();
		}
		/// <summary>
		/// Only configures the manager; certificates are not listed until FillListView calls
		/// GetCertificates.
		/// </summary>
		private void FillListFromStore(int which, string store, string password)
		{
			certManager.SetCertStoreType(which);
			certManager.SetStorePassword(password);
			certManager.SetStoreContent(StringHelper.AP(store));
		}
		private void OnUserStoreChanged(object sender, EventArgs e)
		{
			// Store listings use an empty password.
			FillListFromStore(0, (string)((ComboBox)sender).SelectedItem, "");
			FillListView(this.UserCertList);
		}
		private void OnSysStoreChanged(object sender, EventArgs e)
		{
			FillListFromStore(1, (string)((ComboBox)sender).SelectedItem, "");
			FillListView(this.SystemCertList);
		}

		/// <summary>
		/// Lists the currently configured store and turns every reported certificate into a row;
		/// rows whose fields cannot be formatted are skipped.
		/// </summary>
		private void FillListView(ListView list)
		{
			list.Items.Clear();
			list.Focus();
			// Cleared first because FireCertList appends during GetCertificates.
			certItems.Clear();
			this.GetCertificates();
			foreach(CertListItem item in certItems)
			{
				// The row count is checked after at least one row is added, so at most one PFX
				// certificate is shown in this mode.
				if(firstPfxCertOnly && list == PfxCertList && list.Items.Count > 0)
					break;
				ListViewItem listItem = new ListViewItem();
				try
				{
					if(friendlyNames)
					{
						listItem.Text = FormatDistinguishedName(item.D());
						listItem.SubItems.Add(FormatDistinguishedName(item.P()));
					}
					else
					{
						listItem.Text = item.D();
						listItem.SubItems.Add(item.P());
					}
					// The date must match "dd-MMM-yyyy HH:mm:ss" in the invariant culture, for
					// example "05-Mar-2030 14:00:00", and is shown as a short date in the current
					// culture; any other form throws and the row is skipped.
					listItem.SubItems.Add(X509DateToString(item.t()));
					// This value sits under the Thumbprint column, which LoadKeyFromPKCS11 reads
					// back as SubItems[3].
					listItem.SubItems.Add(item.S());
					// The row keeps its CertListItem so the click handler and reselect logic can
					// recover the certificate.
					listItem.Tag = item;
					list.Items.Add(listItem);
				}
				catch(Exception)
				{
					// Ignore, don't force list item
				}
			}
			// Emptied afterwards so the buffer holds nothing between listings.
			certItems.Clear();
		}
		/// <summary>
		/// Splits a distinguished name at commas that are neither escaped nor inside quotes and
		/// joins the parts in reverse order; for example "CN=a, O=b\, c, C=US" becomes "C=US, O=b\,
		/// c, CN=a". An empty input gives an empty result.
		/// </summary>
		private string FormatDistinguishedName(string raw_dn)
		{
			string friendly_dn = "";
			List<string> parts = new List<string>();
			while (raw_dn.Length > 0)
			{
				bool q = false;
				bool unescaped_comma = false;
				for (int i = 0; i < raw_dn.Length; i++)
				{
					char c = raw_dn[i];
					if (c == '\\')
					{
						// Skips the character after a backslash so an escaped comma or quote is
						// not treated as a separator.
						++i;
					}
					else if (q)
					{
						// Inside quotes only the closing quote matters, so a quoted value such as
						// "x, y" stays in one part.
						if (c == '\"')
							q = false;
					}
					else if (c == '\"')
					{
						q = true;
					}
					else if (c == ',')
					{
						unescaped_comma = true;
						// The part keeps any trailing spaces before the comma, while the leading
						// spaces of the rest are trimmed on the next line.
						parts.Add(raw_dn.Substring(0, i));
						raw_dn = raw_dn.Substring(i + 1).TrimStart();
						break;
					}
				}
				// No separator left, so whatever remains is the last part and the outer loop ends.
				if (!unescaped_comma)
				{
					parts.Add(raw_dn);
					raw_dn = "";
				}
			}
			// Walking backwards reverses the order of the parts.
			for (int i = parts.Count - 1; i >= 0; i--)
			{
				if (friendly_dn.Length > 0) friendly_dn += ", ";
				friendly_dn += parts[i];
			}
			return friendly_dn;
		}

		/// <summary>
		/// Clears the tab's remembered certificate first, so a failed load leaves nothing selected;
		/// on success the certificate is given to the manager and stored in the tab's Tag.
		/// </summary>
		private void OnListViewClick(object sender, EventArgs e)
		{
			ListView list = sender as ListView;
			TabPage page = null;
			if(list == SystemCertList) page = SystemStoreTab;
			if(list == UserCertList) page = UserStoreTab;
			if(list == PfxCertList) page = PfxTab;
			if(list == PkcsCertList) page = SecurityKeyTab;
			page.Tag = null;
			try
			{
				if(list != null && list.SelectedItems.Count > 0)
				{
					// The row's Tag was set to its CertListItem when the list was filled.
					NativeCertificate cert = ((CertListItem)list.SelectedItems[0].Tag).k();
					certManager.SetCertificate(cert);
					page.Tag = cert;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Loading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Updates OK and Clear whether the load worked or not.
			SetState();
		}
		/// <summary>
		/// Reselects cert in the list by matching issuer and serial number; the tab's Tag is set to
		/// the given certificate first and replaced by the list's own object on a match.
		/// </summary>
		private void FillListView(ListView list, NativeCertificate cert)
		{
			list.SelectedItems.Clear();
			list.Focus();
			TabPage page = null;
			if(list == SystemCertList) page = SystemStoreTab;
			if(list == UserCertList) page = UserStoreTab;
			if(list == PfxCertList) page = PfxTab;
			page.Tag = cert;
			// With no certificate the selection is cleared and the tab keeps a null Tag.
			if(cert == null)
			{
				list.SelectedIndices.Clear();
				SetState();
				return;
			}
			foreach(ListViewItem item in list.Items)
			{
				NativeCertificate to_cmp = ((CertListItem)item.Tag).k();
				if(to_cmp.GetIssuer() == cert.GetIssuer() && to_cmp.GetSerialNumber() == cert.GetSerialNumber())
				{
					item.Selected = true;
					item.Focused = true;
					page.Tag = to_cmp;
					break;
				}
			}
			SetState();
		}
		/// <summary>
		/// Picks the file filter from the button that was pressed; the only other button wired here
		/// is the PEM one, whose filter depends on keyOnly.
		/// </summary>
		private void OnBrowse(object sender, EventArgs e)
		{
			if(sender == this.PfxBrowseButton)
			{
				// A chosen PFX file is opened straight away through the password prompt loop,
				// because OnOpenClick treats the browse button as a prompting request.
				if(BrowseForFile(PfxFilePathTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"))
					this.OnOpenClick(this.PfxBrowseButton, e);
			}
			else if(sender == PublicKeyBrowseButton)
			{
				BrowseForFile(PublicKeyFilePathTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if(sender == SshBrowseButton)
			{
				BrowseForFile(SshFilePathTextBox, "SSH Public Key Files (*)|*");
			}
			else if(sender == PpkBrowseButton)
			{
				BrowseForFile(PpkFilePathTextBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
			}
			else if (sender == PkcsBrowseButton)
			{
				BrowseForFile(PkcsLibraryTextBox, "PKCS#11 Library (*.dll)|*.dll");
			}
			else if (sender == KeyFileBrowseButton)
			{
				this.BrowseForFile(KeyFilePathTextBox, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
			}
			else if (this.keyOnly)
			{
				BrowseForFile(PemFilePathTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				BrowseForFile(PemFilePathTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}
		/// <summary>
		/// Appends the "All Files" entry to the given filter.
		/// </summary>
		private bool BrowseForFile(TextBox path, string filter)
		{
			return this.BrowseForFile(path, filter, true);
		}
		private bool BrowseForFile(TextBox path, string filter, bool appendDefaultFilters)
		{
			// For example "PuTTY Private Key Files (*.ppk)|*.ppk" becomes a two-entry filter
			// ending with "All Files (*.*)|*.*".
			if (appendDefaultFilters) KeyFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if(KeyFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Assigning the path fires the box's TextChanged handler, which clears the old
				// password and key data for that tab.
				path.Text = KeyFileDialog.FileName;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Fills the PFX tab from a certificate: path and password, then lists the file and
		/// reselects the certificate.
		/// </summary>
		private void FillPfxFileForm(NativeCertificate cert)
		{
			// The path is set before the password because the path change handler resets the
			// password box.
			PfxFilePathTextBox.Text = StringHelper.AV(cert.GetStore());
			PfxPasswordTextBox.Text = cert.GetStorePassword();
			// Uses the store type that SetSelectedCert maps to the PFX tab, with the file path and
			// password just written.
			FillListFromStore(2, PfxFilePathTextBox.Text, PfxPasswordTextBox.Text);
			FillListView(PfxCertList);
			// Reselects the given certificate among the listed rows.
			FillListView(PfxCertList, cert);
			SetState();
		}
		private void FillPemFileForm(NativeCertificate cert)
		{
			// Path goes first because its change handler clears the password, key text and Tag.
			PemFilePathTextBox.Text = StringHelper.AV(cert.GetStore());
			PemPasswordTextBox.Text = cert.GetStorePassword();
			// The private key text is followed, on a new line, by the encoded form when that is
			// not empty.
			PemKeyTextBox.Text = cert.GetPrivateKey();
			string key = StringHelper.AV(cert.GetEncoded());
			if(key.Length > 0)
				PemKeyTextBox.Text += "\r\n" + key;
			// Storing the certificate on the tab is what lets SetState enable OK for it.
			PemTab.Tag = cert;
			SetState();
		}
		private void FillPpkFileForm(NativeCertificate cert)
		{
			// Same order as the PEM form: the path first, since its change handler resets the
			// fields set after it.
			PpkFilePathTextBox.Text = StringHelper.AV(cert.GetStore());
			PpkPasswordTextBox.Text = cert.GetStorePassword();
			PpkKeyTextBox.Text = cert.GetPrivateKey();
			string key = StringHelper.AV(cert.GetEncoded());
			if(key.Length > 0)
				PpkKeyTextBox.Text += "\r\n" + key;
			PpkTab.Tag = cert;
			SetState();
		}
		/// <summary>
		/// ModifiedChanged also fires when code resets Modified, so only a change made while
		/// Modified is true is parsed.
		/// </summary>
		private void OnPublicKeyDataChanged(object sender, EventArgs e)
		{
			if(PublicKeyDataTextBox.Modified)
			{
				try
				{
					string pem = PublicKeyDataTextBox.Text;
					// Emptying the text clears the tab's key instead of trying to parse it.
					if(pem.Length == 0)
						FillPublicKeyFileForm(null);
					else
						FillPublicKeyFileForm(new NativeCertificate(StringHelper.AP(pem)));
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		/// <summary>
		/// For store type 8 the store is shown as the file path and the encoded form as the data;
		/// for any other type the path is cleared and the store itself goes in the data box.
		/// </summary>
		private void FillPublicKeyFileForm(NativeCertificate key)
		{
			if (key != null)
			{
				if (key.GetStoreType() == 8)
				{
					PublicKeyFilePathTextBox.Text = StringHelper.AV(key.GetStore());
					PublicKeyDataTextBox.Text = StringHelper.AV(key.GetEncoded());
				}
				else
				{
					PublicKeyFilePathTextBox.Text = "";
					PublicKeyDataTextBox.Text = StringHelper.AV(key.GetStore());
				}
			}
			else
			{
				PublicKeyFilePathTextBox.Text = "";
				PublicKeyDataTextBox.Text = "";
			}
			// Resetting Modified marks the text just written by code as not user-edited, so the
			// change handler ignores it.
			PublicKeyDataTextBox.Modified = false;
			// A null key clears the tab's selection.
			PublicKeyTab.Tag = key;
			SetState();
		}
		/// <summary>
		/// Pasted SSH text is wrapped with store type 10, while the Open button uses 13 with a file
		/// path.
		/// </summary>
		private void OnSshPublicKeyDataChanged(object sender, EventArgs e)
		{
			if (SshKeyDataTextBox.Modified)
			{
				try
				{
					string ssh = SshKeyDataTextBox.Text;
					if (ssh.Length == 0)
						FillSshPublicKeyFileForm(null);
					else
						FillSshPublicKeyFileForm(new NativeCertificate(10, StringHelper.AP(ssh), "", "*"));
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		/// <summary>
		/// Shows the key's encoded form and remembers the key on the SSH tab, or clears both for
		/// null.
		/// </summary>
		private void FillSshPublicKeyFileForm(NativeCertificate key)
		{
			if (key != null)
			{
				SshKeyDataTextBox.Text = StringHelper.AV(key.GetEncoded());
			}
			else
			{
				SshKeyDataTextBox.Text = "";
			}
			// Same reason as for the public key box: text set by code must not count as an edit.
			SshKeyDataTextBox.Modified = false;
			SshTab.Tag = key;
			SetState();
		}
		/// <summary>
		/// The key is opened with store type 99 and this method reads back the type it reports to
		/// choose how to show it.
		/// </summary>
		private void FillKeyFileForm(NativeCertificate key)
		{
			int storeType = key.GetStoreType();
			// Setting the path fires OnKeyPathChanged, which clears the password, format and data,
			// so those are written after it.
			KeyFilePathTextBox.Text = StringHelper.AV(key.GetStore());
			KeyFilePasswordTextBox.Text = key.GetStorePassword();
			if (storeType == 2)
			{
				// PFX content is shown as a summary of subject, issuer and expiry rather than key
				// text.
				KeyDataTextBox.Text = string.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\nNote: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.", key.GetSubject(), key.GetIssuer(), key.GetExpirationDate());
			}
			else
			{
				KeyDataTextBox.Text = key.GetPrivateKey();
				string keyData = StringHelper.AV(key.GetEncoded());
				if (keyData.Length > 0)
					KeyDataTextBox.Text += "\r\n" + keyData;
			}
			// Only the three types listed get a format name; for other types the format box is not
			// written here.
			if (storeType == 2)
				KeyFormatTextBox.Text = "PFX";
			else if (storeType == 6)
				KeyFormatTextBox.Text = "PEM";
			else if (storeType == 14)
				KeyFormatTextBox.Text = "PPK";
			KeyFileTab.Tag = key;
			SetState();
		}
		/// <summary>
		/// Restores the Security Key tab from a saved certificate: the store is hex-encoded and
		/// parsed into a library path and slot id, then the matching slot is selected, certificates
		/// are listed and the one with the same thumbprint is selected. Any mismatch throws and is
		/// reported in one message.
		/// </summary>
		private void LoadKeyFromPKCS11(NativeCertificate key)
		{
			try
			{
				bool dropDownLoaded = false, pfxCertLoaded = false;

				byte[] cki_bytes = key.GetStore();
				
				//need to format the bytes as a hex string
				int index = 0;
				// Two characters per byte, upper case; for example the byte 0x3A becomes "3A".
				char[] charArray = new char[cki_bytes.Length * 2];
				foreach (byte b in cki_bytes)
				{
					var c = (byte)(b >> 4);
					// Nibbles above 9 map to 'A' through 'F', so 10 becomes 'A' and 15 becomes
					// 'F'.
					charArray[index++] = (char)(c > 9 ? c - 10 + 'A' : c + '0');
					c = (byte)(b & 0x0F);
					charArray[index++] = (char)(c > 9 ? c - 10 + 'A' : c + '0');
				}
				//use this to get the library name and slot
				string parseResult = this.CallGeneric("PKCS11ParseStore=" + (new string(charArray)) + ";" + key.GetStorePassword());
				// Part 0 is used as the library path and part 1 as the slot id.
				string[] parseResultParts = parseResult.Split(new char[] { ';' });

				// Setting the text fires OnKeyFileSelectClick, which passes the library to the
				// manager when the file exists.
				PkcsLibraryTextBox.Text = parseResultParts[0];
				//Fill the dropdowns
				FillSecurityKeyDropdown(GetPKCS11Slots());

				//Select the token from the drop down
				for (int i = 0; i < PkcsSlotCombo.Items.Count; ++i)
				{
					string slotItem = PkcsSlotCombo.Items[i] as string;
					// Slot entries begin with "servicename: ", so the text before the first colon
					// is the id; the placeholder entry has no colon, so Substring throws and the
					// catch reports the failure.
					index = slotItem.IndexOf(":");
					string slotnum = slotItem.Substring(0, index);
					if (slotnum == parseResultParts[1])
					{
						PkcsSlotCombo.SelectedIndex = i;
						dropDownLoaded = true;
						break;
					}
				}

				//Check if the slot was found in the dropdown
				if (!dropDownLoaded)
					throw new Exception("PKCS11 Slot doesn't match");

				// Must be filled before the certificate listing, which reads the PIN box.
				PkcsPinTextBox.Text = key.GetStorePassword(); //Fill password box
				//Load Certs
				buttonPkcs11Lib_Click(null, null);

				//Check if the private key's certificate is available in listview.
				for (int i = 0; i < PkcsCertList.Items.Count; ++i)
				{
					ListViewItem item = PkcsCertList.Items[i];
					// Column 3 holds the thumbprint text written when the rows were filled.
					if (item.SubItems[3].Text == key.GetThumbprintText())
					{
						PkcsCertList.SelectedIndices.Clear();
						PkcsCertList.SelectedIndices.Add(i);
						pfxCertLoaded = true;
						break;
					}
				}
				if (!pfxCertLoaded)
					throw new Exception("PKCS11 certificate doesn't match");
			}
			catch (Exception ex)
			{
				// All failures, including slot and thumbprint mismatches, end here with one
				// combined message.
				MessageBox.Show(this, "Failed to load PKCS11 certificate: " + ex.Message);
			}
		}
		/// <summary>
		/// Opens the file or data named on the tab that owns the sender and loads the result into
		/// that tab's form; any error is shown and the tab is left as it was.
		/// </summary>
		private void OnOpenClick(object sender, EventArgs e)
		{
			try
			{
				// The PFX browse button asks for a password in a loop, retrying after each failed
				// open, until the file opens or the user cancels.
				if(sender == this.PfxBrowseButton)
				{
					PfxSelectionDialog pdlg = new PfxSelectionDialog();
					// Keep asking for the password until the PFX file opens or the user cancels
					while (true)
					{
						if (DialogResult.OK == pdlg.ShowDialog(this))
						{
							PfxPasswordTextBox.Text = pdlg.GetPassword();
							// Mirrors the dialog's checkbox so the password box's masking follows
							// the user's choice.
							PfxShowPassword.Checked = pdlg.IsShowPasswordChecked();
						}
						else
						{
							// Cancelling leaves the chosen path in place without loading anything.
							return;
						}
						try
						{
							FillPfxFileForm(new NativeCertificate(2, PfxFilePathTextBox.Text, PfxPasswordTextBox.Text, "*"));
							break;
						}
						catch (Exception ex)
						{
							MessageBox.Show(this, ex.Message, "Error Opening PFX Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}

				}
				else if(sender == this.PfxOpenButton)
				{
					// Opening with the typed path and password; a wrong password throws and is
					// reported below.
					FillPfxFileForm(new NativeCertificate(2, PfxFilePathTextBox.Text, PfxPasswordTextBox.Text, "*"));
				}
				else if(sender == this.PemOpenButton)
				{
					FillPemFileForm(new NativeCertificate(6, PemFilePathTextBox.Text, PemPasswordTextBox.Text, "*"));
				}
				else if(sender == PpkOpenButton)
				{
					FillPpkFileForm(new NativeCertificate(14, PpkFilePathTextBox.Text, PpkPasswordTextBox.Text, "*"));
				}
				else if(sender == PublicKeyOpenButton)
				{
					// Public key files are opened from the path alone.
					FillPublicKeyFileForm(new NativeCertificate(PublicKeyFilePathTextBox.Text));
				}
				else if(sender == SshOpenButton)
				{
					FillSshPublicKeyFileForm(new NativeCertificate(13, SshFilePathTextBox.Text, "", "*"));
				}
				else if (sender == KeyFileOpenButton)
				{
					// Type 99 is used here; FillKeyFileForm reads back the type the loaded key
					// reports.
					FillKeyFileForm(new NativeCertificate(99, KeyFilePathTextBox.Text, KeyFilePasswordTextBox.Text, "*"));
				}
			}
			catch(Exception ex)
			{
				// The tab's Tag is not changed by a failed open, so an earlier selection stays.
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Sole place that sets selectedCert; for example, on the PEM tab with no loaded key but an
		/// existing file path, OK is enabled while selectedCert stays null, and buttonOk_Click then
		/// opens the file.
		/// </summary>
		private void SetState()
		{
			NativeCertificate cert = MainTabs.SelectedTab.Tag as NativeCertificate;
			selectedCert = cert;
			// A loaded certificate on the active tab always enables OK.
			OkButton.Enabled = selectedCert != null;
			if(!OkButton.Enabled)
			{
				// File tabs also enable OK when their path names an existing file.
				if(MainTabs.SelectedTab == PfxTab)
					OkButton.Enabled = File.Exists(PfxFilePathTextBox.Text); 
				else if(MainTabs.SelectedTab == PemTab)
					OkButton.Enabled = File.Exists(PemFilePathTextBox.Text); 
				else if(MainTabs.SelectedTab == PpkTab)
					OkButton.Enabled = File.Exists(PpkFilePathTextBox.Text); 
				else if(MainTabs.SelectedTab == PublicKeyTab)
					OkButton.Enabled = File.Exists(PublicKeyFilePathTextBox.Text); 
				else if (MainTabs.SelectedTab == SshTab)
					OkButton.Enabled = File.Exists(SshFilePathTextBox.Text);
				else if (MainTabs.SelectedTab == KeyFileTab)
					OkButton.Enabled = File.Exists(KeyFilePathTextBox.Text);
			}
			// Clear is offered exactly when OK is.
			ClearButton.Enabled = OkButton.Enabled;
		}

		/// <summary>
		/// Impersonates the account entered in the dialog and reloads the user name and user
		/// stores; any failure reverts the impersonation before showing the error.
		/// </summary>
		private void OnChangeUserClicked(object sender, EventArgs e)
		{
			try
			{
				UserChangeDialog dialog = new UserChangeDialog();
				dialog.LocalizeText(GetResources());
				// Nothing changes when the dialog is cancelled.
				if(dialog.ShowDialog(this) == DialogResult.OK)
				{
					userSettings.ImpersonateUser(dialog.GetUsername(), dialog.GetPassword());
					FillUserName();
				}
			}
			catch(Exception ex)
			{
				userSettings.RevertImpersonation();
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A checked box shows the password in plain text; unchecking masks it again.
		/// </summary>
		private void checkBoxShowKeyPwds(object sender, EventArgs e)
		{
			if(sender == this.PfxShowPassword)
			{
				PfxPasswordTextBox.UseSystemPasswordChar = !this.PfxShowPassword.Checked;
			}
			else if (sender == this.PemShowPassword)
			{
				PemPasswordTextBox.UseSystemPasswordChar = !this.PemShowPassword.Checked;
			}
			else if(sender == this.PpkShowPassword)
			{
				PpkPasswordTextBox.UseSystemPasswordChar = !this.PpkShowPassword.Checked;
			}
			else if (sender == this.KeyFileShowPassword)
			{
				KeyFilePasswordTextBox.UseSystemPasswordChar = !this.KeyFileShowPassword.Checked;
			}
		}

		/// <summary>
		/// A new path makes the loaded key stale, so its password, key text and Tag are cleared and
		/// the buttons updated.
		/// </summary>
		private void OnPpkPathChanged(object sender, EventArgs e)
		{
			PpkPasswordTextBox.ResetText();
			PpkKeyTextBox.ResetText();
			PpkTab.Tag = null;
			SetState();
		}
		private void OnPemPathChanged(object sender, EventArgs e)
		{
			PemPasswordTextBox.ResetText();
			PemKeyTextBox.ResetText();
			PemTab.Tag = null;
			SetState();
		}
		/// <summary>
		/// For PFX the listed certificates from the old file are removed as well.
		/// </summary>
		private void OnPfxPathChanged(object sender, EventArgs e)
		{
			PfxPasswordTextBox.ResetText();
			PfxCertList.Items.Clear();
			PfxTab.Tag = null;
			SetState();
		}
		/// <summary>
		/// Clears the key file tab's password, format, data and Tag for the same reason.
		/// </summary>
		private void OnKeyPathChanged(object sender, EventArgs e)
		{
			KeyFilePasswordTextBox.ResetText();
			KeyFormatTextBox.ResetText();
			KeyDataTextBox.ResetText();
			KeyFileTab.Tag = null;
			SetState();
		}

		public System.Resources.ResourceManager GetResources()
		{
			return resourceManager;
		}

		private void InitializeComponents()
		{
		}

		/// <summary>
		/// Get the PKCS#11 Slots
		/// </summary>
		/// <returns>ArrayList of pkcs11 slots, where each slot contains an array of strings with information about the slot</returns>
		private System.Collections.ArrayList GetPKCS11Slots()
		{
			// Each non-empty CRLF-separated line of the reply is split on ';' and fields 0, 2, 4,
			// 5 and 6 are kept; for example "svc;x;lbl;y;mfr;mdl;sn" becomes {svc, lbl, mfr, mdl,
			// sn}, and a line with fewer than seven fields throws.
			System.Collections.ArrayList slotList = new System.Collections.ArrayList();
			string slotListString = this.CallGeneric("PKCS11ListSlots");
			// Empty entries are dropped, so an empty reply or a trailing CRLF gives no slots.
			string[] slots = slotListString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < slots.Length; ++i)
			{
				string[] slotPropKinda = slots[i].Split(new char[] { ';' });
				string servicename = slotPropKinda[0];
				string label = slotPropKinda[2];
				string manufacturerID = slotPropKinda[4];
				string model = slotPropKinda[5];
				string serial = slotPropKinda[6];
				slotList.Add(new string[] { servicename, label, manufacturerID, model, serial });
			}
			return slotList;
		}

		/// <summary>
		/// Populate the security key dropdown with the PKCS#11 tokens
		/// </summary>
		/// <param name="slotList">List of PKCS#11 tokens</param>
		private void FillSecurityKeyDropdown(System.Collections.ArrayList slotList)
		{
			// With no slots, SetSecurityKeyDropdownState adds the placeholder back and disables
			// the controls.
			PkcsSlotCombo.Items.Clear();
			foreach (string[] slotProp in slotList)
			{
				PkcsSlotCombo.Items.Add(SlotPropToString(slotProp));
			}
			//Select the first token if any available
			if (PkcsSlotCombo.Items.Count > 0)
			{
				PkcsSlotCombo.SelectedIndex = 0;
			}

			//Now visually update the field aspects
			SetSecurityKeyDropdownState();
		}

		/// <summary>
		/// Generate a presentable string
		/// </summary>
		/// <param name="slot"></param>
		/// <returns></returns>
		private string SlotPropToString(string[] slot)
		{
			// For {svc, lbl, mfr, mdl, sn} this gives "svc: mfr (mdl, s/n: sn, lbl)"; the service
			// name comes first because other methods read the slot id back from the text before
			// the first colon.
			string servicename = slot[0];
			string label = slot[1];
			string manufacturerID = slot[2];
			string model = slot[3];
			string serial = slot[4];
			return servicename + ": " + manufacturerID + " (" + model + ", s/n: " + serial + ", " + label + ")";
		}

		/// <summary>
		/// Load PKCS11 certificates from slot.
		/// </summary>
		/// <param name="sender">Sender of calling event</param>
		/// <param name="e">Any args that belong to the event</param>
		private void buttonPkcs11Lib_Click(object sender, System.EventArgs e)
		{
			// Lists the certificates on the selected slot using the library path and PIN; any
			// failure empties the list and shows a message.
			PkcsCertList.Items.Clear();
			certItems.Clear();
			try
			{
				// No selection gives an empty slot id.
				string PKCS11SlotId = PkcsSlotCombo.SelectedItem == null ? "" : ((string)PkcsSlotCombo.SelectedItem).Split(new char[] { ':' })[0];
				//Create the certificate from the values obtained from GUI and PKCS#11 slot list
				certManager.SetCertStoreType(20);
				// Store content, password and slot id are all set before GetCertificates lists the
				// certificates.
				certManager.SetStoreContent(System.Text.Encoding.UTF8.GetBytes(PkcsLibraryTextBox.Text));
				certManager.SetStorePassword(PkcsPinTextBox.Text);
				this.CallGeneric("PKCS11SlotId=" + PKCS11SlotId);

				GetCertificates();
				foreach (CertListItem item in certItems)
				{
					ListViewItem listItem = new ListViewItem();
					if (friendlyNames)
					{
						listItem.Text = FormatDistinguishedName(item.D());
						listItem.SubItems.Add(FormatDistinguishedName(item.P()));
					}
					else
					{
						listItem.Text = item.D();
						listItem.SubItems.Add(item.P());
					}
					listItem.SubItems.Add(X509DateToString(item.t()));
					listItem.SubItems.Add(item.S());
					listItem.Tag = item;
					PkcsCertList.Items.Add(listItem);
				}
			}
			catch (Exception ex)
			{
				PkcsCertList.Items.Clear();
				string errorMessage = ex.Message;
				// The checks run in order, so a message matching several codes gets several
				// prefixes; for example one containing "CKR_PIN_INCORRECT" becomes "The specified
				// PIN is incorrect: " followed by the original text.
				if (errorMessage.Contains("CKR_PIN_INCORRECT")) errorMessage = "The specified PIN is incorrect: " + errorMessage;
				if (errorMessage.Contains("CKR_PIN_INVALID")) errorMessage = "The specified PIN contains invalid characters: " + errorMessage;
				if (errorMessage.Contains("CKR_PIN_LEN_RANGE")) errorMessage = "The specified PIN is either too long or too short: " + errorMessage;
				if (errorMessage.Contains("CKR_PIN_EXPIRED")) errorMessage = "The specified PIN is expired: " + errorMessage;
				if (errorMessage.Contains("CKR_PIN_LOCKED")) errorMessage = "An incorrect PIN has been entered too many times. The key is locked: " + errorMessage;
				MessageBox.Show(this, errorMessage);
			}
		}

		/// <summary>
		/// Set the state of the dropdown and certificate listview based on if any PKCS#11 tokens are detected
		/// </summary>
		private void SetSecurityKeyDropdownState()
		{
			// The placeholder counts as an item, so a later poll that still finds zero slots sees
			// a count of 1 against 0 and rebuilds the same placeholder.
			if (PkcsSlotCombo.Items.Count == 0)
			{
				PkcsSlotCombo.Enabled = false;
				PkcsSlotCombo.Items.Add("(No security key found)");
				PkcsSlotCombo.SelectedIndex = 0;
				PkcsCertList.Items.Clear();
				PkcsPinTextBox.Enabled = false;
				PkcsOpenButton.Enabled = false;
				// Clears a PIN typed for a token that is no longer listed.
				PkcsPinTextBox.Text = ""; //Removes the PIN if an external force removes all accessable PKCS11 tokens
			}
			else
			{
				PkcsSlotCombo.Enabled = true;
				PkcsPinTextBox.Enabled = true;
				PkcsOpenButton.Enabled = true;
			}
		}

		/// <summary>
		/// Event handler for textbox value changed on pkcs11 library path textbox
		/// </summary>
		/// <param name="sender">Sender of calling event</param>
		/// <param name="e">Any args that belong to the event</param>
		private void OnKeyFileSelectClick(object sender, System.EventArgs e)
		{
			// Runs on every change to the library path box, but only passes the path to the
			// manager once it names an existing file; a rejected library only shows a message.
			if (File.Exists(PkcsLibraryTextBox.Text))
			{
				try
				{
					//Check if valid PKCS#11 lib
					this.CallGeneric("PKCS11DllPath=" + PkcsLibraryTextBox.Text);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "Invalid PKCS11 file: " + ex.Message);
				}
			}

		}

		private void ListUserStores()
		{
			// The manager reports each user store through FireStoreList while this call runs.
			certManager.ListCertStores();
		}
		private void ListSystemStores()
		{
			// Machine stores are reported the same way, through FireStoreList.
			certManager.ListMachineCertStores();
		}
		private void GetCertificates()
		{
			// Each certificate in the configured store arrives through FireCertList and is
			// appended to certItems.
			certManager.ListCertificates();
		}

		private string CallGeneric(string command)
		{
			// Sends a "name=value" or bare command string to the manager and returns its text
			// reply; the PKCS#11 steps use it to parse stores, list slots, choose the slot and set
			// the library path.
			string result = certManager.GetOrSetConfig(command);
			return result;
		}
	}
}
