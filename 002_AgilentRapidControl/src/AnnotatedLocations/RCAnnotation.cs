using Agilent.RapidControl.KeyValueInterfaces;

namespace Agilent.RapidControl.AnnotatedLocations
{
    /// <summary>
    /// Implements annotation based on IRCKeyValue pair.
    /// </summary>
    public sealed class RCAnnotation : RCLocationAttribute, IRCAnnotation
    {
        /// <summary>
        /// Wraps an existing annotation, so IsPending and KeyValue follow that instance rather than
        /// a snapshot.
        /// </summary>
        public RCAnnotation(IRCAnnotation annotation)
            : base(annotation)
        { }


        /// <summary>
        /// Builds the private immutable implementation; isPending defaults to false, meaning
        /// content is taken as already deployed.
        /// </summary>
        public RCAnnotation(IRCKeyValue keyValue, bool isPending = false)
            : base(new Annotation(keyValue, isPending))
        { }


        /// <summary>
        /// Private but casted version of protected base attribute.
        /// </summary>
        IRCAnnotation PrivateAnnotation
        {
            // The cast cannot fail for instances made by these constructors, since both pass an
            // IRCAnnotation to the base.
            get { return (IRCAnnotation)this.attribute; }
        }


        /// <summary>
        /// Provides the access to the anotatio.
        /// </summary>
        /// <remarks>
        /// Because key value is exposed as immutable value, there is no need to provide a modification behavior to this object.
        /// </remarks>
        public IRCKeyValue KeyValue
        {
            get { return PrivateAnnotation.KeyValue; }
        }


        /// <summary>
        /// Setters are private, so once built neither the key value nor the pending flag can
        /// change.
        /// </summary>
        private class Annotation : IRCAnnotation
        {
            /// <summary>
            /// Construct with given key value
            /// </summary>
            public Annotation(IRCKeyValue keyValue, bool isPending)
            {
                this.IsPending = isPending;
                this.KeyValue = keyValue;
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
            /// provides the access to the actual annotation.
            /// </summary>
            public IRCKeyValue KeyValue
            {
                get ;
                private set;
            }
        }
    }
}
