/*
 * Command-line demo that sends one text to the given phones through the old Candoo REST manager
 * and then through the v3 manager, printing each send result, its delivery report, the balance and
 * the messages held for the first phone. It expects at least three arguments: the sender, the text
 * and one or more phones.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using SMSPanel.CandooWebService;

namespace CandooExample
{
    public class Program
    {
        // dotnet run --project examples/CandooExample -- <sender> <text> <phone> [<phone> ...]
        public static void Main(string[] args)
        {
            var request = new CandooSendSmsRequest { Sender = args[0], Messages = args[1], CellPhones = args.Skip(2).ToArray(), SmsInOutBoxID = 1 };

            var manager = new CandooSmsManager("panel", "secret");
            var sent = manager.SendGroupSms(request);
            Console.WriteLine("Old API sent: " + JsonConvert.SerializeObject(sent.data));
            // Delivery is asked for the serverIds that this same send returned.
            Console.WriteLine("Old API delivery: " + JsonConvert.SerializeObject(manager.GetDelivery(sent.data.Select(d => d.serverId).ToArray()).data));
            Console.WriteLine("Old API balance: " + manager.GetCandooBalance());
            Console.WriteLine("Old API inbound of " + args[2] + ": " + JsonConvert.SerializeObject(manager.GetIncomingMessage(args[2]).data));

            var newManager = new CandooSmsManagerNewVersion("daltatra_vip", "secret");
            var newSent = newManager.SendGroupSms(request);
            Console.WriteLine("v3 API sent: " + JsonConvert.SerializeObject(newSent));
            // The v3 send returns a list directly, and its numeric messageIds are turned into
            // strings for GetDelivery.
            Console.WriteLine("v3 API delivery: " + JsonConvert.SerializeObject(newManager.GetDelivery(newSent.Select(d => d.messageId.ToString()).ToArray())));
            Console.WriteLine("v3 API balance: " + newManager.GetCandooBalance());
            Console.WriteLine("v3 API inbound of " + args[2] + ": " + JsonConvert.SerializeObject(newManager.GetIncomingMessage(args[2]).data));
        }
    }
}
