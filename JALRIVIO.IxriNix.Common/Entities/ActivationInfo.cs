/*
 * Holds one device's activation state, with the receipt's data bytes and signature bytes kept
 * apart.
 */
namespace JALRIVIO.IxriNix.Common.Entities
{
    public class ActivationInfo
    {
        public bool IsActivated { get; set; }

        public string DeviceId { get; set; }

        public string BundleId { get; set; }

        public byte[] DataInfoReciept { get; set; }

        public byte[] SignatureReciept { get; set; }

        /// <summary>
        /// Each read builds a new instance with IsActivated false and every other property left
        /// null.
        /// </summary>
        public static ActivationInfo Default
        {
            get
            {
                return new ActivationInfo { IsActivated = false };
            }
        }
    }
}
