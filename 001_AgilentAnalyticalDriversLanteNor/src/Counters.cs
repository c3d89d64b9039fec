namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// The status of the counters asked for, one element per counter.
    /// </summary>
    public class CounterStatus
    {
        public CounterStatus(CounterStatusElement[] elements)
        {
            Elements = elements ?? new CounterStatusElement[0];
        }

        public CounterStatusElement[] Elements { get; private set; }

        /// <summary>
        /// The element of the given counter, or null when the instrument did not report it.
        /// </summary>
        public CounterStatusElement this[CounterSelector counter]
        {
            get
            {
                foreach (CounterStatusElement e in Elements)
                    if (e.Counter == counter)
                        return e;
                return null;
            }
        }
    }

    /// <summary>
    /// The "type" a counter is given in the service description's metadata.
    /// </summary>
    public class CounterType
    {
        private readonly string m_name;

        private CounterType(string name)
        {
            m_name = name;
        }

        public static explicit operator CounterType(string name)
        {
            return new CounterType(name);
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>
    /// The "class" a counter is given in the service description's metadata.
    /// </summary>
    public class CounterClass
    {
        private readonly string m_name;

        private CounterClass(string name)
        {
            m_name = name;
        }

        public static explicit operator CounterClass(string name)
        {
            return new CounterClass(name);
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
