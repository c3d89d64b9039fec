namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Storage domain of methods and sequences. The values match StorageDomainSelector one to one,
    /// so the two are cast into each other.
    /// </summary>
    public enum StorageDomain
    {
        UNKNOWN = StorageDomainSelector.UNKNOWN,
        ACTIVE = StorageDomainSelector.ACTIVE,
        VOLATILE = StorageDomainSelector.VOLATILE,
        PERSISTENT = StorageDomainSelector.PERSISTENT,
        FIXED = StorageDomainSelector.FIXED,
        SLEEP = StorageDomainSelector.SLEEP,
        WAKEUP = StorageDomainSelector.WAKEUP,
        PRIORITY = StorageDomainSelector.PRIORITY,
    }

    /// <summary>
    /// Domain of a vial location. The values match VialLocationDomainSelector one to one.
    /// </summary>
    public enum VialLocationDomain
    {
        BAR_CODE_READER = VialLocationDomainSelector.BAR_CODE_READER,
    }
}
