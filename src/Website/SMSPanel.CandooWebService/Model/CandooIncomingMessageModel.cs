/*
 * Reply shape for an inbound-message query: a status code, a message and a list of received texts,
 * each with its sender, recipient, date, body and error code.
 */
using System.Collections.Generic;

namespace SMSPanel.CandooWebService
{
    public class CandooIncomingMessageModel
    {
        public int code { get; set; }

        public string message { get; set; }

        public List<ReceivedData> data { get; set; }
    }

    public class ReceivedData
    {
        public int ID { get; set; }
        public string From { get; set; }

        public string To { get; set; }

        public string Date { get; set; }

        public string Body { get; set; }

        public string ErrorCode { get; set; }
    }
}
