/*
 * Holds analytical result identifiers in nested static classes grouped by result family; each
 * value spells its own field name.
 */
namespace Agilent.RapidControl.AnalyticalResults
{
    /// <summary>
    /// Specifies the identifiers of the analytical results
    /// </summary>
    public static class AnalyticalResultId
    {
        public static class RunDiagnostic
        {
            public static readonly string EMF_RUN_CONDITIONS = "EMF_RUN_CONDITIONS";
            public static readonly string ADVANCED_RUN_INFORMATION = "ADVANCED_RUN_INFORMATION";
        }

        /// <summary>
        /// Consumable result identifiers kept apart from the run diagnostic ones.
        /// </summary>
        public static class Consumables
        {
            public static readonly string CONSUMABLES_INFORMATION = "CONSUMABLES_INFORMATION";
        }
    }
}
