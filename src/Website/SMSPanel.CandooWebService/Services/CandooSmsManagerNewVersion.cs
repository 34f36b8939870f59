/*
 * Client for the gateway's newer REST API. It has separate send, get-status and balance endpoints
 * under a configurable base URL and authenticates with an x-api-key header rather than body
 * credentials. The constructor chooses the API token from the username. The send and status calls
 * post a JSON array and deserialize a JSON array in reply. Send failures are logged, posted to
 * Slack and rethrown, while GetIncomingMessage keeps the body-credential format and falls back to
 * a code-404 model.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;
using RestSharp;
using SMSPanel.Common;
using Slack.Services;

namespace SMSPanel.CandooWebService
{
    public class CandooSmsManagerNewVersion
    {
        /// <summary>
        /// Same text as in CandooSmsManager; it is removed from bodies whose sender is 988004.
        /// </summary>
        public const string BlackListAndNewsOffWord = "لغو11";
        public const int SysavikUserId = 2191;
        public const int TaldeviaUserId = 2201;

        /// <summary>
        /// Base URL from the CandooApiUrl app setting, else the built-in address. The three
        /// endpoint URLs below append their paths to it on every access.
        /// </summary>
        private static string apiURL => ConfigurationManager.AppSettings["CandooApiUrl"] ?? "https://api.candoosms.com/api/v3.0.1";
        private static string sendURL => apiURL + "/send";
        private static string getStatusURL => apiURL + "/get-status";
        private static string getCreditURL => apiURL + "/balance";
        private readonly string _password;
        private readonly string _username;
        /// <summary>
        /// Sent as the x-api-key header on the new-API calls. It stays null when the username
        /// matches neither name checked in the constructor.
        /// </summary>
        private readonly string _apiToken;
        private const int MaxRetryCountForDelivery = 5;
        /// <summary>
        /// Counts GetCandooBalance calls on this instance and is compared with _maxRetryCount in
        /// that method's catch block.
        /// </summary>
        private int _retryCount;
        private int _maxRetryCount = 10;

        /// <summary>
        /// Username and password are kept for GetIncomingMessage, which still sends them in the
        /// body. The token is chosen by an exact, case-sensitive match on username, and a null
        /// username throws here.
        /// </summary>
        public CandooSmsManagerNewVersion
        (string username, string password)
        {
            _username = username;
            _password = password;
            if (username.Equals("daltatra_vip"))
            {
                _apiToken =
                    "YOUR_FIRST_ACCOUNT_API_TOKEN";
            }
            if (username.Equals("evvevel"))
            {
                _apiToken =
                    "YOUR_SECOND_ACCOUNT_API_TOKEN";
            }

        }
        
        #region Candoo_NewVersion
        /// <summary>
        /// Sends one body from one sender to every number, as a JSON array of
        /// CandooMessageNewVersion items, and returns the per-recipient results.
        /// </summary>
        public List<ReturnDataNewVersion> SendGroupSms(CandooSendSmsRequest requestModel)
        {
            if (requestModel == null)
            {
                throw new ArgumentNullException("requestModel");
            }

            // Filled before deserializing, so the catch can put the raw reply into the log and the
            // Slack message.
            var responseContent = string.Empty;
            var client = new RestClient(sendURL);
            client.Timeout = -1;


            // Strips the word from the caller's request object itself, before the try, so a null
            // Messages throws here without being logged.
            if (requestModel.Sender == "988004")
            {
                requestModel.Messages = requestModel.Messages.Replace(BlackListAndNewsOffWord, "");
            }

            var request = new RestRequest(Method.POST);
            try
            {
                var candooMessageList = new List<CandooMessageNewVersion>();

                for (int i = 0; i < requestModel.CellPhones.Length; i++)
                {
                    candooMessageList.Add(new CandooMessageNewVersion()
                    {
                        body = requestModel.Messages,
                        customerId = requestModel.SmsInOutBoxID,
                        recipient = requestModel.CellPhones[i],
                        srcNum = requestModel.Sender
                    });
                }
                // Unlike the old API, the body is a bare array with no username, password or
                // method fields. Example: two numbers serialize to a two-element array whose items
                // differ only in recipient.
                var jsonItem = JsonConvert.SerializeObject(candooMessageList);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("x-api-key", _apiToken);
                request.AddParameter("text/plain", jsonItem, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                responseContent = response.Content;
                return JsonConvert.DeserializeObject<List<ReturnDataNewVersion>>(response.Content);
            }
            catch (Exception e)
            {
                QuickLog.Log("Candoo SendGroupNew Error",
                    $"SMSInOutBoxId = {requestModel.SmsInOutBoxID} vs ErMsg = {e.Message}" +
                    "ResponseContent=" + responseContent, "");
                SlackNotification.SendMessageToSlack(
                    $"SendGroupNew Error SMSInOutBoxId = {requestModel.SmsInOutBoxID}" + "Message=" +
                    e.Message + "ResponseContent=" + responseContent, "smspanel");

                throw;
            }
        }

        /// <summary>
        /// Per-index variant: item i takes Messages[i], Sender[i], SmsInOutBoxID[i] and
        /// CellPhones[i]. It strips BlackListAndNewsOffWord only when Sender[i] is 988004.
        /// </summary>
        public List<ReturnDataNewVersion> SendSmsLikeToLike(CandooSendSmsLikeToLikeRequest requestModel)
        {
            if (requestModel == null)
            {
                throw new ArgumentNullException("requestModel");
            }

            var responseContent = string.Empty;
            var client = new RestClient(sendURL);
            client.Timeout = -1;

            var request = new RestRequest(Method.POST);
            try
            {
                var candooMessageList = new List<CandooMessageNewVersion>();

                for (int i = 0; i < requestModel.CellPhones.Length; i++)
                {
                    candooMessageList.Add(new CandooMessageNewVersion()
                    {
                        body =
                            requestModel.Sender[i] == "988004"
                                ? requestModel.Messages[i].Replace(BlackListAndNewsOffWord, "")
                                : requestModel.Messages[i],
                        customerId = requestModel.SmsInOutBoxID[i],
                        recipient = requestModel.CellPhones[i],
                        srcNum = requestModel.Sender[i]
                    });
                }
                var jsonItem = JsonConvert.SerializeObject(candooMessageList);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("x-api-key", _apiToken);
                request.AddParameter("text/plain", jsonItem, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                responseContent = response.Content;
                return JsonConvert.DeserializeObject<List<ReturnDataNewVersion>>(response.Content);
            }
            catch (Exception e)
            {
                // The log and Slack text name only the first SmsInOutBoxID, even when the batch
                // holds several.
                QuickLog.Log("Candoo SendSmsLikeToLike Error",
                    $"SMSInOutBoxId = {requestModel.SmsInOutBoxID[0]} vs ErMsg = {e.Message}" +
                    "ResponseContent=" + responseContent, "");
                SlackNotification.SendMessageToSlack(
                    $"SendSmsLikeToLike Error SMSInOutBoxId = {requestModel.SmsInOutBoxID[0]}" + "Message=" +
                    e.Message + "ResponseContent=" + responseContent, "smspanel");
                throw;
            }
        }

      

        /// <summary>
        /// Posts the server ids as a bare JSON array to the get-status endpoint and returns the
        /// delivery items listed in the reply.
        /// </summary>
        public List<CandooDeliveryModelNewVersion> GetDelivery(string[] refIds)
        {
            if (refIds == null)
            {
                throw new ArgumentNullException("refIds");
            }
            var client = new RestClient(getStatusURL);
            client.Timeout = -1;

            var request = new RestRequest(Method.POST);

            try
            {
                int retryCount = MaxRetryCountForDelivery;
                bool success = false;
                while (!success && retryCount > 0)
                {
                    if (retryCount != MaxRetryCountForDelivery) System.Threading.Thread.Sleep(100);
                    retryCount--;
                    request.AddHeader("Content-Type", "application/json");
                    request.AddHeader("x-api-key", _apiToken);
                    string jsonItem = JsonConvert.SerializeObject(refIds);
                    request.AddParameter("application/json", jsonItem, ParameterType.RequestBody);
                    IRestResponse response = client.Execute(request);
                    // An empty reply gives null, which is returned as is; malformed JSON throws
                    // into the catch, which logs and rethrows.
                    var deliveries = JsonConvert.DeserializeObject<List<CandooDeliveryModelNewVersion>>(response.Content);
                    success = true;
                    return deliveries;
                }
                return null;
            }
            catch (Exception e)
            {
                QuickLog.Log("GetDeliveryNewVersion-Exception", "message:" + e.Message, "");

                throw;
            }
        }


        /// <summary>
        /// Posts a request with no body to the balance endpoint and returns the reply text
        /// unparsed, so callers get whatever the service sends.
        /// </summary>
        public string GetCandooBalance()
        {
            _retryCount++;
            var client = new RestClient(getCreditURL);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            try
            {
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("x-api-key", _apiToken);
                var response = client.Execute(request);
                return response.Content;
            }
            catch (Exception e)
            {
                // Unlike the old client, this one waits 100 ms before calling again. Once
                // _retryCount has reached 10, a failure is logged and "-1" is returned.
                if (_retryCount < _maxRetryCount)
                {
                    System.Threading.Thread.Sleep(100);
                    GetCandooBalance();
                }
                else
                {
                    QuickLog.Log("Candoo-GetBalanceError",
                        "User=" + _username + ", Message=" + e.Message, "");
                   return "-1";
                }
            }
            // The branch that calls the method again also ends here with "-1".
            return "-1";
        }

        /// <summary>
        /// Posts to the new send endpoint using the old body-credential format and method
        /// getInbound, with no x-api-key header. Any failure yields a model with code 404.
        /// </summary>
        public CandooIncomingMessageModel GetIncomingMessage(string receiverNumber)
        {
            try
            {
                var requestModel = new CandooIncomingMessageRequestModel();
                requestModel.username = _username;
                requestModel.password = _password;
                requestModel.method = "getInbound";
                requestModel.number = receiverNumber;

                var client = new RestClient(sendURL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                var jsonItem = JsonConvert.SerializeObject(requestModel);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("application/json", jsonItem, ParameterType.RequestBody);
                var response = client.Execute(request);
                var responseModel = JsonConvert.DeserializeObject<CandooIncomingMessageModel>(response.Content);
                return responseModel;
            }
            catch (Exception)
            {
                QuickLog.Log("Candoo-GetIncomingMessage",
                    "Number=" + receiverNumber , "");
                var responseModel = new CandooIncomingMessageModel();
                responseModel.code = 404;
                return responseModel;
            }
        }
        #endregion
    }
}
