/*
 * Pairs a key string with the int that ValidatePublicKey compares against Key.GetHashCode().
 */
namespace JALRIVIO.IxriNix.Common.Entities
{
    public class ActivationPublicKey
    {
        public string Key { get; set; }

        public int HashCodeKey { get; set; }


    }
}
