/*
 * Body for an inbound-message query: credentials, an operation name and the receiving number whose
 * messages are requested.
 */
namespace SMSPanel.CandooWebService
{
    public class CandooIncomingMessageRequestModel
    {
        public string username { get; set; }
        public string password { get; set; }
        public string method { get; set; }
        public string number { get; set; }
    }
}
