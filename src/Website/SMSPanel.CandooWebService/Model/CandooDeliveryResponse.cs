/*
 * Shapes for delivery-status replies. The first is an envelope with a code, a message and a list
 * of per-message states. The last is a flat item form whose status is numeric.
 */
using System.Collections.Generic;

namespace SMSPanel.CandooWebService
{
    public class CandooDeliveryResponse
    {
        public int code { get; set; }

        public string message { get; set; }

        public List<CandooDeliveryModel> data { get; set; }
    }

    public class CandooDeliveryModel
    {
        public string serverId { get; set; }
        public string customerId { get; set; }

        public string Status { get; set; }
    }

    public class CandooDeliveryModelNewVersion
    {
        public string messageId { get; set; }
        /// <summary>
        /// Nullable, so an item that carries a null customer id still deserializes.
        /// </summary>
        public int? customerId { get; set; }
        public int status { get; set; }
    }
}
