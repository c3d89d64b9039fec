namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// Trace, spectra and vial descriptions handed out by the control interfaces; no member of
    /// them is used here.
    /// </summary>
    public interface IRCMonitorTraceInfo
    {
    }

    public interface IRCExpectedTraceInfo
    {
    }

    public interface IRCMSSpectrumTraceInfo
    {
    }

    public interface IRCMonitoringSpectra
    {
    }

    public interface IRCVialSymbolInfo
    {
    }
}
