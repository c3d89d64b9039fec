using Agilent.RapidControl.DataInterfaces;
using System;
using System.Linq;

namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Indicates the type of instrument type for compound transition data
    /// </summary>
    public enum CompoundTransitionInstrumentType
    {
        /// <summary>
        /// Undefined (0) is the default for an unset context.
        /// </summary>
        Undefined = 0,
        TripleQuad,
        SingleQuad,
        QTof,
        
    }
    /// <summary>
    /// Indicates the chrom type for compound transition data
    /// </summary>
    public enum CompoundTransitionChromType
    {
        /// <summary>
        /// Undefined (0) is the default for an unset context.
        /// </summary>
        Undefined = 0,
        GC,
        LC,
    }
    /// <summary>
    /// Indicates the polarity for compound transition data.
    /// </summary>
    public enum CompoundTransitionPolarity
    {
        /// <summary>
        /// Undefined (0) is the default for an unset context.
        /// </summary>
        Undefined = 0,
        Positive,
        Negative,
    }
    /// <summary>
    /// Defines the context for the database view.  The more specific
    /// the context, the better the returned database view will map
    /// to the given external device.  This helps information originally
    /// from a database be more refined to the specific polarity, ionization
    /// mode, chromatography and instrument.
    /// </summary>
    public interface IRCCompoundTransitionViewProviderContext : IRCDatabaseViewProviderContext 
    {
        /// <summary>
        /// Defines the instrument type
        /// </summary>
        CompoundTransitionInstrumentType InstrumentType { get; }
        /// <summary>
        /// Defines the chromatography type
        /// </summary>
        CompoundTransitionChromType ChromType { get; }
        /// <summary>
        /// Defines the polarity
        /// </summary>
        CompoundTransitionPolarity Polarity { get; }
    }
}
