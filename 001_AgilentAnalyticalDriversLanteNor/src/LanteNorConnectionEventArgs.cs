namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Carries the payload of an instrument event, or of Connected and Disconnected, to the
    /// handlers of a connection.
    /// </summary>
    /// <typeparam name="T">Payload type</typeparam>
    public class LanteNorConnectionEventArgs<T> : System.EventArgs
    {
        public LanteNorConnectionEventArgs(T args)
        {
            Args = args;
        }

        public T Args { get; private set; }
    }
}
