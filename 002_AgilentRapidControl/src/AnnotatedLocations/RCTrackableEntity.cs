namespace Agilent.RapidControl.AnnotatedLocations
{
    /// <summary>
    /// Implements a factory device tracking information header.
    /// </summary>
    public sealed class RCTrackableEntity : RCLocationAttribute, IRCTrackableEntity
    {
        /// <summary>
        /// Wraps an existing tracking entity, so values are read live from it.
        /// </summary>
        public RCTrackableEntity(IRCTrackableEntity trackableEntity)
            : base(trackableEntity)
        { }


        /// <summary>
        /// The tracking id is stored as given, with no check for null or empty.
        /// </summary>
        public RCTrackableEntity(string trackingId, bool isPending = false)
            : base(new TrackableEntity(trackingId, isPending))
        { }


        /// <summary>
        /// Private but casted version of protected base attribute.
        /// </summary>
        IRCTrackableEntity PrivateTrackableEntity
        {
            // Both constructors pass an IRCTrackableEntity to the base, so this cast holds for
            // every instance.
            get { return (IRCTrackableEntity)this.attribute; }
        }


        /// <summary>
        /// Tracking ID of this device.
        /// </summary>
        public string TrackingId
        {
            get { return this.PrivateTrackableEntity.TrackingId; }
        }

        /// <summary>
        /// Immutable after construction: both properties have private setters only.
        /// </summary>
        private class TrackableEntity : IRCTrackableEntity
        {
            /// <summary>
            /// Construct with given tracking ID
            /// </summary>
            public TrackableEntity(string trackingId, bool isPending)
            {
                this.IsPending = isPending;
                this.TrackingId = trackingId;
            }


            /// <summary>
            /// true if attribute content is pendent to be deployed
            /// </summary>
            public bool IsPending
            {
                get ;
                private set;
            }


            /// <summary>
            /// Tracking ID of this device.
            /// </summary>
            public string TrackingId
            {
                get ;
                private set;
            }
        }
    }
}
