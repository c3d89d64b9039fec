using System;

namespace Agilent.Analytical.Drivers.LanteNor
{
    public partial class StorageObjectSelector
    {
        public StorageObjectSelector()
        {
        }

        public StorageObjectSelector(StorageDomain domain, int id)
        {
            // The enum cast maps by numeric value, so StorageDomain and StorageDomainSelector must
            // keep matching underlying values.
            this.Domain = (StorageDomainSelector)domain;
            this.ID = id;
        }

        public StorageObjectSelector(StorageUri which)
            : this(which.Domain, which.ID)
        {
        }

        /// <summary>
        /// Selector of the method a MethodUri names. A name is resolved through the method catalog
        /// of the URI's domain; an unknown name throws ArgumentException.
        /// </summary>
        public static StorageObjectSelector MethodSelector(LanteNorConnection connection, MethodUri which)
        {
            // A URI without a name already carries its ID, so no catalog request is made.
            if (which.Name == null)
                return new StorageObjectSelector(which);
            // Each name lookup costs one catalog request to the instrument.
            MethodCatalog catalog = connection.GetMethodCatalog(which.Domain);
            // A null catalog or a null method list falls through to the ArgumentException, the
            // same as an unknown name.
            if (catalog != null && catalog.Method != null)
            {
                foreach (MethodCatalogMethod m in catalog.Method)
                {
                    // The comparison is ordinal and case-sensitive, and the first match wins if
                    // names repeat.
                    if (m.Name == which.Name)
                        return new StorageObjectSelector(which.Domain, m.ID);
                }
            }
            throw new ArgumentException("No method named " + which.Name + " in " + which.Domain, "which");
        }
    }

    public partial class RelativeSequenceSystemState
    {
        public RelativeSequenceSystemState()
        {
        }

        public RelativeSequenceSystemState(uint element, StorageObjectSelector sequence)
        {
            this.Element = element;
            this.Sequence = sequence;
        }
    }

    public partial class SequenceVialStatus
    {
        public SequenceVialStatus()
        {
        }

        public SequenceVialStatus(SequenceVialStatus status)
        {
        }
    }

    public partial class SampleCatalog
    {
        public SampleCatalog()
        {
        }

        public SampleCatalog(SampleCatalog catalog)
        {
        }
    }
}
