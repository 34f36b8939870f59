/*
 * Client for the gateway's older JSON API, where each call posts to one URL and names the
 * operation in a method field of the body. Each public method builds a fresh RestClient and
 * request, serializes a model that carries this instance's username and password, and runs the
 * call synchronously. It then deserializes the reply. The send methods and GetDelivery log
 * failures and rethrow them. GetIncomingMessage turns a failure into a code-404 model, and
 * GetCandooBalance returns marker strings, keeping a call counter on the instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using Newtonsoft.Json;
using RestSharp;
using SMSPanel.Common;
using Slack.Services;

namespace SMSPanel.CandooWebService
{
    public class CandooSmsManager
    {
        /// <summary>
        /// Removed from the message text when the sender is 988004; both send methods apply this
        /// rule.
        /// </summary>
        public const string BlackListAndNewsOffWord = "لغو11";
        public const int SysavikUserId = 2191;
        public const int TaldeviaUserId = 2201;
        private const string loginURL = "https://my.candoosms.com:443/services/login";
        /// <summary>
        /// Read from the CandooServiceUrl app setting on each access, with the built-in address
        /// used when the key is absent.
        /// </summary>
        private static string sendURL => ConfigurationManager.AppSettings["CandooServiceUrl"] ?? "https://my.candoosms.com/services/rest/index.php";
        private const string bulkURL = "http://my.candoosms.com:443/services/SendMultiple";
        private readonly string _password;
        private readonly string _username;
        /// <summary>
        /// Caps the passes of GetDelivery's loop at five.
        /// </summary>
        private const int MaxRetryCountForDelivery = 5;
        /// <summary>
        /// Incremented on each GetCandooBalance call on this instance. Its catch block compares the
        /// count with _maxRetryCount (10) to choose between calling again and returning "-1".
        /// </summary>
        private int _counter;
        private int _maxRetryCount = 10;

        /// <summary>
        /// The credentials are stored as given and copied into every request body this class
        /// builds.
        /// </summary>
        public CandooSmsManager(string username, string password)
        {
            _username = username;
            _password = password;
        }

        #region Candoo_OldVersion

        /// <summary>
        /// Sends the same body, sender and SmsInOutBoxID to every number in request.CellPhones in
        /// one POST. It returns the deserialized reply, or logs, posts to Slack and rethrows on
        /// failure.
        /// </summary>
        public CandooResponseModel SendGroupSms(CandooSendSmsRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            var client = new RestClient(sendURL);
            // A Timeout of -1 is the .NET infinite value, so the call waits with no client-side
            // limit.
            client.Timeout = -1;


            // The replacement is written back into request.Messages, so the caller's request
            // object is changed too.
            if (request.Sender == "988004")
            {
                request.Messages = request.Messages.Replace(BlackListAndNewsOffWord, "");
            }



            var restRequest = new RestRequest(Method.POST);
            try
            {
                var candooBulkSmsItem = new CandooBulkSmsItem();
                candooBulkSmsItem.messages = new List<CandooMessage>();
                candooBulkSmsItem.username = _username;
                candooBulkSmsItem.password = _password;
                candooBulkSmsItem.method = "send";
                // Example: three numbers produce three CandooMessage items that differ only in
                // recipient. A null CellPhones throws inside the try and goes through the logging
                // catch.
                for (int i = 0; i < request.CellPhones.Length; i++)
                {
                    candooBulkSmsItem.messages.Add(new CandooMessage()
                    {
                        body = request.Messages,
                        customerId = request.SmsInOutBoxID,
                        recipient = request.CellPhones[i],
                        sender = request.Sender
                    });
                }
                // serialize json for strings and arrays
                var jsonItem = JsonConvert.SerializeObject(candooBulkSmsItem);
                // The JSON is posted as a text/plain body, and the gateway reads the operation
                // from the method field.
                restRequest.AddHeader("Content-Type", "text/plain");
                restRequest.AddParameter("text/plain", jsonItem, ParameterType.RequestBody);
                IRestResponse response = client.Execute(restRequest);
                // An empty reply deserializes to null, and malformed JSON throws into the catch
                // below.
                return JsonConvert.DeserializeObject<CandooResponseModel>(response.Content);
            }
            catch (Exception e)
            {
                QuickLog.Log("Candoo Send Group Error",
                    "Sender = " + request.Sender + ", " + $"SMSInOutBoxId = {request.SmsInOutBoxID}" +
                    "Message=" + e.Message, "");
                SlackNotification.SendMessageToSlack(
                    "Candoo Send Group Error from = " + request.Sender + ", " +
                    $"SMSInOutBoxId = {request.SmsInOutBoxID}" + "Message=" + e.Message + "details : " + e.StackTrace,
                    "smspanel");
                // throw; rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Builds one message per index i from the parallel arrays, so each recipient can get its
        /// own text, sender and SmsInOutBoxID. The removal of BlackListAndNewsOffWord is decided
        /// per item from Sender[i] and leaves the request arrays unchanged.
        /// </summary>
        public CandooResponseModel SendSmsLikeToLike(CandooSendSmsLikeToLikeRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            var client = new RestClient(sendURL);
            client.Timeout = -1;

            var restRequest = new RestRequest(Method.POST);
            try
            {
                var candooBulkSmsItem = new CandooBulkSmsItem();
                candooBulkSmsItem.messages = new List<CandooMessage>();
                candooBulkSmsItem.username = _username;
                candooBulkSmsItem.password = _password;
                candooBulkSmsItem.method = "send";
                for (int i = 0; i < request.CellPhones.Length; i++)
                {

                    candooBulkSmsItem.messages.Add(new CandooMessage()
                    {
                        body = request.Sender[i] == "988004"
                            ? request.Messages[i].Replace(BlackListAndNewsOffWord, "")
                            : request.Messages[i],
                        customerId = request.SmsInOutBoxID[i],
                        recipient = request.CellPhones[i],
                        sender = request.Sender[i]
                    });
                }
                var jsonItem = JsonConvert.SerializeObject(candooBulkSmsItem);
                restRequest.AddHeader("Content-Type", "text/plain");
                restRequest.AddParameter("text/plain", jsonItem, ParameterType.RequestBody);
                IRestResponse response = client.Execute(restRequest);
                // Unlike SendGroupSms, this method returns null for an empty reply without calling
                // the deserializer.
                if (string.IsNullOrEmpty(response.Content))
                    return null;
                return JsonConvert.DeserializeObject<CandooResponseModel>(response.Content);
            }
            catch (Exception e)
            {
                // This path only logs; it sends no Slack message.
                QuickLog.Log("Candoo-SendSmsLikeToLike-Error",
                    "User=" + _username + ", Message=" + e.Message, "");
                throw;
            }
        }


        /// <summary>
        /// Posts the server ids under method getstatus_serverId and returns the gateway's delivery
        /// envelope. A null array is rejected before any request is made.
        /// </summary>
        public CandooDeliveryResponse GetDelivery(string[] refIds)
        {
            if (refIds == null)
            {
                throw new ArgumentNullException("refIds");
            }

            var client = new RestClient(sendURL);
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
                    var deliveryRequest = new CandooDeliveryRequest()
                    {
                        username = _username,
                        password = _password,
                        method = "getstatus_serverId",
                        serverIds = refIds
                    };
                    var jsonItem = JsonConvert.SerializeObject(deliveryRequest);
                    request.AddHeader("Content-Type", "text/plain");
                    request.AddParameter("text/plain", jsonItem, ParameterType.RequestBody);
                    IRestResponse response = client.Execute(request);
                    var restResponse = JsonConvert.DeserializeObject<CandooDeliveryResponse>(response.Content);
                    // A non-200 code is only logged and the envelope is still returned, so callers
                    // must check code themselves. An empty reply gives null here, and reading code
                    // then throws into the catch.
                    if (restResponse.code != 200)
                    {
                        QuickLog.Log("Candoo-GetDelivery-Error " + restResponse.code,
                            $"User={_username}, Message={restResponse.code}", "");
                    }
                    success = true;
                    return restResponse;
                }

                return null;
            }
            catch (Exception e)
            {
                QuickLog.Log("Candoo-GetDelivery-Exception",
                    "User=" + _username + ", Message=" + e.Message, "");

                throw;
            }
        }

        /// <summary>
        /// Returns the data string when the reply code is 200. For any other code it returns the
        /// fallback text held in balanceStr.
        /// </summary>
        public string GetCandooBalance()
        {
            _counter++;
            string balanceStr = "مشکل در دریافت اطلاعات";
            var client = new RestClient(sendURL);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            try
            {
                var getBalanceRequest = new CandooGetBalanceModel()
                {
                    username = _username,
                    password = _password,
                    method = "getbalance"

                };

                var jsonItem = JsonConvert.SerializeObject(getBalanceRequest);
                request.AddHeader("Content-Type", "text/plain");
                request.AddParameter("text/plain", jsonItem, ParameterType.RequestBody);
                var response = client.Execute(request);
                var responseModel = JsonConvert.DeserializeObject<GetBalanceResponseModel>(response.Content);
                // Example: a reply with code 200 returns its data value unchanged, while a reply
                // with code 401 returns the fallback text.
                if (responseModel.code == 200)
                    balanceStr = responseModel.data;
                return balanceStr;
            }
            catch (Exception e)
            {
                // _counter grows on every call, successful ones included. Once ten calls have been
                // made on this instance, a failure is logged and answered with "-1".
                if (_counter < _maxRetryCount)
                {
                  GetCandooBalance();
                }
                else
                {
                    QuickLog.Log("Candoo-GetBalanceError",
                        "User=" + _username + ", Message=" + e.Message, "");
                   return "-1";

                }
            }

            // Reached only when the catch has taken the branch that calls the method again.
            return "-2";
        }

        /// <summary>
        /// Asks for inbound messages to receiverNumber under method getInbound, posted as
        /// application/json unlike the other calls here. Any failure is logged and comes back as a
        /// model with code 404 and null data, not as an exception.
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
                    "Number=" + receiverNumber, "");
                var responseModel = new CandooIncomingMessageModel();
                responseModel.code = 404;
                return responseModel;
            }

        }
        #endregion
    }

    /// <summary>
    /// Balance reply envelope; GetCandooBalance returns its data string as the balance.
    /// </summary>
    public class GetBalanceResponseModel
    {
        public int code { get; set; }

        public string message { get; set; }

        public string data { get; set; }
    }
}
