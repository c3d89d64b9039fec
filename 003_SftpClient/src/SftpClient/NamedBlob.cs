/*
 * Keeps a name, a byte array and an enabled flag behind paired getters and setters, and supports
 * shallow copying through the CloneableBase Clone override.
 */
#pragma warning disable 1591


using SftpClient;

namespace SftpClient
{
    internal sealed class NamedBlob : CloneableBase {

        // fields

        private string name = "";
        private byte[] data = new byte[0];
        private bool enabled = false;

        // methods
        public NamedBlob()
        {
        }

        public NamedBlob(string name, byte[] data, bool enabled)
        {
            this.name = name;
            this.data = data;
            this.enabled = enabled;
        }

        public string GetName() {
            return name;
        }

        public byte[] GetData() {
            return data;
        }

        public bool GetEnabled() {
            return enabled;
        }
        
        public void SetData(byte[] value) {
            // The stored array is whatever StringHelper.o returns for value, whereas the
            // three-argument constructor stores the given array reference unchanged.
            data = StringHelper.o(value);
        }

        public void SetEnabled(bool value) {
            enabled = value;
        }

        public void SetName(string value) {
            name = value;
        }
        
        /// <summary>
        /// MemberwiseClone copies fields one level deep, so a clone shares the same data array with
        /// this instance until either one calls SetData.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
}

#pragma warning restore 1591
