/*
 * Declares the LoveStorys endpoint, a POST whose bare body binds directly to LoveStoryInfo, so it
 * is {"encryptedJson":...} with no wrapper; the answer is a JSON string.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WeddingMgntWCF
{
    [ServiceContract]
    public interface IwcfLoveStory
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LoveStorys", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        string LoveStorys(LoveStoryInfo objLSM);
    }

    [DataContract]
    public class LoveStoryInfo
    {
        [DataMember]
        public string encryptedJson { get; set; }
    }
}
