/*
 * Reply shapes for send calls. The envelope holds a code, a message and per-recipient results with
 * string ids. The flat per-recipient form is the list-based reply, with a numeric messageId and
 * status code.
 */
using System.Collections.Generic;

namespace SMSPanel.CandooWebService
{
    public class CandooResponseModel
    {
        public int code { get; set; }

        public string message { get; set; }

        public List<ReturnData> data { get; set; }
    }

    public class ReturnData
    {
        public string serverId { get; set; }
        public string customerId { get; set; }
        public string Mobile { get; set; }
        public string ErrorCode { get; set; }

        public string srcNumber { get; set; }
    }

    public class ReturnDataNewVersion
    {
        public int statusCode { get; set; }
        /// <summary>
        /// A long here, while delivery items carry messageId as a string.
        /// </summary>
        public long messageId { get; set; }
        public int customerId { get; set; }
        public string recipient { get; set; }
        public string status { get; set; }

        public string srcNum { get; set; }
    }
}
