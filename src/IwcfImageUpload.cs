/*
 * Declares the REST contract for uploads of album photos, save-the-date images, vendor images and
 * love-story images; each operation is a POST that returns a JSON-formatted string.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WeddingMgntWCF
{
    // Each upload's Stream is the raw body (read by MyParser); the other arguments are in the query string.
    [ServiceContract]
    public interface IwcfImageUpload
    {
        /// <summary>
        /// WCF binds UserId and AlbumId from the query string by the names in braces, and a value
        /// that does not parse as an int fails the request before the operation runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "MyUpload?UserId={UserId}&AlbumId={AlbumId}", ResponseFormat = WebMessageFormat.Json)]
        string MyUpload(Stream stream, int UserId, int AlbumId);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "MySaveTheDate?EventId={EventId}&UserId={UserId}&bSTDId={bSTDId}&STDId={STDId}&OldFileName={OldFileName}", ResponseFormat = WebMessageFormat.Json)]
        string MySaveTheDate(Stream stream, int EventId, int UserId, int bSTDId, int STDId, string OldFileName);

        /// <summary>
        /// The album name travels in the query string like the numeric fields, so the caller must
        /// URL-encode it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "StorePhotoAlbumWithImg?AlbumName={AlbumName}&OccId={OccId}&EventId={EventId}&UserId={UserId}&AccessFlag={AccessFlag}", ResponseFormat = WebMessageFormat.Json)]
        string StorePhotoAlbumWithImg(Stream stream, string AlbumName, int OccId, int EventId, int UserId, int AccessFlag);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "StoreVendorImg?VendorId={VendorId}&DeleteImgIds={DeleteImgIds}", ResponseFormat = WebMessageFormat.Json)]
        string StoreVendorImg(Stream stream, int VendorId, string DeleteImgIds);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "StoreLSDImage?EventId={EventId}&UserId={UserId}", ResponseFormat = WebMessageFormat.Json)]
        string StoreLSDImage(Stream stream, int EventId, int UserId);
    }
}
