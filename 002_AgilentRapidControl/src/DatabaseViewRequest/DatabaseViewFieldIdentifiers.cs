/*
 * Supplies the field names of a compound transitions database view as static string fields, each
 * tagged with the key identification type of its values. A static constructor gives seven fields
 * explicit view column names. It then uses reflection to set every public field that is still null
 * to its own field name. As a result, only fields whose column name differs from the identifier
 * need an explicit assignment.
 */
using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using Agilent.RapidControl.Verification;
using System.Reflection;

namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Contains all result open view names
    /// </summary>
    public static class DatabaseViewFieldIdentifiers
    {
        /// <summary>
        /// Contains the database view fields for the CompoundsTransitions database table
        /// </summary>
        public static class CompoundTransitions
        {
            /// <summary>
            /// Runs once before the first use of any field; since no field has an initializer, all
            /// start null and this constructor alone decides their values.
            /// </summary>
            static CompoundTransitions()
            {
                // These names differ from the field identifiers, e.g. RetentionTimeWindow maps to
                // RTWindow, so they cannot come from the loop below.
                CompoundFormula = "Formula";
                RetentionTimeWindow = "RTWindow";
                RetentionTimeDeltaLeft = "LeftRTDelta";
                RetentionTimeDeltaRight = "RightRTDelta";
                TriggerWindowLeft = "LeftTriggerWindow";
                TriggerWindowRight = "RightTriggerWindow";
                FragmentorVoltage = "Fragmentor";
                
                // Covers each public field of the class, including any added later, so a new field
                // gets its own name as its value without touching this constructor.
                foreach (FieldInfo fieldInfo in typeof(DatabaseViewFieldIdentifiers.CompoundTransitions).GetFields())
                {
                    // Only null fields are overwritten, so explicit names survive:
                    // FragmentorVoltage keeps Fragmentor, while CompoundName, never assigned,
                    // becomes CompoundName.
                    if (fieldInfo.GetValue(null) == null)
                        fieldInfo.SetValue(null, fieldInfo.Name);
                }
            }

            [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
            public static readonly string CompoundName;

            [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
            public static readonly string CompoundFormula;

            [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
            public static readonly string GroupName;

            /// <summary>
            /// RetentionTime keeps its field name as its value, unlike RetentionTimeWindow, which
            /// becomes RTWindow.
            /// </summary>
            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string RetentionTime;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string RetentionTimeWindow;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string RetentionTimeDeltaLeft;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string RetentionTimeDeltaRight;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string PrecursorIon;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string ProductIon;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string CollisionEnergy;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string CellAcceleratorVoltage;

            /// <summary>
            /// The flags are bool identifications; their values are IsPrimaryMRM and IsTriggerMRM,
            /// set by the reflection loop.
            /// </summary>
            [ProvidesIdentification(typeof(IRCKeyIdentificationBool))]
            public static readonly string IsPrimaryMRM;

            [ProvidesIdentification(typeof(IRCKeyIdentificationBool))]
            public static readonly string IsTriggerMRM;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string TriggerEntranceDelayTime;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string TriggerDelayTime;

            /// <summary>
            /// TriggerWindow gets no explicit name and reads TriggerWindow, while its Left and
            /// Right variants read LeftTriggerWindow and RightTriggerWindow.
            /// </summary>
            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string TriggerWindow;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string TriggerWindowLeft;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string TriggerWindowRight;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string TriggerMRMThreshold;

            [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
            public static readonly string FragmentorVoltage;

            [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
            public static readonly string CASNumber;

            [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
            public static readonly string IonSpecies;

            [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
            public static readonly string IonMode;

            [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
            public static readonly string Polarity;
        }
    }
}
