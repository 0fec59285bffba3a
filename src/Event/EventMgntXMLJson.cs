using System;
using System.IO;
using Common;

namespace Event
{
    public class EventMgntXMLJson : DataAccess
    {
        public string GetEventListForSignUpJson()
        {
            return Try(() => Rows("SELECT EventTypeId, EventTypeName FROM EventType ORDER BY EventTypeId"));
        }

        // The app sends a large image as base64 in parts "k/n"; each is appended to
        // <imgPath><idString>.part, and the last decodes the whole into <imgPath><id>/<imageName>.
        // Names that hold a folder, and image names with no image extension, are refused.
        public string StoreWeddingImage(int vWeddingInfoId, string vImageName, string vIdString, string vImagePart, string vBaseImage, string vImgPath)
        {
            return Try(() =>
            {
                if ((vImageName + vIdString).IndexOfAny(new[] { '/', '\\' }) >= 0 || !clsComman.IsImageName(vImageName))
                    return Refuse("Invalid file name: " + vImageName);
                string[] strPart = vImagePart.Split('/');
                string strFolder = vImgPath + vWeddingInfoId + "/";
                string strPartFile = vImgPath + vIdString + ".part";
                Directory.CreateDirectory(strFolder);
                File.AppendAllText(strPartFile, vBaseImage);
                if (strPart[0] != strPart[1])
                    return Answer(strPart[0]);
                File.WriteAllBytes(strFolder + vImageName, Convert.FromBase64String(File.ReadAllText(strPartFile)));
                File.Delete(strPartFile);
                Execute("UPDATE WeddingInfo SET WeddingImage = @p1 WHERE WeddingInfoId = @p0", vWeddingInfoId, vImageName);
                return Answer(new clsComman().GetURL() + "WeddingImage/" + vWeddingInfoId + "/" + vImageName);
            });
        }
    }
}
