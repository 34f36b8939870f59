/*
 * Holds a single token value for a credit request.
 */
namespace SMSPanel.CandooWebService
{
    public class CandooCreditRequest
    {
        public string token { get; set; }
    }
}
