/*
 * Shared message texts for the Obsolete attributes on V1 driver bus members. They must be const
 * strings because attribute arguments have to be compile-time constants.
 */
namespace Agilent.RapidControl.DriverBusInterfaces
{
    static class V1ObsoletionConstants
    {
        public const string ElementNotAvailable = "DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.";
        public const string DoNotUseForNewComponents = "DriverBus-V1 has been obsoleted. This element must not be used for new DriverBus-applications.";
        public const string DoNotUseForCDS = "DriverBus-Integration-V1 has been obsoleted. Use class DriverBusIntegration and interface IDriverBusV2 instead.";
    }
}
