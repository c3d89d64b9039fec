namespace Agilent.RapidControl
{
    /// <summary>
    /// Common base of the RapidControl interfaces; the host framework implements them. No member
    /// of it is used here, so it is empty.
    /// </summary>
    public interface IRCIFBase
    {
    }
}

namespace Agilent.RapidControl.Persistence
{
    // Named by a using in UI/PlugInProviderInterfaces; none of its types is used here.
}

namespace Agilent.RapidControl.Programming
{
    // Named by a using in UI/PlugInProviderInterfaces; none of its types is used here.
}

namespace Agilent.RapidControl.UnifiedControlInterfaces
{
    /// <summary>
    /// Unified (multi-device) counterparts of the ControlInterfaces bases, named by
    /// ComponentProvider; no member of them is used here.
    /// </summary>
    public interface IRCUnifiedControlIFBase
    {
    }

    public interface IRCUnifiedControlIFBaseEvents
    {
    }

    public interface IRCUnifiedControlAutosampler
    {
    }
}
