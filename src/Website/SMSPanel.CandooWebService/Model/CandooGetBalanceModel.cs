/*
 * Body for a balance query, carrying the credentials and the operation name.
 */
namespace SMSPanel.CandooWebService
{
    public class CandooGetBalanceModel
    {
        public string username { get; set; }
        public string password { get; set; }
        public string method { get; set; }
    }
}
