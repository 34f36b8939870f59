/*
 * Per-recipient message items for the two send formats, which differ only in whether the sender
 * field is named sender or srcNum.
 */
namespace SMSPanel.CandooWebService
{
    public class CandooMessage
    {
        public string sender { get; set; }
        public string recipient { get; set; }
        public string body { get; set; }
        /// <summary>
        /// The managers fill this from the caller's SmsInOutBoxID, so each message carries it to
        /// the gateway.
        /// </summary>
        public int customerId { get; set; }
    }
    public class CandooMessageNewVersion
    {
        public string srcNum { get; set; }
        public string recipient { get; set; }
        public string body { get; set; }
        public int customerId { get; set; }
    }
}
