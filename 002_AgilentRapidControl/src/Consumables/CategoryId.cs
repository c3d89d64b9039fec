using System;

namespace Agilent.RapidControl.Consumables
{
    /// <summary>
    /// Contains all the Consumable CategoryId strings for Consumables (e. g. column, stationary phase, guard chips, syringe...)
    /// These strings are needed for the GUI configuration for specifying different identification boxes.
    /// </summary>
    public static class CategoryId
    {
        // Generic Strings
        public static readonly string SeparationMedium = "CategoryId.SeparationMedium";
        /// <summary>
        /// Each id extends its parent's string with a dot, so a prefix match on
        /// "CategoryId.SeparationMedium.Column" finds both the LC and GC columns.
        /// </summary>
        public static readonly string SeparationMedium_Column = "CategoryId.SeparationMedium.Column";
        public static readonly string SeparationMedium_Column_LC = "CategoryId.SeparationMedium.Column.LC";
        public static readonly string SeparationMedium_Column_GC = "CategoryId.SeparationMedium.Column.GC";
        public static readonly string SeparationMedium_Capillary_CE = "CategoryId.SeparationMedium.Capillary.CE";

        // Lamp
        public static readonly string Lamp = "CategoryId.Lamp";

        // Guard Chip
        public static readonly string GuardChip = "CategoryId.GuardChip";

        // Syringe
        public static readonly string Syringe = "CategoryId.Syringe";

        // Inlet liner
        public static readonly string InletLiner = "CategoryId.InletLiner";

        // Undefined
        public static readonly string Undefined = "CategoryId.Undefined";
    }
}
