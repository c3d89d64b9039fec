using System;

namespace Agilent.RapidControl.SampleIdentification
{
    /// <summary>
    /// Constants for expected SampleType property of RCSequenceEntry objects    
    /// </summary>
    public static class SampleTypeSpecifier
    {
        /// <summary>
        /// Sample type SAMPLE
        /// </summary>
        public const String Sample = "SAMPLE";

        /// <summary>
        /// Sample type BLANK
        /// </summary>
        public const String Blank = "BLANK";

        /// <summary>
        /// Sample type CALIBRATION
        /// </summary>
        public const String Calibration = "CALIBRATION";

        /// <summary>
        /// Sample type CONTROL
        /// </summary>
        public const String Control = "CONTROL";
    }

    /// <summary>
    /// Constants for expected projected sample ID mismatch recoverable errors    
    /// </summary>
    public static class SampleIdMismatchReaction
    {
        /// <summary>
        /// SAMPLEID_MISMATCH error reaction is to inject
        /// </summary>
        public const String Inject= "Inject";

        /// <summary>
        /// SAMPLEID_MISMATCH error reaction is to skip run
        /// </summary>
        public const String SkipRun = "DoNotInject";

        /// <summary>
        /// SAMPLEID_MISMATCH error reaction is to abort sequence
        /// </summary>
        public const String AbortSequence = "Abort";

        /// <summary>
        /// SAMPLEID_MISMATCH error reaction is to ignore ID
        /// </summary>
        public const String SampleIdDefinesInjectionVial = "SampleIdDefinesInjectionVial";
    }
}
