/*
 * Declares a POST endpoint that takes a file name from the URL path and the file's bytes as the
 * raw body.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WeddingMgntWCF
{
    [ServiceContract]
    public interface IwcfNewFileUpload
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UploadFile/{filename}", ResponseFormat = WebMessageFormat.Json)]
        bool UploadFile(string filename, Stream stream);
    }
}
