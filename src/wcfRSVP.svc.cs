/*
 * Handles encrypted RSVP requests through one entry point, RSVPS. It decrypts the request, has
 * Varification parse and validate it into properties, dispatches on Function to one helper, and
 * encrypts the result. Each helper wraps one RSVPJson call, and an empty string from the backend
 * always becomes an error message. Errors raised outside the helpers return plain text prefixed
 * "RSVPS :".
 */
using System;
using System.Collections.Generic;
using RSVP;
using System.Web.SessionState;
using System.Web;

namespace WeddingMgntWCF
{
    public class wcfRSVP : IwcfRSVP, IRequiresSessionState
    {
        RSVPJson ocRSVP = new RSVPJson();
        Varification ocVerification = new Varification();

        public string RSVPS(RSVPInfo objRSVP)
        {
            try
            {
                string strEvents = string.Empty;
                string strImagePath = HttpContext.Current.Server.MapPath("GuestImage/");
                Dictionary<string, string> arrNVC = new Dictionary<string, string>();
                string cJson = string.Empty;
                string strJson = ocVerification.DecryptCipherText(objRSVP.encryptedJson);
                if (strJson == null)
                {
                    if (ocVerification.ErrorFlag)
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    else
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                // Validation fills the properties the switch reads, so it must succeed before
                // dispatch.
                bool blnSuc = ocVerification.CheckAndValidateJson(strJson);
                if (!blnSuc)
                {
                    if (ocVerification.ErrorFlag)
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    else
                        throw new Exception("Unknown Exception in CheckAndValidateJson");
                }
                // Exact, case-sensitive match with no default: an unknown Function yields an
                // encrypted empty string.
                switch (ocVerification.Function)
                {
                    case "GetRSVPTemplateColumn":
                        // The request's AccountId arrives in the helper's vEventId parameter;
                        // OccId and AccountId are passed without Convert, as are Flag and
                        // RSVPSchId below.
                        strEvents = GetRSVPTemplateColumn(ocVerification.OccId, ocVerification.AccountId);
                        break;
                    case "StoreRSVPEventTemp":
                        strEvents = StoreRSVPEventTemp(ocVerification.AccountId, ocVerification.cComment, Convert.ToInt32(ocVerification.UserId), ocVerification.Flag);
                        break;
                    case "GetRSVPEventTemp":
                        strEvents = GetRSVPEventTemp(ocVerification.AccountId, ocVerification.Flag);
                        break;
                    case "UpdateRSVPEventTemp":
                        strEvents = UpdateRSVPEventTemp(Convert.ToInt32(ocVerification.ETempId), ocVerification.AccountId, ocVerification.cComment);
                        break;
                    case "RSVPEntryPoint":
                        // RSVPSchId is passed in the position named ParentId.
                        strEvents = RSVPEntryPoint(ocVerification.CurrentJson, ocVerification.AccountId, Convert.ToInt32(ocVerification.UserId), ocVerification.RSVPSchId, ocVerification.Flag);
                        break;
                    case "GetRSVPSchedule":
                        strEvents = GetRSVPSchedule(ocVerification.AccountId, ocVerification.Flag);
                        break;
                    case "UpdateRSVPSchduleStatus":
                        strEvents = UpdateRSVPSchduleStatus(ocVerification.RSVPSchId);
                        break;
                }

                // Helper error strings are non-empty, so they are encrypted like normal results.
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
                return "RSVPS :" + ex.Message;
            }
        }

        /// <summary>
        /// vOccIds is a string passed unchanged to the backend; an empty result is reported with
        /// ocRSVP.ErrorLog.
        /// </summary>
        public string GetRSVPTemplateColumn(string vOccIds, int vEventId)
        {
            try
            {
                string strRSVPT = ocRSVP.GetRSVPTemplateColumn(vOccIds, vEventId);
                if (strRSVPT == string.Empty)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                return strRSVPT;
            }
            catch (Exception ex)
            {
                return "GetRSVPTemplateColumn :" + ex.Message;
            }
        }

        /// <summary>
        /// A fixed fifth argument of 3 is sent with every store request.
        /// </summary>
        public string StoreRSVPEventTemp(int vEventId, string vRSVPTemplate, int vCreatedBy, int vFlag)
        {
            try
            {
                string strRetValue = ocRSVP.StoreRSVPEventTemp(vEventId, vRSVPTemplate, vCreatedBy, vFlag, 3);
                if (strRetValue == string.Empty)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                return strRetValue;
            }
            catch (Exception ex)
            {
                return "StoreRSVPEventTemp :" + ex.Message;
            }
        }

        /// <summary>
        /// vFlag is forwarded unchanged; an empty template result counts as failure.
        /// </summary>
        public string GetRSVPEventTemp(int vEventId, int vFlag)
        {
            try
            {
                string strRSVPET = ocRSVP.GetRSVPEventTemp(vEventId, vFlag);
                if (strRSVPET == string.Empty)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                return strRSVPET;
            }
            catch (Exception ex)
            {
                return "GetRSVPEventTemp :" + ex.Message;
            }
        }

        /// <summary>
        /// vEventTempId identifies the template to replace with vRSVPTemplate for the given event.
        /// </summary>
        public string UpdateRSVPEventTemp(int vEventTempId, int vEventId, string vRSVPTemplate)
        {
            try
            {
                string strRetValue = ocRSVP.UpdateRSVPEventTemp(vEventTempId, vEventId, vRSVPTemplate);
                if (strRetValue == string.Empty)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                return strRetValue;
            }
            catch (Exception ex)
            {
                return "UpdateRSVPEventTemp :" + ex.Message;
            }
        }

        /// <summary>
        /// The JSON text from CurrentJson reaches the backend unparsed; all processing of it
        /// happens in RSVPJson.
        /// </summary>
        public string RSVPEntryPoint(string vRSVPJson, int vEventId, int vUserId, int ParentId, int vFlag)
        {
            try
            {
                string strRetValue = ocRSVP.RSVPEntryPoint(vRSVPJson, vEventId, vUserId, ParentId, vFlag);

                if (strRetValue == string.Empty)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                return strRetValue;
            }
            catch (Exception ex)
            {
                return "RSVPEntryPoint :" + ex.Message;
            }
        }

        /// <summary>
        /// vOccGuestFlag receives the request's Flag value; an empty schedule is reported as an
        /// error.
        /// </summary>
        public string GetRSVPSchedule(int vEventId, int vOccGuestFlag)
        {
            try
            {
                string strRetValue = ocRSVP.GetRSVPSchedule(vEventId, vOccGuestFlag);

                if (strRetValue == string.Empty)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                return strRetValue;
            }
            catch (Exception ex)
            {
                return "GetRSVPSchedule :" + ex.Message;
            }
        }

        /// <summary>
        /// Only the schedule id is needed; an empty reply becomes "UpdateRSVPSchduleStatus :" plus
        /// the backend's ErrorLog.
        /// </summary>
        public string UpdateRSVPSchduleStatus(int vRSVPSchId)
        {
            try
            {
                string strRetValue = ocRSVP.UpdateRSVPSchduleStatus(vRSVPSchId);
                if (strRetValue == string.Empty)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                return strRetValue;
            }
            catch (Exception ex)
            {
                return "UpdateRSVPSchduleStatus :" + ex.Message;
            }
        }
    }
}
