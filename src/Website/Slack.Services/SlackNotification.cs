/*
 * Posts a JSON body with channel and text fields to the webhook URL read from the SlackWebhookUrl
 * app setting.
 */
using System.Configuration;
using Newtonsoft.Json;
using RestSharp;

namespace Slack.Services
{
    public static class SlackNotification
    {
        public static void SendMessageToSlack(string message, string channel)
        {
            var client = new RestClient(ConfigurationManager.AppSettings["SlackWebhookUrl"]);
            var request = new RestRequest(Method.POST);
            var jsonItem = JsonConvert.SerializeObject(new { channel, text = message });
            // The RequestBody parameter type sends jsonItem as the raw body with the
            // application/json content type.
            request.AddParameter("application/json", jsonItem, ParameterType.RequestBody);
            client.Execute(request);
        }
    }
}
