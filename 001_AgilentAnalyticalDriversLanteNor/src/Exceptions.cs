using System;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// The instrument granted no license, and the owner slot is held by another client.
    /// </summary>
    public class LicenseUnavailableException : Exception
    {
        public LicenseUnavailableException()
            : base("No license is available from the instrument")
        {
        }
    }

    /// <summary>
    /// The service description lacks the metadata asked for.
    /// </summary>
    public class MissingServiceMetadataException : Exception
    {
        public MissingServiceMetadataException()
            : base("The service metadata holds no such entry")
        {
        }
    }
}
