/*
 * Drives the login service's Function dispatch through Host.Login. It covers look-up lists,
 * sign-up with a mailed OTP, mobile OTP read from run/sms.log, and password sign-in with a hash
 * key. It also covers forgotten passwords, event info with a base64 image sent in parts, role
 * menus, guest look-up and error answers. Each test makes its own user or event and checks the
 * success flag, answered as the string "1" or "0", plus side effects in the database, the mail
 * folder or the SMS log.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WeddingMgntWCF.Tests
{
    public class LoginTests
    {
        static string[] Names(JObject answer, string column)
        {
            // Collects one column from every row of the answer's data array.
            return answer["data"].Select(row => (string)row[column]).ToArray();
        }

        [Fact]
        public void SignUpLookUpsListEventTypesAndCountries()
        {
            Assert.Contains("Wedding", Names(Host.Login(new { Function = "EventList" }), "eventtypename"));
            Assert.Contains("United Kingdom", Names(Host.Login(new { Function = "CountryList" }), "countryname"));
            // "iNd" must match regardless of case and answer exactly India then Indonesia, in that
            // order.
            Assert.Equal(new[] { "India", "Indonesia" }, Names(Host.Login(new { Function = "CountryLike", Text = "iNd" }), "countryname"));
        }

        [Fact]
        public void SignUpMailsAnOTPThatVerifiesTheUser()
        {
            string email = Host.NewEmail();
            JObject signUp = Host.SignUp(email);
            string userId = (string)signUp["data"];
            Assert.Equal("1", (string)signUp["success"]);
            // A second sign-up with the same address is refused.
            Assert.Equal("0", (string)Host.SignUp(email)["success"]);

            string otp = Host.OTP(Host.Mail(email));
            // Picks a code sure to differ from the real one: 111111, or 222222 when the real code
            // is 111111.
            string wrong = otp == "111111" ? "222222" : "111111";
            Assert.Equal("0", (string)Host.Login(new { Function = "UserOTPVerify", UserId = userId, OTP = wrong, emailAddress = email })["success"]);
            Assert.Equal("1", (string)Host.Login(new { Function = "UserOTPVerify", UserId = userId, OTP = otp, emailAddress = email, FirstName = "Ana", LastName = "Lee", Password = "secret1" })["success"]);
            // The newest mail, sent on verification, is expected to contain the password.
            Assert.Contains("secret1", Host.Mail(email));
            // IsVerified comes back from PostgreSQL as a boolean.
            Assert.Equal(true, Host.Sql("SELECT IsVerified FROM Users WHERE UserId = @p0", int.Parse(userId)));
        }

        [Fact]
        public void MobileOTPIsTextedAndVerifiedOnce()
        {
            // A random nine-digit number gives each run its own mobile number.
            string mobile = new Random().Next(100000000, 999999999).ToString();
            Assert.Equal("1", (string)Host.Login(new { Function = "MobileOTPGenrate", mobileno = mobile, DialingCode = "+44" })["success"]);
            string sms = File.ReadLines(Path.Combine(Host.Root, "run/sms.log")).Last(line => line.Contains(mobile));
            // The log line begins with the URL-encoded dialing code, where %2B stands for '+',
            // followed by the number.
            Assert.StartsWith("%2B44" + mobile, sms);
            // Turning %20 back into spaces restores the word boundaries around the code; in
            // "%20482913" the 0 and 4 are adjacent digits, so \b would not match.
            string otp = Host.OTP(sms.Replace("%20", " "));

            object verify = new { Function = "MobileOTPVerify", mobileno = mobile, DialingCode = "+44", OTP = otp };
            Assert.Equal("1", (string)Host.Login(verify)["success"]);
            // The same OTP sent a second time is refused.
            Assert.Equal("0", (string)Host.Login(verify)["success"]);
        }

        [Fact]
        public void SignInGivesAHashKeyAndTheUsersEvents()
        {
            string[] made = Host.NewEvent();
            string email = (string)Host.Sql("SELECT Email FROM Users WHERE UserId = @p0", int.Parse(made[0]));
            Assert.Equal("0", (string)Host.Login(new { Function = "UserPasswordverify", Email = email, Password = "wrong" })["success"]);

            JToken user = Host.Login(new { Function = "UserPasswordverify", Email = email, Password = "secret1" })["data"][0];
            Assert.Equal(made[0], (string)user["userid"]);
            // The hash key answered by sign-in must verify, and any other key must not.
            Assert.Equal("1", (string)Host.Login(new { Function = "UserHashKeyVerify", UserId = made[0], HashKey = (string)user["hashkey"] })["success"]);
            Assert.Equal("0", (string)Host.Login(new { Function = "UserHashKeyVerify", UserId = made[0], HashKey = "other" })["success"]);

            Host.Login(new { Function = "StoreUserToken", UserId = made[0], UserToken = "device-1" });
            Assert.Equal("device-1", Host.Sql("SELECT UserToken FROM Users WHERE UserId = @p0", int.Parse(made[0])));

            JToken events = Host.Login(new { Function = "GetUserEvent", UserId = made[0] })["data"];
            Assert.Equal(made[1], (string)events.Single()["weddinginfoid"]);
            // The user who made the event is expected to hold role 1 in it.
            Assert.Equal(1, (int)events.Single()["roleid"]);
        }

        [Fact]
        public void ForgottenPasswordIsReplacedThroughAMailedOTP()
        {
            string email = Host.NewEmail();
            string userId = Host.NewUser(email);
            // An address with no user answers success "0".
            Assert.Equal("0", (string)Host.Login(new { Function = "SendOTPForget", Email = Host.NewEmail() })["success"]);
            Assert.Equal(userId, (string)Host.Login(new { Function = "SendOTPForget", Email = email })["data"]);

            // Host.Mail picks the newest mail, so the OTP read here is the one SendOTPForget just
            // sent.
            Assert.Equal("1", (string)Host.Login(new { Function = "UserOTPVerifyForget", UserId = userId, OTP = Host.OTP(Host.Mail(email)) })["success"]);
            Host.Login(new { Function = "StoreUserPasswordForget", UserId = userId, Password = "secret2" });
            Assert.Equal("1", (string)Host.Login(new { Function = "UserPasswordverify", Email = email, Password = "secret2" })["success"]);
        }

        [Fact]
        public void EventIsStoredShownUpdatedAndGetsItsImage()
        {
            string[] made = Host.NewEvent();
            JToken info = Host.Login(new { Function = "WeddingInfoJson", EventId = made[1] })["data"].Single();
            Assert.Equal("Mehendi", (string)info["occname"]);

            Host.Login(new { Function = "UpdateWeddingInfo", WeddinginfoId = made[1], WeddingName = "Ana & Raj 2", WeddingDate = "2027-03-01", WeddingBudget = "6000", UserId = made[0], EventTypeId = "2" });
            info = Host.Login(new { Function = "WeddingInfoJson", EventId = made[1] })["data"].Single();
            Assert.Equal("Ana & Raj 2", (string)info["weddingname"]);
            Assert.Equal(2, (int)info["eventtypeid"]);

            byte[] image = new byte[3000];
            new Random().NextBytes(image);
            // 3000 bytes encode to 4000 base64 characters, split into parts of 1000 and 3000.
            string base64 = Convert.ToBase64String(image), idString = Guid.NewGuid().ToString("N");
            object part1 = new { Function = "StoreWeddingImage", WeddinginfoId = made[1], ImageName = "cover.jpg", IdString = idString, ImagePart = "1/2", BaseImage = base64.Substring(0, 1000) };
            object part2 = new { Function = "StoreWeddingImage", WeddinginfoId = made[1], ImageName = "cover.jpg", IdString = idString, ImagePart = "2/2", BaseImage = base64.Substring(1000) };
            // A part that is not the last answers "1"; the last part answers the image's URL under
            // WeddingImage/eventId.
            Assert.Equal("1", (string)Host.Login(part1)["data"]);
            Assert.Equal(Host.Url + "WeddingImage/" + made[1] + "/cover.jpg", (string)Host.Login(part2)["data"]);
            Assert.Equal(image, File.ReadAllBytes(Path.Combine(Host.Root, "src/WeddingImage", made[1], "cover.jpg")));
            // An .aspx name is refused even as a complete single part, and no file is written.
            Assert.Equal("0", (string)Host.Login(new { Function = "StoreWeddingImage", WeddinginfoId = made[1], ImageName = "cover.aspx", IdString = idString, ImagePart = "1/1", BaseImage = base64 })["success"]);
            Assert.False(File.Exists(Path.Combine(Host.Root, "src/WeddingImage", made[1], "cover.aspx")));
        }

        [Fact]
        public void AccessMenusFollowTheUsersRoleInTheEvent()
        {
            string[] made = Host.NewEvent();
            // Role 1 is expected to see four modules for its own event, and role 2 none.
            Assert.Equal(4, Host.Login(new { Function = "ModuleListJson", RoleId = "1", UserId = made[0], EventId = made[1] })["data"].Count());
            Assert.Empty(Host.Login(new { Function = "ModuleListJson", RoleId = "2", UserId = made[0], EventId = made[1] })["data"]);
            Assert.Equal(new[] { "View", "Edit" }, Names(Host.Login(new { Function = "AclFunctionJson", RoleId = "1", ModuleId = "1" }), "functionname"));
        }

        [Fact]
        public void CheckBrideGroomDetailsFindsTheGuestByPhone()
        {
            string[] made = Host.NewEvent();
            // The guest row is inserted straight into the database so the look-up has a known
            // phone number.
            Host.Sql("INSERT INTO Guest (WeddingInfoId, GuestTypeId, GuestName, ContactNo) VALUES (@p0, 1, 'Ana', '9000000001')", int.Parse(made[1]));
            Assert.Equal("Ana", (string)Host.Login(new { Function = "CheckBrideGroomDetails", AccountId = made[1], ContactNo = "9000000001", GuestTypeId = "1" })["data"].Single()["guestname"]);
            Assert.Empty(Host.Login(new { Function = "CheckBrideGroomDetails", AccountId = made[1], ContactNo = "9000000002", GuestTypeId = "1" })["data"]);
        }

        [Fact]
        public void RequestsThatAreNotJsonOrNameNoFunctionAreRefused()
        {
            // Text that is not JSON, and JSON without a Function, both answer a plain error
            // starting "Login :CheckAndValidateJson", which Call returns without decrypting.
            Assert.StartsWith("Login :CheckAndValidateJson", Host.Call("wcfLogin.svc/Login", "not json"));
            Assert.StartsWith("Login :CheckAndValidateJson", Host.Call("wcfLogin.svc/Login", new { Text = "Ind" }));
        }

        [Fact]
        public void SignUpThatFailsAnswersWhy()
        {
            // LastName, email and other fields are left out, so the answer is expected to be the
            // plain error text mentioning null.
            string answer = Host.Call("wcfLogin.svc/Login", new { Function = "SignUp", FirstName = "Ana", dob = "1990-05-01", Gender = "2", ParentId = "0", AdultStatus = "1" });
            Assert.StartsWith("StoreAccountDetails :", answer);
            Assert.Contains("null", answer);
        }
    }
}
