/*
 * Request for sending one text, from one sender and under one SmsInOutBoxID, to every number in
 * CellPhones.
 */
namespace SMSPanel.CandooWebService
{
    public class CandooSendSmsRequest
    {
        public string[] CellPhones { get; set; }
        public string Messages { get; set; }
        public string Sender { get; set; }
        public int SmsInOutBoxID { get; set; }
    }
}
