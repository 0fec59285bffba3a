/*
 * Runs the user account lifecycle: sign-up with an emailed OTP and its check, mobile OTPs sent
 * through an SMS gateway, password sign-in that issues a fresh hash key, hash-key checks, password
 * reset by OTP, and creating, reading and updating the user's events. NewOTP and SendMail are
 * shared by every instance. The reset runs SendOTPForget, then UserOTPVerifyForget, then
 * StoreUserPasswordForget, each using the user id the first call answered.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;
using Common;

namespace UserMaster
{
    public class UserJson : DataAccess
    {
        /// <summary>
        /// Sign-in and the hash-key check answer these same columns, so the app sees one row shape
        /// from either.
        /// </summary>
        const string UserColumns = "UserId, FirstName, LastName, Email, MobileNo, HashKey";
        /// <summary>
        /// One generator is shared by all instances; NewOTP locks it because Random is not
        /// thread-safe.
        /// </summary>
        static readonly Random random = new Random();

        public string StoreUser(string vMobileNo, string vEmail, string vFirstName, string vLastName, string vAddress, int vGenderId, DateTime vDob, int vParentId, int vCreatedBy, int vAdultStatus, string vDialingCode, string vPassword)
        {
            return Try(() =>
            {
                if (Convert.ToInt32(Scalar("SELECT count(*) FROM Users WHERE lower(Email) = lower(@p0)", vEmail)) > 0)
                    return Refuse("Email already registered");
                string strOTP = NewOTP();
                // The mail goes out before the insert, so a sending failure leaves no user row
                // behind.
                SendMail(vEmail, "Your sign-up OTP", "Dear " + vFirstName + ",\r\n\r\nYour OTP is " + strOTP + ".");
                return NewId("INSERT INTO Users (MobileNo, Email, FirstName, LastName, Address, GenderId, DOB, ParentId, CreatedBy, AdultStatus, DialingCode, Password, OTP) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12) RETURNING UserId",
                    vMobileNo, vEmail, vFirstName, vLastName, vAddress, vGenderId, vDob, vParentId, vCreatedBy, vAdultStatus, vDialingCode, vPassword, strOTP);
            });
        }

        public string UserOTPVerify(int vUserId, string vOTP, string vEmail, string vFirstName, string vLastName, int vCreatedBy, string vPassword)
        {
            return Try(() =>
            {
                // Verifying clears the OTP, so the same code cannot verify twice; a second call
                // answers "Wrong OTP".
                if (Execute("UPDATE Users SET IsVerified = true, OTP = NULL WHERE UserId = @p0 AND OTP = @p1", vUserId, vOTP) == 0)
                    return Refuse("Wrong OTP");
                SendMail(vEmail, "Welcome", "Dear " + vFirstName + " " + vLastName + ",\r\n\r\nWelcome. Sign in with " + vEmail + " and your password " + vPassword + ".");
                return Answer("User verified");
            });
        }

        public string MobileOTPGenrate(string vMobileNo, string vDialingCode)
        {
            return Try(() =>
            {
                string strOTP = NewOTP();
                // The upsert keeps one OTP per dialing code and number, so a new request replaces
                // the previous code.
                Execute("INSERT INTO MobileOTP (DialingCode, MobileNo, OTP) VALUES (@p0, @p1, @p2) ON CONFLICT (DialingCode, MobileNo) DO UPDATE SET OTP = EXCLUDED.OTP", vDialingCode, vMobileNo, strOTP);
                using (WebClient client = new WebClient())
                {
                    // In SmsGatewayUrl, {0} receives the dialing code and number joined and
                    // escaped, and {1} receives the escaped message. An error status makes
                    // DownloadString throw, which fails the call after the OTP is already stored.
                    client.DownloadString(string.Format(ConfigurationManager.AppSettings["SmsGatewayUrl"], Uri.EscapeDataString(vDialingCode + vMobileNo), Uri.EscapeDataString("Your OTP is " + strOTP)));
                }
                return Answer("OTP sent");
            });
        }

        public string MobileOTPVerify(string vMobileNo, string vOTP, string vDialingCode)
        {
            // Deleting the matching row is the check itself: one deleted row means success, and
            // the code is used up.
            return Try(() => Update("OTP verified", "Wrong OTP", "DELETE FROM MobileOTP WHERE DialingCode = @p0 AND MobileNo = @p1 AND OTP = @p2", vDialingCode, vMobileNo, vOTP));
        }

        public string UserPasswordVerify(string vEmail, string vPassword)
        {
            // One statement both checks the credentials and issues the key: a matching verified
            // user gets a new 32-hex-digit HashKey (Guid format "N"), and RETURNING gives the row.
            return Try(() => RowsOrRefuse("Wrong email or password", "UPDATE Users SET HashKey = @p2 WHERE lower(Email) = lower(@p0) AND Password = @p1 AND IsVerified RETURNING " + UserColumns, vEmail, vPassword, Guid.NewGuid().ToString("N")));
        }

        public string UserHashKeyVerify(int vUserId, string vHashKey)
        {
            // Each sign-in replaces HashKey, so a key from an earlier sign-in no longer matches
            // here.
            return Try(() => RowsOrRefuse("Wrong hash key", "SELECT " + UserColumns + " FROM Users WHERE UserId = @p0 AND HashKey = @p1", vUserId, vHashKey));
        }

        public string StoreUserToken(int vUserId, string vToken)
        {
            return Try(() => Update("Token stored", "No such user", "UPDATE Users SET UserToken = @p1 WHERE UserId = @p0", vUserId, vToken));
        }

        public string GetUserEvent(int vUserId)
        {
            return Try(() => Rows("SELECT w.WeddingInfoId, w.WeddingName, w.WeddingDate, w.EventTypeId, w.WeddingImage, e.RoleId FROM EventUser e JOIN WeddingInfo w ON w.WeddingInfoId = e.WeddingInfoId WHERE e.UserId = @p0 ORDER BY w.WeddingInfoId", vUserId));
        }

        // Stores the event, its first occasion, and the user as its host (RoleId 1).
        public string StoreWeddingInfo(string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vUserId, string vOccName, int vEventTypeId)
        {
            // The three inserts run as one statement, so the event, its first occasion and the
            // host link are stored together or not at all. @p3 is both CreatedBy and the host's
            // UserId.
            return Try(() => NewId(@"WITH w AS (INSERT INTO WeddingInfo (WeddingName, WeddingDate, WeddingBudget, EventTypeId, CreatedBy) VALUES (@p0, @p1, @p2, @p5, @p3) RETURNING WeddingInfoId),
                o AS (INSERT INTO Occasion (WeddingInfoId, OccName) SELECT WeddingInfoId, @p4 FROM w),
                e AS (INSERT INTO EventUser (WeddingInfoId, UserId, RoleId) SELECT WeddingInfoId, @p3, 1 FROM w)
                SELECT WeddingInfoId FROM w", vWeddingName, vWeddingDate, vWeddingBudget, vUserId, vOccName, vEventTypeId));
        }

        public string GetWeddingInfo(int vEventId)
        {
            // The LEFT JOIN gives one row per occasion, repeating the event columns, or a single
            // row with NULL occasion fields when the event has none.
            return Try(() => Rows("SELECT w.WeddingInfoId, w.WeddingName, w.WeddingDate, w.WeddingBudget, w.EventTypeId, w.WeddingImage, o.OccId, o.OccName FROM WeddingInfo w LEFT JOIN Occasion o ON o.WeddingInfoId = w.WeddingInfoId WHERE w.WeddingInfoId = @p0 ORDER BY o.OccId", vEventId));
        }

        public string UpdateWeddingInfo(int vWeddingInfoId, string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vUpdatedBy, int vEventTypeId)
        {
            return Try(() => Update("Event updated", "No such event", "UPDATE WeddingInfo SET WeddingName = @p1, WeddingDate = @p2, WeddingBudget = @p3, UpdatedBy = @p4, EventTypeId = @p5 WHERE WeddingInfoId = @p0", vWeddingInfoId, vWeddingName, vWeddingDate, vWeddingBudget, vUpdatedBy, vEventTypeId));
        }

        public string SendOTPForget(string vEmail)
        {
            return Try(() =>
            {
                string strOTP = NewOTP();
                // The OTP is stored first; a null from Scalar means no user had that email, so
                // nothing is mailed.
                object userId = Scalar("UPDATE Users SET OTP = @p1 WHERE lower(Email) = lower(@p0) RETURNING UserId", vEmail, strOTP);
                if (userId == null)
                    return Refuse("Email not registered");
                SendMail(vEmail, "Your password OTP", "Your OTP to set a new password is " + strOTP + ".");
                return Answer(Convert.ToString(userId));
            });
        }

        public string UserOTPVerifyForget(int vUserId, string vOTP)
        {
            // Clears the OTP on a match, so the code works only once; this is the step between
            // SendOTPForget and StoreUserPasswordForget.
            return Try(() => Update("OTP verified", "Wrong OTP", "UPDATE Users SET OTP = NULL WHERE UserId = @p0 AND OTP = @p1", vUserId, vOTP));
        }

        public string StoreUserPasswordForget(int vUserId, string vPassword)
        {
            return Try(() => Update("Password changed", "No such user", "UPDATE Users SET Password = @p1 WHERE UserId = @p0", vUserId, vPassword));
        }

        static string NewOTP()
        {
            lock (random)
            {
                // Next's upper bound is exclusive, so codes run from 100000 to 999999 and always
                // have six digits.
                return random.Next(100000, 1000000).ToString();
            }
        }

        // Mail goes out as Web.config's <mailSettings> say (here a pickup folder).
        static void SendMail(string vTo, string vSubject, string vBody)
        {
            SmtpSection settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            using (SmtpClient smtp = new SmtpClient())
            using (MailMessage message = new MailMessage())
            {
                if (settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    // Mono's SmtpClient reads neither from the settings, and takes an absolute folder only.
                    smtp.DeliveryMethod = settings.DeliveryMethod;
                    smtp.PickupDirectoryLocation = Path.GetFullPath(settings.SpecifiedPickupDirectory.PickupDirectoryLocation);
                }
                message.To.Add(vTo);
                message.Subject = vSubject;
                message.Body = vBody;
                // Send throws on failure, which fails the caller's Try and its whole answer.
                smtp.Send(message);
            }
        }
    }
}
