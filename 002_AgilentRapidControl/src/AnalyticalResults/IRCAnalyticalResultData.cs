namespace Agilent.RapidControl.AnalyticalResults
{
    /// <summary>
    /// Base of the analytical result data interfaces.
    /// </summary>
    public interface IRCAnalyticalResultData
    {
    }
}
