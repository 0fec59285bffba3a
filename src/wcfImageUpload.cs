/*
 * Receives raw multipart request bodies as streams, splits them into file parts with the nested
 * MyParser, and saves each part under a folder named by an album, event or vendor id below a
 * mapped web folder. Each public upload method follows the same path: parse the stream, map a
 * folder through HttpContext.Current, create the subfolder, resolve the target with
 * GetPathInFolder, write the bytes, then record the file through one of the helper objects held in
 * the fields. Replies are JSON built by giveJson. Every public method catches all exceptions, logs
 * them through ocErrror and returns a JSON error instead of rethrowing. Files are written before
 * the matching record call, so a failing call leaves the files already written on disk.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.SessionState;
using Jayrock.Json;
using Jayrock.Json.Conversion;
using LoveStoryMaster;
using Common;
using PhotoAlbum;
using ErrorHandler;
using Event;
using Vendor;

namespace WeddingMgntWCF
{
    /// <summary>
    /// WCF service implementation; the methods need HttpContext.Current to be set, because each one
    /// maps its upload folder through it, and a null context ends in the catch block.
    /// </summary>
    public class wcfImageUpload : IwcfImageUpload, IRequiresSessionState
    {
        /// <summary>
        /// Helper objects created once per service instance and shared by all methods; ocPhoto,
        /// ocSTD, ocVendor and ocLS report failures through their ErrorFlag and ErrorLog members,
        /// which the methods turn into exceptions.
        /// </summary>
        ErrorHandlerClass ocErrror = new ErrorHandlerClass();
        PAXmlJson ocPhoto = new PAXmlJson();
        SaveTheDate ocSTD = new SaveTheDate();
        VendorJson ocVendor=new VendorJson();
        clsComman ocCom = new clsComman();
        LoveStory ocLS = new LoveStory();

        /// <summary>
        /// Splits a multipart body held in one stream into a list of file parts; all work happens
        /// in the constructor, so callers read Success and MyContents straight after construction.
        /// </summary>
        public class MyParser
        {
             ErrorHandlerClass ocErrror = new ErrorHandlerClass();
             /// <summary>
             /// The bool returned by Parse is discarded here; callers must check Success instead.
             /// </summary>
             public MyParser(Stream stream)
            {
                Parse(stream, Encoding.UTF8);
            }
            /// <summary>
            /// True once at least one file part has been extracted, even if a later part makes
            /// Parse fail.
            /// </summary>
            public bool Success { get; private set; }

            /// <summary>
            /// Holds the trimmed content-type of the last file part, since each file part
            /// overwrites it.
            /// </summary>
            public string ContentType
            {
                get;
                private set;
            }

            public string Filename
            {
                get;
                private set;

            }
            public byte[] FileContents
            {
                get;
                private set;
            }

            /// <summary>
            /// Decodes the whole body as UTF-8 text to find boundaries and headers with regexes,
            /// then copies each file body out of the original byte array so that binary data is not
            /// altered by the text decoding.
            /// </summary>
            private bool Parse(Stream stream, Encoding encoding)
            {
                try
                {
                    // Reset first so that an exception in any later step leaves Success false
                    // unless a part was already stored.
                    Success = false;

                    // Read the stream into a byte array
                    byte[] data = ToByteArray(stream);

                    // Created after the stream is read, so if ToByteArray throws, MyContents stays
                    // null.
                    MyContents = new List<MyContent>();


                    // Copy to a string for header parsing
                    string content = Encoding.UTF8.GetString(data);

                    // Byte offset in data where the current part's delimiter starts; each part's
                    // body position is computed relative to it.
                    int startIndex = 0;

                    // The first line of the body is taken as the boundary; a body with no CRLF at
                    // all yields no parts and Success stays false.
                    int firstContent = content.IndexOf("\r\n");

                    if (firstContent > -1)
                    {
                        string delimiter = content.Substring(0, content.IndexOf("\r\n"));


                        // RemoveEmptyEntries drops the empty text before the first boundary; the
                        // closing tail after the last boundary has no content-type and so falls to
                        // the else branch.
                        string[] mulitpleContents = content.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string lines in mulitpleContents)
                        {
                            // Extract the content-type if specified
                            Regex re = new Regex(@"(?<=content\-type:)(.*?)(?=\r\n)", RegexOptions.IgnoreCase);
                            // The lookahead needs a CRLF after the header value, so a content-type
                            // on the last line of a part does not match.
                            Match contenttype = re.Match(lines);


                            // Extract the filename from the content-disposition header
                            re = new Regex(@"(?<=filename\=\"")(.*?)(?=\"")");
                            Match filename = re.Match(lines);



                            // Captures everything after the first name=" up to the end of that
                            // line; the first occurrence in the line is the one that counts.
                            re = new Regex(@"(?<=name\=\"")(.*)");
                            Match name = re.Match(lines);

                            // Where does the header end and the data start?
                            re = new Regex(@"(?<=content\-disposition:)(.*?)(?=\r\n\r\n)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                            // The match runs from after content-disposition: up to the blank line,
                            // so its end marks where the headers stop and the body starts.
                            Match headerEnd = re.Match(lines);


                            // Only parts with both a content-type and a name are treated as files;
                            // plain form fields are skipped but still advance startIndex.
                            if (contenttype.Success && name.Success)
                            {
                                // Keeps only the text after the last backslash, so a value such as
                                // C:\pics\a.jpg" becomes a.jpg".
                                string[] tempfilename = name.Value.Split('\\');
                                string filename2 = tempfilename[tempfilename.Length - 1];
                                ContentType = contenttype.Value.Trim();

                                // The body ends just before CRLF plus the boundary, so that
                                // sequence is searched for in the raw bytes.
                                byte[] boundaryBytes = encoding.GetBytes(("\r\n" + delimiter));

                                int endIndex = 0;
                                int leftOver = 0;

                                // Character positions from the decoded string are used directly as
                                // byte offsets into data. Example: delimiter of 40 chars, headers
                                // ending at char 90 of the part: 90 + 40 + 4 gives 134, the first
                                // body byte after the blank line.
                                int headerEndIndex = headerEnd.Index + headerEnd.Length + delimiter.Length + ("\r\n\r\n").Length;
                                int fileStart = headerEnd.Index + headerEnd.Length + delimiter.Length + ("\r\n\r\n").Length + startIndex;



                                // Searches from the body start, so a boundary that appears earlier
                                // in the data is never picked up.
                                endIndex = IndexOf(data, boundaryBytes, (fileStart));
                                leftOver = endIndex - fileStart;


                                // If no closing boundary was found, endIndex is -1 and leftOver is
                                // negative, so this allocation throws and Parse ends in the catch.
                                byte[] newbuffer = new byte[leftOver];
                                Buffer.BlockCopy(data, fileStart, newbuffer, 0, leftOver);
                                // StringData is the same body decoded as UTF-8, which is only
                                // meaningful for text parts.
                                string stringNewBuffer = Encoding.UTF8.GetString(newbuffer);

                                MyContent objContent = new MyContent();
                                objContent.Data = newbuffer;
                                // Trimming whitespace removes the trailing CR kept by the name
                                // regex, then trailing quotes go: a.jpg" becomes a.jpg.
                                objContent.PropertyName = filename2.Trim().TrimEnd('"');
                                objContent.StringData = stringNewBuffer;

                                MyContents.Add(objContent);


                                // Worked example of the advance below: fileStart 134, endIndex
                                // 1134 gives leftOver 1000, and startIndex becomes 0 + 1000 + 134
                                // + 2 = 1136, the first byte of the next delimiter.
                                Success = true;

                                //increasing the startIndex for next set of data
                                startIndex = startIndex + leftOver + headerEndIndex + "\r\n".Length;

                            }
                            else
                            {
                                //a part that holds no file (a plain field) moves the startIndex on as well
                                startIndex = startIndex + encoding.GetByteCount(delimiter + lines);
                            }

                        }
                    }



                    // Reports true even when no file part was found; Success tells those cases
                    // apart.
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed, so the constructor never throws.
                    ocErrror.GetErrorMessage("parser:" + ex.Message, "Wedding");
                    return false;
                }
            }

            /// <summary>
            /// Byte-wise search for a sequence, returning its start offset at or after startIndex,
            /// or -1 when the end of the array is reached first.
            /// </summary>
            private int IndexOf(byte[] searchWithin, byte[] serachFor, int startIndex)
            {
                int index = 0;
                // Jumps to the next occurrence of the first byte, so the loop only compares from
                // plausible start points.
                int startPos = Array.IndexOf(searchWithin, serachFor[0], startIndex);

                if (startPos != -1)
                {
                    // index counts how many bytes of the pattern have matched from startPos.
                    while ((startPos + index) < searchWithin.Length)
                    {
                        if (searchWithin[startPos + index] == serachFor[index])
                        {
                            index++;
                            if (index == serachFor.Length)
                            {
                                return startPos;
                            }
                        }
                        else
                        {
                            // On a mismatch, scanning for the first byte restarts at the position
                            // where the mismatch happened and the match count is reset.
                            startPos = Array.IndexOf<byte>(searchWithin, serachFor[0], startPos + index);
                            if (startPos == -1)
                            {
                                return -1;
                            }
                            index = 0;
                        }
                    }
                }

                return -1;
            }


            /// <summary>
            /// Reads the stream in 32 KB chunks into memory until Read returns zero, so the whole
            /// body is held in memory at once.
            /// </summary>
            private byte[] ToByteArray(Stream stream)
            {

                byte[] buffer = new byte[32768];
                using (MemoryStream ms = new MemoryStream())
                {
                    while (true)
                    {

                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read <= 0)
                            return ms.ToArray();
                        ms.Write(buffer, 0, read);
                    }
                }
            }



            /// <summary>
            /// File parts in the order they appear in the body; callers iterate it without a null
            /// check, relying on Success being true.
            /// </summary>
            public List<MyContent> MyContents
            {
                get;
                set;
            }
            /// <summary>
            /// One extracted file body together with the name taken from its headers.
            /// </summary>
            public class MyContent
            {
                public byte[] Data { get; set; }

                public string PropertyName { get; set; }

                public string StringData { get; set; }
            }
        }

        /// <summary>
        /// Saves each uploaded part into the album's folder and records it with StoreAlbumImage.
        /// Returns a JSON array that starts with a Success entry followed by one FileName URL per
        /// file, an empty string if parsing found no file, or a JSON error string.
        /// </summary>
        public string MyUpload(Stream stream, int UserId, int AlbumId)
        {
            try
            {
                string sReturnJson = string.Empty;
                List<Dictionary<string, string>> ResultData = new List<Dictionary<string, string>>();
                Dictionary<string, string> ImgData;

                MyParser uploadClass = new MyParser(stream);
                // MapPath resolves the folder relative to the current request's path.
                string ImgUploadingFolder = HttpContext.Current.Server.MapPath("AlbumImage/");

                Dictionary<string, string> resultsuccess = new Dictionary<string, string>();
                // The Success marker is added up front, so it appears in the reply even before any
                // file is processed.
                resultsuccess.Add("Success", "1");
                ResultData.Add(resultsuccess);

                if (uploadClass != null && uploadClass.Success == true)
                {
                    foreach (MyParser.MyContent file in uploadClass.MyContents)
                    {
                        ImgData = new Dictionary<string, string>();

                        // The doubled slash is normalised by Path.GetFullPath inside
                        // GetPathInFolder.
                        string sFullFoldePath = ImgUploadingFolder + "//" + AlbumId;

                        if (!Directory.Exists(sFullFoldePath))
                        {
                            Directory.CreateDirectory(sFullFoldePath);
                        }

                        // Throws ArgumentException for names that escape the folder or fail the
                        // image-name check, which ends the whole upload in the catch block.
                        string imgPath = GetPathInFolder(sFullFoldePath, file.PropertyName);
                        File.WriteAllBytes(imgPath, file.Data);

                        // The public URL is built from the raw part name, not from the resolved
                        // path.
                        imgPath = ocCom.GetURL() + "AlbumImage//" + AlbumId + "//" + file.PropertyName;

                        ImgData.Add("FileName", imgPath);

                        ResultData.Add(ImgData);

                        string PhotoAlbumImgJson = ocPhoto.StoreAlbumImage(AlbumId, file.PropertyName, UserId);

                        // An empty result counts as a failure only when ErrorFlag is set;
                        // otherwise the loop carries on to the next file.
                        if (PhotoAlbumImgJson == string.Empty)
                        {
                            if (ocPhoto.ErrorFlag == true)
                            {
                                throw new Exception(ocPhoto.ErrorLog);
                            }
                        }

                    }

                    sReturnJson = giveJson(ResultData);
                    return sReturnJson;
                }

                // Reached when parsing found no file part, so the caller gets an empty string
                // rather than JSON.
                return sReturnJson;

            }
            catch (Exception exc)
            {
                ocErrror.GetErrorMessage("ErrorLog :" + exc.Message, "Wedding");
                // The error reply is a bare JSON string, not the array shape of a successful
                // reply.
                return giveJson("Error :" + exc.Message);
            }
        }

        /// <summary>
        /// Serialises with Jayrock: the list of dictionaries becomes an array of objects, and a
        /// plain string becomes a JSON string.
        /// </summary>
        string giveJson(object convertme)
        {
            string sReturnJson = JsonConvert.ExportToString(convertme);
            return sReturnJson;
        }

        /// <summary>
        /// Resolves fileName inside folder and rejects any result outside it or not accepted by
        /// clsComman.IsImageName.
        /// </summary>
        private static string GetPathInFolder(string folder, string fileName)
        {
            string baseFull = Path.GetFullPath(folder);
            string full = Path.GetFullPath(Path.Combine(baseFull, fileName));
            // The trailing separator stops prefix matches on sibling folders: with base C:\x\5,
            // the name ..\50\a.jpg resolves to C:\x\50\a.jpg, which does not start with C:\x\5\
            // and is refused.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            // An empty name resolves to the folder itself, which lacks the added separator and is
            // refused as well.
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) || !clsComman.IsImageName(full))
            {
                throw new ArgumentException("Invalid file name: " + fileName);
            }
            return full;
        }
        /// <summary>
        /// Saves each uploaded save-the-date image under the event's folder, records it with
        /// StoreSaveTheDate and adds the returned id as STDId; then deletes OldFileName from that
        /// folder unless a new part carries the same name.
        /// </summary>
        public string MySaveTheDate(Stream stream, int EventId, int UserId, int bSTDId, int STDId, string OldFileName)
        {
            try
            {
                string sReturnJson = string.Empty;
                List<Dictionary<string, string>> ResultData = new List<Dictionary<string, string>>();
                Dictionary<string, string> ImgData;

                MyParser uploadClass = new MyParser(stream);
                string ImgUploadingFolder = HttpContext.Current.Server.MapPath("SaveTheDate/");

                Dictionary<string, string> resultsuccess = new Dictionary<string, string>();
                resultsuccess.Add("Success", "1");
                ResultData.Add(resultsuccess);

                if (uploadClass != null && uploadClass.Success == true)
                {
                    foreach (MyParser.MyContent file in uploadClass.MyContents)
                    {
                        ImgData = new Dictionary<string, string>();

                        // No separator is inserted here, unlike the other methods, so the folder
                        // path relies on the mapped folder ending in one.
                        string sFullFoldePath = ImgUploadingFolder + EventId;

                        if (!Directory.Exists(sFullFoldePath))
                        {
                            Directory.CreateDirectory(sFullFoldePath);
                        }
                        string stdImgPath = GetPathInFolder(sFullFoldePath, file.PropertyName);
                        File.WriteAllBytes(stdImgPath, file.Data);

                        stdImgPath = ocCom.GetURL() + "SaveTheDate//" + EventId + "//" + file.PropertyName;
                        ImgData.Add("FileName", stdImgPath);



                        // The result is a JSON text read below through its Success and data keys.
                        string MyImageId = ocSTD.StoreSaveTheDate(file.PropertyName, EventId, UserId, bSTDId, STDId);

                        if (MyImageId == string.Empty)
                        {
                            if (ocSTD.ErrorFlag == true)
                            {
                                throw new Exception(ocSTD.ErrorLog);
                            }
                        }

                        JsonObject results = JsonConvert.Import<JsonObject>(MyImageId);
                        string success = Convert.ToString(results["Success"]);
                        string data = Convert.ToString(results["data"]);

                        // STDId is added only when the stored result does not report Success as 0.
                        if (success != "0")
                        {
                            ImgData.Add("STDId", data);
                        }

                        ResultData.Add(ImgData);


                    }

                    sReturnJson = giveJson(ResultData);
                }

                // The old file is kept when an uploaded part has the same name, because deleting
                // it would remove the image just written.
                if (OldFileName != string.Empty && uploadClass.Success && !uploadClass.MyContents.Exists(file => file.PropertyName == OldFileName))
                {
                    // The old name passes the same folder and image-name checks, so a name
                    // pointing outside the event folder throws instead of deleting.
                    string SavePath = GetPathInFolder(ImgUploadingFolder + EventId, OldFileName);

                    if (File.Exists(SavePath))
                    {
                        File.Delete(SavePath);
                    }
                }

                return sReturnJson;

            }
            catch (Exception exc)
            {
                ocErrror.GetErrorMessage("MySaveTheDate :" + exc.Message, "Wedding");
                return giveJson("MySaveTheDate :" + exc.Message);
            }

        }



        /// <summary>
        /// Creates an album, optionally saves a cover image into AlbumCoverImage under the new
        /// album id, records the cover, and sets access for AccessFlag 0 or 1. Replies with success
        /// and data keys: success 1 with the album id, or success 0 with the error text.
        /// </summary>
        public string StorePhotoAlbumWithImg(Stream stream, string AlbumName, int OccId, int EventId, int UserId, int AccessFlag)
        {
            try
            {
                // The album is created before anything else, so a failure in a later step leaves
                // the album in place.
                string MyAlbum = ocPhoto.StorePhotoAlbum(AlbumName, OccId, EventId, UserId);

                if (MyAlbum == string.Empty)
                {
                    throw new Exception(ocPhoto.ErrorLog);
                }

                string success = string.Empty;
                string data = string.Empty;

                JsonObject Albumresults = JsonConvert.Import<JsonObject>(MyAlbum);
                // Album results use lowercase success and data keys; missing keys leave the empty
                // defaults.
                if (Albumresults.Contains("success"))
                {
                    success = Convert.ToString(Albumresults["success"]);
                }
                if (Albumresults.Contains("data"))
                {
                    data = Convert.ToString(Albumresults["data"]);
                }

                if (success == "0")
                {
                    throw new Exception(data);
                }

                // A missing or non-numeric data value throws FormatException here, which reaches
                // the catch block.
                int AlbumId = Convert.ToInt32(data);

                string ImgUploadingFolder = HttpContext.Current.Server.MapPath("AlbumCoverImage/");
                string MyCoverImage = string.Empty;
                bool IsFile = false;



                // A null stream skips the upload, and the cover is then recorded with an empty
                // name.
                if (stream != null)
                {
                    MyParser uploadClass = new MyParser(stream);

                    if (uploadClass != null && uploadClass.Success == true)
                    {
                        foreach (MyParser.MyContent file in uploadClass.MyContents)
                        {
                            
                            string sFullFoldePath = ImgUploadingFolder + "//" + AlbumId;

                            if (!Directory.Exists(sFullFoldePath))
                            {
                                Directory.CreateDirectory(sFullFoldePath);
                            }

                            string imgPath = GetPathInFolder(sFullFoldePath, file.PropertyName);
                            File.WriteAllBytes(imgPath, file.Data);

                            imgPath = ocCom.GetURL() + "AlbumCoverImage//" + AlbumId + "//" + file.PropertyName;
                            // When several parts are sent, all are written but only the last
                            // part's name is recorded as the cover.
                            MyCoverImage = file.PropertyName;

                        }


                    }
                }
                // Called whether or not a file was uploaded, and a false result aborts with
                // ocPhoto.ErrorLog.
                IsFile = ocPhoto.StoreAlbumCoverImageNew(AlbumId, MyCoverImage, UserId);

                if (IsFile == false)
                {
                    throw new Exception(ocPhoto.ErrorLog);
                }


                // Any AccessFlag other than 0 or 1 leaves access unchanged and goes straight to
                // the success reply.
                if (AccessFlag == 0 || AccessFlag == 1)
                {
                    string IsPrivate = ocPhoto.StoreAlbumAccessAll(AlbumId, EventId, UserId, AccessFlag);

                    if (IsPrivate == string.Empty)
                    {
                        throw new Exception(ocPhoto.ErrorLog);

                    }

                    // success and data still hold the album result, so a key missing here keeps
                    // the earlier value.
                    JsonObject results = JsonConvert.Import<JsonObject>(IsPrivate);
                    if (results.Contains("success"))
                    {

                        success = Convert.ToString(results["success"]);

                    }
                    if (results.Contains("data"))
                    {
                        data = Convert.ToString(results["data"]);
                    }
                    if (success == "0")
                    {
                        throw new Exception(data);
                    }

                    Dictionary<string, string> resultIDsuccess = new Dictionary<string, string>();
                    resultIDsuccess.Add("success", "1");
                    resultIDsuccess.Add("data", Convert.ToString(AlbumId));


                    return giveJson(resultIDsuccess);

                }
                else
                {
                    Dictionary<string, string> resultIDsuccess = new Dictionary<string, string>();
                    resultIDsuccess.Add("success", "1");
                    resultIDsuccess.Add("data", Convert.ToString(AlbumId));


                    return giveJson(resultIDsuccess);
                }

            }
            catch (Exception exc)
            {
                ocErrror.GetErrorMessage("StorePhotoAlbumWithImg :" + exc.Message, "Wedding");


                // Unlike the other methods, the error reply keeps the success and data object
                // shape used on success.
                Dictionary<string, string> resultIDsuccess = new Dictionary<string, string>();
                resultIDsuccess.Add("success", "0");
                resultIDsuccess.Add("data", "StorePhotoAlbumWithImg :" + exc.Message);
                return giveJson(resultIDsuccess);

            }
        }

        /// <summary>
        /// Saves vendor images, inserting or updating each record, then deletes the image ids
        /// listed in DeleteImgIds. Replies with the same array shape as MyUpload, an empty string
        /// when no file part was parsed, or a JSON error string.
        /// </summary>
        public string StoreVendorImg(Stream stream, int VendorId, string DeleteImgIds)
        {
            try
            {
                // Treating null as empty lets the delete step be skipped with a plain comparison.
                if (DeleteImgIds == null)
                {
                    DeleteImgIds = string.Empty;
                }

                string sReturnJson = string.Empty;
                List<Dictionary<string, string>> ResultData = new List<Dictionary<string, string>>();
                Dictionary<string, string> ImgData;

                MyParser uploadClass = new MyParser(stream);
                string ImgUploadingFolder = HttpContext.Current.Server.MapPath("Vendor/");

                Dictionary<string, string> resultsuccess = new Dictionary<string, string>();
                resultsuccess.Add("Success", "1");
                ResultData.Add(resultsuccess);

                if (uploadClass != null && uploadClass.Success == true)
                {
                    foreach (MyParser.MyContent file in uploadClass.MyContents)
                    {
                        ImgData = new Dictionary<string, string>();

                        string sFullFoldePath = ImgUploadingFolder + "//" + VendorId;

                        if (!Directory.Exists(sFullFoldePath))
                        {
                            Directory.CreateDirectory(sFullFoldePath);
                        }
                        string VImage = file.PropertyName;
                        string OnlyImgName=string.Empty;
                        int Isdefault = 0;
                        int IsUpdate = 0;

                        // The part name carries three pipe-separated fields: image name, default
                        // flag and update id. Example: logo.png|1|0 stores a new default image,
                        // logo.png|0|12 updates record 12; fewer than three fields throws and ends
                        // in the catch.
                        if (VImage != string.Empty)
                        {
                            string[] MyVImages = VImage.Split('|');
                            OnlyImgName = MyVImages[0];
                            Isdefault = Convert.ToInt32(MyVImages[1]);
                            IsUpdate = Convert.ToInt32(MyVImages[2]);
                        }


                        // An empty part name leaves OnlyImgName empty, which GetPathInFolder
                        // refuses.
                        string imgPath = GetPathInFolder(sFullFoldePath, OnlyImgName);
                        File.WriteAllBytes(imgPath, file.Data);

                        imgPath = ocCom.GetURL() + "Vendor//" + VendorId + "//" + OnlyImgName;

                        ImgData.Add("FileName", imgPath);

                        ResultData.Add(ImgData);

                       

                        // An update id of 0 means insert; any other value is passed as the record
                        // to update.
                        if (IsUpdate == 0)
                        {
                            bool MyVendorIMG = ocVendor.StoreVendorImage(VendorId, OnlyImgName, Isdefault);

                            if (MyVendorIMG == false)
                            {
                                throw new Exception(ocVendor.ErrorLog);
                            }
                        }
                        else
                        {
                            bool MyVendorIMGu = ocVendor.UpdateVendorImage(VendorId, IsUpdate, OnlyImgName, Isdefault);

                            if (MyVendorIMGu == false)
                            {
                                throw new Exception(ocVendor.ErrorLog);
                            }

                        }

                    }

                    sReturnJson = giveJson(ResultData);
                }





                // Delete the Image

                if (DeleteImgIds != string.Empty)
                {

                    // Ids are pipe-separated, for example 3|7 deletes images 3 and 7; an empty
                    // entry such as the one after a trailing pipe fails Convert.ToInt32 with a
                    // FormatException.
                    string[] sDeleteIds = DeleteImgIds.Split('|');

                    for (int i = 0; i <= sDeleteIds.Length - 1; i++)
                    {

                        // Deletes run only after every upload succeeded, and they run even when
                        // parsing found no file part.
                        int ImgId = Convert.ToInt32(sDeleteIds[i]);

                        string DeletejsonImgId = ocVendor.DeleteVendorImage(VendorId, ImgId);
                        string success = string.Empty;
                        string data = string.Empty;

                        // A success value of 0 stops the loop, so ids after the failing one are
                        // not deleted.
                        JsonObject results = JsonConvert.Import<JsonObject>(DeletejsonImgId);
                        if (results.Contains("success"))
                        {

                            success = Convert.ToString(results["success"]);

                        }
                        if (results.Contains("data"))
                        {
                            data = Convert.ToString(results["data"]);
                        }

                        if (success == "0")
                        {

                            throw new Exception(data);
                        }

                    }

                }
                
                
                
                // Empty when no file part was parsed, even if deletions were carried out.
                return sReturnJson;

            }
            catch (Exception exc)
            {
                ocErrror.GetErrorMessage("StoreVendorImg :" + exc.Message, "Wedding");
                return giveJson("StoreVendorImg :" + exc.Message);
            }

        }


        /// <summary>
        /// Saves love-story images under the event's folder and records each name with
        /// UpdateLSDImage.
        /// </summary>
        public string StoreLSDImage(Stream stream, int EventId, int UserId)
        {
            try
            {
                string sReturnJson = string.Empty;
                List<Dictionary<string, string>> ResultData = new List<Dictionary<string, string>>();
                Dictionary<string, string> ImgData;

                MyParser uploadClass = new MyParser(stream);
                string ImgUploadingFolder = HttpContext.Current.Server.MapPath("LoveStory/");

                Dictionary<string, string> resultsuccess = new Dictionary<string, string>();
                resultsuccess.Add("Success", "1");
                ResultData.Add(resultsuccess);

                if (uploadClass != null && uploadClass.Success == true)
                {
                    foreach (MyParser.MyContent file in uploadClass.MyContents)
                    {
                        ImgData = new Dictionary<string, string>();

                        string sFullFoldePath = ImgUploadingFolder + "//" + EventId;

                        if (!Directory.Exists(sFullFoldePath))
                        {
                            Directory.CreateDirectory(sFullFoldePath);
                        }
                        string VImage = file.PropertyName;
                        string OnlyImgName = string.Empty;
                

                        if (VImage != string.Empty)
                        {
                            // Only the text before the first pipe is used as the file name; a name
                            // without a pipe is used whole.
                            string[] MyVImages = VImage.Split('|');
                            OnlyImgName = MyVImages[0];
                       
                        }


                        string imgPath = GetPathInFolder(sFullFoldePath, OnlyImgName);
                        File.WriteAllBytes(imgPath, file.Data);

                        imgPath = ocCom.GetURL() + "LoveStory//" + EventId + "//" + OnlyImgName;

                       


                        string MyLS = ocLS.UpdateLSDImage(EventId, OnlyImgName, UserId);

                        // This helper signals failure with null plus ErrorFlag, unlike the
                        // empty-string checks used elsewhere.
                        if (MyLS == null)
                        {
                            if (ocLS.ErrorFlag == true)
                            {
                                throw new Exception(ocLS.ErrorLog);
                            }
                        }

                    }

                    // No FileName entries are added in this method, so a successful reply holds
                    // only the Success marker.
                    sReturnJson = giveJson(ResultData);
                }



                return sReturnJson;

            }
            catch (Exception exc)
            {
                ocErrror.GetErrorMessage("StoreLSDImage :" + exc.Message, "Wedding");
                // As in the other upload methods, the error reply is a bare JSON string prefixed
                // with the method name.
                return giveJson("StoreLSDImage :" + exc.Message);
            }

        }

      
    }
}
