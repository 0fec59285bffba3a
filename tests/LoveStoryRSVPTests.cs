/*
 * Checks the love story and RSVP services through Host.Call, each wrapped by a helper that parses
 * the decrypted answer. One test toggles the love story status and compares the host's view (role
 * 1) with the guest's view (role 2). The others store, update and list RSVP templates and schedule
 * entries inside an event made by Host.NewEvent.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WeddingMgntWCF.Tests
{
    public class LoveStoryRSVPTests
    {
        static JObject LoveStory(object request)
        {
            return JObject.Parse(Host.Call("wcfLoveStory.svc/LoveStorys", request));
        }

        static JObject RSVP(object request)
        {
            return JObject.Parse(Host.Call("wcfRSVP.svc/RSVPS", request));
        }

        [Fact]
        public void LoveStoryTextIsShownToGuestsOnlyWhileItsStatusIsOne()
        {
            string[] made = Host.NewEvent();
            Assert.Equal("1", (string)LoveStory(new { Function = "UpdateLoveStoryText", EventId = made[1], UserId = made[0], Text = "We met in Pune" })["success"]);
            object asHost = new { Function = "GetLSDetails", EventId = made[1], RoleId = "1" };
            object asGuest = new { Function = "GetLSDetails", EventId = made[1], RoleId = "2" };
            Assert.Equal("We met in Pune", (string)LoveStory(asHost)["data"].Single()["storytext"]);

            LoveStory(new { Function = "UpdateLSMStatus", EventId = made[1], Status = "0" });
            // With status 0 the guest sees no row while the host still sees the story.
            Assert.Empty(LoveStory(asGuest)["data"]);
            Assert.Single(LoveStory(asHost)["data"]);

            LoveStory(new { Function = "UpdateLSMStatus", EventId = made[1], Status = "1" });
            Assert.Equal("We met in Pune", (string)LoveStory(asGuest)["data"].Single()["storytext"]);
        }

        [Fact]
        public void RSVPTemplatesAreStoredListedAndUpdatedWithinTheirEvent()
        {
            string[] made = Host.NewEvent();
            string occId = (string)Host.Login(new { Function = "WeddingInfoJson", EventId = made[1] })["data"][0]["occid"];
            Assert.Equal("Mehendi", (string)RSVP(new { Function = "GetRSVPTemplateColumn", OccId = occId, AccountId = made[1] })["data"].Single()["occname"]);

            string tempId = (string)RSVP(new { Function = "StoreRSVPEventTemp", AccountId = made[1], cComment = "Will you come?", UserId = made[0], Flag = 1 })["data"];
            RSVP(new { Function = "UpdateRSVPEventTemp", ETempId = tempId, AccountId = made[1], cComment = "Join us!" });
            // An update naming another event's AccountId must answer "0" and leave the text as
            // "Join us!".
            Assert.Equal("0", (string)RSVP(new { Function = "UpdateRSVPEventTemp", ETempId = tempId, AccountId = Host.NewEvent()[1], cComment = "Hijacked" })["success"]);

            JToken template = RSVP(new { Function = "GetRSVPEventTemp", AccountId = made[1], Flag = 1 })["data"].Single();
            Assert.Equal(tempId, (string)template["etempid"]);
            Assert.Equal("Join us!", (string)template["template"]);
        }

        [Fact]
        public void RSVPScheduleEntryKeepsItsJsonUntilMarkedDone()
        {
            string[] made = Host.NewEvent();
            // The schedule JSON is stored as text and must come back as exactly this string.
            string json = "{\"OccId\":1,\"Guests\":2}";
            string schId = (string)RSVP(new { Function = "RSVPEntryPoint", CurrentJson = json, AccountId = made[1], UserId = made[0], RSVPSchId = 0, Flag = 2 })["data"];
            object list = new { Function = "GetRSVPSchedule", AccountId = made[1], Flag = 2 };
            JToken entry = RSVP(list)["data"].Single();
            Assert.Equal(schId, (string)entry["rsvpschid"]);
            Assert.Equal(json, (string)entry["rsvpjson"]);
            // A new schedule entry starts not done, and UpdateRSVPSchduleStatus is expected to set
            // isdone.
            Assert.False((bool)entry["isdone"]);

            RSVP(new { Function = "UpdateRSVPSchduleStatus", RSVPSchId = schId });
            Assert.True((bool)RSVP(list)["data"].Single()["isdone"]);
        }
    }
}
