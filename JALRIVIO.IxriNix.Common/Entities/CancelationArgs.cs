namespace JALRIVIO.IxriNix.Common.Entities
{
    /// <summary>
    /// This entity allows the process to execute anywhere in 
    ///application and cancel the process by just toggling the Cancel property value 
    /// </summary>
    public class CancelationArgs
    {
        public bool Cancel { get; set; }

    }
}
