namespace Agilent.RapidControl.InterfaceAccess
{
    /// <summary>
    /// Handed to the interface access consumers; base of IRCNetworkAccessProvider.
    /// </summary>
    public interface IRCInterfaceAccessProvider
    {
    }
}
