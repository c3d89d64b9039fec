namespace Agilent.RapidControl.AnnotatedLocations
{
    /// <summary>
    /// Base class for rack location related attributes like annotations, trackable entity.
    /// </summary>
    public class RCLocationAttribute : IRCLocationAttribute
    {
        /// <summary>
        /// protected to allow implementation by derived classes
        /// </summary>
        protected internal IRCLocationAttribute attribute;


        /// <summary>
        /// prevent creation without proper annotation instance
        /// </summary>
        private RCLocationAttribute()
        { }


        /// <summary>
        /// Construct with given annotation instance
        /// </summary>
        protected internal RCLocationAttribute(IRCLocationAttribute attribute)
        {
            // No null check is made; a null argument only fails later when IsPending or a derived
            // getter reads it.
            this.attribute = attribute;
        }


        /// <summary>
        /// true if attribute content is pendent to be deployed
        /// </summary>
        public bool IsPending
        {
            // Every state read goes through the wrapped instance, so this object holds no copy of
            // its own.
            get { return this.attribute.IsPending; }
        }
    }
}
