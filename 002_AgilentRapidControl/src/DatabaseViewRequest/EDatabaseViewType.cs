namespace Agilent.RapidControl.DatabaseViewRequest
{
    /// <summary>
    /// Supported database views
    /// </summary>
    public enum EDatabaseViewType
    {
        /// <summary>
        /// Compound Transition data
        /// </summary>
        CompoundTransitions = 0x01,
    }
}
