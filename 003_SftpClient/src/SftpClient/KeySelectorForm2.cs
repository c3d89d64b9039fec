/*
 * Lets the user pick a certificate or key from one of several sources: the user or system
 * certificate stores, a PFX, PEM or PPK file, a public key or SSH public key given as a file or as
 * pasted text, or a PKCS#11 security key. Each tab page's Tag holds the CertificateContext loaded
 * on that tab. UpdateButtons copies the active tab's Tag into selectedKey, which GetSelectedKey
 * returns. Store, certificate and slot listings go through a CertificateSession that reports back
 * into this form through ICertCallbacks. Those callbacks fill the storeNames and certificates
 * buffers, which the refresh methods then turn into combo entries and list rows. A timer polls the
 * PKCS#11 slots while the security key tab is active.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SftpClient {
  /// <summary>
  /// Implements ICertCallbacks itself, so the CertificateSession built in the constructor with this
  /// form can report back here; only FireStoreList and FireCertList act, and the other callbacks
  /// are empty.
  /// </summary>
  class KeySelectorForm2 : System.Windows.Forms.Form, ICertCallbacks {

    /// <summary>
    /// Resets all selections and paths, then drops each visible tab's cached key. Emptying the path
    /// boxes also raises their TextChanged handlers, which reset the matching password and key
    /// text. With every Tag null and empty paths, UpdateButtons finds no key and File.Exists fails,
    /// so OK and Clear both end up disabled.
    /// </summary>
    private void OnClearClick(object sender, System.EventArgs e) {
      // Clear form

      this.SystemCertificateList.SelectedItems.Clear();
      this.UserCertificateList.SelectedItems.Clear();
      this.PfxCertificateList.SelectedItems.Clear();
      this.PfxFilePathBox.Text = PemFilePathBox.Text = PpkFilePathBox.Text = this.KeyFilePathBox.Text = "";
      // TabCount counts only the pages still in MainTabs, so pages removed in the constructor keep
      // their Tag.
      for(int index = 0; index < MainTabs.TabCount; index++) MainTabs.TabPages[index].Tag = null;
      this.UpdateButtons();
    }
    /// <summary>
    /// On the file tabs, UpdateButtons enables OK as soon as the path exists, so the key may not be
    /// loaded yet. This handler loads it through the same OnOpenClick path as the tab's Open button
    /// before deciding. The store and security key tabs have no file to load here.
    /// </summary>
    private void OnOkClick(object sender, System.EventArgs e) {
      // Load the file of the active tab if no key is loaded yet

      if (selectedKey == null) {
        if (MainTabs.SelectedTab == PemTab) {
          this.OnOpenClick(PemOpenButton, null);
        }
        else if (MainTabs.SelectedTab == this.PpkTab) {
          this.OnOpenClick(this.PpkOpenButton, null);
        }
        else if (MainTabs.SelectedTab == PublicKeyTab) {
          this.OnOpenClick(PublicKeyOpenButton, null);
        }
        else if (MainTabs.SelectedTab == SshPublicKeyTab) {
          this.OnOpenClick(SshPublicKeyOpenButton, null);
        }
        else if (MainTabs.SelectedTab == KeyFileTab) {
          this.OnOpenClick(this.KeyFileOpenButton, null);
        }
        else if (MainTabs.SelectedTab == PfxFileTab) {
          this.OnOpenClick(this.PfxOpenButton, null);
        }
      }
      // A Tag set by the load shows up in selectedKey only through the UpdateButtons call inside
      // the Show* methods. Without a key the dialog stays open.
      this.DialogResult = selectedKey != null ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.None;
    }

    /// <summary>
    /// Reloads the data shown on the newly active tab and re-selects the key cached in that tab's
    /// Tag, because refilling a list drops its selection. The store refreshes contain no real
    /// await, so they finish synchronously before the re-selection runs. The DesignMode check keeps
    /// the session calls from running inside the designer.
    /// </summary>
    private async void OnTabSelected(object sender, System.EventArgs e) {

      // Prepulate information for selected tab

      if (this.DesignMode) return;

      if (MainTabs.SelectedTab == SystemStoreTab) {
        // Selecting the first system store raises the combo's change event, and that event fills
        // SystemCertificateList.
        await RefreshStoresAsync(1, SystemStoreCombo);
        this.SelectCertificateInList(this.SystemCertificateList, SystemStoreTab.Tag as CertificateContext);
      }
      else if (MainTabs.SelectedTab == UserStoreTab) {
        await ShowCurrentUserAsync();
        this.SelectCertificateInList(UserCertificateList, UserStoreTab.Tag as CertificateContext);
      }
      else if (MainTabs.SelectedTab == PfxFileTab) {
        this.SelectCertificateInList(this.PfxCertificateList, PfxFileTab.Tag as CertificateContext);
      }

      this.UpdateButtons();
    }

    void ICertCallbacks.FireCertChain(byte[] CertEncoded, string CertStore, string CertSubject, string CertPassword, int DecodingOptions, int User) {
    }

    /// <summary>
    /// Called by certSession for each certificate it lists. Records go into the shared certificates
    /// buffer, which RefreshCertificates and OnOpenSecurityKeyClick read once their listing call
    /// returns. In private key mode, certificates without a private key are dropped here.
    /// </summary>
    void ICertCallbacks.FireCertList(byte[] CertEncoded, string CertStore, string CertSubject, string CertIssuer, bool HasPrivateKey) {
      if (!privateKeyOnly || HasPrivateKey) {
        if (certSession.IsMono() == 20) {
          this.certificates.Add(new CertificateRecord2(certSession.IsMono(), CertEncoded, certSession.IsMacOS(), CertEncoded));
        } else {
          this.certificates.Add(new CertificateRecord2(certSession.IsMono(), certSession.IsWindows(), certSession.IsMacOS(), CertEncoded));
        }
      }
    }

    void ICertCallbacks.FireKeyList(string KeyAlgorithm, int KeyBits, string KeyFingerprint, int CanSign) {
    }

    void ICertCallbacks.FireError(int ErrorCode, string Description) {
    }

    /// <summary>
    /// Collects each store name reported while ListUserStores or ListSystemStores runs;
    /// RefreshStoresAsync copies the buffer into its combo.
    /// </summary>
    void ICertCallbacks.FireStoreList(string CurrentStore) {
      this.storeNames.Add(CurrentStore);
    }

    void ICertCallbacks.FireLog(int LogLevel, string Message, string LogType) {
    }

    // Methods

    /// <summary> Key result </summary>
    /// <returns> Security Key Result </returns>
    protected CertificateContext GetSelectedKey() {

      // Get the key

      return this.selectedKey;
    }
    /// <summary>
    /// Restores a previously chosen key in the dialog. The first switch picks the tab from
    /// value.I(). OnTabSelected then loads that tab's lists, and the second switch fills the tab's
    /// fields and selects the key. A null value opens the System Store tab with nothing selected.
    /// Values outside the listed cases change no tab and fill nothing. Any exception is shown in a
    /// message box.
    /// </summary>
    protected void ShowKeyOnTab(CertificateContext value) {
      // Prepopulate fields using information from the security key

      try {
        if (value != null) {
          // Codes 8 and 9 share the public key tab; codes 10 and 13 share the SSH public key tab.
          switch (value.I()) {
            case 0:
              MainTabs.SelectedTab = UserStoreTab;
              break;
            case 1:
              MainTabs.SelectedTab = SystemStoreTab;
              break;
            case 2:
              MainTabs.SelectedTab = PfxFileTab;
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
              MainTabs.SelectedTab = SshPublicKeyTab;
              break;
            case 20:
              MainTabs.SelectedTab = SecurityKeyTab;
              break;
          }
        } else {
          MainTabs.SelectedTab = SystemStoreTab;
        }

        // Setting SelectedTab to the tab that is already active raises no SelectedIndexChanged, so
        // the refresh is called directly here; when the tab did change, the refresh runs twice.
        OnTabSelected(null, null);

        // Filling comes after the refresh, so the store lists already hold the rows that
        // SelectCertificateInList searches.
        if (value != null) {
          switch (value.I()) {
            case 0:
              this.SelectCertificateInList(UserCertificateList, value);
              break;
            case 1:
              this.SelectCertificateInList(SystemCertificateList, value);
              break;
            case 2:
              this.ShowPfx(value);
              break;
            case 6:
              this.ShowPem(value);
              break;
            case 14:
              this.ShowPpk(value);
              break;
            case 8:
            case 9:
              this.ShowPublicKey(value);
              break;
            case 10:
            case 13:
              this.ShowSshPublicKey(value);
              break;
            case 20:
              this.ShowSecurityKey(value);
              break;
          }
        }
      } catch (Exception E) {
        MessageBox.Show(this, E.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private async System.Threading.Tasks.Task ShowCurrentUserAsync() {

      // List User Certs

      string domain = System.Environment.UserDomainName;
      string user = System.Environment.UserName;
      if (domain.Length > 0) {
        this.CurrentUserLabel.Text = domain + "\\" + user;
      }
      else {
        this.CurrentUserLabel.Text = user;
      }

      await RefreshStoresAsync(0, this.UserStoreCombo);
    }
    /// <summary>
    /// Clears the store buffer and the combo, sets the session's store type and lists the stores
    /// into storeNames. It then copies the names into the combo and selects the first one.
    /// Selecting index 0 raises SelectedIndexChanged, and OnUserStoreChanged or
    /// OnSystemStoreChanged loads that store's certificates. With no stores, the combo stays empty
    /// and no certificate list is loaded. Any store type other than 0 or 1 lists nothing.
    /// </summary>
    private async System.Threading.Tasks.Task RefreshStoresAsync(int storeType, System.Windows.Forms.ComboBox storeCombo) {

      // Helper method to Refresh list of certificate stores and select first one

      this.storeNames.Clear();
      storeCombo.Items.Clear();
      this.certSession.SetStoreType(storeType);

      switch (storeType) {
        case 0:
          ListUserStores();
          break;
        case 1:
          ListSystemStores();
          break;
      }

      foreach (string storeName in this.storeNames) {
        storeCombo.Items.Add(storeName);
      }
      if (storeCombo.Items.Count > 0) {
        storeCombo.SelectedIndex = 0;
      }
      // Cleared after use as well as at the start, so the buffer is empty between listings.
      storeNames.Clear();
    }
    /// <summary>
    /// Points certSession at one store. Type, password and content are set together, before any
    /// ListCertificates call reads them. The store name or file path goes through StringUtil.yG
    /// before it becomes the store content.
    /// </summary>
    private void SelectStore(int value, string StoreName, string StorePassword) {
      certSession.SetStoreType(value);
      certSession.SetPassword(StorePassword);
      certSession.SetStoreContent(StringUtil.yG(StoreName));
    }

    /// <summary>
    /// Raised when RefreshStoresAsync selects the first store or when the user picks another; user
    /// stores are opened with an empty password.
    /// </summary>
    private void OnUserStoreChanged(object sender, System.EventArgs e) {

      // Update list

      this.SelectStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      this.RefreshCertificates(UserCertificateList);
    }
    private void OnSystemStoreChanged(object sender, System.EventArgs e) {

      // Update list

      this.SelectStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      this.RefreshCertificates(SystemCertificateList);
    }

    /// <summary>
    /// Refills a list view from the store last chosen by SelectStore. ListCertificates fills the
    /// certificates buffer through FireCertList. Each record becomes a row for the Issued To,
    /// Issued By, Expiration Date and Thumbprint columns, taken from d(), O(), b() and Q(). The
    /// record is kept in the row Tag for OnCertificateClick and SelectCertificateInList. The buffer
    /// is cleared before and after, so rows never come from an earlier listing.
    /// </summary>
    private void RefreshCertificates(System.Windows.Forms.ListView lvCertList) {

      // Refresh certificates of selected type

      lvCertList.Items.Clear();
      lvCertList.Focus();
      this.certificates.Clear();

      this.ListCertificates();

      foreach (CertificateRecord2 record in this.certificates) {
         // When firstPfxCertificateOnly is set, the PFX list stops after its first row; the other
         // lists take every record.
         if (this.firstPfxCertificateOnly && lvCertList == this.PfxCertificateList && this.PfxCertificateList.Items.Count > 0) {
          break;
        }

         System.Windows.Forms.ListViewItem row = new System.Windows.Forms.ListViewItem();
        // A record that fails here, for example on a date FormatDate cannot parse, is skipped by
        // the empty catch, and the remaining rows are still added.
        try {
          if (this.reverseNames) {
            row.Text = ReverseDistinguishedName(record.d());
            row.SubItems.Add(ReverseDistinguishedName(record.O()));
          }
          else {
            row.Text = record.d();
            row.SubItems.Add(record.O());
          }
          row.SubItems.Add(FormatDate(record.b()));
          row.SubItems.Add(record.Q());
          row.Tag = record;
          lvCertList.Items.Add(row);
        }
        catch (System.Exception) {
        }
      }
      this.certificates.Clear();
    }

    /// <summary>
    /// Splits a distinguished name at each comma that is neither escaped with a backslash nor
    /// inside double quotes, then joins the parts in reverse order with ", ". Example: CN=a, O="x,
    /// y", C=US becomes C=US, O="x, y", CN=a, and the quoted comma stays in place. An empty input
    /// returns an empty string.
    /// </summary>
    private string ReverseDistinguishedName(string s) {
      string result = "";
      System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
      while (s.Length > 0) {
        bool inQuotes = false;
        bool found = false;
        for (int index = 0; index < s.Length; index++) {
          char c = s[index];
          if (c == '\\') {
            // Skips the character after a backslash, so an escaped comma or quote neither ends a
            // part nor toggles quoting.
            index++;
          } else if (inQuotes) {
            if (c == '"') {
              inQuotes = false;
            }
          } else if (c == '"') {
            inQuotes = true;
          } else if (c == ','){
            found = true;
            parts.Add(s.Substring(0, index));
            // TrimStart with an empty character array removes leading white space, which drops the
            // blank after each separating comma.
            s = s.Substring(index + 1).TrimStart(new char[] {});
            break;
          }
        }
        if (!found){
          parts.Add(s);
          s = "";
        }
      }
      // Join the components in reverse order
      for (int i = parts.Count - 1;i >= 0; i--) {
        if (result.Length > 0) result += ", ";
        result += parts[i];
      }
      return result;
    }

    /// <summary>
    /// Maps the clicked list to its tab and clears that tab's cached key. When a row is selected,
    /// it takes the row's CertificateContext, passes it to certSession.SetCertificate and caches it
    /// in the tab Tag. Clearing first means a failed load leaves no stale key for UpdateButtons to
    /// pick up.
    /// </summary>
    private void OnCertificateClick(object sender, System.EventArgs e) {

      // Fill in fields

      System.Windows.Forms.ListView list = sender as System.Windows.Forms.ListView;
      
      // Tab to fill
      System.Windows.Forms.TabPage tab = null;
      if (list == this.SystemCertificateList) tab = SystemStoreTab;
      if (list == this.UserCertificateList) tab = UserStoreTab;
      if (list == this.PfxCertificateList) tab = PfxFileTab;
      if (list == this.SecurityKeyCertificateList) tab = this.SecurityKeyTab;

      // Clear tab
      
      tab.Tag = null;

      // Populate tab if a certificate is selected

      try {
        if (list != null && list.SelectedItems.Count > 0) {
          // The row Tag is the CertificateRecord2 stored by RefreshCertificates or
          // OnOpenSecurityKeyClick.
          CertificateContext key = ((CertificateRecord2)list.SelectedItems[0].Tag).m();
          this.certSession.SetCertificate(key);
          tab.Tag = key;
        }
      } catch(Exception E) {
        MessageBox.Show(this, E.Message, "Error Loading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      // Setup the OK button

      this.UpdateButtons();
    }
    /// <summary>
    /// Clears the list's selection and caches key in the matching tab's Tag. It then selects the
    /// first row whose record has the same RK() and SX() values as key. On a match, the Tag is
    /// replaced by the row's own CertificateContext, so later use gets the object from the current
    /// listing. With no match, the passed key stays cached although no row is selected. A null key
    /// just clears the selection.
    /// </summary>
    private void SelectCertificateInList(System.Windows.Forms.ListView list, CertificateContext key) {

      // Clear selection

      list.SelectedItems.Clear();
      list.Focus();

      // Get appropriate tab

      System.Windows.Forms.TabPage tab = null;
      if (list == this.SystemCertificateList) tab = SystemStoreTab;
      if ((System.Object)list == (System.Object)this.UserCertificateList) tab = UserStoreTab;
      if ((System.Object)list == (System.Object)this.PfxCertificateList) tab = PfxFileTab;

      // Cache key

      tab.Tag = key;

      // Select active cert

      if (key == null) {
        list.SelectedIndices.Clear();
        this.UpdateButtons();
      } else {
        foreach (System.Windows.Forms.ListViewItem item in list.Items) {
          if (((CertificateRecord2)item.Tag).m().RK() == key.RK() && ((CertificateRecord2)item.Tag).m().SX()  == key.SX()) {
            item.Selected = true;
            item.Focused = true;
            tab.Tag = ((CertificateRecord2)item.Tag).m();
            break;
          }
        }

        // Setup the OK button

        this.UpdateButtons();
      }
    }

    /// <summary>
    /// Routes each Browse button to a file dialog with its own filter. Only the PFX browse goes on
    /// to open the file, through OnOpenClick with PfxBrowseButton as sender, which asks for the
    /// password. The last branch serves the PEM browse button; in private key mode it offers only
    /// private key extensions.
    /// </summary>
    private void OnBrowseClick(object sender, System.EventArgs e) {

      // Browse for files

      if (sender == PfxBrowseButton) {
        if (BrowseForFile(this.PfxFilePathBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12")) {
          this.OnOpenClick(PfxBrowseButton, e);
        }
      }
      else if (sender == PublicKeyBrowseButton) {
        this.BrowseForFile(PublicKeyFilePathBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
      }
      else if (sender == SshPublicKeyBrowseButton) {
        this.BrowseForFile(SshPublicKeyFilePathBox, "SSH Public Key Files (*)|*");
      }
      else if (sender == PpkBrowseButton) {
        this.BrowseForFile(PpkFilePathBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
      }
      else if (sender == Pkcs11BrowseButton) {
        this.BrowseForFile(Pkcs11LibraryPathBox, "PKCS#11 Library (*.dll)|*.dll");
      }
      else if (sender == this.KeyFileBrowseButton) {
        this.BrowseForFile(this.KeyFilePathBox, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
      }
      else if (privateKeyOnly) {
        this.BrowseForFile(PemFilePathBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
      }
      else {
       this.BrowseForFile(PemFilePathBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
      }
    }

    private bool BrowseForFile(System.Windows.Forms.TextBox pathBox, string filter) {
      return this.BrowseForFile(pathBox, filter, true);
    }
    /// <summary>
    /// Shows FileOpenDialog and writes the chosen file into pathBox, returning true only when the
    /// user confirms. Writing the path raises the box's TextChanged handler where one is attached,
    /// which resets that tab's password and cached key. With appendAllFiles, All Files (*.*) is
    /// added as the last filter choice.
    /// </summary>
    private bool BrowseForFile(System.Windows.Forms.TextBox pathBox, string filter, bool appendAllFiles) {

      // Browse for file

      if (appendAllFiles) FileOpenDialog.Filter = filter + "|All Files (*.*)|*.*";
      if (FileOpenDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
        pathBox.Text = this.FileOpenDialog.FileName;
        return true;
      } else return false;
    }

    /// <summary>
    /// Fills the PFX tab from key and reloads its certificate list. Order matters here: setting the
    /// path raises OnPfxPathChanged, which empties the password, the list and the Tag, so the
    /// password is written after the path. SelectStore then opens the file as store type 2 with
    /// that password. RefreshCertificates lists its certificates, and SelectCertificateInList
    /// selects and caches the matching row.
    /// </summary>
    private void ShowPfx(CertificateContext key) {

      // Populate

      this.PfxFilePathBox.Text = StringUtil.pN(key.o());
      this.PfxPasswordBox.Text = key.a();
      this.SelectStore(2, PfxFilePathBox.Text, this.PfxPasswordBox.Text);
      this.RefreshCertificates(this.PfxCertificateList);
      this.SelectCertificateInList(this.PfxCertificateList, key);
      this.UpdateButtons();
    }
    /// <summary>
    /// Fills the PEM tab. The path goes first, because its TextChanged handler resets the password,
    /// the key text and the Tag. The password and key text follow, with any RF() value appended on
    /// a new line, and then the key is cached as the tab's Tag.
    /// </summary>
    private void ShowPem(CertificateContext key) {

      // Populate

      this.PemFilePathBox.Text = StringUtil.pN(key.o());
      this.PemPasswordBox.Text = key.a();
      this.PemKeyText.Text = key.Rw();
      string publicKey = StringUtil.pN(key.RF());
      if (publicKey.Length > 0) {
        this.PemKeyText.Text += "\r\n" + publicKey;
      }
      this.PemTab.Tag = key;
      this.UpdateButtons();
    }
    /// <summary>
    /// Same steps as ShowPem for the PPK tab; here the path assignment triggers OnPpkPathChanged as
    /// the reset.
    /// </summary>
    private void ShowPpk(CertificateContext key) {

      // Populate

      PpkFilePathBox.Text = StringUtil.pN(key.o());
      this.PpkPasswordBox.Text = key.a();
      this.PpkKeyText.Text = key.Rw();
      string publicKey = StringUtil.pN(key.RF());
      if (publicKey.Length > 0) {
        this.PpkKeyText.Text += "\r\n" + publicKey;
      }
      this.PpkTab.Tag = key;
      this.UpdateButtons();
    }

    /// <summary>
    /// Hooked to ModifiedChanged rather than TextChanged, so it runs when the text first becomes
    /// modified after ShowPublicKey reset the flag, not on every keystroke. It parses the whole
    /// text into a new CertificateContext, and empty text clears the tab. A parse error is shown in
    /// a message box.
    /// </summary>
    private void OnPublicKeyDataChanged(object sender, System.EventArgs e) {

      // Try to parse key data

      if (this.PublicKeyDataText.Modified) {
        try {
          string s = this.PublicKeyDataText.Text;
          if (s.Length == 0) {
            this.ShowPublicKey(null);
          }
          else {
            this.ShowPublicKey(new CertificateContext(StringUtil.yG(s)));
          }
        } catch (System.Exception E) {
          MessageBox.Show(this, E.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }
    /// <summary>
    /// When key.I() is 8, the path box gets key.o() and the data box gets key.RF(); for any other
    /// value, the path is emptied and the data box shows key.o(). Resetting Modified afterwards
    /// re-arms ModifiedChanged for the next user edit. The key becomes the tab's cached key, and
    /// null clears it.
    /// </summary>
    private void ShowPublicKey(CertificateContext key) {

      // Populate 

      if (key != null) {
        if (key.I() == 8) {
          this.PublicKeyFilePathBox.Text = StringUtil.pN(key.o());
          this.PublicKeyDataText.Text = StringUtil.pN(key.RF());
        } else {
          this.PublicKeyFilePathBox.Text = "";
          this.PublicKeyDataText.Text = StringUtil.pN(key.o());
        }
      } else {
        this.PublicKeyFilePathBox.Text = "";
        this.PublicKeyDataText.Text = "";
      }
      this.PublicKeyDataText.Modified = false;
      PublicKeyTab.Tag = key;
      this.UpdateButtons();
    }

    /// <summary>
    /// Works like OnPublicKeyDataChanged for the SSH tab: it builds the key with type 10, the
    /// pasted text run through StringUtil.yG, and an empty third argument.
    /// </summary>
    private void OnSshPublicKeyDataChanged(object sender, System.EventArgs e) {

      // Try to parse key data

      if (this.SshPublicKeyText.Modified) {
        try {
          string s = this.SshPublicKeyText.Text;
          if (s.Length == 0) {
            this.ShowSshPublicKey(null);
          }
          else {
            this.ShowSshPublicKey(new CertificateContext(10, StringUtil.yG(s), "", "*"));
          }
        } catch (System.Exception E) {
          MessageBox.Show(this, E.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }
    /// <summary>
    /// Shows key.RF() in the data box, re-arms Modified as ShowPublicKey does, and caches the key;
    /// null empties both the box and the cache.
    /// </summary>
    private void ShowSshPublicKey(CertificateContext key) {

      // Populate 

      if (key != null) {
        this.SshPublicKeyText.Text = StringUtil.pN(key.RF());
      } else {
        this.SshPublicKeyText.Text = "";
      }
      this.SshPublicKeyText.Modified = false;
      this.SshPublicKeyTab.Tag = key;
      this.UpdateButtons();
    }

    /// <summary>
    /// Fills the key file tab from the context that OnOpenClick builds with type 99; key.I() then
    /// decides what is displayed. For 2, the box shows a summary built from RH(), RK() and Rl().
    /// For other values, it shows the key text plus any RF() value. The format box reads PFX, PEM
    /// or PPK for 2, 6 or 14, and other values leave it alone. The path is set first because
    /// OnKeyFilePathChanged resets the password, format and data.
    /// </summary>
    private void ShowKeyFile(CertificateContext key) {

      // Populate 

      int storeType = key.I();
      this.KeyFilePathBox.Text = StringUtil.pN(key.o());
      this.KeyFilePasswordBox.Text = key.a();
      if (storeType == 2) {
        this.KeyDataText.Text = string.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\nNote: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.",
          key.RH(), key.RK(), key.Rl());
      } else {
        this.KeyDataText.Text = key.Rw();
        string publicKey = StringUtil.pN(key.RF());
        if (publicKey.Length > 0) {
          this.KeyDataText.Text += "\r\n" + publicKey;
        }
      }
      if (storeType == 2) {
        this.KeyFormatBox.Text = "PFX";
      }
      else if (storeType == 6) {
        this.KeyFormatBox.Text = "PEM";
      }
      else if (storeType == 14) {
        this.KeyFormatBox.Text = "PPK";
      }
      this.KeyFileTab.Tag = key;
      this.UpdateButtons();
    }
    /// <summary>
    /// Restores a PKCS#11 selection. The store content is hex-encoded and sent with key.a() as a
    /// PKCS11ParseStore request. The reply is split on semicolons: the first field is the library
    /// path and the second the slot id. The method then reloads the slots, selects the matching id
    /// and enters key.a() as the PIN. It lists the certificates and selects the row whose
    /// Thumbprint column equals key.Sb(). A missing slot or certificate, or any other failure, ends
    /// in a single message box.
    /// </summary>
    private void ShowSecurityKey(CertificateContext key) {
      try {
        bool slotFound = false, certFound = false;
        byte[] storeBytes = key.o();
        int pos = 0;
        char[] hex = new char[storeBytes.Length * 2];

        // Hex-encode the store content

        for (int i = 0; i < storeBytes.Length; i++) {
          // Each byte becomes two uppercase hex digits, high nibble first. Nibbles above 9 map
          // from 'A' (10 - 10 + 65 is 65, 'A') and the others from '0' (48). Example: 0x3F gives
          // "3F", 0xA0 gives "A0".
          byte nibble = (byte)(storeBytes[i] >> 4);
          hex[pos++] = (char)((nibble > 9 ? nibble - 10 + 65 : nibble + 48));
          nibble = (byte)(storeBytes[i] & 0xF);
          hex[pos++] = (char)((nibble > 9 ? nibble - 10 + 65 : nibble + 48));
        }
        string parsed = this.QueryConfig("PKCS11ParseStore=" + new string(hex) + ";" + key.a());
        string[] parts = parsed.Split(';');
        // Writing the library path raises OnPkcs11LibraryChanged, which passes the path to
        // QueryConfig when the file exists, before the slots are listed.
        this.Pkcs11LibraryPathBox.Text = parts[0];

        // Refresh slot list

        this.FillSlotList(this.ListSlots());

        // Select slot
        for (int slotIndex = 0; slotIndex < this.Pkcs11SlotCombo.Items.Count; slotIndex++) {
          string slotText = this.Pkcs11SlotCombo.Items[slotIndex] as string;

          // Extract slot ID

          pos = slotText.IndexOf(":");
          string slotId = slotText.Substring(0, pos);

          // Skip if not this slot

          if (slotId != parts[1]) continue;

          this.Pkcs11SlotCombo.SelectedIndex = slotIndex;
          slotFound = true;
          break;
        }
        if (!slotFound) throw new System.Exception("PKCS11 Slot doesn't match");

        // Select certificate
        this.PinBox.Text = key.a();
        // Called directly with a null sender; it reads the slot and PIN just set and fills
        // SecurityKeyCertificateList.
        this.OnOpenSecurityKeyClick(null, null);
        for (int certIndex = 0; certIndex < SecurityKeyCertificateList.Items.Count; certIndex++) {
          System.Windows.Forms.ListViewItem item = SecurityKeyCertificateList.Items[certIndex];
          if (item.SubItems[3].Text != key.Sb()) continue;

          this.SecurityKeyCertificateList.SelectedIndices.Clear();
          this.SecurityKeyCertificateList.SelectedIndices.Add(certIndex);
          certFound = true;
          break;
        }
        if (!certFound) throw new System.Exception("PKCS11 certificate doesn't match");
      } catch (System.Exception E) {
        MessageBox.Show(this, "Failed to load PKCS11 certificate: " + E.Message);
      }
    }
    /// <summary>
    /// Builds a CertificateContext from the sending tab's path and password fields and hands it to
    /// that tab's Show method. The first constructor argument is 2, 6, 14, 13 or 99, depending on
    /// the tab. Any exception from building or showing the key is reported in a message box.
    /// </summary>
    private void OnOpenClick(object sender, System.EventArgs e) {

      // Load in certificate

      try {
        // Asks for the password in a PfxSelectionDialog and retries until the file opens or the
        // user cancels; each failed attempt shows its error and prompts again. Cancelling returns
        // with the path filled but no key loaded.
        if (sender == PfxBrowseButton) {
          // Prompt for password

          using (PfxSelectionDialog passwordDialog = new PfxSelectionDialog()) {
            for(;;) {
              if (System.Windows.Forms.DialogResult.OK == passwordDialog.ShowDialog(this)) {
                this.PfxPasswordBox.Text = passwordDialog.G();
                this.PfxShowPasswordBox.Checked = passwordDialog.p();
              } else {
                return;
              }
              try {
                this.ShowPfx(new CertificateContext(2, this.PfxFilePathBox.Text, this.PfxPasswordBox.Text, "*"));
                break;
              }
              catch (System.Exception E) {
                MessageBox.Show(this, E.Message, "Error Opening PFX Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
              }
            }
          }
        }
        else if (sender == PfxOpenButton) {
          this.ShowPfx(new CertificateContext(2, this.PfxFilePathBox.Text, this.PfxPasswordBox.Text, "*"));
        }
        else if (sender == PemOpenButton) {
          this.ShowPem(new CertificateContext(6, this.PemFilePathBox.Text, this.PemPasswordBox.Text, "*"));
        }
        else if (sender == PpkOpenButton) {
          this.ShowPpk(new CertificateContext(14, this.PpkFilePathBox.Text, this.PpkPasswordBox.Text, "*"));
        }
        else if (sender == PublicKeyOpenButton) {
          this.ShowPublicKey(new CertificateContext(this.PublicKeyFilePathBox.Text));
        }
        else if (sender == SshPublicKeyOpenButton) {
          this.ShowSshPublicKey(new CertificateContext(13, this.SshPublicKeyFilePathBox.Text, "", "*"));
        }
        else if (sender == this.KeyFileOpenButton) {
          this.ShowKeyFile(new CertificateContext(99, this.KeyFilePathBox.Text, this.KeyFilePasswordBox.Text, "*"));
        }
      } catch (Exception E) {
        MessageBox.Show(this, E.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    /// <summary>
    /// Keeps selectedKey equal to the active tab's cached key. OK is enabled when there is a key
    /// or, on a file tab, when the path names an existing file, since OnOkClick can still load it.
    /// Clear is enabled exactly when OK is. Each file tab's Show method and path handler ends here,
    /// which is how selectedKey follows the tabs.
    /// </summary>
    private void UpdateButtons() {

      // Verify that the OK button should be enabled

      CertificateContext tabKey = MainTabs.SelectedTab.Tag as CertificateContext;
      this.selectedKey = tabKey;
      OkButton.Enabled = (selectedKey != null);

      if (!OkButton.Enabled) {
        if (MainTabs.SelectedTab == PfxFileTab) {
          // File.Exists returns false for an empty or malformed path instead of throwing, so a
          // cleared box simply disables OK.
          OkButton.Enabled = System.IO.File.Exists(this.PfxFilePathBox.Text);
        }
        else if (MainTabs.SelectedTab == PemTab) {
          OkButton.Enabled = System.IO.File.Exists(this.PemFilePathBox.Text);
        }
        else if (MainTabs.SelectedTab == this.PpkTab) {
          OkButton.Enabled = System.IO.File.Exists(this.PpkFilePathBox.Text);
        }
        else if (MainTabs.SelectedTab == PublicKeyTab) {
          OkButton.Enabled = System.IO.File.Exists(this.PublicKeyFilePathBox.Text);
        }
        else if (MainTabs.SelectedTab == SshPublicKeyTab) {
          OkButton.Enabled = System.IO.File.Exists(this.SshPublicKeyFilePathBox.Text);
        }
        else if (MainTabs.SelectedTab == KeyFileTab) {
          OkButton.Enabled = System.IO.File.Exists(this.KeyFilePathBox.Text);
        }
      }

      this.ClearButton.Enabled = OkButton.Enabled;
    }

    /// <summary>
    /// Asks for other credentials, passes dialog.q() and dialog.m() to userAccount.a, and then
    /// reloads the user label and stores. On any failure, the parameterless userAccount.a() is
    /// called before the error is shown.
    /// </summary>
    private async void OnChangeUserClick(object sender, System.EventArgs e) {

      // Prompt for credentials

      try {
        using (UserChangeDialog dialog = new UserChangeDialog()) {
          dialog.k(this.GetResourceManager());
          if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
            this.userAccount.a(dialog.q(), dialog.m());
            await this.ShowCurrentUserAsync();
          }
        }
      } catch (System.Exception ex) {
        if (this.userAccount != null) this.userAccount.a();
        MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// A checked Show Password box turns off UseSystemPasswordChar, so the matching box shows plain
    /// text.
    /// </summary>
    private void OnShowPasswordChanged(object sender, System.EventArgs e) {

      // Show or hide password text

      if (sender == this.PfxShowPasswordBox) {
        this.PfxPasswordBox.UseSystemPasswordChar = (this.PfxShowPasswordBox.Checked == false);
      }
      else if (sender == this.PemShowPasswordBox) {
        this.PemPasswordBox.UseSystemPasswordChar = (this.PemShowPasswordBox.Checked == false);
      }
      else if (sender == this.PpkShowPasswordBox) {
        this.PpkPasswordBox.UseSystemPasswordChar = (this.PpkShowPasswordBox.Checked == false);
      }
      else if (sender == this.KeyFileShowPasswordBox) {
        this.KeyFilePasswordBox.UseSystemPasswordChar = (this.KeyFileShowPasswordBox.Checked == false);
      }
    }

    /// <summary>
    /// Any edit of the PPK path invalidates the loaded key. The password and key text are reset and
    /// the Tag is dropped, so OK falls back to the file-exists check.
    /// </summary>
    private void OnPpkPathChanged(object sender, System.EventArgs e) {

      this.PpkPasswordBox.ResetText();
      this.PpkKeyText.ResetText();
      this.PpkTab.Tag = null;
      this.UpdateButtons();
    }

    /// <summary>
    /// Same reset for the PEM tab.
    /// </summary>
    private void OnPemPathChanged(object sender, System.EventArgs e) {

      this.PemPasswordBox.ResetText();
      this.PemKeyText.ResetText();
      this.PemTab.Tag = null;
      this.UpdateButtons();
    }

    /// <summary>
    /// Same reset for the PFX tab; the certificate list is emptied too, because its rows came from
    /// the previous file.
    /// </summary>
    private void OnPfxPathChanged(object sender, System.EventArgs e) {

      PfxPasswordBox.ResetText();
      this.PfxCertificateList.Items.Clear();
      this.PfxFileTab.Tag = null;
      this.UpdateButtons();
    }

    /// <summary>
    /// Same reset for the key file tab, including the detected format.
    /// </summary>
    private void OnKeyFilePathChanged(object sender, System.EventArgs e) {

      this.KeyFilePasswordBox.ResetText();
      this.KeyFormatBox.ResetText();
      this.KeyDataText.ResetText();
      this.KeyFileTab.Tag = null;
      this.UpdateButtons();
    }

    public System.Resources.ResourceManager GetResourceManager() {
      return this.resourceManager;
    }
    private void InitializeResources() {
    }
    /// <summary>
    /// Parsing with the invariant culture lets the English month abbreviation match whatever the UI
    /// culture is.
    /// </summary>
    private static System.IFormatProvider invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
    /// <summary>
    /// Expects exactly a two-digit day, a three-letter English month, a four-digit year and a
    /// 24-hour time, separated as in the pattern. Returns the date part in the current culture's
    /// short form; any other shape throws FormatException.
    /// </summary>
    private static string FormatDate(string date) {
      return System.DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
    }

    /// <summary>
    /// Mirrors the active tab's Tag and is refreshed only by UpdateButtons.
    /// </summary>
    private CertificateContext selectedKey = null;
    /// <summary>
    /// Shared by every listing; SelectStore or OnOpenSecurityKeyClick sets its store before
    /// ListCertificates reads it.
    /// </summary>
    private CertificateSession certSession = null;
    private UserAccountService userAccount = null;
    /// <summary>
    /// Filled by FireCertList during ListCertificates and emptied by the method that consumes it.
    /// </summary>
    private System.Collections.ArrayList certificates = new ArrayList();
    /// <summary>
    /// Filled by FireStoreList and emptied by RefreshStoresAsync.
    /// </summary>
    private System.Collections.ArrayList storeNames = new ArrayList();
    private bool privateKeyOnly = false;
    private bool firstPfxCertificateOnly = false;
    private bool reverseNames = false;
    public KeySelectorForm2() : this(false) {}
    /// <summary>
    /// SecurityKeyFilter turns on private key mode: FireCertList drops certificates without a
    /// private key, the two public key tabs are removed and the title changes. InitializeComponent
    /// runs first because the tab changes and OnTabSelected use its controls. certSession must
    /// exist before OnTabSelected lists stores. The key file tab is always removed.
    /// </summary>
    public KeySelectorForm2(bool SecurityKeyFilter) {

      this.privateKeyOnly = SecurityKeyFilter;

      // Load UI

      this.InitializeComponent();

      this.certSession = new CertificateSession(this, this);
      this.userAccount = new UserAccountService();

      // The key file tab stays hidden

      this.MainTabs.TabPages.Remove(KeyFileTab);

      if (privateKeyOnly) {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";
        this.MainTabs.TabPages.Remove(PublicKeyTab);
        this.MainTabs.TabPages.Remove(SshPublicKeyTab);
      }

      // Refresh selection and fill the local certificate store by default

      this.MainTabs.SelectedTab = this.UserStoreTab;
      // Called directly, so the user stores load even if setting SelectedTab raised no
      // SelectedIndexChanged.
      this.OnTabSelected(null, null);

      InitializeResources();

      // Watch the PKCS11 status changes

      RefreshTimer = new System.Windows.Forms.Timer();
      // 500 ms between slot polls.
      RefreshTimer.Interval = 500;
      RefreshTimer.Tick += new System.EventHandler(OnRefreshTimerTick);
      RefreshTimer.Start();
    }
    /// <summary>
    /// Polls only while the security key tab is active and a library path is set. The combo is
    /// refilled only when the slot count or any formatted slot text differs, so an unchanged set
    /// keeps the user's selection. The placeholder entry counts as a difference against one real
    /// slot. A listing failure empties the combo, and UpdateSlotControls puts the placeholder back
    /// and disables the PIN and Open controls.
    /// </summary>
    private void OnRefreshTimerTick(object sender, System.EventArgs e) {

      // Watch for pkcs11 slot ID changes

      if (MainTabs.SelectedTab == this.SecurityKeyTab && Pkcs11LibraryPathBox.Text.Length > 0) {
        try {
          ArrayList slots = ListSlots();
          bool changed = Pkcs11SlotCombo.Items.Count != slots.Count;
          if (!changed) {
            int index = 0;
            foreach (string[] slot in slots) {
              string text = FormatSlot(slot);
              if ((string)Pkcs11SlotCombo.Items[index] != text) {
                changed = true;
                break;
              }
              index++;
            }
          }
          if (changed) {
            FillSlotList(slots);
          }
        } catch (Exception) {
          Pkcs11SlotCombo.Items.Clear();
          UpdateSlotControls();
        }
      }
    }

    #region Windows Form Designer generated code

    protected System.Windows.Forms.CheckBox PfxShowPasswordBox;
    protected System.Windows.Forms.CheckBox PpkShowPasswordBox;
    protected System.Windows.Forms.CheckBox PemShowPasswordBox;
    protected System.Windows.Forms.CheckBox KeyFileShowPasswordBox;

    protected System.Windows.Forms.Label KeyFileDescriptionLabel;

    /// <summary>
    /// Drives OnRefreshTimerTick; it is created and started at the end of the constructor.
    /// </summary>
    protected System.Windows.Forms.Timer RefreshTimer;

    protected System.Windows.Forms.Button CancelDialogButton;
    protected System.Windows.Forms.Button OkButton;
    protected System.Windows.Forms.Button ClearButton;
    /// <summary>
    /// Each TabPage's Tag caches the CertificateContext chosen on that tab; UpdateButtons reads the
    /// active page's Tag.
    /// </summary>
    protected System.Windows.Forms.TabControl MainTabs;
    protected System.Windows.Forms.TabPage SystemStoreTab;
    protected System.Windows.Forms.TabPage UserStoreTab;
    protected System.Windows.Forms.TabPage PfxFileTab;
    protected System.Windows.Forms.TabPage PemTab;
    protected System.Windows.Forms.TabPage PpkTab;
    protected System.Windows.Forms.TabPage PublicKeyTab;
    protected System.Windows.Forms.TabPage SshPublicKeyTab;
    protected System.Windows.Forms.TabPage KeyFileTab;
    protected System.Windows.Forms.GroupBox SystemStoreGroup;
    protected System.Windows.Forms.GroupBox SystemCertificatesGroup;
    protected System.Windows.Forms.ComboBox SystemStoreCombo;
    protected System.Windows.Forms.ListView SystemCertificateList;
    protected System.Windows.Forms.ColumnHeader SystemIssuedToHeader;
    protected System.Windows.Forms.ColumnHeader SystemIssuedByHeader;
    protected System.Windows.Forms.ColumnHeader SystemExpirationHeader;
    protected System.Windows.Forms.ColumnHeader SystemThumbprintHeader;
    protected System.Windows.Forms.GroupBox UserCertificatesGroup;
    protected System.Windows.Forms.ListView UserCertificateList;
    protected System.Windows.Forms.ColumnHeader UserIssuedToHeader;
    protected System.Windows.Forms.ColumnHeader UserIssuedByHeader;
    protected System.Windows.Forms.ColumnHeader UserExpirationHeader;
    protected System.Windows.Forms.ColumnHeader UserThumbprintHeader;
    protected System.Windows.Forms.GroupBox UserStoreGroup;
    protected System.Windows.Forms.ComboBox UserStoreCombo;
    protected System.Windows.Forms.GroupBox UserAccountGroup;
    protected System.Windows.Forms.GroupBox PfxCertificatesGroup;
    protected System.Windows.Forms.ListView PfxCertificateList;
    protected System.Windows.Forms.ColumnHeader PfxIssuedToHeader;
    protected System.Windows.Forms.ColumnHeader PfxIssuedByHeader;
    protected System.Windows.Forms.ColumnHeader PfxExpirationHeader;
    protected System.Windows.Forms.ColumnHeader PfxThumbprintHeader;
    protected System.Windows.Forms.GroupBox PfxFileGroup;
    protected System.Windows.Forms.Button PfxBrowseButton;
    protected System.Windows.Forms.Button PfxOpenButton;
    protected System.Windows.Forms.GroupBox PemKeyGroup;
    protected System.Windows.Forms.TextBox PemKeyText;
    protected System.Windows.Forms.GroupBox PpkKeyGroup;
    protected System.Windows.Forms.TextBox PpkKeyText;
    protected System.Windows.Forms.TextBox PfxFilePathBox;
    protected System.Windows.Forms.GroupBox PublicKeyDataGroup;
    protected System.Windows.Forms.TextBox PublicKeyDataText;
    protected System.Windows.Forms.GroupBox PublicKeyFileGroup;
    protected System.Windows.Forms.Button PublicKeyOpenButton;
    protected System.Windows.Forms.Button PublicKeyBrowseButton;
    protected System.Windows.Forms.TextBox PublicKeyFilePathBox;
    protected System.Windows.Forms.OpenFileDialog FileOpenDialog;

    protected System.Windows.Forms.Label CurrentUserLabel;
    protected System.Windows.Forms.Button ChangeUserButton;

    protected System.Windows.Forms.Label PfxPasswordLabel;
    protected System.Windows.Forms.TextBox PfxPasswordBox;
    protected System.Windows.Forms.Label PfxFileLocationLabel;
    protected System.Windows.Forms.GroupBox PemFileGroup;
    protected System.Windows.Forms.Label PemPasswordLabel;
    protected System.Windows.Forms.TextBox PemPasswordBox;
    protected System.Windows.Forms.Label PemFileLocationLabel;
    protected System.Windows.Forms.Button PemOpenButton;
    protected System.Windows.Forms.TextBox PemFilePathBox;
    protected System.Windows.Forms.Button PemBrowseButton;
    protected System.Windows.Forms.GroupBox PpkFileGroup;
    protected System.Windows.Forms.Label PpkPasswordLabel;
    protected System.Windows.Forms.TextBox PpkPasswordBox;
    protected System.Windows.Forms.Label PpkFileLocationLabel;
    protected System.Windows.Forms.Button PpkOpenButton;
    protected System.Windows.Forms.TextBox PpkFilePathBox;
    protected System.Windows.Forms.Button PpkBrowseButton;
    protected System.Windows.Forms.GroupBox SshPublicKeyDataGroup;
    protected System.Windows.Forms.TextBox SshPublicKeyText;
    protected System.Windows.Forms.GroupBox SshPublicKeyFileGroup;
    protected System.Windows.Forms.Button SshPublicKeyOpenButton;
    protected System.Windows.Forms.Button SshPublicKeyBrowseButton;
    protected System.Windows.Forms.TextBox SshPublicKeyFilePathBox;
    protected System.Windows.Forms.GroupBox KeyFileGroup;
    protected System.Windows.Forms.Label KeyFilePasswordLabel;
    protected System.Windows.Forms.TextBox KeyFilePasswordBox;
    protected System.Windows.Forms.Label KeyFileLocationLabel;
    protected System.Windows.Forms.Button KeyFileOpenButton;
    protected System.Windows.Forms.TextBox KeyFilePathBox;
    protected System.Windows.Forms.Button KeyFileBrowseButton;
    protected System.Windows.Forms.GroupBox KeyDataGroup;
    protected System.Windows.Forms.Label KeyFormatLabel;
    protected System.Windows.Forms.TextBox KeyFormatBox;
    protected System.Windows.Forms.TextBox KeyDataText;

    protected System.Windows.Forms.TabPage SecurityKeyTab;
    protected System.Windows.Forms.GroupBox SecurityKeyGroup;
    protected System.Windows.Forms.GroupBox SecurityKeyCertificatesGroup;
    protected System.Windows.Forms.Label Pkcs11LibraryLabel;
    protected System.Windows.Forms.TextBox Pkcs11LibraryPathBox;
    protected System.Windows.Forms.Button Pkcs11BrowseButton;
    protected System.Windows.Forms.Label SecurityKeyLabel;
    protected System.Windows.Forms.ComboBox Pkcs11SlotCombo;
    protected System.Windows.Forms.Label PinLabel;
    protected System.Windows.Forms.TextBox PinBox;
    protected System.Windows.Forms.Button Pkcs11OpenButton;
    protected System.Windows.Forms.ListView SecurityKeyCertificateList;
    protected System.Windows.Forms.ColumnHeader SecurityKeyIssuedToHeader;
    protected System.Windows.Forms.ColumnHeader SecurityKeyIssuedByHeader;
    protected System.Windows.Forms.ColumnHeader SecurityKeyExpirationHeader;
    protected System.Windows.Forms.ColumnHeader SecurityKeyThumbprintHeader;

    private System.Resources.ResourceManager resourceManager;

    /// <summary>
    /// Builds the nine tab pages and wires their events. Store combo changes load certificates, and
    /// list clicks go to OnCertificateClick. Browse and Open buttons share OnBrowseClick and
    /// OnOpenClick. The PFX, PEM, PPK and key file path boxes reset their tab on change, and the
    /// two key data boxes parse on ModifiedChanged. OK starts disabled and carries DialogResult.OK.
    /// </summary>
    private void InitializeComponent() {

      this.CancelDialogButton = new System.Windows.Forms.Button();
      this.OkButton = new System.Windows.Forms.Button();
      this.ClearButton = new System.Windows.Forms.Button();
      this.FileOpenDialog = new System.Windows.Forms.OpenFileDialog();
      this.MainTabs = new System.Windows.Forms.TabControl();
      this.SystemStoreTab = new System.Windows.Forms.TabPage();
      this.SystemCertificatesGroup = new System.Windows.Forms.GroupBox();
      this.SystemCertificateList = new System.Windows.Forms.ListView();
      this.SystemIssuedToHeader = new System.Windows.Forms.ColumnHeader();
      this.SystemIssuedByHeader = new System.Windows.Forms.ColumnHeader();
      this.SystemExpirationHeader = new System.Windows.Forms.ColumnHeader();
      this.SystemThumbprintHeader = new System.Windows.Forms.ColumnHeader();
      this.SystemStoreGroup = new System.Windows.Forms.GroupBox();
      this.SystemStoreCombo = new System.Windows.Forms.ComboBox();
      this.UserStoreTab = new System.Windows.Forms.TabPage();
      this.UserAccountGroup = new System.Windows.Forms.GroupBox();
      this.CurrentUserLabel = new System.Windows.Forms.Label();
      this.ChangeUserButton = new System.Windows.Forms.Button();
      this.UserCertificatesGroup = new System.Windows.Forms.GroupBox();
      this.UserCertificateList = new System.Windows.Forms.ListView();
      this.UserIssuedToHeader = new System.Windows.Forms.ColumnHeader();
      this.UserIssuedByHeader = new System.Windows.Forms.ColumnHeader();
      this.UserExpirationHeader = new System.Windows.Forms.ColumnHeader();
      this.UserThumbprintHeader = new System.Windows.Forms.ColumnHeader();
      this.UserStoreGroup = new System.Windows.Forms.GroupBox();
      this.UserStoreCombo = new System.Windows.Forms.ComboBox();
      this.PfxFileTab = new System.Windows.Forms.TabPage();
      this.PfxCertificatesGroup = new System.Windows.Forms.GroupBox();
      this.PfxCertificateList = new System.Windows.Forms.ListView();
      this.PfxIssuedToHeader = new System.Windows.Forms.ColumnHeader();
      this.PfxIssuedByHeader = new System.Windows.Forms.ColumnHeader();
      this.PfxExpirationHeader = new System.Windows.Forms.ColumnHeader();
      this.PfxThumbprintHeader = new System.Windows.Forms.ColumnHeader();
      this.PfxFileGroup = new System.Windows.Forms.GroupBox();
      this.PfxOpenButton = new System.Windows.Forms.Button();
      this.PfxShowPasswordBox = new System.Windows.Forms.CheckBox();
      this.PfxPasswordLabel = new System.Windows.Forms.Label();
      this.PfxFilePathBox = new System.Windows.Forms.TextBox();
      this.PfxPasswordBox = new System.Windows.Forms.TextBox();
      this.PfxBrowseButton = new System.Windows.Forms.Button();
      this.PfxFileLocationLabel = new System.Windows.Forms.Label();
      this.PemTab = new System.Windows.Forms.TabPage();
      this.PemFileGroup = new System.Windows.Forms.GroupBox();
      this.PemShowPasswordBox = new System.Windows.Forms.CheckBox();
      this.PemPasswordLabel = new System.Windows.Forms.Label();
      this.PemPasswordBox = new System.Windows.Forms.TextBox();
      this.PemFileLocationLabel = new System.Windows.Forms.Label();
      this.PemOpenButton = new System.Windows.Forms.Button();
      this.PemFilePathBox = new System.Windows.Forms.TextBox();
      this.PemBrowseButton = new System.Windows.Forms.Button();
      this.PemKeyGroup = new System.Windows.Forms.GroupBox();
      this.PemKeyText = new System.Windows.Forms.TextBox();
      this.PpkTab = new System.Windows.Forms.TabPage();
      this.PpkFileGroup = new System.Windows.Forms.GroupBox();
      this.PpkShowPasswordBox = new System.Windows.Forms.CheckBox();
      this.PpkPasswordLabel = new System.Windows.Forms.Label();
      this.PpkPasswordBox = new System.Windows.Forms.TextBox();
      this.PpkFileLocationLabel = new System.Windows.Forms.Label();
      this.PpkOpenButton = new System.Windows.Forms.Button();
      this.PpkFilePathBox = new System.Windows.Forms.TextBox();
      this.PpkBrowseButton = new System.Windows.Forms.Button();
      this.PpkKeyGroup = new System.Windows.Forms.GroupBox();
      this.PpkKeyText = new System.Windows.Forms.TextBox();
      this.PublicKeyTab = new System.Windows.Forms.TabPage();
      this.PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
      this.PublicKeyDataText = new System.Windows.Forms.TextBox();
      this.PublicKeyFileGroup = new System.Windows.Forms.GroupBox();
      this.PublicKeyOpenButton = new System.Windows.Forms.Button();
      this.PublicKeyFilePathBox = new System.Windows.Forms.TextBox();
      this.PublicKeyBrowseButton = new System.Windows.Forms.Button();
      this.SshPublicKeyTab = new System.Windows.Forms.TabPage();
      this.SshPublicKeyFileGroup = new System.Windows.Forms.GroupBox();
      this.SshPublicKeyOpenButton = new System.Windows.Forms.Button();
      this.SshPublicKeyFilePathBox = new System.Windows.Forms.TextBox();
      this.SshPublicKeyBrowseButton = new System.Windows.Forms.Button();
      this.SshPublicKeyDataGroup = new System.Windows.Forms.GroupBox();
      this.SshPublicKeyText = new System.Windows.Forms.TextBox();
      this.KeyFileTab = new System.Windows.Forms.TabPage();
      this.KeyFileGroup = new System.Windows.Forms.GroupBox();
      this.KeyFileShowPasswordBox = new System.Windows.Forms.CheckBox();
      this.KeyFilePasswordLabel = new System.Windows.Forms.Label();
      this.KeyFilePasswordBox = new System.Windows.Forms.TextBox();
      this.KeyFileLocationLabel = new System.Windows.Forms.Label();
      this.KeyFileOpenButton = new System.Windows.Forms.Button();
      this.KeyFilePathBox = new System.Windows.Forms.TextBox();
      this.KeyFileBrowseButton = new System.Windows.Forms.Button();
      this.KeyDataGroup = new System.Windows.Forms.GroupBox();
      this.KeyFormatLabel = new System.Windows.Forms.Label();
      this.KeyFormatBox = new System.Windows.Forms.TextBox();
      this.KeyDataText = new System.Windows.Forms.TextBox();
      this.KeyFileDescriptionLabel = new System.Windows.Forms.Label();
      this.SecurityKeyTab = new System.Windows.Forms.TabPage();
      this.SecurityKeyGroup = new System.Windows.Forms.GroupBox();
      this.SecurityKeyCertificatesGroup = new System.Windows.Forms.GroupBox();
      this.Pkcs11LibraryLabel = new System.Windows.Forms.Label();
      this.Pkcs11LibraryPathBox = new System.Windows.Forms.TextBox();
      this.Pkcs11BrowseButton = new System.Windows.Forms.Button();
      this.SecurityKeyLabel = new System.Windows.Forms.Label();
      this.Pkcs11SlotCombo = new System.Windows.Forms.ComboBox();
      this.PinLabel = new System.Windows.Forms.Label();
      this.PinBox = new System.Windows.Forms.TextBox();
      this.Pkcs11OpenButton = new System.Windows.Forms.Button();
      this.SecurityKeyCertificateList = new System.Windows.Forms.ListView();
      this.SecurityKeyIssuedToHeader = new System.Windows.Forms.ColumnHeader();
      this.SecurityKeyIssuedByHeader = new System.Windows.Forms.ColumnHeader();
      this.SecurityKeyExpirationHeader = new System.Windows.Forms.ColumnHeader();
      this.SecurityKeyThumbprintHeader = new System.Windows.Forms.ColumnHeader();
      this.MainTabs.SuspendLayout();
      this.SystemStoreTab.SuspendLayout();
      this.SystemCertificatesGroup.SuspendLayout();
      this.SystemStoreGroup.SuspendLayout();
      this.UserStoreTab.SuspendLayout();
      this.UserAccountGroup.SuspendLayout();
      this.UserCertificatesGroup.SuspendLayout();
      this.UserStoreGroup.SuspendLayout();
      this.PfxFileTab.SuspendLayout();
      this.PfxCertificatesGroup.SuspendLayout();
      this.PfxFileGroup.SuspendLayout();
      this.PemTab.SuspendLayout();
      this.PemFileGroup.SuspendLayout();
      this.PemKeyGroup.SuspendLayout();
      this.PpkTab.SuspendLayout();
      this.PpkFileGroup.SuspendLayout();
      this.PpkKeyGroup.SuspendLayout();
      this.PublicKeyTab.SuspendLayout();
      this.PublicKeyDataGroup.SuspendLayout();
      this.PublicKeyFileGroup.SuspendLayout();
      this.SshPublicKeyTab.SuspendLayout();
      this.SshPublicKeyFileGroup.SuspendLayout();
      this.SshPublicKeyDataGroup.SuspendLayout();
      this.KeyFileTab.SuspendLayout();
      this.KeyFileGroup.SuspendLayout();
      this.KeyDataGroup.SuspendLayout();
      this.SecurityKeyTab.SuspendLayout();
      this.SecurityKeyGroup.SuspendLayout();
      this.SecurityKeyCertificatesGroup.SuspendLayout();
      this.SuspendLayout();

      // 
      // Cancel button
      // 
      this.CancelDialogButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CancelDialogButton.Location = new System.Drawing.Point(525, 334);
      this.CancelDialogButton.Name = "N";
      this.CancelDialogButton.Size = new System.Drawing.Size(75, 23);
      this.CancelDialogButton.TabIndex = 6;
      this.CancelDialogButton.Text = "&Cancel";
      // 
      // OK button
      // 

      this.OkButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.OkButton.Enabled = false;
      this.OkButton.Location = new System.Drawing.Point(444, 334);
      this.OkButton.Name = "s";
      this.OkButton.Size = new System.Drawing.Size(75, 23);
      this.OkButton.TabIndex = 5;
      this.OkButton.Text = "&OK";
      this.OkButton.Click += new System.EventHandler(OnOkClick);

      // 
      // Clear button
      // 
      this.ClearButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.ClearButton.Enabled = false;
      this.ClearButton.Location = new System.Drawing.Point(12, 334);
      this.ClearButton.Name = "l";
      this.ClearButton.Size = new System.Drawing.Size(75, 23);
      this.ClearButton.TabIndex = 6;
      this.ClearButton.Text = "Clea&r";
      
      this.ClearButton.Click += new System.EventHandler(OnClearClick);

      // 
      // Tab control
      // 

      this.MainTabs.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.MainTabs.Controls.Add(this.SystemStoreTab);
      this.MainTabs.Controls.Add(this.UserStoreTab);
      this.MainTabs.Controls.Add(this.PfxFileTab);
      this.MainTabs.Controls.Add(this.PemTab);
      this.MainTabs.Controls.Add(this.PpkTab);
      this.MainTabs.Controls.Add(this.PublicKeyTab);
      this.MainTabs.Controls.Add(this.SshPublicKeyTab);
      this.MainTabs.Controls.Add(this.KeyFileTab);
      this.MainTabs.Controls.Add(this.SecurityKeyTab);
      this.MainTabs.Location = new System.Drawing.Point(12, 12);
      this.MainTabs.Name = "M";
      this.MainTabs.SelectedIndex = 0;
      this.MainTabs.Size = new System.Drawing.Size(588, 316);
      this.MainTabs.TabIndex = 7;
      
      this.MainTabs.SelectedIndexChanged += new System.EventHandler(OnTabSelected);

      // 1 - System Store
      this.SystemStoreTab.Controls.Add(this.SystemCertificatesGroup);
      this.SystemStoreTab.Controls.Add(this.SystemStoreGroup);
      this.SystemStoreTab.Location = new System.Drawing.Point(4, 22);
      this.SystemStoreTab.Name = "j";
      this.SystemStoreTab.Size = new System.Drawing.Size(580, 290);
      this.SystemStoreTab.TabIndex = 0;
      this.SystemStoreTab.Text = "System Store";

      // Certificates box
      this.SystemCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SystemCertificatesGroup.Controls.Add(this.SystemCertificateList);
      this.SystemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      this.SystemCertificatesGroup.Name = "he";
      this.SystemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      this.SystemCertificatesGroup.TabIndex = 1;
      this.SystemCertificatesGroup.TabStop = false;
      this.SystemCertificatesGroup.Text = "Certificates";

      // Certificate list
      this.SystemCertificateList.AllowColumnReorder = true;
      this.SystemCertificateList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SystemCertificateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
      this.SystemIssuedToHeader,
      this.SystemIssuedByHeader,
      this.SystemExpirationHeader,
      this.SystemThumbprintHeader});
      this.SystemCertificateList.FullRowSelect = true;
      this.SystemCertificateList.HideSelection = false;
      this.SystemCertificateList.Location = new System.Drawing.Point(6, 19);
      this.SystemCertificateList.MultiSelect = false;
      this.SystemCertificateList.Name = "hT";
      this.SystemCertificateList.Size = new System.Drawing.Size(562, 207);
      this.SystemCertificateList.TabIndex = 0;
      this.SystemCertificateList.UseCompatibleStateImageBehavior = false;
      this.SystemCertificateList.View = System.Windows.Forms.View.Details;
      this.SystemCertificateList.Click += new System.EventHandler(OnCertificateClick);
      // 
      // SystemIssuedToHeader
      // 
      this.SystemIssuedToHeader.Text = "Issued To";
      this.SystemIssuedToHeader.Width = 178;
      // 
      // SystemIssuedByHeader
      // 
      this.SystemIssuedByHeader.Text = "Issued By";
      this.SystemIssuedByHeader.Width = 178;
      // 
      // SystemExpirationHeader
      // 
      this.SystemExpirationHeader.Text = "Expiration Date";
      this.SystemExpirationHeader.Width = 85;
      // 
      // SystemThumbprintHeader
      // 
      this.SystemThumbprintHeader.Text = "Thumbprint";
      this.SystemThumbprintHeader.Width = 120;

      // Stores box
      this.SystemStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SystemStoreGroup.Controls.Add(this.SystemStoreCombo);
      this.SystemStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.SystemStoreGroup.Name = "hh";
      this.SystemStoreGroup.Size = new System.Drawing.Size(574, 46);
      this.SystemStoreGroup.TabIndex = 0;
      this.SystemStoreGroup.TabStop = false;
      this.SystemStoreGroup.Text = "Store";

      // Certificate stores
      this.SystemStoreCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SystemStoreCombo.Location = new System.Drawing.Point(6, 19);
      this.SystemStoreCombo.Name = "hx";
      this.SystemStoreCombo.Size = new System.Drawing.Size(562, 21);
      this.SystemStoreCombo.TabIndex = 0;
      this.SystemStoreCombo.SelectedIndexChanged += new System.EventHandler(OnSystemStoreChanged);

      // 2 - User Tab
      this.UserStoreTab.Controls.Add(this.UserAccountGroup);
      this.UserStoreTab.Controls.Add(this.UserCertificatesGroup);
      this.UserStoreTab.Controls.Add(this.UserStoreGroup);
      this.UserStoreTab.Location = new System.Drawing.Point(4, 22);
      this.UserStoreTab.Name = "G";
      this.UserStoreTab.Size = new System.Drawing.Size(580, 290);
      this.UserStoreTab.TabIndex = 1;
      this.UserStoreTab.Text = "User Store";

      // User account
      this.UserAccountGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.UserAccountGroup.Controls.Add(this.CurrentUserLabel);
      this.UserAccountGroup.Controls.Add(this.ChangeUserButton);
      this.UserAccountGroup.Location = new System.Drawing.Point(329, 3);
      this.UserAccountGroup.Name = "hl";
      this.UserAccountGroup.Size = new System.Drawing.Size(248, 46);
      this.UserAccountGroup.TabIndex = 1;
      this.UserAccountGroup.TabStop = false;
      this.UserAccountGroup.Text = "User Account";

      // Currnt user
      this.CurrentUserLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.CurrentUserLabel.Location = new System.Drawing.Point(6, 22);
      this.CurrentUserLabel.Name = "eV";
      this.CurrentUserLabel.Size = new System.Drawing.Size(155, 18);
      this.CurrentUserLabel.TabIndex = 0;
      this.CurrentUserLabel.Text = "Current User";

      // Impersonate
      this.ChangeUserButton.Location = new System.Drawing.Point(167, 17);
      this.ChangeUserButton.Name = "eY";
      this.ChangeUserButton.Size = new System.Drawing.Size(75, 23);
      this.ChangeUserButton.TabIndex = 1;
      this.ChangeUserButton.Text = "Change...";
      this.ChangeUserButton.Click += new System.EventHandler(OnChangeUserClick);

      // Certificates
      this.UserCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.UserCertificatesGroup.Controls.Add(this.UserCertificateList);
      this.UserCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      this.UserCertificatesGroup.Name = "hc";
      this.UserCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      this.UserCertificatesGroup.TabIndex = 2;
      this.UserCertificatesGroup.TabStop = false;
      this.UserCertificatesGroup.Text = "Certificates";

      // Certificate list
      this.UserCertificateList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.UserCertificateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
      this.UserIssuedToHeader,
      this.UserIssuedByHeader,
      this.UserExpirationHeader,
      this.UserThumbprintHeader});
      this.UserCertificateList.FullRowSelect = true;
      this.UserCertificateList.HideSelection = false;
      this.UserCertificateList.Location = new System.Drawing.Point(6, 19);
      this.UserCertificateList.MultiSelect = false;
      this.UserCertificateList.Name = "hP";
      this.UserCertificateList.Size = new System.Drawing.Size(562, 207);
      this.UserCertificateList.TabIndex = 0;
      this.UserCertificateList.UseCompatibleStateImageBehavior = false;
      this.UserCertificateList.View = System.Windows.Forms.View.Details;
      this.UserCertificateList.Click += new System.EventHandler(OnCertificateClick);
      // 
      // UserIssuedToHeader
      // 
      this.UserIssuedToHeader.Text = "Issued To";
      this.UserIssuedToHeader.Width = 178;
      // 
      // UserIssuedByHeader
      // 
      this.UserIssuedByHeader.Text = "Issued By";
      this.UserIssuedByHeader.Width = 178;
      // 
      // UserExpirationHeader
      // 
      this.UserExpirationHeader.Text = "Expiration Date";
      this.UserExpirationHeader.Width = 85;
      // 
      // UserThumbprintHeader
      // 
      this.UserThumbprintHeader.Text = "Thumbprint";
      this.UserThumbprintHeader.Width = 120;

      // Store box
      this.UserStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.UserStoreGroup.Controls.Add(this.UserStoreCombo);
      this.UserStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.UserStoreGroup.Name = "hN";
      this.UserStoreGroup.Size = new System.Drawing.Size(320, 46);
      this.UserStoreGroup.TabIndex = 0;
      this.UserStoreGroup.TabStop = false;
      this.UserStoreGroup.Text = "Store";
      
      // Certificate stores
      this.UserStoreCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.UserStoreCombo.Location = new System.Drawing.Point(6, 19);
      this.UserStoreCombo.Name = "hs";
      this.UserStoreCombo.Size = new System.Drawing.Size(308, 21);
      this.UserStoreCombo.TabIndex = 0;
      this.UserStoreCombo.SelectedIndexChanged += new System.EventHandler(OnUserStoreChanged);

      // 3 - PFX Tab
      this.PfxFileTab.Controls.Add(this.PfxCertificatesGroup);
      this.PfxFileTab.Controls.Add(this.PfxFileGroup);
      this.PfxFileTab.Location = new System.Drawing.Point(4, 22);
      this.PfxFileTab.Name = "b";
      this.PfxFileTab.Size = new System.Drawing.Size(580, 290);
      this.PfxFileTab.TabIndex = 2;
      this.PfxFileTab.Text = "PFX File";

      // Certificates
      this.PfxCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PfxCertificatesGroup.Controls.Add(this.PfxCertificateList);
      this.PfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
      this.PfxCertificatesGroup.Name = "hM";
      this.PfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
      this.PfxCertificatesGroup.TabIndex = 1;
      this.PfxCertificatesGroup.TabStop = false;
      this.PfxCertificatesGroup.Text = "Certificates";

      // Certificate list
      this.PfxCertificateList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PfxCertificateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
      this.PfxIssuedToHeader,
      this.PfxIssuedByHeader,
      this.PfxExpirationHeader,
      this.PfxThumbprintHeader});
      this.PfxCertificateList.FullRowSelect = true;
      this.PfxCertificateList.HideSelection = false;
      this.PfxCertificateList.Location = new System.Drawing.Point(6, 19);
      this.PfxCertificateList.MultiSelect = false;
      this.PfxCertificateList.Name = "hj";
      this.PfxCertificateList.Size = new System.Drawing.Size(562, 179);
      this.PfxCertificateList.TabIndex = 0;
      this.PfxCertificateList.UseCompatibleStateImageBehavior = false;
      this.PfxCertificateList.View = System.Windows.Forms.View.Details;
      this.PfxCertificateList.Click += new System.EventHandler(OnCertificateClick);
      // 
      // PfxIssuedToHeader
      // 
      this.PfxIssuedToHeader.Text = "Issued To";
      this.PfxIssuedToHeader.Width = 178;
      // 
      // PfxIssuedByHeader
      // 
      this.PfxIssuedByHeader.Text = "Issued By";
      this.PfxIssuedByHeader.Width = 178;
      // 
      // PfxExpirationHeader
      // 
      this.PfxExpirationHeader.Text = "Expiration Date";
      this.PfxExpirationHeader.Width = 85;
      // 
      // PfxThumbprintHeader
      // 
      this.PfxThumbprintHeader.Text = "Thumbprint";
      this.PfxThumbprintHeader.Width = 120;

      // Password prompt box
      this.PfxFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PfxFileGroup.Controls.Add(this.PfxOpenButton);
      this.PfxFileGroup.Controls.Add(this.PfxShowPasswordBox);
      this.PfxFileGroup.Controls.Add(this.PfxPasswordLabel);
      this.PfxFileGroup.Controls.Add(this.PfxFilePathBox);
      this.PfxFileGroup.Controls.Add(this.PfxPasswordBox);
      this.PfxFileGroup.Controls.Add(this.PfxBrowseButton);
      this.PfxFileGroup.Controls.Add(this.PfxFileLocationLabel);
      this.PfxFileGroup.Location = new System.Drawing.Point(3, 3);
      this.PfxFileGroup.Name = "ha";
      this.PfxFileGroup.Size = new System.Drawing.Size(574, 74);
      this.PfxFileGroup.TabIndex = 0;
      this.PfxFileGroup.TabStop = false;
      this.PfxFileGroup.Text = "PFX File";

      // Open
      this.PfxOpenButton.Location = new System.Drawing.Point(493, 45);
      this.PfxOpenButton.Name = "ew";
      this.PfxOpenButton.Size = new System.Drawing.Size(75, 23);
      this.PfxOpenButton.TabIndex = 6;
      this.PfxOpenButton.Text = "Op&en";
      this.PfxOpenButton.UseVisualStyleBackColor = true;
      this.PfxOpenButton.Click += new System.EventHandler(OnOpenClick);

      // Show password
      this.PfxShowPasswordBox.AutoSize = true;
      this.PfxShowPasswordBox.Location = new System.Drawing.Point(385, 49);
      this.PfxShowPasswordBox.Name = "h";
      this.PfxShowPasswordBox.Size = new System.Drawing.Size(102, 17);
      this.PfxShowPasswordBox.TabIndex = 5;
      this.PfxShowPasswordBox.Text = "S&how Password";
      this.PfxShowPasswordBox.UseVisualStyleBackColor = true;
      this.PfxShowPasswordBox.CheckedChanged += new System.EventHandler(OnShowPasswordChanged);

      // Password label
      this.PfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
      this.PfxPasswordLabel.Name = "eN";
      this.PfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
      this.PfxPasswordLabel.TabIndex = 3;
      this.PfxPasswordLabel.Text = "&Password (Optional):";

      // PFX path
      this.PfxFilePathBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PfxFilePathBox.Location = new System.Drawing.Point(132, 18);
      this.PfxFilePathBox.Name = "eU";
      this.PfxFilePathBox.Size = new System.Drawing.Size(355, 20);
      this.PfxFilePathBox.TabIndex = 1;
      this.PfxFilePathBox.TextChanged += new System.EventHandler(OnPfxPathChanged);

      // PFX Password
      this.PfxPasswordBox.Location = new System.Drawing.Point(132, 47);
      this.PfxPasswordBox.Name = "es";
      this.PfxPasswordBox.Size = new System.Drawing.Size(200, 20);
      this.PfxPasswordBox.TabIndex = 4;
      this.PfxPasswordBox.UseSystemPasswordChar = true;

      // Browse button
      this.PfxBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.PfxBrowseButton.Location = new System.Drawing.Point(493, 16);
      this.PfxBrowseButton.Name = "hZ";
      this.PfxBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.PfxBrowseButton.TabIndex = 2;
      this.PfxBrowseButton.Text = "&Browse...";
      this.PfxBrowseButton.Click += new System.EventHandler(OnBrowseClick);

      // PFX label
      this.PfxFileLocationLabel.Location = new System.Drawing.Point(6, 21);
      this.PfxFileLocationLabel.Name = "el";
      this.PfxFileLocationLabel.Size = new System.Drawing.Size(120, 13);
      this.PfxFileLocationLabel.TabIndex = 0;
      this.PfxFileLocationLabel.Text = "PFX &File Location:";

      // 4 - PEM Tab
      this.PemTab.Controls.Add(this.PemFileGroup);
      this.PemTab.Controls.Add(this.PemKeyGroup);
      this.PemTab.Location = new System.Drawing.Point(4, 22);
      this.PemTab.Name = "O";
      this.PemTab.Size = new System.Drawing.Size(580, 290);
      this.PemTab.TabIndex = 3;
      this.PemTab.Text = "PEM";

      // PEM file box
      this.PemFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PemFileGroup.Controls.Add(this.PemShowPasswordBox);
      this.PemFileGroup.Controls.Add(this.PemPasswordLabel);
      this.PemFileGroup.Controls.Add(this.PemPasswordBox);
      this.PemFileGroup.Controls.Add(this.PemFileLocationLabel);
      this.PemFileGroup.Controls.Add(this.PemOpenButton);
      this.PemFileGroup.Controls.Add(this.PemFilePathBox);
      this.PemFileGroup.Controls.Add(this.PemBrowseButton);
      this.PemFileGroup.Location = new System.Drawing.Point(3, 3);
      this.PemFileGroup.Name = "eM";
      this.PemFileGroup.Size = new System.Drawing.Size(574, 74);
      this.PemFileGroup.TabIndex = 0;
      this.PemFileGroup.TabStop = false;
      this.PemFileGroup.Text = "PEM File";

      // Password prompt
      this.PemShowPasswordBox.AutoSize = true;
      this.PemShowPasswordBox.Location = new System.Drawing.Point(385, 49);
      this.PemShowPasswordBox.Name = "x";
      this.PemShowPasswordBox.Size = new System.Drawing.Size(102, 17);
      this.PemShowPasswordBox.TabIndex = 5;
      this.PemShowPasswordBox.Text = "S&how Password";
      this.PemShowPasswordBox.UseVisualStyleBackColor = true;
      this.PemShowPasswordBox.CheckedChanged += new System.EventHandler(OnShowPasswordChanged);

      // Password label
      this.PemPasswordLabel.Location = new System.Drawing.Point(6, 50);
      this.PemPasswordLabel.Name = "ej";
      this.PemPasswordLabel.Size = new System.Drawing.Size(120, 13);
      this.PemPasswordLabel.TabIndex = 3;
      this.PemPasswordLabel.Text = "&Password (Optional):";

      // Password
      this.PemPasswordBox.Location = new System.Drawing.Point(132, 47);
      this.PemPasswordBox.Name = "eG";
      this.PemPasswordBox.Size = new System.Drawing.Size(200, 20);
      this.PemPasswordBox.TabIndex = 4;
      this.PemPasswordBox.UseSystemPasswordChar = true;

      // PEM File label
      this.PemFileLocationLabel.Location = new System.Drawing.Point(6, 21);
      this.PemFileLocationLabel.Name = "eb";
      this.PemFileLocationLabel.Size = new System.Drawing.Size(120, 13);
      this.PemFileLocationLabel.TabIndex = 0;
      this.PemFileLocationLabel.Text = "PEM &File Location:";

      // Open button
      this.PemOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.PemOpenButton.Location = new System.Drawing.Point(493, 45);
      this.PemOpenButton.Name = "eO";
      this.PemOpenButton.Size = new System.Drawing.Size(75, 23);
      this.PemOpenButton.TabIndex = 6;
      this.PemOpenButton.Text = "Op&en";
      this.PemOpenButton.Click += new System.EventHandler(OnOpenClick);

      // Filename
      this.PemFilePathBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PemFilePathBox.Location = new System.Drawing.Point(132, 18);
      this.PemFilePathBox.Name = "eR";
      this.PemFilePathBox.Size = new System.Drawing.Size(355, 20);
      this.PemFilePathBox.TabIndex = 1;
      this.PemFilePathBox.TextChanged += new System.EventHandler(OnPemPathChanged);

      // Browse button
      this.PemBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.PemBrowseButton.Location = new System.Drawing.Point(493, 16);
      this.PemBrowseButton.Name = "ea";
      this.PemBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.PemBrowseButton.TabIndex = 2;
      this.PemBrowseButton.Text = "&Browse...";
      this.PemBrowseButton.Click += new System.EventHandler(OnBrowseClick);

      // Current PEM key box
      this.PemKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PemKeyGroup.Controls.Add(this.PemKeyText);
      this.PemKeyGroup.Location = new System.Drawing.Point(3, 83);
      this.PemKeyGroup.Name = "eh";
      this.PemKeyGroup.Size = new System.Drawing.Size(574, 204);
      this.PemKeyGroup.TabIndex = 1;
      this.PemKeyGroup.TabStop = false;
      this.PemKeyGroup.Text = "PEM-Encoded Key";

      // PEM Data text box
      this.PemKeyText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PemKeyText.Font = new System.Drawing.Font("Courier New", 8.25f);
      this.PemKeyText.Location = new System.Drawing.Point(6, 19);
      this.PemKeyText.Multiline = true;
      this.PemKeyText.Name = "ee";
      this.PemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.PemKeyText.Size = new System.Drawing.Size(562, 179);
      this.PemKeyText.TabIndex = 0;

      // 5 - PPK Tab
      this.PpkTab.Controls.Add(this.PpkFileGroup);
      this.PpkTab.Controls.Add(this.PpkKeyGroup);
      this.PpkTab.Location = new System.Drawing.Point(4, 22);
      this.PpkTab.Name = "R";
      this.PpkTab.Size = new System.Drawing.Size(580, 290);
      this.PpkTab.TabIndex = 3;
      this.PpkTab.Text = "PPK";

      // PPK file box
      this.PpkFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PpkFileGroup.Controls.Add(this.PpkShowPasswordBox);
      this.PpkFileGroup.Controls.Add(this.PpkPasswordLabel);
      this.PpkFileGroup.Controls.Add(this.PpkPasswordBox);
      this.PpkFileGroup.Controls.Add(this.PpkFileLocationLabel);
      this.PpkFileGroup.Controls.Add(this.PpkOpenButton);
      this.PpkFileGroup.Controls.Add(this.PpkFilePathBox);
      this.PpkFileGroup.Controls.Add(this.PpkBrowseButton);
      this.PpkFileGroup.Location = new System.Drawing.Point(3, 3);
      this.PpkFileGroup.Name = "eZ";
      this.PpkFileGroup.Size = new System.Drawing.Size(574, 74);
      this.PpkFileGroup.TabIndex = 0;
      this.PpkFileGroup.TabStop = false;
      this.PpkFileGroup.Text = "PPK File";

      // Show password
      this.PpkShowPasswordBox.AutoSize = true;
      this.PpkShowPasswordBox.Location = new System.Drawing.Point(385, 49);
      this.PpkShowPasswordBox.Name = "e";
      this.PpkShowPasswordBox.Size = new System.Drawing.Size(102, 17);
      this.PpkShowPasswordBox.TabIndex = 5;
      this.PpkShowPasswordBox.Text = "S&how Password";
      this.PpkShowPasswordBox.UseVisualStyleBackColor = true;
      this.PpkShowPasswordBox.CheckedChanged += new System.EventHandler(OnShowPasswordChanged);

      // Password label
      this.PpkPasswordLabel.Location = new System.Drawing.Point(6, 50);
      this.PpkPasswordLabel.Name = "xw";
      this.PpkPasswordLabel.Size = new System.Drawing.Size(120, 13);
      this.PpkPasswordLabel.TabIndex = 3;
      this.PpkPasswordLabel.Text = "&Password (Optional):";

      // Password
      this.PpkPasswordBox.Location = new System.Drawing.Point(132, 47);
      this.PpkPasswordBox.Name = "xh";
      this.PpkPasswordBox.Size = new System.Drawing.Size(200, 20);
      this.PpkPasswordBox.TabIndex = 4;
      this.PpkPasswordBox.UseSystemPasswordChar = true;

      // Path label
      this.PpkFileLocationLabel.Location = new System.Drawing.Point(6, 21);
      this.PpkFileLocationLabel.Name = "xe";
      this.PpkFileLocationLabel.Size = new System.Drawing.Size(120, 13);
      this.PpkFileLocationLabel.TabIndex = 0;
      this.PpkFileLocationLabel.Text = "PPK &File Location:";

      // Open
      this.PpkOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.PpkOpenButton.Location = new System.Drawing.Point(493, 45);
      this.PpkOpenButton.Name = "xx";
      this.PpkOpenButton.Size = new System.Drawing.Size(75, 23);
      this.PpkOpenButton.TabIndex = 6;
      this.PpkOpenButton.Text = "Op&en";
      this.PpkOpenButton.Click += new System.EventHandler(OnOpenClick);

      // Path
      this.PpkFilePathBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PpkFilePathBox.Location = new System.Drawing.Point(132, 18);
      this.PpkFilePathBox.Name = "xT";
      this.PpkFilePathBox.Size = new System.Drawing.Size(355, 20);
      this.PpkFilePathBox.TabIndex = 1;
      this.PpkFilePathBox.TextChanged += new System.EventHandler(OnPpkPathChanged);

      // Browse
      this.PpkBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.PpkBrowseButton.Location = new System.Drawing.Point(493, 16);
      this.PpkBrowseButton.Name = "xU";
      this.PpkBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.PpkBrowseButton.TabIndex = 2;
      this.PpkBrowseButton.Text = "&Browse...";
      this.PpkBrowseButton.Click += new System.EventHandler(OnBrowseClick);

      // Current PPK box
      this.PpkKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PpkKeyGroup.Controls.Add(this.PpkKeyText);
      this.PpkKeyGroup.Location = new System.Drawing.Point(3, 83);
      this.PpkKeyGroup.Name = "ex";
      this.PpkKeyGroup.Size = new System.Drawing.Size(574, 204);
      this.PpkKeyGroup.TabIndex = 1;
      this.PpkKeyGroup.TabStop = false;
      this.PpkKeyGroup.Text = "PEM-Encoded Key";

      // PPK data text box
      this.PpkKeyText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PpkKeyText.Font = new System.Drawing.Font("Courier New", 8.25f);
      this.PpkKeyText.Location = new System.Drawing.Point(6, 19);
      this.PpkKeyText.Multiline = true;
      this.PpkKeyText.Name = "eT";
      this.PpkKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.PpkKeyText.Size = new System.Drawing.Size(562, 179);
      this.PpkKeyText.TabIndex = 0;

      // 6 - Key Tab
      this.PublicKeyTab.Controls.Add(this.PublicKeyDataGroup);
      this.PublicKeyTab.Controls.Add(this.PublicKeyFileGroup);
      this.PublicKeyTab.Location = new System.Drawing.Point(4, 22);
      this.PublicKeyTab.Name = "a";
      this.PublicKeyTab.Size = new System.Drawing.Size(580, 290);
      this.PublicKeyTab.TabIndex = 4;
      this.PublicKeyTab.Text = "Public Key / Certificate";

      // Public Key Data box
      this.PublicKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PublicKeyDataGroup.Controls.Add(this.PublicKeyDataText);
      this.PublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      this.PublicKeyDataGroup.Name = "eq";
      this.PublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      this.PublicKeyDataGroup.TabIndex = 1;
      this.PublicKeyDataGroup.TabStop = false;
      this.PublicKeyDataGroup.Text = "Public Key Data";

      // Public Key Data Text box
      this.PublicKeyDataText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PublicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.PublicKeyDataText.Location = new System.Drawing.Point(6, 19);
      this.PublicKeyDataText.Multiline = true;
      this.PublicKeyDataText.Name = "ek";
      this.PublicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.PublicKeyDataText.Size = new System.Drawing.Size(562, 207);
      this.PublicKeyDataText.TabIndex = 0;

      this.PublicKeyDataText.ModifiedChanged += new System.EventHandler(OnPublicKeyDataChanged);

      // Key File box
      this.PublicKeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PublicKeyFileGroup.Controls.Add(this.PublicKeyOpenButton);
      this.PublicKeyFileGroup.Controls.Add(this.PublicKeyFilePathBox);
      this.PublicKeyFileGroup.Controls.Add(this.PublicKeyBrowseButton);
      this.PublicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
      this.PublicKeyFileGroup.Name = "eF";
      this.PublicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
      this.PublicKeyFileGroup.TabIndex = 0;
      this.PublicKeyFileGroup.TabStop = false;
      this.PublicKeyFileGroup.Text = "Public Key";

      // Open
      this.PublicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.PublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
      this.PublicKeyOpenButton.Name = "ec";
      this.PublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
      this.PublicKeyOpenButton.TabIndex = 2;
      this.PublicKeyOpenButton.Text = "Op&en";
      this.PublicKeyOpenButton.Click += new System.EventHandler(OnOpenClick);

      // Key Path
      this.PublicKeyFilePathBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.PublicKeyFilePathBox.Location = new System.Drawing.Point(6, 19);
      this.PublicKeyFilePathBox.Name = "eI";
      this.PublicKeyFilePathBox.Size = new System.Drawing.Size(400, 20);
      this.PublicKeyFilePathBox.TabIndex = 0;

      // Browse
      this.PublicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.PublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
      this.PublicKeyBrowseButton.Name = "eP";
      this.PublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.PublicKeyBrowseButton.TabIndex = 1;
      this.PublicKeyBrowseButton.Text = "&Browse...";
      this.PublicKeyBrowseButton.Click += new System.EventHandler(OnBrowseClick);

      // 7 - SSH Public Key Tab
      this.SshPublicKeyTab.Controls.Add(this.SshPublicKeyFileGroup);
      this.SshPublicKeyTab.Controls.Add(this.SshPublicKeyDataGroup);
      this.SshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
      this.SshPublicKeyTab.Name = "Z";
      this.SshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
      this.SshPublicKeyTab.TabIndex = 5;
      this.SshPublicKeyTab.Text = "SSH Public Key";

      // SSH Public Key File
      this.SshPublicKeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SshPublicKeyFileGroup.Controls.Add(this.SshPublicKeyOpenButton);
      this.SshPublicKeyFileGroup.Controls.Add(this.SshPublicKeyFilePathBox);
      this.SshPublicKeyFileGroup.Controls.Add(this.SshPublicKeyBrowseButton);
      this.SshPublicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
      this.SshPublicKeyFileGroup.Name = "xF";
      this.SshPublicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
      this.SshPublicKeyFileGroup.TabIndex = 0;
      this.SshPublicKeyFileGroup.TabStop = false;
      this.SshPublicKeyFileGroup.Text = "SSH Public Key";

      // Open
      this.SshPublicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.SshPublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
      this.SshPublicKeyOpenButton.Name = "xc";
      this.SshPublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
      this.SshPublicKeyOpenButton.TabIndex = 2;
      this.SshPublicKeyOpenButton.Text = "Op&en";
      this.SshPublicKeyOpenButton.Click += new System.EventHandler(OnOpenClick);

      // SSH Public Key
      this.SshPublicKeyFilePathBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SshPublicKeyFilePathBox.Location = new System.Drawing.Point(6, 19);
      this.SshPublicKeyFilePathBox.Name = "xI";
      this.SshPublicKeyFilePathBox.Size = new System.Drawing.Size(400, 20);
      this.SshPublicKeyFilePathBox.TabIndex = 0;

      // Browse
      this.SshPublicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.SshPublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
      this.SshPublicKeyBrowseButton.Name = "xP";
      this.SshPublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.SshPublicKeyBrowseButton.TabIndex = 1;
      this.SshPublicKeyBrowseButton.Text = "&Browse...";
      this.SshPublicKeyBrowseButton.Click += new System.EventHandler(OnBrowseClick);

      // SSH Public Key Data
      this.SshPublicKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SshPublicKeyDataGroup.Controls.Add(this.SshPublicKeyText);
      this.SshPublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      this.SshPublicKeyDataGroup.Name = "xq";
      this.SshPublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      this.SshPublicKeyDataGroup.TabIndex = 1;
      this.SshPublicKeyDataGroup.TabStop = false;
      this.SshPublicKeyDataGroup.Text = "SSH Public Key Data";

      // SSH Data
      this.SshPublicKeyText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SshPublicKeyText.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.SshPublicKeyText.Location = new System.Drawing.Point(6, 19);
      this.SshPublicKeyText.Multiline = true;
      this.SshPublicKeyText.Name = "xk";
      this.SshPublicKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.SshPublicKeyText.Size = new System.Drawing.Size(562, 207);
      this.SshPublicKeyText.TabIndex = 0;

      this.SshPublicKeyText.ModifiedChanged += new System.EventHandler(OnSshPublicKeyDataChanged);

      // 8 - Keys and Certificates Tab
      this.KeyFileTab.Controls.Add(this.KeyFileGroup);
      this.KeyFileTab.Controls.Add(this.KeyDataGroup);
      this.KeyFileTab.Location = new System.Drawing.Point(4, 22);
      this.KeyFileTab.Name = "hw";
      this.KeyFileTab.Size = new System.Drawing.Size(580, 290);
      this.KeyFileTab.TabIndex = 6;
      this.KeyFileTab.Text = "Key File";

      // Key Files
      this.KeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.KeyFileGroup.Controls.Add(this.KeyFileShowPasswordBox);
      this.KeyFileGroup.Controls.Add(this.KeyFileDescriptionLabel);
      this.KeyFileGroup.Controls.Add(this.KeyFilePasswordLabel);
      this.KeyFileGroup.Controls.Add(this.KeyFilePasswordBox);
      this.KeyFileGroup.Controls.Add(this.KeyFileLocationLabel);
      this.KeyFileGroup.Controls.Add(this.KeyFileOpenButton);
      this.KeyFileGroup.Controls.Add(this.KeyFilePathBox);
      this.KeyFileGroup.Controls.Add(this.KeyFileBrowseButton);
      this.KeyFileGroup.Location = new System.Drawing.Point(3, 3);
      this.KeyFileGroup.Name = "xD";
      this.KeyFileGroup.Size = new System.Drawing.Size(574, 105);
      this.KeyFileGroup.TabIndex = 0;
      this.KeyFileGroup.TabStop = false;
      this.KeyFileGroup.Text = "Key File";

      // Show password
      this.KeyFileShowPasswordBox.AutoSize = true;
      this.KeyFileShowPasswordBox.Location = new System.Drawing.Point(385, 79);
      this.KeyFileShowPasswordBox.Name = "T";
      this.KeyFileShowPasswordBox.Size = new System.Drawing.Size(102, 17);
      this.KeyFileShowPasswordBox.TabIndex = 3;
      this.KeyFileShowPasswordBox.Text = "S&how Password";
      this.KeyFileShowPasswordBox.UseVisualStyleBackColor = true;
      this.KeyFileShowPasswordBox.CheckedChanged += new System.EventHandler(OnShowPasswordChanged);

      // Key Files Description
      this.KeyFileDescriptionLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.KeyFileDescriptionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.KeyFileDescriptionLabel.Location = new System.Drawing.Point(6, 16);
      this.KeyFileDescriptionLabel.Name = "U";
      this.KeyFileDescriptionLabel.Size = new System.Drawing.Size(562, 26);
      this.KeyFileDescriptionLabel.TabIndex = 6;
      this.KeyFileDescriptionLabel.Text = "Use the Browse button below to select a private key file. Key files of all standard formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting a file enter the password (if any) and press Open to load the key.";

      // Password
      this.KeyFilePasswordLabel.Location = new System.Drawing.Point(6, 80);
      this.KeyFilePasswordLabel.Name = "xV";
      this.KeyFilePasswordLabel.Size = new System.Drawing.Size(120, 13);
      this.KeyFilePasswordLabel.TabIndex = 3;
      this.KeyFilePasswordLabel.Text = "&Password (Optional):";
      this.KeyFilePasswordBox.Location = new System.Drawing.Point(132, 77);
      this.KeyFilePasswordBox.Name = "xY";
      this.KeyFilePasswordBox.Size = new System.Drawing.Size(200, 20);
      this.KeyFilePasswordBox.TabIndex = 2;
      this.KeyFilePasswordBox.UseSystemPasswordChar = true;

      // Path
      this.KeyFileLocationLabel.Location = new System.Drawing.Point(6, 51);
      this.KeyFileLocationLabel.Name = "xN";
      this.KeyFileLocationLabel.Size = new System.Drawing.Size(120, 13);
      this.KeyFileLocationLabel.TabIndex = 0;
      this.KeyFileLocationLabel.Text = "&File Location:";

      // Open
      this.KeyFileOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.KeyFileOpenButton.Location = new System.Drawing.Point(493, 75);
      this.KeyFileOpenButton.Name = "xs";
      this.KeyFileOpenButton.Size = new System.Drawing.Size(75, 23);
      this.KeyFileOpenButton.TabIndex = 4;
      this.KeyFileOpenButton.Text = "Op&en";
      this.KeyFileOpenButton.Click += new System.EventHandler(OnOpenClick);

      // Path
      this.KeyFilePathBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.KeyFilePathBox.Location = new System.Drawing.Point(132, 48);
      this.KeyFilePathBox.Name = "xl";
      this.KeyFilePathBox.Size = new System.Drawing.Size(355, 20);
      this.KeyFilePathBox.TabIndex = 0;
      this.KeyFilePathBox.TextChanged += new System.EventHandler(OnKeyFilePathChanged);

      // Browse
      this.KeyFileBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.KeyFileBrowseButton.Location = new System.Drawing.Point(493, 46);
      this.KeyFileBrowseButton.Name = "xM";
      this.KeyFileBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.KeyFileBrowseButton.TabIndex = 1;
      this.KeyFileBrowseButton.Text = "&Browse...";
      this.KeyFileBrowseButton.Click += new System.EventHandler(OnBrowseClick);

      // Key File Info
      this.KeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.KeyDataGroup.Controls.Add(this.KeyFormatLabel);
      this.KeyDataGroup.Controls.Add(this.KeyFormatBox);
      this.KeyDataGroup.Controls.Add(this.KeyDataText);
      this.KeyDataGroup.Location = new System.Drawing.Point(3, 114);
      this.KeyDataGroup.Name = "xj";
      this.KeyDataGroup.Size = new System.Drawing.Size(574, 173);
      this.KeyDataGroup.TabIndex = 1;
      this.KeyDataGroup.TabStop = false;
      this.KeyDataGroup.Text = "Key Data";

      // Key Format
      this.KeyFormatLabel.Location = new System.Drawing.Point(6, 16);
      this.KeyFormatLabel.Name = "xG";
      this.KeyFormatLabel.Size = new System.Drawing.Size(120, 13);
      this.KeyFormatLabel.TabIndex = 1;
      this.KeyFormatLabel.Text = "Key Format :";
      this.KeyFormatBox.Location = new System.Drawing.Point(132, 13);
      this.KeyFormatBox.Name = "xb";
      this.KeyFormatBox.ReadOnly = true;
      this.KeyFormatBox.Size = new System.Drawing.Size(200, 20);
      this.KeyFormatBox.TabIndex = 2;

      // Key Info
      this.KeyDataText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.KeyDataText.Font = new System.Drawing.Font("Courier New", 8.25f);
      this.KeyDataText.Location = new System.Drawing.Point(6, 39);
      this.KeyDataText.Multiline = true;
      this.KeyDataText.Name = "xO";
      this.KeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.KeyDataText.Size = new System.Drawing.Size(562, 128);
      this.KeyDataText.TabIndex = 4;
      
      // 9 - Security Key tab
      this.SecurityKeyTab.Controls.Add(this.SecurityKeyGroup);
      this.SecurityKeyTab.Controls.Add(this.SecurityKeyCertificatesGroup);
      this.SecurityKeyTab.Location = new System.Drawing.Point(4, 22);
      this.SecurityKeyTab.Name = "xR";
      this.SecurityKeyTab.Size = new System.Drawing.Size(580, 290);
      this.SecurityKeyTab.TabIndex = 6;
      this.SecurityKeyTab.Text = "Security Key";

      // Key files
      this.SecurityKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SecurityKeyGroup.Controls.Add(this.Pkcs11LibraryLabel);
      this.SecurityKeyGroup.Controls.Add(this.Pkcs11LibraryPathBox);
      this.SecurityKeyGroup.Controls.Add(this.Pkcs11BrowseButton);
      this.SecurityKeyGroup.Controls.Add(this.SecurityKeyLabel);
      this.SecurityKeyGroup.Controls.Add(this.Pkcs11SlotCombo);
      this.SecurityKeyGroup.Controls.Add(this.PinLabel);
      this.SecurityKeyGroup.Controls.Add(this.PinBox);
      this.SecurityKeyGroup.Controls.Add(this.Pkcs11OpenButton);
      this.SecurityKeyGroup.Location = new System.Drawing.Point(3, 3);
      this.SecurityKeyGroup.Name = "xa";
      this.SecurityKeyGroup.Size = new System.Drawing.Size(574, 105);
      this.SecurityKeyGroup.TabIndex = 0;
      this.SecurityKeyGroup.TabStop = false;
      this.SecurityKeyGroup.Text = "Security Key";

      // Path label
      this.Pkcs11LibraryLabel.Location = new System.Drawing.Point(6, 21);
      this.Pkcs11LibraryLabel.Name = "Tw";
      this.Pkcs11LibraryLabel.Size = new System.Drawing.Size(130, 13);
      this.Pkcs11LibraryLabel.TabIndex = 0;
      this.Pkcs11LibraryLabel.Text = "PKCS#11 &Library:";

      // Path
      this.Pkcs11LibraryPathBox.Location = new System.Drawing.Point(140, 18);
      this.Pkcs11LibraryPathBox.Name = "Th";
      this.Pkcs11LibraryPathBox.Size = new System.Drawing.Size(347, 20);
      this.Pkcs11LibraryPathBox.TabIndex = 1;
      this.Pkcs11LibraryPathBox.TextChanged += new System.EventHandler(OnPkcs11LibraryChanged);

      // Browse
      this.Pkcs11BrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.Pkcs11BrowseButton.Location = new System.Drawing.Point(493, 16);
      this.Pkcs11BrowseButton.Name = "Te";
      this.Pkcs11BrowseButton.Size = new System.Drawing.Size(75, 23);
      this.Pkcs11BrowseButton.TabIndex = 2;
      this.Pkcs11BrowseButton.Text = "&Browse...";
      this.Pkcs11BrowseButton.Click += new System.EventHandler(OnBrowseClick);

      // Slot label
      this.SecurityKeyLabel.Location = new System.Drawing.Point(6, 51);
      this.SecurityKeyLabel.Name = "Tx";
      this.SecurityKeyLabel.Size = new System.Drawing.Size(130, 13);
      this.SecurityKeyLabel.TabIndex = 0;
      this.SecurityKeyLabel.Text = "Security Key (PKCS #11)";

      // Security key
      this.Pkcs11SlotCombo.Location = new System.Drawing.Point(140, 48);
      this.Pkcs11SlotCombo.Name = "TT";
      this.Pkcs11SlotCombo.Size = new System.Drawing.Size(347, 20);
      this.Pkcs11SlotCombo.TabIndex = 1;
      this.Pkcs11SlotCombo.DropDownStyle = ComboBoxStyle.DropDownList;
      this.Pkcs11SlotCombo.Items.Add("(No security key found)");
      this.Pkcs11SlotCombo.SelectedIndex = 0;
      this.Pkcs11SlotCombo.Enabled = false;

      // Credentials label
      this.PinLabel.Location = new System.Drawing.Point(6, 81);
      this.PinLabel.Name = "TU";
      this.PinLabel.Size = new System.Drawing.Size(130, 13);
      this.PinLabel.TabIndex = 0;
      this.PinLabel.Text = "&PIN:";

      // Credentials
      this.PinBox.Location = new System.Drawing.Point(140, 78);
      this.PinBox.Name = "Tq";
      this.PinBox.Size = new System.Drawing.Size(347, 20);
      this.PinBox.UseSystemPasswordChar = true;
      this.PinBox.TabIndex = 1;
      this.PinBox.Enabled = false;

      // Open
      this.Pkcs11OpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.Pkcs11OpenButton.Location = new System.Drawing.Point(493, 76);
      this.Pkcs11OpenButton.Name = "bBrowsePKCS11Lib";
      this.Pkcs11OpenButton.Size = new System.Drawing.Size(75, 23);
      this.Pkcs11OpenButton.TabIndex = 2;
      this.Pkcs11OpenButton.Text = "&Open";
      this.Pkcs11OpenButton.Enabled = false;
      this.Pkcs11OpenButton.Click += new System.EventHandler(OnOpenSecurityKeyClick);

      // Security key
      this.SecurityKeyCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SecurityKeyCertificatesGroup.Controls.Add(this.SecurityKeyCertificateList);
      this.SecurityKeyCertificatesGroup.Location = new System.Drawing.Point(3, 110);
      this.SecurityKeyCertificatesGroup.Name = "gbSecurityKeyData";
      this.SecurityKeyCertificatesGroup.Size = new System.Drawing.Size(574, 184);
      this.SecurityKeyCertificatesGroup.TabIndex = 1;
      this.SecurityKeyCertificatesGroup.TabStop = false;
      this.SecurityKeyCertificatesGroup.Text = "Certificates";

      // Certificate list
      this.SecurityKeyCertificateList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.SecurityKeyCertificateList.Columns.AddRange(new ColumnHeader[] {
      this.SecurityKeyIssuedToHeader,
      this.SecurityKeyIssuedByHeader,
      this.SecurityKeyExpirationHeader,
      this.SecurityKeyThumbprintHeader});
      this.SecurityKeyCertificateList.FullRowSelect = true;
      this.SecurityKeyCertificateList.HideSelection = false;
      this.SecurityKeyCertificateList.Location = new System.Drawing.Point(6, 19);
      this.SecurityKeyCertificateList.MultiSelect = false;
      this.SecurityKeyCertificateList.Name = "TF";
      this.SecurityKeyCertificateList.Size = new System.Drawing.Size(562, 156);
      this.SecurityKeyCertificateList.TabIndex = 0;
      this.SecurityKeyCertificateList.UseCompatibleStateImageBehavior = false;
      this.SecurityKeyCertificateList.View = System.Windows.Forms.View.Details;
      
      this.SecurityKeyCertificateList.Click += new System.EventHandler(OnCertificateClick);
      // 
      // SecurityKeyIssuedToHeader
      // 
      this.SecurityKeyIssuedToHeader.Text = "Issued To";
      this.SecurityKeyIssuedToHeader.Width = 178;
      // 
      // SecurityKeyIssuedByHeader
      // 
      this.SecurityKeyIssuedByHeader.Text = "Issued By";
      this.SecurityKeyIssuedByHeader.Width = 178;
      // 
      // SecurityKeyExpirationHeader
      // 
      this.SecurityKeyExpirationHeader.Text = "Expiration Date";
      this.SecurityKeyExpirationHeader.Width = 85;
      // 
      // SecurityKeyThumbprintHeader
      // 
      this.SecurityKeyThumbprintHeader.Text = "Thumbprint";
      this.SecurityKeyThumbprintHeader.Width = 120;

      // 
      // PrivateKeySelectorForm
      // 
      this.AcceptButton = this.OkButton;
      this.CancelButton = this.CancelDialogButton;
      this.ClientSize = new System.Drawing.Size(612, 369);
      this.Controls.Add(this.MainTabs);
      this.Controls.Add(this.OkButton);
      this.Controls.Add(this.ClearButton);
      this.Controls.Add(this.CancelDialogButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "x";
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
      this.PfxFileTab.ResumeLayout(false);
      this.PfxCertificatesGroup.ResumeLayout(false);
      this.PfxFileGroup.ResumeLayout(false);
      this.PfxFileGroup.PerformLayout();
      this.PemTab.ResumeLayout(false);
      this.PemFileGroup.ResumeLayout(false);
      this.PemFileGroup.PerformLayout();
      this.PemKeyGroup.ResumeLayout(false);
      this.PemKeyGroup.PerformLayout();
      this.PpkTab.ResumeLayout(false);
      this.PpkFileGroup.ResumeLayout(false);
      this.PpkFileGroup.PerformLayout();
      this.PpkKeyGroup.ResumeLayout(false);
      this.PpkKeyGroup.PerformLayout();
      this.PublicKeyTab.ResumeLayout(false);
      this.PublicKeyDataGroup.ResumeLayout(false);
      this.PublicKeyDataGroup.PerformLayout();
      this.PublicKeyFileGroup.ResumeLayout(false);
      this.PublicKeyFileGroup.PerformLayout();
      this.SshPublicKeyTab.ResumeLayout(false);
      this.SshPublicKeyFileGroup.ResumeLayout(false);
      this.SshPublicKeyFileGroup.PerformLayout();
      this.SshPublicKeyDataGroup.ResumeLayout(false);
      this.SshPublicKeyDataGroup.PerformLayout();
      this.KeyFileTab.ResumeLayout(false);
      this.KeyFileGroup.ResumeLayout(false);
      this.KeyFileGroup.PerformLayout();
      this.KeyDataGroup.ResumeLayout(false);
      this.KeyDataGroup.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion
    #region Private functions
    /// <summary>
    /// Blocks the calling thread until the session's enumeration task finishes, so
    /// RefreshStoresAsync reads storeNames only after the task has completed.
    /// </summary>
    private void ListUserStores() {
      certSession.EnumerateCurrentUserStores().ConfigureAwait(false).GetAwaiter().GetResult();
    }
    private void ListSystemStores() {
      certSession.EnumerateLocalMachineStores().ConfigureAwait(false).GetAwaiter().GetResult();
    }
    /// <summary>
    /// Used for every certificate listing, whether store, PFX or PKCS#11. It blocks until the task
    /// completes, so the certificates buffer is read only afterwards.
    /// </summary>
    private void ListCertificates() {
      certSession.ListPkcs11StoresAsync().ConfigureAwait(false).GetAwaiter().GetResult();
    }
    /// <summary>
    /// Sends one request string to the session and blocks for its string reply; the
    /// PKCS11ListSlots, PKCS11SlotId, PKCS11DllPath and PKCS11ParseStore requests all go through
    /// here.
    /// </summary>
    private string QueryConfig(string setting) {
      string result = certSession.GetConfigAsync(setting).ConfigureAwait(false).GetAwaiter().GetResult();
      return result;
    }
    #endregion
    /// <summary>
    /// Parses the PKCS11ListSlots reply as one slot per CRLF-separated line, with blank lines
    /// dropped and fields split on semicolons. Fields 0, 2, 4, 5 and 6 become id, description,
    /// label, manufacturer and serial. A line with fewer than seven fields throws
    /// IndexOutOfRangeException. Example: 1;a;desc;b;label;maker;123 gives {1, desc, label, maker,
    /// 123}.
    /// </summary>
    private System.Collections.ArrayList ListSlots() {

      // List available slots PKCS11

      System.Collections.ArrayList slots = new ArrayList();
      string output = this.QueryConfig("PKCS11ListSlots");
      string[] lines = output.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < lines.Length; i++) {
        string[] fields = lines[i].Split(new char[] { ';' });
        string slotId = fields[0];
        string slotDescription = fields[2];
        string tokenLabel = fields[4];
        string tokenManufacturer = fields[5];
        string tokenSerial = fields[6];

        slots.Add(new string[] { slotId, slotDescription, tokenLabel, tokenManufacturer, tokenSerial });
      }
      return slots;
    }

    /// <summary>
    /// Replaces the combo items with one formatted entry per slot and selects the first.
    /// UpdateSlotControls then enables the controls, or shows the placeholder when there are no
    /// slots.
    /// </summary>
    private void FillSlotList(System.Collections.ArrayList slots) {

      // Refresh slot id selector

      Pkcs11SlotCombo.Items.Clear();
      foreach (string[] slot in slots) {
        Pkcs11SlotCombo.Items.Add(FormatSlot(slot));
      }

      // Select the first slot id

      if (Pkcs11SlotCombo.Items.Count > 0) {
        Pkcs11SlotCombo.SelectedIndex = 0;
      }
      UpdateSlotControls();
    }
    /// <summary>
    /// Example: {1, desc, label, maker, 123} becomes "1: label (maker, s/n: 123, desc)".
    /// ShowSecurityKey and OnOpenSecurityKeyClick split the id back out before the first colon.
    /// OnRefreshTimerTick compares these strings to detect changes.
    /// </summary>
    private string FormatSlot(string[] slot) {
      string slotId = slot[0];
      string slotDescription = slot[1];
      string tokenLabel = slot[2];
      string tokenManufacturer = slot[3];
      string tokenSerial = slot[4];

      return slotId + ": " + tokenLabel + " (" + tokenManufacturer + ", s/n: " + tokenSerial + ", " + slotDescription + ")";
    }
    /// <summary>
    /// Sets certSession to store type 20, with the UTF-8 bytes of the library path as content and
    /// the PIN as password, and sends the slot id. It then lists the certificates into
    /// SecurityKeyCertificateList with the same columns as RefreshCertificates. Here one failing
    /// record aborts the whole listing and empties the list.
    /// </summary>
    private void OnOpenSecurityKeyClick(object sender, System.EventArgs e) {

      // List the certificates of the selected PKCS11 slot

      this.SecurityKeyCertificateList.Items.Clear();
      this.certificates.Clear();

      try {
        // With nothing selected the slot id is empty; otherwise the entry is cut at its first
        // colon, as FormatSlot built it.
        string slotId = Pkcs11SlotCombo.SelectedItem == null ? "" : ((string)Pkcs11SlotCombo.SelectedItem).Split(new char[] { ':' })[0];

        certSession.SetStoreType(20);
        certSession.SetStoreContent(System.Text.Encoding.UTF8.GetBytes(Pkcs11LibraryPathBox.Text));
        certSession.SetPassword(PinBox.Text);

        this.QueryConfig("PKCS11SlotId=" + slotId);

        // ListCertificates reads the store type, content and password set just above.
        this.ListCertificates();
        foreach (CertificateRecord2 record in this.certificates) {
          ListViewItem item = new ListViewItem();
          if (this.reverseNames) {
            item.Text = ReverseDistinguishedName(record.d());
            item.SubItems.Add(ReverseDistinguishedName(record.O()));
          }
          else {
            item.Text = record.d();
            item.SubItems.Add(record.O());
          }
          item.SubItems.Add(FormatDate(record.b()));
          item.SubItems.Add(record.Q());
          item.Tag = record;
          this.SecurityKeyCertificateList.Items.Add(item);
        }
      } catch (Exception E) {
        // Known PKCS#11 PIN error codes get a readable prefix. Each check looks at the text
        // already prefixed, so several matching codes stack their prefixes, and the original
        // message stays at the end.
        SecurityKeyCertificateList.Items.Clear();
        string message = E.Message;
        if (message.Contains("CKR_PIN_INCORRECT")) message = "The specified PIN is incorrect: " + message;
        if (message.Contains("CKR_PIN_INVALID")) message = "The specified PIN contains invalid characters: " + message;
        if (message.Contains("CKR_PIN_LEN_RANGE")) message = "The specified PIN is either too long or too short: " + message;
        if (message.Contains("CKR_PIN_EXPIRED")) message = "The specified PIN is expired: " + message;
        if (message.Contains("CKR_PIN_LOCKED")) message = "An incorrect PIN has been entered too many times. The key is locked: " + message;

        MessageBox.Show(this, message);
      }
    }
    /// <summary>
    /// With an empty combo, adds and selects the placeholder entry, then disables the combo, PIN
    /// box and Open button and clears the PIN and certificate list. Otherwise it enables those
    /// three controls. Callers clear or fill the combo first, because an existing placeholder
    /// counts as an item.
    /// </summary>
    private void UpdateSlotControls() {

      // If there's an error then add a dummy slot ID and disable buttons

      if (Pkcs11SlotCombo.Items.Count == 0) {
        Pkcs11SlotCombo.Enabled = false;
        Pkcs11SlotCombo.Items.Add("(No security key found)");
        Pkcs11SlotCombo.SelectedIndex = 0;
        this.SecurityKeyCertificateList.Items.Clear();
        PinBox.Enabled = false;
        Pkcs11OpenButton.Enabled = false;
        PinBox.Text = "";
      }
      else {
        Pkcs11SlotCombo.Enabled = true;
        PinBox.Enabled = true;
        Pkcs11OpenButton.Enabled = true;
      }
    }
    /// <summary>
    /// Runs on every edit of the library path, but sends PKCS11DllPath only once the text names an
    /// existing file, so a partly typed path is ignored. A rejected library is reported in a
    /// message box; the slots are then picked up by the timer.
    /// </summary>
    private void OnPkcs11LibraryChanged(object sender, System.EventArgs e) {

      // Validate PKCS11 file location

      if (System.IO.File.Exists(Pkcs11LibraryPathBox.Text)) {
        try {
          this.QueryConfig("PKCS11DllPath=" + Pkcs11LibraryPathBox.Text); 
        }
        catch (Exception E) {
          MessageBox.Show(this, "Invalid PKCS11 file: " + E.Message);
        }
      }
    }
  }
}
