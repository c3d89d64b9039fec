namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Base of the contexts passed to IRCDatabaseViewProvider.
    /// </summary>
    public interface IRCDatabaseViewProviderContext
    {
    }
}
