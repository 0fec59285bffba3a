/*
 * Declares the Login endpoint, a POST whose bare JSON body maps onto UserInfo and carries the
 * encrypted request in encryptedJson; the answer is a JSON string.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WeddingMgntWCF
{
    [ServiceContract]
    public interface IwcfLogin
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Login", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        string Login(UserInfo objUser);
    }

    [DataContract]
    public class UserInfo
    {
        [DataMember]
        public string encryptedJson { get; set; }
    }
}
