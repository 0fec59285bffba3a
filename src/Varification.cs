/*
 * Decrypts an app request, parses its JSON, and copies each matching key onto a public property so
 * callers can read the named Function and its arguments; GetEncryptedJson does the reverse
 * transform. The order is DecryptCipherText, then CheckAndValidateJson. None of these methods
 * throws: each records ErrorFlag and ErrorLog and returns null or false.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WeddingMgntWCF
{
    // The app's request cipher: {"encryptedJson": base64(AES-256-CBC(json))}, key and IV in
    // appSettings EncryptionKey and EncryptionIV; the plain JSON names Function and its arguments.
    public class Varification
    {
        /// <summary>
        /// Only Failed sets these and nothing clears them, so a flag from an earlier call on the
        /// same instance stays true.
        /// </summary>
        public bool ErrorFlag { get; set; }
        public string ErrorLog { get; set; }

        public string Function { get; set; }
        /// <summary>
        /// Int properties take JSON numbers or numeric strings; string properties take any scalar's
        /// text, e.g. 5 becomes "5".
        /// </summary>
        public int AccountId { get; set; }
        public int Flag { get; set; }
        public int RSVPSchId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string dob { get; set; }
        public string mobileno { get; set; }
        public string emailAddress { get; set; }
        public string Address { get; set; }
        public string Gender { get; set; }
        public string ParentId { get; set; }
        public string AdultStatus { get; set; }
        public string DialingCode { get; set; }
        public string Password { get; set; }
        public string OTP { get; set; }
        public string RoleId { get; set; }
        public string UserId { get; set; }
        public string EventId { get; set; }
        public string ModuleId { get; set; }
        public string WeddingName { get; set; }
        public string WeddingDate { get; set; }
        public string WeddingBudget { get; set; }
        public string OccName { get; set; }
        public string EventTypeId { get; set; }
        public string WeddinginfoId { get; set; }
        public string ContactNo { get; set; }
        public string GuestTypeId { get; set; }
        public string HashKey { get; set; }
        public string ImageName { get; set; }
        public string IdString { get; set; }
        public string ImagePart { get; set; }
        public string BaseImage { get; set; }
        public string UserToken { get; set; }
        public string Email { get; set; }
        public string Text { get; set; }
        public string Status { get; set; }
        public string OccId { get; set; }
        public string cComment { get; set; }
        public string ETempId { get; set; }
        public string CurrentJson { get; set; }

        Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // The IV must decode to 16 bytes and the key to a valid AES length, or the setter
            // throws and the calling method records the error.
            aes.Key = Convert.FromBase64String(ConfigurationManager.AppSettings["EncryptionKey"]);
            aes.IV = Convert.FromBase64String(ConfigurationManager.AppSettings["EncryptionIV"]);
            return aes;
        }

        public string DecryptCipherText(string cipherText)
        {
            try
            {
                // A wrong key, bad base64 or bad padding throws, and the method then returns null
                // with ErrorLog holding the message.
                using (Aes aes = CreateAes())
                using (StreamReader reader = new StreamReader(new CryptoStream(new MemoryStream(Convert.FromBase64String(cipherText)), aes.CreateDecryptor(), CryptoStreamMode.Read), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                return Failed(ex.Message);
            }
        }

        public string GetEncryptedJson(string json)
        {
            try
            {
                using (Aes aes = CreateAes())
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(json);
                    // TransformFinalBlock pads with PKCS7, so a 20-byte JSON encrypts to 32 bytes,
                    // which is 44 base64 characters.
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
            catch (Exception ex)
            {
                return Failed(ex.Message);
            }
        }

        // Sets Function and each property named by a key of the JSON object.
        public bool CheckAndValidateJson(string json)
        {
            try
            {
                // Date-like text stays as sent and reaches properties such as dob and WeddingDate
                // unparsed; input that is not a JSON object throws and returns false.
                JObject request = JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                // A JSON null body gives a null JObject, and a missing, null or empty Function
                // fails the check.
                if (request == null || string.IsNullOrEmpty((string)request["Function"]))
                {
                    Failed(" :no Function in the request");
                    return false;
                }
                foreach (JProperty argument in request.Properties())
                {
                    // Keys must match property names exactly, case included, and keys with no
                    // matching property are skipped.
                    PropertyInfo property = GetType().GetProperty(argument.Name);
                    if (property == null)
                        continue;
                    JValue value = argument.Value as JValue;
                    // An array or object value is passed on as compact JSON text, e.g. CurrentJson
                    // given {"a":1} receives the string {"a":1}.
                    object plain = value == null ? argument.Value.ToString(Formatting.None) : value.Value;
                    // A value that does not convert, such as "abc" or null for an int property,
                    // throws and refuses the request, with the earlier properties already set.
                    property.SetValue(this, Convert.ChangeType(plain, property.PropertyType, CultureInfo.InvariantCulture), null);
                }
                return true;
            }
            catch (Exception ex)
            {
                Failed(" :" + ex.Message);
                return false;
            }
        }

        string Failed(string reason)
        {
            ErrorFlag = true;
            ErrorLog = reason;
            return null;
        }
    }
}
