using System;
using System.Drawing;
using System.Windows.Forms;

namespace GCFirmwareUpdate {
	/// <summary>
	/// A page of tiles under a title (DisplayText). Each tile stands for a user interface, given
	/// either by assembly-qualified name or as a ready control, and clicking it raises ItemSelected.
	/// </summary>
	public class SelectionPanel : UserControl {
		Label m_titleLabel;
		FlowLayoutPanel m_itemsPanel;

		public SelectionPanel() {
			m_titleLabel = new Label();
			m_titleLabel.Dock = DockStyle.Top;
			m_titleLabel.Height = 40;
			m_titleLabel.TextAlign = ContentAlignment.MiddleLeft;
			m_titleLabel.Font = new Font(Font.FontFamily, 16F, FontStyle.Bold);

			m_itemsPanel = new FlowLayoutPanel();
			m_itemsPanel.Dock = DockStyle.Fill;
			m_itemsPanel.AutoScroll = true;

			BackColor = Color.LightGray;
			// The title is added last so that it docks first, at the top.
			Controls.Add(m_itemsPanel);
			Controls.Add(m_titleLabel);
		}

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public string DisplayText {
			get { return m_titleLabel.Text; }
			set { m_titleLabel.Text = value; }
		}

		/// <summary>
		/// The device whose page this is, handed to the selected item as its ParentItemText.
		/// </summary>
		public string ParentDeviceType { get; set; }

		public Image ParentDeviceImage { get; set; }

		/// <param name="largeTile">MainForm's bOnlyAddFirmwareUI, true for a category of fewer than
		/// four instrument types: such a page shows its tiles at full size, others smaller.</param>
		public void AddSelectionItem(string text, Image image, string aqn, bool largeTile) {
			AddTile(new SelectionItem(text, image, null, aqn), largeTile);
		}

		public void AddSelectionItem(string text, Image image, UserControl ui, bool largeTile) {
			AddTile(new SelectionItem(text, image, ui, null), largeTile);
		}

		void AddTile(SelectionItem item, bool largeTile) {
			Size imageSize = largeTile ? new Size(170, 150) : new Size(119, 105);

			NavigationPictureBox picture = new NavigationPictureBox();
			picture.Name = item.ItemText;
			picture.Image = item.ItemImage;
			picture.BackColor = Color.White;
			picture.SetBounds(0, 0, imageSize.Width, imageSize.Height);

			Label label = new Label();
			label.Text = item.ItemText;
			label.BackColor = Color.DarkGray;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.SetBounds(0, imageSize.Height, imageSize.Width, 30);

			Panel tile = new Panel();
			tile.Size = new Size(imageSize.Width, imageSize.Height + 30);
			tile.Margin = new Padding(12);
			tile.Controls.Add(picture);
			tile.Controls.Add(label);

			EventHandler select = delegate { Select(item); };
			picture.Click += select;
			label.Click += select;
			m_itemsPanel.Controls.Add(tile);
		}

		void Select(SelectionItem item) {
			item.ParentItemText = ParentDeviceType;
			item.ParentItemImage = ParentDeviceImage;
			if (ItemSelected != null) {
				ItemSelected(this, new ItemSelectedEventArgs(item));
			}
		}
	}

	/// <summary>
	/// A tile of a SelectionPanel: its text and image, and the user interface it opens, a control
	/// (ItemUI) or a type to create by assembly-qualified name (ItemUIAqn). The parent values are
	/// the panel's ParentDeviceType and ParentDeviceImage when the tile is selected.
	/// </summary>
	public class SelectionItem {
		public SelectionItem(string itemText, Image itemImage, UserControl itemUI, string itemUIAqn) {
			ItemText = itemText;
			ItemImage = itemImage;
			ItemUI = itemUI;
			ItemUIAqn = itemUIAqn;
		}

		public string ItemText { get; private set; }
		public Image ItemImage { get; private set; }
		public UserControl ItemUI { get; private set; }
		public string ItemUIAqn { get; private set; }
		public string ParentItemText { get; set; }
		public Image ParentItemImage { get; set; }
	}

	public class ItemSelectedEventArgs : EventArgs {
		public ItemSelectedEventArgs(SelectionItem item) {
			Item = item;
		}

		public SelectionItem Item { get; private set; }
	}
}
