/*
 * Shape of the JSON stored in the gc.version redis key; Json.NET fills properties by name, so they
 * mirror the key names. RetrieveVersionInfo reads only the MPU, channel, pump, field_case and
 * gasifier strings.
 */
namespace Agilent.Analytical.FirmwareUpdate
{
    public class Json990MicroGCVersionInfo
    {
        public string[] licenses { get; set; }
        public Json990MicroGCVersion version { get; set; }
    }

    public class Json990MicroGCVersion
    {
        public string ANYAPP { get; set; }
        public string channel_1 { get; set; }
        public string channel_2 { get; set; }
        public string channel_3 { get; set; }
        public string channel_4 { get; set; }
        public string field_case { get; set; }
        public string IOC { get; set; }
        public string MPU { get; set; }
        public string pump_1 { get; set; }
        public string pump_2 { get; set; }
        public string gasifier { get; set; }
    }
}
