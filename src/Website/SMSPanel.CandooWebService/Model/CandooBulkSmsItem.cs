/*
 * Request body for the gateway's JSON send call. It carries the account credentials, an operation
 * name and the list of messages to send.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SMSPanel.CandooWebService
{
    public class CandooBulkSmsItem
    {
        public string username { get; set; }

        public string password { get; set; }

        public string method { get; set; }

        public List<CandooMessage> messages { get; set; }
    }

}
