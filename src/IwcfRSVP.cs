/*
 * Declares the RSVPS endpoint, a POST whose bare JSON body is RSVPInfo with its single
 * encryptedJson field; the answer is a JSON-formatted string.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WeddingMgntWCF
{
    [ServiceContract]
    public interface IwcfRSVP
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RSVPS", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        string RSVPS(RSVPInfo objRSVP);
    }

    [DataContract]
    public class RSVPInfo
    {
        [DataMember]
        public string encryptedJson { get; set; }
    }
}
