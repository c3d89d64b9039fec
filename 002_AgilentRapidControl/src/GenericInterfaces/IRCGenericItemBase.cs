namespace Agilent.RapidControl.GenericInterfaces
{
    /// <summary>
    /// Base of IRCGenericItem, as returned by IRCGenericIF and IRCGenericItemContainer.
    /// </summary>
    public interface IRCGenericItemBase
    {
    }
}
