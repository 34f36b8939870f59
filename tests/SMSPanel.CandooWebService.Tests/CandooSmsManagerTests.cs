using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace SMSPanel.CandooWebService.Tests
{
    public class CandooSmsManagerTests : IClassFixture<CandooServerFixture>
    {
        private readonly CandooSmsManager _manager = new CandooSmsManager("panel", "secret");
        private readonly CandooSmsManagerNewVersion _newManager = new CandooSmsManagerNewVersion("daltatra_vip", "secret");

        public CandooSmsManagerTests(CandooServerFixture fixture)
        {
        }

        private static CandooSendSmsRequest Group(string sender, string text, params string[] phones)
        {
            return new CandooSendSmsRequest { Sender = sender, Messages = text, CellPhones = phones, SmsInOutBoxID = 7 };
        }

        /// <summary>
        /// Builds parallel arrays with one entry per phone: for phones [a, b] the sender array is
        /// ["3000", "3000"] and SmsInOutBoxID is [1, 2], so texts[i] is meant for phones[i].
        /// </summary>
        private static CandooSendSmsLikeToLikeRequest LikeToLike(string sender, string[] texts, params string[] phones)
        {
            return new CandooSendSmsLikeToLikeRequest
            {
                CellPhones = phones, Messages = texts, Sender = phones.Select(p => sender).ToArray(), SmsInOutBoxID = phones.Select((p, i) => i + 1).ToArray()
            };
        }

        private string Inbound(string phone)
        {
            return _manager.GetIncomingMessage(phone).data.Single().Body;
        }

        [Fact]
        public void SendGroupSms_GivesEachPhoneAServerId()
        {
            var response = _manager.SendGroupSms(Group("3000", "hello", "09121000001", "09121000002"));

            Assert.Equal(200, response.code);
            // The phones must come back in the order they were passed.
            Assert.Equal(new[] { "09121000001", "09121000002" }, response.data.Select(d => d.Mobile));
            Assert.All(response.data, d => Assert.False(string.IsNullOrEmpty(d.serverId)));
        }

        [Fact]
        public void SendSmsLikeToLike_SendsEachPhoneItsOwnText()
        {
            _manager.SendSmsLikeToLike(LikeToLike("3000", new[] { "first", "second" }, "09121000011", "09121000012"));

            Assert.Equal("first", Inbound("09121000011"));
            Assert.Equal("second", Inbound("09121000012"));
        }

        [Fact]
        public void GetDelivery_ReportsTheSentIdsDelivered()
        {
            var ids = _manager.SendGroupSms(Group("3000", "hello", "09121000021", "09121000022")).data.Select(d => d.serverId).ToArray();

            var delivery = _manager.GetDelivery(ids);

            Assert.Equal(ids, delivery.data.Select(d => d.serverId));
            Assert.All(delivery.data, d => Assert.Equal("Delivered", d.Status));
        }

        [Fact]
        public void GetCandooBalance_IsLoweredByWhatWasSent()
        {
            var before = int.Parse(_manager.GetCandooBalance());
            _manager.SendGroupSms(Group("3000", "hello", "09121000031", "09121000032"));

            Assert.Equal(before - 2, int.Parse(_manager.GetCandooBalance()));
        }

        [Fact]
        public void GetIncomingMessage_ReturnsWhatWasSentToTheNumber()
        {
            _manager.SendGroupSms(Group("3000", "to the panel", "09121000041"));

            var inbound = _manager.GetIncomingMessage("09121000041").data.Single();

            Assert.Equal("3000", inbound.From);
            Assert.Equal("to the panel", inbound.Body);
        }

        [Fact]
        public void NewVersion_SendGroupSms_GivesEachPhoneAMessageId()
        {
            var response = _newManager.SendGroupSms(Group("3000", "hello", "09122000001", "09122000002"));

            Assert.Equal(new[] { "09122000001", "09122000002" }, response.Select(d => d.recipient));
            Assert.All(response, d => Assert.True(d.messageId > 0));
        }

        [Fact]
        public void NewVersion_SendSmsLikeToLike_SendsEachPhoneItsOwnText()
        {
            _newManager.SendSmsLikeToLike(LikeToLike("3000", new[] { "first", "second" }, "09122000011", "09122000012"));

            Assert.Equal("first", Inbound("09122000011"));
            Assert.Equal("second", Inbound("09122000012"));
        }

        [Fact]
        public void NewVersion_GetDelivery_ReportsTheSentIdsDelivered()
        {
            var ids = _newManager.SendGroupSms(Group("3000", "hello", "09122000021", "09122000022")).Select(d => d.messageId.ToString()).ToArray();

            var delivery = _newManager.GetDelivery(ids);

            // The delivery answer echoes each requested id as a string, so it compares directly
            // with the strings built from messageId.
            Assert.Equal(ids, delivery.Select(d => d.messageId));
            Assert.All(delivery, d => Assert.Equal(1, d.status));
        }

        [Fact]
        public void NewVersion_GetCandooBalance_IsLoweredByWhatWasSent()
        {
            var before = int.Parse(_newManager.GetCandooBalance());
            _newManager.SendGroupSms(Group("3000", "hello", "09122000031", "09122000032"));

            Assert.Equal(before - 2, int.Parse(_newManager.GetCandooBalance()));
        }

        [Fact]
        public void NewVersion_GetIncomingMessage_ReturnsWhatWasSentToTheNumber()
        {
            _newManager.SendGroupSms(Group("3000", "to the panel", "09122000041"));

            var inbound = _newManager.GetIncomingMessage("09122000041").data.Single();

            Assert.Equal("3000", inbound.From);
            Assert.Equal("to the panel", inbound.Body);
        }

        [Fact]
        public void Sender988004_DropsTheBlackListWord_InEverySend()
        {
            // The word is appended after a space; for sender 988004 every one of the four send
            // paths is expected to drop it, leaving the text with its trailing space.
            var text = "سلام " + CandooSmsManager.BlackListAndNewsOffWord;
            _manager.SendGroupSms(Group("988004", text, "09123000001"));
            _manager.SendSmsLikeToLike(LikeToLike("988004", new[] { text }, "09123000002"));
            _newManager.SendGroupSms(Group("988004", text, "09123000003"));
            _newManager.SendSmsLikeToLike(LikeToLike("988004", new[] { text }, "09123000004"));

            Assert.All(new[] { "09123000001", "09123000002", "09123000003", "09123000004" }, phone => Assert.Equal("سلام ", Inbound(phone)));
        }

        [Fact]
        public void GetCandooBalance_WithAnEmptyPassword_AnswersThatItCouldNotRead()
        {
            Assert.Equal("مشکل در دریافت اطلاعات", new CandooSmsManager("panel", "").GetCandooBalance());
        }

        [Fact]
        public void NewVersion_SendGroupSms_WithoutAToken_LogsAndRethrows()
        {
            // This is the same path QuickLog.Log writes to; deleting it first means the Contains
            // check sees only this run's entry.
            var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuickLog.txt");
            File.Delete(log);

            // For this username the v3 send is expected to write a QuickLog entry and then rethrow
            // the JsonSerializationException.
            Assert.Throws<JsonSerializationException>(() => new CandooSmsManagerNewVersion("nobody", "secret").SendGroupSms(Group("3000", "hello", "09124000001")));
            Assert.Contains("Candoo SendGroupNew Error", File.ReadAllText(log));
        }
    }
}
