/*
 * Serves one encrypted entry point, Login, for sign-up, sign-in, OTP, access-control and
 * wedding-event requests. Login decrypts the request and has the shared Varification object parse
 * it into properties. It then routes on the Function property to one public helper per operation.
 * Each helper wraps one backend call, treats an empty string as failure and returns an error
 * message prefixed with its own name. Whatever the helper returns is encrypted before Login
 * returns it. Only failures in decryption, validation, argument conversion or re-encryption come
 * back as plain text prefixed "Login :".
 */
using System;
using AccountUsers;
using UserMaster;
using Event;
using Guest;
using System.Web.SessionState;
using System.Web;
using ACLs;
using ErrorHandler;

namespace WeddingMgntWCF
{
    public class wcfLogin : IwcfLogin, IRequiresSessionState
    {
        /// <summary>
        /// Backend objects live per service instance; after a call, the helpers read the same
        /// object's ErrorLog (and sometimes ErrorFlag), so each call and its error check must stay
        /// together.
        /// </summary>
        EventMgntXMLJson ocEvent = new EventMgntXMLJson();
        UserAccountJson ocUserAcc = new UserAccountJson();
        GuestXMLJson ocGuest = new GuestXMLJson();
        UserJson ocUser = new UserJson();
        ACL ocACL = new ACL();
        /// <summary>
        /// Carries the parsed request: CheckAndValidateJson fills Function and the argument
        /// properties that the switch in Login reads, so those properties only describe the current
        /// request after validation succeeds in the same call.
        /// </summary>
        Varification ocVerification = new Varification();
        ErrorHandlerClass ocErrror = new ErrorHandlerClass();
        private int cAccountid;

        private readonly HttpContext context;

        /// <summary>
        /// HttpContext.Current is captured when the instance is built; it is null when the service
        /// is not hosted with ASP.NET compatibility.
        /// </summary>
        public wcfLogin()
        {
            context = HttpContext.Current;
        }


        /// <summary>
        /// Order matters: decrypt, then validate (which fills ocVerification), then dispatch on
        /// ocVerification.Function, then encrypt the helper's string; reading properties before
        /// validation would route on stale or empty values.
        /// </summary>
        public string Login(UserInfo objUser)
        {
            try
            {
                string strEvents = string.Empty;
                string uToken = string.Empty;
                // MapPath resolves the folder relative to the current request; the result is used
                // only by the StoreWeddingImage case.
                string strImagePath = HttpContext.Current.Server.MapPath("WeddingImage/");
                // A null result signals failure; ErrorFlag decides whether ErrorLog has detail to
                // put in the thrown message.
                string strJson = ocVerification.DecryptCipherText(objUser.encryptedJson);
                if (strJson == null)
                {
                    if (ocVerification.ErrorFlag)
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    else
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                // Must succeed before the switch, because the switch and every argument below come
                // from properties this call sets.
                bool blnSuc = ocVerification.CheckAndValidateJson(strJson);
                if (!blnSuc)
                {
                    if (ocVerification.ErrorFlag)
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    else
                        throw new Exception("Unknown Exception in CheckAndValidateJson");
                }

                // Matching is exact and case-sensitive, and there is no default case: a Function
                // of "eventlist" or an unknown name leaves strEvents empty, so an encrypted empty
                // string is returned rather than an error.
                switch (ocVerification.Function)
                {
                    case "EventList":
                        strEvents = EventList();
                        break;
                    case "CountryList":
                        strEvents = GetCountryList();
                        break;
                    case "SignUp":
                        // Convert turns a null text into 0 or DateTime.MinValue, while non-numeric
                        // or unparsable text throws FormatException; that exception reaches the
                        // outer catch and returns plain "Login :" text instead of an encrypted
                        // reply.
                        strEvents = StoreAccountDetails(ocVerification.FirstName, ocVerification.LastName, Convert.ToDateTime(ocVerification.dob), ocVerification.mobileno, ocVerification.emailAddress, ocVerification.Address, Convert.ToInt32(ocVerification.Gender), Convert.ToInt32(ocVerification.ParentId), Convert.ToInt32(ocVerification.AdultStatus), ocVerification.DialingCode, ocVerification.Password);
                        break;
                    case "CountryLike":
                        strEvents = GetCountryLike(ocVerification.Text);
                        break;
                    case "MobileOTPGenrate":
                        strEvents = MobileOTPGenrate(ocVerification.mobileno, ocVerification.DialingCode);
                        break;
                    case "MobileOTPVerify":
                        strEvents = MobileOTPVerify(ocVerification.mobileno, ocVerification.OTP, ocVerification.DialingCode);
                        break;
                    case "ModuleListJson":
                        strEvents = ModuleListJson(Convert.ToInt32(ocVerification.RoleId), Convert.ToInt32(ocVerification.UserId), Convert.ToInt32(ocVerification.EventId));
                        break;
                    case "AclFunctionJson":
                        strEvents = AclFunctionJson(Convert.ToInt32(ocVerification.RoleId), Convert.ToInt32(ocVerification.ModuleId));
                        break;
                    case "WeddingInfoJson":
                        strEvents = GetWeddingInfo(Convert.ToInt32(ocVerification.EventId));
                        break;
                    case "StoreWeddingInfo":
                        strEvents = StoreWeddingInfo(ocVerification.WeddingName, Convert.ToDateTime(ocVerification.WeddingDate), Convert.ToDouble(ocVerification.WeddingBudget), Convert.ToInt32(ocVerification.UserId), ocVerification.OccName, Convert.ToInt32(ocVerification.EventTypeId));
                        break;
                    case "UpdateWeddingInfo":
                        // The caller's UserId is what UpdateWeddingInfo receives as the updating
                        // user.
                        strEvents = UpdateWeddingInfo(Convert.ToInt32(ocVerification.WeddinginfoId), ocVerification.WeddingName, Convert.ToDateTime(ocVerification.WeddingDate), Convert.ToDouble(ocVerification.WeddingBudget), Convert.ToInt32(ocVerification.UserId), Convert.ToInt32(ocVerification.EventTypeId));
                        break;
                    case "CheckBrideGroomDetails":
                        strEvents = CheckBrideGroomDetails(Convert.ToInt32(ocVerification.AccountId), ocVerification.ContactNo, Convert.ToInt32(ocVerification.GuestTypeId));
                        break;
                    case "UserHashKeyVerify":
                        strEvents = UserHashKeyVerify(Convert.ToInt32(ocVerification.UserId), ocVerification.HashKey);
                        break;
                    case "StoreWeddingImage":
                        strEvents = StoreWeddingImage(Convert.ToInt32(ocVerification.WeddinginfoId), ocVerification.ImageName, ocVerification.IdString, ocVerification.ImagePart, ocVerification.BaseImage, strImagePath);
                        break;
                    case "GetUserEvent":
                        strEvents = GetUserEvent(Convert.ToInt32(ocVerification.UserId));
                        break;
                    case "StoreUserToken":
                        strEvents = StoreUserToken(Convert.ToInt32(ocVerification.UserId), ocVerification.UserToken);
                        break;
                    case "UserPasswordverify":
                        strEvents = UserPasswordVerify(ocVerification.Email, ocVerification.Password);
                        break; 
                    case "UserOTPVerify":
                        // UserId is passed twice, once as the user id and once as the vCreatedBy
                        // argument.
                        strEvents = UserOTPVerify(Convert.ToInt32(ocVerification.UserId), ocVerification.OTP, ocVerification.emailAddress,ocVerification.FirstName, ocVerification.LastName, Convert.ToInt32(ocVerification.UserId), ocVerification.Password);
                        break;
                    case "SendOTPForget":
                        strEvents = SendOTPForget(ocVerification.Email);
                        break;
                    case "UserOTPVerifyForget":
                        strEvents = UserOTPVerifyForget(Convert.ToInt32(ocVerification.UserId), ocVerification.OTP);
                        break;
                    case "StoreUserPasswordForget":
                        strEvents = StoreUserPasswordForget(Convert.ToInt32(ocVerification.UserId), ocVerification.Password);
                        break;
                }

                // Helper error strings such as "EventList :..." are non-empty, so they are
                // encrypted here like normal results; the client must decrypt the reply before it
                // can tell success from failure.
                string strRetJson = ocVerification.GetEncryptedJson(strEvents);
                if (strRetJson == null)
                {
                    if (ocVerification.ErrorFlag)
                        throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog);
                    else
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                return strRetJson;
            }
            catch (Exception ex)
            {
                // Anything thrown above ends here and is returned unencrypted, so callers see two
                // reply shapes: ciphertext or "Login :" plus a message.
                return "Login :" + ex.Message;
            }
        }


        #region "SignIn and SignUp"
        /// <summary>
        /// Pattern shared by most helpers: an empty backend result becomes an exception carrying
        /// the backend's ErrorLog, which the catch turns into "EventList :" plus that text. For
        /// example, an empty list with ErrorLog "timeout" returns "EventList :timeout". A null
        /// result is not equal to string.Empty and is returned unchanged.
        /// </summary>
        public string EventList()
        {
            try
            {
                string strEvents = ocEvent.GetEventListForSignUpJson();
                if (strEvents == string.Empty)
                {
                    throw new Exception(ocEvent.ErrorLog);
                }
                return strEvents;
            }
            catch (Exception ex)
            {
                return "EventList :" + ex.Message;
            }
        }

        public string GetCountryList()
        {
            try
            {

                string strCuntry = ocUserAcc.GetCountryListJson();
                if (strCuntry == string.Empty)
                {
                    throw new Exception(ocUserAcc.ErrorLog);
                }
                return strCuntry;
            }
            catch (Exception ex)
            {
                return "GetCountryList :" + ex.Message;
            }
        }
                
        /// <summary>
        /// Argument order differs from the parameter list: StoreUser takes mobile and email first,
        /// and a fixed 0 is sent between vParentId and vAdultStatus for every sign-up.
        /// </summary>
        public string StoreAccountDetails(string vFirstName, string vLastName, DateTime vdob, string vmobileno, string vemailAddress, string vAddress, int vGenderId, int vParentId, int vAdultStatus, string vDialingCode, string vPassword)
        {
            try
            {        
                string strCont = ocUser.StoreUser(vmobileno, vemailAddress, vFirstName, vLastName, vAddress, vGenderId, vdob, vParentId, 0, vAdultStatus, vDialingCode, vPassword);
                if (strCont == string.Empty)
                {
                    throw new Exception(ocUser.ErrorLog);
                }
                return strCont;
            }
            catch (Exception ex)
            {
                return "StoreAccountDetails :" + ex.Message;
            }
        }

        public string GetCountryLike(string vCountry)
        {
            try
            {
                string strCont = ocUserAcc.GetCountryLikeJson(vCountry);
                if (strCont == string.Empty)
                {
                    throw new Exception(ocUserAcc.ErrorLog);
                }
                return strCont;
            }
            catch (Exception ex)
            {
                return "GetCountryLike :" + ex.Message;
            }
        }

        /// <summary>
        /// This helper throws only when ErrorFlag is set. An empty result with the flag clear is
        /// returned as an empty string, which Login then encrypts as a normal reply.
        /// </summary>
        public string MobileOTPGenrate(string vMobileNumber, string vDialingCode)
        {
            try
            {
                string OTPverify = ocUser.MobileOTPGenrate(vMobileNumber, vDialingCode);
                if (OTPverify == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return OTPverify;
            }
            catch (Exception ex)
            {
                return "MobileOTPGenrate :" + ex.Message;
            }
        }

        /// <summary>
        /// Same ErrorFlag-gated pattern as MobileOTPGenrate: an empty result passes through as an
        /// empty string unless the user backend flagged an error.
        /// </summary>
        public string MobileOTPVerify(string vMobileNumber, string vUOTP, string vDialingCode)
        {
            try {
                string OTPverify = ocUser.MobileOTPVerify(vMobileNumber, vUOTP, vDialingCode);
                if (OTPverify == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return OTPverify;
            }
            catch (Exception ex)
            {
                return "MobileOTPVerify :" + ex.Message;
            }
        }


        #endregion

        /// <summary>
        /// Any empty result counts as failure here, so an empty module list is reported as
        /// "ModuleListJson :" plus ErrorLog.
        /// </summary>
        public string ModuleListJson(int vRoleId, int vUserId, int vEventId)
        {
            try
            {
                string strAccLog = ocACL.GetModuleListJson(vRoleId, vUserId, vEventId);
                if (strAccLog == string.Empty)
                {
                    throw new Exception(ocACL.ErrorLog);
                }
                return strAccLog;
            }
            catch (Exception ex)
            {
                return "ModuleListJson :" + ex.Message;
            }
        }


        /// <summary>
        /// The permission JSON for one role and module comes straight from the ACL backend; an
        /// empty answer is reported as a failure, not as "no functions".
        /// </summary>
        public string AclFunctionJson(int vRoleId, int vModuleId)
        {
            try
            {
                string strAccLog = ocACL.GetAclFunctionJson(vRoleId, vModuleId);
                if (strAccLog == string.Empty)
                {
                    throw new Exception(ocACL.ErrorLog);
                }
                return strAccLog;
            }
            catch (Exception ex)
            {
                return "AclFunctionJson :" + ex.Message;
            }
        }

        /// <summary>
        /// Unlike the OTP helpers, an empty result here always becomes an error message, whether or
        /// not ErrorFlag is set.
        /// </summary>
        public string GetWeddingInfo(int vEventId)
        {
            try
            {
                string strJson = ocUser.GetWeddingInfo(vEventId);
                if (strJson == string.Empty)
                {
                    throw new Exception(ocUser.ErrorLog);
                }
                return strJson;
            }
            catch (Exception ex)
            {
                return "GetWeddingInfo :" + ex.Message;
            }
        }

        /// <summary>
        /// The result string comes unchanged from the user backend; Login supplies UserId as the
        /// owner and EventTypeId as the event type.
        /// </summary>
        public string StoreWeddingInfo(string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vUserId, string vOccName, int vEventTypeId)
        {
            try
            {
                string strJson = ocUser.StoreWeddingInfo(vWeddingName, vWeddingDate, vWeddingBudget, vUserId, vOccName, vEventTypeId);
                if (strJson == string.Empty)
                {
                    throw new Exception(ocUser.ErrorLog);
                }
                return strJson;
            }
            catch (Exception ex)
            {
                return "StoreWeddingInfo :" + ex.Message;
            }
        }

        /// <summary>
        /// vWedInfoId selects the record to change; the remaining values are written as supplied by
        /// the user backend.
        /// </summary>
        public string UpdateWeddingInfo(int vWedInfoId, string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vUpdtaedBy, int vEventTypeId)
        {
            try
            {
                string strJson = ocUser.UpdateWeddingInfo(vWedInfoId, vWeddingName, vWeddingDate, vWeddingBudget, vUpdtaedBy, vEventTypeId);
                if (strJson == string.Empty)
                {
                    throw new Exception(ocUser.ErrorLog);
                }
                return strJson;
            }
            catch (Exception ex)
            {
                return "UpdateWeddingInfo :" + ex.Message;
            }
        }

        /// <summary>
        /// The guest backend does the lookup by account, phone number and guest type; an empty
        /// reply is treated as failure.
        /// </summary>
        public string CheckBrideGroomDetails(int vAccountId, string vPhoneNumber, int vGuestTypeId)
        {
            try
            {
                string strJson = ocGuest.CheckBrideGroomDetails(vAccountId, vPhoneNumber, vGuestTypeId);
                if (strJson == string.Empty)
                {
                    throw new Exception(ocGuest.ErrorLog);
                }
                return strJson;
            }
            catch (Exception ex)
            {
                return "CheckBrideGroomDetails :" + ex.Message;
            }
        }

        /// <summary>
        /// ErrorFlag-gated: an empty result without the flag is returned as empty, so a failed hash
        /// check without a logged error reaches the client as an encrypted empty string.
        /// </summary>
        public string UserHashKeyVerify(int vUserId, string vHashKey)
        {
            try {
                string OTPverify = ocUser.UserHashKeyVerify(vUserId, vHashKey);
                if (OTPverify == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return OTPverify;
            }
            catch (Exception ex)
            {
                return "UserHashKeyVerify :" + ex.Message;
            }
        }

        /// <summary>
        /// The image name, id string, part and base data go to the event backend unchanged together
        /// with the mapped WeddingImage folder; writing the file is left to that backend.
        /// </summary>
        public string StoreWeddingImage(int vWeddingInfoId, string vImageName, string IdString, string ImagePart, string vBaseImage, string vImgPath)
        {
            try
            {
                string strRetMsg = ocEvent.StoreWeddingImage(vWeddingInfoId, vImageName, IdString, ImagePart, vBaseImage, vImgPath);
                if (strRetMsg == string.Empty)
                {
                    if (ocEvent.ErrorFlag)
                    {
                        throw new Exception(ocEvent.ErrorLog);
                    }
                }
                return strRetMsg;
            }
            catch (Exception ex)
            {
                return "StoreWeddingImage :" + ex.Message;
            }
        }

        /// <summary>
        /// Any empty result, including a user with no events, is reported as "GetUserEvent :" plus
        /// the user backend's ErrorLog.
        /// </summary>
        public string GetUserEvent(int vUserId)
        {
            try
            {
                string strLoveStory = ocUser.GetUserEvent(vUserId);
                if (strLoveStory == string.Empty)
                {
                    throw new Exception(ocUser.ErrorLog);
                }
                return strLoveStory;
            }
            catch (Exception ex)
            {
                return "GetUserEvent :" + ex.Message;
            }
        }

        /// <summary>
        /// Uses the ErrorFlag-gated pattern, so an empty reply without a flagged error is passed on
        /// as empty.
        /// </summary>
        public string StoreUserToken(int vUserId, string vToken)
        {
            try
            {
                string strRetMsg = ocUser.StoreUserToken(vUserId, vToken);
                if (strRetMsg == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return strRetMsg;
            }
            catch (Exception ex)
            {
                return "StoreUserToken :" + ex.Message;
            }
        }

        /// <summary>
        /// The email and password go to the user backend as received; the helper only maps an
        /// empty, flagged result to an error message.
        /// </summary>
        public string UserPasswordVerify(string vEmail, string vPassword)
        {
            try
            {
                string strRetMsg = ocUser.UserPasswordVerify(vEmail, vPassword);
                if (strRetMsg == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return strRetMsg;
            }
            catch (Exception ex)
            {
                return "UserPasswordVerify :" + ex.Message;
            }
        }

        /// <summary>
        /// vCreatedBy receives the same value as vUserId when called from Login.
        /// </summary>
        public string UserOTPVerify(int vUserId, string vUOTP, string vUserEmail, string vFirstName, string vLastName, int vCreatedBy, string vPassword)
        {
            try
            {
                string strRetMsg = ocUser.UserOTPVerify(vUserId, vUOTP, vUserEmail, vFirstName, vLastName, vCreatedBy, vPassword);
                if (strRetMsg == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return strRetMsg;
            }
            catch (Exception ex)
            {
                return "UserOTPVerify :" + ex.Message;
            }
        }

        /// <summary>
        /// Same ErrorFlag-gated handling as the other OTP helpers; the OTP itself is produced by
        /// the user backend.
        /// </summary>
        public string SendOTPForget(string vEmail)
        {
            try
            {
                string strRetMsg = ocUser.SendOTPForget(vEmail);
                if (strRetMsg == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return strRetMsg;
            }
            catch (Exception ex)
            {
                return "SendOTPForget :" + ex.Message;
            }
        }

        /// <summary>
        /// Returns the user backend's verdict on the OTP; an empty, unflagged result is passed
        /// through as empty.
        /// </summary>
        public string UserOTPVerifyForget(int vUserId, string vUOTP)
        {
            try
            {
                string strRetMsg = ocUser.UserOTPVerifyForget(vUserId, vUOTP);
                if (strRetMsg == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return strRetMsg;
            }
            catch (Exception ex)
            {
                return "UserOTPVerifyForget :" + ex.Message;
            }
        }

        /// <summary>
        /// The new password goes to the user backend unchanged; errors surface only when ErrorFlag
        /// is set.
        /// </summary>
        public string StoreUserPasswordForget(int vUserId, string vPassword)
        {
            try
            {
                string strRetMsg = ocUser.StoreUserPasswordForget(vUserId, vPassword);
                if (strRetMsg == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                return strRetMsg;
            }
            catch (Exception ex)
            {
                return "StoreUserPasswordForget :" + ex.Message;
            }
        }
    }
}
