/*
 * A parallel-array request for sending a different text from a different sender to each number,
 * plus a response wrapper around the send reply.
 */
namespace SMSPanel.CandooWebService
{
    public class CandooSendSmsLikeToLikeRequest
    {
        /// <summary>
        /// The managers index all four arrays with the same i, up to CellPhones.Length, so the
        /// other arrays must be at least that long.
        /// </summary>
        public string[] CellPhones { get; set; }
        public string[] Messages { get; set; }

        public string[] Sender { get; set; }

        public int[] SmsInOutBoxID { get; set; }
    }


    public class CandooSendSmsLikeToLikeResponse
    {
        public int total_status { get; set; }

        public string message { get; set; }
        public bool Success { get; set; }
        public CandooResponseModel data { get; set; }
    }
}
