/*
 * Drives the running host over HTTP the way the app does: each JSON request is encrypted and each
 * answer is decrypted. The helpers also read what the host leaves behind, namely database rows
 * through Npgsql and mail files under run/mail below Root. NewUser and NewEvent chain sign-up,
 * mailed OTP verification and event creation, so each test can start from its own fresh user and
 * event.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace WeddingMgntWCF.Tests
{
    // The started host (README's start command), its database and its run folder, as the app and
    // a tester see them.
    public static class Host
    {
        public const string Url = "http://127.0.0.1:8080/";
        /// <summary>
        /// Four folders above the test binaries' folder; the tests find src/... and run/... beneath
        /// it.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// One client is shared by every helper, and the blocking .Result calls keep each helper
        /// synchronous.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        public static string Post(string path, byte[] bytes, string contentType = "application/octet-stream")
        {
            ByteArrayContent body = new ByteArrayContent(bytes);
            // Set without header parsing, so a multipart type with its boundary parameter goes out
            // as written.
            body.Headers.TryAddWithoutValidation("Content-Type", contentType);
            HttpResponseMessage response = client.PostAsync(Url + path, body).Result;
            // The body is read whatever the status code, so error answers reach the caller as
            // text.
            return response.Content.ReadAsStringAsync().Result;
        }

        // POSTs the request as the app does, encrypted, and answers the decrypted text
        // (or the plain text where the service answers an error unencrypted).
        public static string Call(string path, object request)
        {
            Varification cipher = new Varification();
            // A string request is sent as it is, which lets a test post text that is not JSON; any
            // other request is serialized.
            string json = request as string ?? JsonConvert.SerializeObject(request);
            string body = JsonConvert.SerializeObject(new { encryptedJson = cipher.GetEncryptedJson(json) });
            // The service answers a JSON string that wraps the cipher text, so it is unwrapped
            // before decrypting.
            string answer = JsonConvert.DeserializeObject<string>(Post(path, Encoding.UTF8.GetBytes(body), "application/json"));
            return cipher.DecryptCipherText(answer) ?? answer;
        }

        public static JObject Login(object request)
        {
            return JObject.Parse(Call("wcfLogin.svc/Login", request));
        }

        public static object Sql(string sql, params object[] values)
        {
            // Values bind as p0, p1, … in order, matching the @p0-style placeholders in the tests'
            // SQL. ExecuteScalar answers the first column of the first row, or null when no row
            // matches.
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["WeddingMgnt"].ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        // The newest mail to that address in the pickup folder.
        public static string Mail(string to)
        {
            // First throws when no mail to that address exists, so a missing mail fails the test
            // here.
            return Directory.GetFiles(Path.Combine(Root, "run/mail")).OrderByDescending(File.GetLastWriteTimeUtc)
                .Select(File.ReadAllText).First(mail => mail.Contains("To: " + to));
        }

        public static string OTP(string text)
        {
            // Answers the first standalone six-digit number, or an empty string when there is
            // none; for "Your code is 482913." it answers 482913.
            return Regex.Match(text, @"\b\d{6}\b").Value;
        }

        public static string NewEmail()
        {
            // A random 32-hex-digit local part keeps each sign-up address unique across runs.
            return Guid.NewGuid().ToString("N") + "@example.org";
        }

        public static JObject SignUp(string email)
        {
            return Login(new { Function = "SignUp", FirstName = "Ana", LastName = "Lee", dob = "1990-05-01", mobileno = "9876543210", emailAddress = email, Address = "Pune", Gender = "2", ParentId = "0", AdultStatus = "1", DialingCode = "+91", Password = "secret1" });
        }

        // A signed-up, verified user: answers the UserId.
        public static string NewUser(string email)
        {
            // The sign-up answer's data field holds the new UserId.
            string userId = (string)SignUp(email)["data"];
            // Verification needs the OTP from the mail that the sign-up just sent.
            Login(new { Function = "UserOTPVerify", UserId = userId, OTP = OTP(Mail(email)), emailAddress = email, FirstName = "Ana", LastName = "Lee", Password = "secret1" });
            return userId;
        }

        // An event made by a new user: answers the UserId and the EventId.
        public static string[] NewEvent()
        {
            string userId = NewUser(NewEmail());
            // The answer's data field holds the new EventId.
            JObject answer = Login(new { Function = "StoreWeddingInfo", WeddingName = "Ana & Raj", WeddingDate = "2027-02-14", WeddingBudget = "5000", UserId = userId, OccName = "Mehendi", EventTypeId = "1" });
            return new[] { userId, (string)answer["data"] };
        }
    }
}
