namespace Agilent.RapidControl.DataInterfaces
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCConnectionInfo describes details about the connection
    /// to the device.
    /// </summary>
    [ComVisible(true)]
    [Guid("0F48E6FD-6B1F-4111-9DB3-72EE9FAE78AE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConnectionInfo
    {
        /// <summary>
        /// Address identifies the address of the connection.
        /// </summary>
        [DispId(1)]
        string Address
        {
            // When SharedPort is true, this is the address of the shared gateway rather than of
            // the device.
            get; set;
        }

        /// <summary>
        /// SubAddress is the secondary connection address used on date 
        /// analysis systems.  &lt;see cref="IRCConnectionInfo.SharedPort"/&gt;
        /// </summary>
        [DispId(2)]
        string SubAddress
        {
            // Only meaningful when SharedPort is true, where it picks out the device behind the
            // shared Address.
            get; set;
        }

        /// <summary>
        /// Details is additional information about the connection.
        /// </summary>
        [DispId(3)]
        string Details
        {
            get; set;
        }

        /// <summary>
        /// Type indicates the type of connection.  The value corresponds
        /// to information indicated in the corresponding device's metadata.
        /// </summary>
        [DispId(4)]
        string Type
        {
            // Free text that must match a connection type named in the device metadata; nothing in
            // this interface restricts its values.
            get; set;
        }

        /// <summary>
        /// SharedPort indicates that the Address property is not a unique
        /// address but rather identifies a shared gateway that requires 
        /// the SubAddress property to further qualify.
        /// </summary>
        [DispId(5)]
        bool SharedPort
        {
            // If true, the pair (Address, SubAddress) identifies the device, and Address on its
            // own may be shared by several devices.
            get; set;
        }
    }
}
