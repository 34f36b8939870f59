/*
 * Body for a delivery-status query: credentials, an operation name and the server ids whose status
 * is wanted.
 */
namespace SMSPanel.CandooWebService
{
    public class CandooDeliveryRequest
    {
        public string username { get; set; }
        public string password { get; set; }
        public string method { get; set; }
        public string[] serverIds { get; set; }
    }
}
