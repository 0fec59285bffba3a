/*
 * Handles encrypted love-story requests through one entry point, LoveStorys. It decrypts and
 * validates the request with Varification, dispatches on its Function property, and encrypts the
 * chosen helper's string. Each helper wraps one LoveStory backend call and turns an empty result
 * into an error message built from the backend's ErrorLog.
 */
using System;
using System.Collections.Generic;
using LoveStoryMaster;
using System.Web.SessionState;
using ErrorHandler;

namespace WeddingMgntWCF
{
    public class wcfLoveStory : IwcfLoveStory, IRequiresSessionState
    {
        ErrorHandlerClass ocErrror = new ErrorHandlerClass();
        LoveStory ocLS = new LoveStory();
        Varification ocVerification = new Varification();

        /// <summary>
        /// Decrypt, validate and dispatch must run in that order because the switch reads
        /// properties that CheckAndValidateJson sets; only failures outside the helpers return the
        /// plain "LoveStory :" text.
        /// </summary>
        public string LoveStorys(LoveStoryInfo objLSM)
        {
            try
            {
                string strEvents = string.Empty;
                Dictionary<string, string> arrNVC = new Dictionary<string, string>();
                string strJson = ocVerification.DecryptCipherText(objLSM.encryptedJson);
                if (strJson == null)
                {
                    if (ocVerification.ErrorFlag)
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    else
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                bool blnSuc = ocVerification.CheckAndValidateJson(strJson);
                if (!blnSuc)
                {
                    if (ocVerification.ErrorFlag)
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    else
                        throw new Exception("Unknown Exception in CheckAndValidateJson");
                }

                // No default case: an unrecognised Function leaves strEvents empty, and an
                // encrypted empty string is returned.
                switch (ocVerification.Function)
                {
                    case "UpdateLoveStoryText":
                        // Convert.ToInt32 maps null text to 0 and throws on non-numeric text,
                        // which the outer catch returns unencrypted.
                        strEvents = UpdateLoStDetails(Convert.ToInt32(ocVerification.EventId), Convert.ToInt32(ocVerification.UserId), ocVerification.Text);
                        break;
                    case "GetLSDetails":
                        strEvents = GetLSDetails(Convert.ToInt32(ocVerification.EventId), Convert.ToInt32(ocVerification.RoleId));
                        break;
                    case "UpdateLSMStatus":
                        strEvents = UpdateLSMStatus(Convert.ToInt32(ocVerification.EventId), Convert.ToInt32(ocVerification.Status));
                        break;
                }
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
                return "LoveStory :" + ex.Message;
            }
        }

        /// <summary>
        /// The status integer goes to the backend as received; an empty reply becomes an error
        /// message carrying ocLS.ErrorLog.
        /// </summary>
        public string UpdateLSMStatus(int vEventId, int vStatus)
        {
            try
            {
                string strRetValue = ocLS.UpdateLSMStatusJSON(vEventId, vStatus);
                if (strRetValue == string.Empty)
                {
                    throw new Exception(ocLS.ErrorLog);
                }
                return strRetValue;
            }
            catch (Exception ex)
            {
                return "UpdateLoStDetails :" + ex.Message;
            }
        }

        public string UpdateLoStDetails(int vEventId, int vUserId, string vText)
        {
            try
            {
                string strLoveStory = ocLS.UpdateLSDText(vEventId, vUserId, vText);
                if (strLoveStory == string.Empty)
                {
                    throw new Exception(ocLS.ErrorLog);
                }
                return strLoveStory;
            }
            catch (Exception ex)
            {
                return "UpdateLoStDetails :" + ex.Message;
            }
        }

        /// <summary>
        /// vRoleId is passed along with the event so the backend can decide which details to
        /// return; an empty result is reported as failure.
        /// </summary>
        public string GetLSDetails(int vEventId,int vRoleId)
        {
            try
            {
                string strLoveStory = ocLS.GetLSDetailsJSON(vEventId, vRoleId);
                if (strLoveStory == string.Empty)
                {
                    throw new Exception(ocLS.ErrorLog);
                }
                return strLoveStory;
            }
            catch (Exception ex)
            {
                return "UpdateLoStDetails :" + ex.Message;
            }
        }

    }
}
