/*
 * Defines the string keys for consumable properties as static readonly fields, split into generic
 * ones and column ones for GC, LC and CE capillaries. Every field carries ProvidesIdentification,
 * naming the key identification interface for its value type: string, double, int or bool. Some
 * fields add IsRequired with one VerificationContext or two joined by bitwise OR, DefaultUnit with
 * three arguments, or DefaultLabel. The key strings do not always match the field names, so any
 * lookup has to use the string value rather than the identifier.
 */
using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using Agilent.RapidControl.Verification;

namespace Agilent.RapidControl.Consumables
{
    /// <summary>
    /// Contains all the Consumable PropertyId strings for information on consumables (stationary phase, column material, column hardware, etc.)
    /// For every consumable type there is a list of strings:
    /// - *_SerialNumber: [required for cloud consumables]
    /// - *_ProductNumber:
    /// - *_BatchNumber: [required if cloud only, some consumables with background IDs always have a batch number, e.g. most consumables required for a sequence have a batch, some (all?) LC columns have a batch]
    /// - *_ManufacturingDate:
    /// - *_Description:
    /// - *_ManufacturerName:
    /// - *_Comment: consumable comment can be added seperately via an add-in (like QualificationInfo) or stored as a property
    /// </summary>
    public static class PropertyId
    {
        /// <summary>
        /// Required in the Consumable context; its key ends in SerialNo, not SerialNumber, so
        /// matching by field name would miss it.
        /// </summary>
        [IsRequired(VerificationContext.Consumable)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Generic_SerialNumber = "PropertyId.Generic.SerialNo";

        /// <summary>
        /// Required in the Column context instead, unlike the serial number above.
        /// </summary>
        [IsRequired(VerificationContext.Column)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Generic_ProductNumber = "PropertyId.Generic.ProdNo";

        /// <summary>
        /// IsRequired receives Column and LC joined by bitwise OR, the same pair used later for
        /// particle size, maximum pH, maximum pressure and void volume.
        /// </summary>
        [IsRequired(VerificationContext.Column | VerificationContext.LC)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Generic_BatchNumber = "PropertyId.Generic.BatchNo";

        /// <summary>
        /// The date is a string identification, as are the injection and calibration dates, and
        /// none of them has IsRequired.
        /// </summary>
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Generic_ManufacturingDate = "PropertyId.Generic.ManufacturingDate";

        [IsRequired(VerificationContext.Consumable)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Generic_Description = "PropertyId.Generic.Description";

        [IsRequired(VerificationContext.Consumable)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Generic_ManufacturerName = "PropertyId.Generic.ManufacturerName";

        /// <summary>
        /// Stored under the key ending in UserText, so the comment key and the field name differ.
        /// </summary>
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Generic_Comment = "PropertyId.Generic.UserText";

        #region Column Properties

        #region Column Generic

        /// <summary>
        /// Nominal diameter and length pass "m", "SI", "m" to DefaultUnit; several fields below
        /// reuse "m" and "SI" but differ in the third argument.
        /// </summary>
        [IsRequired(VerificationContext.Column)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("m", "SI", "m")]
        public static readonly string Separation_Column_DiameterNominal = "PropertyId.Separation.Column.Diameter";

        [IsRequired(VerificationContext.Column)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("m", "SI", "m")]
        public static readonly string Separation_Column_LengthNominal = "PropertyId.Separation.Column.Length";

        /// <summary>
        /// Only the maximum allowed temperature is required; the minimum at the next field has no
        /// IsRequired, and both pass null as the third DefaultUnit argument.
        /// </summary>
        [IsRequired(VerificationContext.Column)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("°C", "SI", null)]
        public static readonly string Separation_Column_MaximumAllowedTemperature = "PropertyId.Separation.Column.MaxTemp";

        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("°C", "SI", null)]
        public static readonly string Separation_Column_MinimumAllowedTemperature = "PropertyId.Separation.Column.MinTemp";

        /// <summary>
        /// Maximum measured temperature reported in the column memory.
        /// Read only from column memory
        /// </summary>
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("°C", "SI", null)]
        public static readonly string Separation_Column_MaximumMeasuredTemperature = "PropertyId.Separation.Column.MaxMeasTemp";

        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Separation_Column_FirstInjectionDate = "PropertyId.Separation.Column.FirstInjectionDate";

        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Separation_Column_RecentInjectionDate = "PropertyId.Separation.Column.RecentInjectionDate";

        /// <summary>
        /// The total number of injections made on the column
        /// </summary>
        [IsRequired(VerificationContext.Column)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationInt))]
        [DefaultUnit("counts", "Numbers", null)]
        public static readonly string Separation_Column_NumberOfInjections = "PropertyId.Separation.Column.NumberOfInjections";

        #endregion

        #region Column GC

        /// <summary>
        /// GC requirements join Column with GC; film thickness and calibration mode are the only GC
        /// fields carrying IsRequired.
        /// </summary>
        [IsRequired(VerificationContext.Column | VerificationContext.GC)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("m", "SI", "µ")]
        public static readonly string Separation_Column_GC_FilmThickness = "PropertyId.Separation.Column.GC.FilmThickness";

        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("m", "SI", "µ")]
        public static readonly string Separation_Column_GC_DiameterCalibrated = "PropertyId.Separation.Column.GC.DiameterCalibrated";

        /// <summary>
        /// The calibrated length passes an empty string as the third DefaultUnit argument, where
        /// the calibrated diameter passes "µ".
        /// </summary>
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("m", "SI", "")]
        public static readonly string Separation_Column_GC_LengthCalibrated = "PropertyId.Separation.Column.GC.LengthCalibrated";

        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Separation_Column_GC_CalibrationDate = "PropertyId.Separation.Column.GC.CalibrationDate";

        /// <summary>
        /// Calibration mode is a string identification yet required for GC columns, while the
        /// calibration date is not.
        /// </summary>
        [IsRequired(VerificationContext.Column | VerificationContext.GC)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationString))]
        public static readonly string Separation_Column_GC_CalibrationMode = "PropertyId.Separation.Column.GC.CalibrationMode";

        #endregion

        #region Column LC

        [IsRequired(VerificationContext.Column | VerificationContext.LC)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("m", "SI", "µ")]
        public static readonly string Separation_Column_LC_ParticleSize = "PropertyId.Separation.Column.LC.ParticleSize";

        /// <summary>
        /// The pH limits use the Numbers system rather than SI and carry a DefaultLabel; the
        /// maximum is required for LC columns, the minimum is not.
        /// </summary>
        [IsRequired(VerificationContext.Column | VerificationContext.LC)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("pH", "Numbers", null)]
        [DefaultLabel("Maximum Allowed pH")]
        public static readonly string Separation_Column_LC_MaximumAllowedPH = "PropertyId.Separation.Column.LC.MaxPH";

        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("pH", "Numbers", null)]
        [DefaultLabel("Minimum Allowed pH")]
        public static readonly string Separation_Column_LC_MinimumAllowedPH = "PropertyId.Separation.Column.LC.MinPH";

        /// <summary>
        /// The pressure limit has no minimum counterpart, unlike the temperature and pH limits.
        /// </summary>
        [IsRequired(VerificationContext.Column | VerificationContext.LC)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("bar", "SI", null)]
        public static readonly string Separation_Column_LC_MaximumAllowedPressure = "PropertyId.Separation.Column.LC.MaxPressure";

        /// <summary>
        /// Void volume is required for LC columns while void time, with unit string min, has no
        /// IsRequired.
        /// </summary>
        [IsRequired(VerificationContext.Column | VerificationContext.LC)]
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("L", "SI", "m")]
        public static readonly string Separation_Column_LC_VoidVolume = "PropertyId.Separation.Column.LC.VoidVolume";

        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("min", "SI", null)]
        public static readonly string Separation_Column_LC_VoidTime = "PropertyId.Separation.Column.LC.VoidTime";

        #endregion

        #region Capillary CE

        /// <summary>
        /// The only bool identification in this class; neither CE capillary field carries
        /// IsRequired.
        /// </summary>
        [ProvidesIdentification(typeof(IRCKeyIdentificationBool))]
        public static readonly string Separation_Capillary_CE_IsBubbleCapillary = "PropertyId.Separation.Capillary.CE.BubbleCap";

        /// <summary>
        /// Effective length passes "c" as the third DefaultUnit argument, the only field to do so.
        /// </summary>
        [ProvidesIdentification(typeof(IRCKeyIdentificationDouble))]
        [DefaultUnit("m", "SI", "c")]
        public static readonly string Separation_Capillary_CE_EffectiveLength = "PropertyId.Separation.Capillary.CE.EffLength";

        #endregion

        #endregion
    }
}
