namespace Agilent.RapidControl.Types
{
    /// <summary>
    /// Bases of the sample container address and formatting interfaces in IRCTypes.
    /// </summary>
    public interface IRCSampleContainerAddress
    {
    }

    public interface IRCSampleContainerAddress2
    {
    }

    public interface IRCSampleContainerDeviceAddress
    {
    }

    public interface IRCSampleContainerDeviceAddress2
    {
    }

    public interface IRCSampleContainerDeviceFormattingInfo
    {
    }

    public interface IRCSampleContainerDeviceFormattingInfo2
    {
    }
}
