/*
 * WinForms control for 990 instruments, built on the shared release-structure control. After a
 * successful connect it reads the device from FirmwareRelease990 and shows one top-level item,
 * marked as lab or mobile. Under it sits one sub-item per component with a non-empty label, each
 * limited to its file types. Choosing a file on a sub-item calls a per-component handler, which
 * wraps the path with a fixed FirmwareUpdateComponent990 and passes it through BeginUpdate to
 * FirmwareRelease990.BeginUpdate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Agilent.Analytical.FirmwareUpdate
{
    public class FirmwareUpdateControl990 : FirmwareUpdateControlReleaseStructureInstruments
    {
        /// <summary>
        /// The single top-level item, rebuilt on each SetVersionInfo; BeginUpdate marks it as in
        /// progress.
        /// </summary>
        private FirmwareComponentItem Device990;
        private List<FirmwareSubComponentItem> subComponents;
        private IContainer components;

        public FirmwareUpdateControl990()
        {
        }

        #region Private Methods

        /// <summary>
        /// Start update firmwares
        /// </summary>
        /// <param name="sender">The object that sent the request</param>
        /// <param name="args">The arguments of update request</param>
        protected void BeginUpdate(object sender, FirmwareUpdateRequestEventArgs args)
        {
            // Plain request args carry no component and are ignored; the per-component handlers
            // below always supply the 990 type.
            if (args is FirmwareUpdateRequest900EventArgs)
            {
                Lock();

                Device990.InProgress = true;

                // The cast is safe after the check above; the release call returns at once while
                // the install runs on its own task.
                FirmwareUpdateRequest900EventArgs evinfo = args as FirmwareUpdateRequest900EventArgs;

                (FirmwareFile as FirmwareRelease990).BeginUpdate(evinfo.FilePath, evinfo.Component);
            }
        }

        /// <summary>
        /// Each handler differs only in the component it attaches, and the static property gives a
        /// fresh instance per request.
        /// </summary>
        void BeginUpdateMainBoard(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.MainBoard));
        }

        void BeginUpdateChannel1(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.Channel1));
        }

        void BeginUpdateChannel2(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.Channel2));
        }

        void BeginUpdateChannel3(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.Channel3));
        }

        void BeginUpdateChannel4(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.Channel4));
        }

        void BeginUpdatePump1(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.Pump1));
        }

        void BeginUpdatePump2(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.Pump2));
        }

        void BeginUpdateChargeBoard(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.ChargeBoard));
        }

        void BeginUpdateGasifier(object sender, FirmwareUpdateRequestEventArgs args)
        {
            BeginUpdate(sender, new FirmwareUpdateRequest900EventArgs(args.FilePath, FirmwareUpdateComponent990.Gasifier));
        }

        /// <summary>
        /// The base connect must succeed first. The release must then be a FirmwareRelease990;
        /// otherwise the control disconnects and shows an error status.
        /// </summary>
        protected override bool Connect()
        {
            if (base.Connect())
            {
                FirmwareRelease990 device = FirmwareFile as FirmwareRelease990;

                if (device != null)
                {
                    // Builds the displayed items from the versions read during the release's
                    // Connect.
                    SetVersionInfo(device.ConnectedDevice);
                    return true;
                }
                else
                {
                    Disconnect();
                    StatusLabel = "Invalid device specified";

                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The release is created for the instrument address, and its constructor sets up the SSH
        /// connector without connecting.
        /// </summary>
        protected override FirmwareRelease CreateRelease()
        {
            return new FirmwareRelease990(InstrumentAddress);
        }

        /// <summary>
        /// Components with an empty Label are left out, so the list follows what the release's
        /// version read filled in.
        /// </summary>
        protected override List<FirmwareSubComponentItem> CreateSubComponentList(UpdateableDevice device)
        {
            Updateable990Device device990 = device as Updateable990Device;
            subComponents = new List<FirmwareSubComponentItem>();
            FirmwareSubComponentUpdatableItem item = null;
            if (!string.IsNullOrEmpty(device990.MainBoard.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Main Board", device990.MainBoard.Label);
                item.UpdateSubComponent += BeginUpdateMainBoard;
                // The mainboard accepts .tgz or .7z, and BeginUpdate keeps the chosen extension on
                // the remote target path.
                item.AcceptableFileTypes = "*.tgz;*.7z;";
                subComponents.Add(item);
            }
            bool isUseTarBall = false;
            // Uses the same 2.2.182 threshold as FirmwareRelease990.BeginUpdate: at or above it
            // channels take *.tgz, and below it *.mcs, so mainboard 2.2.181 gives *.mcs. Both
            // places must agree, or the offered file type will not match the remote path used.
            int[] fw1760 = { 2, 2, 182 };
            if ((device990.MainBoard.Version.Major > fw1760[0])
                || (device990.MainBoard.Version.Major == fw1760[0] && device990.MainBoard.Version.Minor > fw1760[1])
                || ((device990.MainBoard.Version.Major == fw1760[0] && device990.MainBoard.Version.Minor == fw1760[1]) && device990.MainBoard.Version.Build >= fw1760[2]))
            {
                isUseTarBall = true;
            }
            if (!string.IsNullOrEmpty(device990.Channel1.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Channel 1", device990.Channel1.Label);
                item.UpdateSubComponent += BeginUpdateChannel1;
                if (isUseTarBall)
                {
                    item.AcceptableFileTypes = "*.tgz";
                }
                else
                {
                    item.AcceptableFileTypes = "*.mcs";
                }
                subComponents.Add(item);
            }
            if (!string.IsNullOrEmpty(device990.Channel2.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Channel 2", device990.Channel2.Label);
                item.UpdateSubComponent += BeginUpdateChannel2;
                if (isUseTarBall)
                {
                    item.AcceptableFileTypes = "*.tgz";
                }
                else
                {
                    item.AcceptableFileTypes = "*.mcs";
                }
                subComponents.Add(item);
            }
            if (!string.IsNullOrEmpty(device990.Channel3.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Channel 3", device990.Channel3.Label);
                item.UpdateSubComponent += BeginUpdateChannel3;
                if (isUseTarBall)
                {
                    item.AcceptableFileTypes = "*.tgz";
                }
                else
                {
                    item.AcceptableFileTypes = "*.mcs";
                }
                subComponents.Add(item);
            }
            if (!string.IsNullOrEmpty(device990.Channel4.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Channel 4", device990.Channel4.Label);
                item.UpdateSubComponent += BeginUpdateChannel4;
                if (isUseTarBall)
                {
                    item.AcceptableFileTypes = "*.tgz";
                }
                else
                {
                    item.AcceptableFileTypes = "*.mcs";
                }
                subComponents.Add(item);
            }
            if (!string.IsNullOrEmpty(device990.Pump1.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Pump 1", device990.Pump1.Label);
                item.UpdateSubComponent += BeginUpdatePump1;
                // Pumps, charge board and gasifier always take .hex files.
                item.AcceptableFileTypes = "*.hex";
                subComponents.Add(item);
            }
            if (!string.IsNullOrEmpty(device990.Pump2.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Pump 2", device990.Pump2.Label);
                item.UpdateSubComponent += BeginUpdatePump2;
                item.AcceptableFileTypes = "*.hex";
                subComponents.Add(item);
            }
            if (!string.IsNullOrEmpty(device990.ChargeBoard.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Charge Board", device990.ChargeBoard.Label);
                item.UpdateSubComponent += BeginUpdateChargeBoard;
                item.AcceptableFileTypes = "*.hex";
                subComponents.Add(item);
            }
            if (!string.IsNullOrEmpty(device990.Gasifier.Label))
            {
                item = new FirmwareSubComponentUpdatableItem("Gasifier", device990.Gasifier.Label);
                item.UpdateSubComponent += BeginUpdateGasifier;
                item.AcceptableFileTypes = "*.hex";
                subComponents.Add(item);
            }
            return subComponents;
        }

        /// <summary>
        /// Builds at most one top-level item and always replaces FirmwareUpdateComponents, so a
        /// non-990 device or an empty Model clears the display.
        /// </summary>
        protected override void SetVersionInfo(UpdateableDevice device)
        {
            List<FirmwareComponentItem> components = new List<FirmwareComponentItem>();
            Updateable990Device gcdevice = device as Updateable990Device;

            if (gcdevice != null)
            {
                StatusLabel = string.Empty;

                if (!string.IsNullOrEmpty(gcdevice.Model))
                {
                    Device990 = new FirmwareComponentItem(true);
                    Device990.AcceptableFileTypes = "*.*";
                    Device990.ComponentName = InstrumentType;
                    // An empty charge board label is treated as the lab model; anything else
                    // counts as the mobile model, shown with its embedded image.
                    if (string.IsNullOrEmpty(gcdevice.ChargeBoard.Label))
                    {
                        Device990.CurrentVersion = "LAB Version";
                        Device990.Image = InstrumentImage ;
                    }
                    else
                    {
                        Device990.CurrentVersion = "Mobile Version";
                        Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                        // Loads the picture from an embedded resource of this assembly, so the
                        // resource name must match the embedded file.
                        Device990.Image = new Bitmap(thisExe.GetManifestResourceStream("FirmwareRelease990.Images.990_mobile-170x150.jpg"));
                    }
                    Device990.SubComponentItems = CreateSubComponentList(device);
                    // Advanced mode with both buttons hidden, so updates start only from the
                    // sub-component items.
                    Device990.AdvancedMode = true;
                    Device990.ShowAdvancedButton = false;
                    Device990.ShowUpdateButton = false;
                    components.Add(Device990);
                }
            }

            FirmwareUpdateComponents = new List<FirmwareComponentItem>(components);
        }
        #endregion

        /// <summary>
        /// Disposes the designer container when one exists, then lets the base class release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(8F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "FirmwareUpdateControl990";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
