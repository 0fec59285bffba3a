/*
 * Exercises the multipart image upload service end to end. It builds multipart bodies of random
 * bytes by hand, posts them, and then checks the answered JSON, the files written under src, and
 * the database rows. The static sent map holds the last bytes sent under each file name, so
 * AssertStored can compare them with the file on disk; all tests in the class share that map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WeddingMgntWCF.Tests
{
    public class ImageUploadTests
    {
        /// <summary>
        /// Keyed by the file name before any '|', so a later upload under the same name replaces
        /// the expected bytes.
        /// </summary>
        static readonly Dictionary<string, byte[]> sent = new Dictionary<string, byte[]>();

        // POSTs the named files in the form that MyParser reads; answers the service's JSON (null for none).
        static JToken Upload(string query, params string[] names)
        {
            List<byte> body = new List<byte>();
            foreach (string name in names)
            {
                // Random content lets each stored file be matched byte for byte to its upload.
                byte[] bytes = new byte[1000];
                new Random().NextBytes(bytes);
                // Vendor uploads carry extra fields after '|' in the part name, for example
                // "a.jpg|1|0"; only "a.jpg" keys the expected bytes.
                sent[name.Split('|')[0]] = bytes;
                // Headers are written in lower case, and the part name carries the file name that
                // the service stores under.
                body.AddRange(Encoding.ASCII.GetBytes("--b0und4ry\r\ncontent-type: image/jpeg\r\ncontent-disposition: form-data; name=\"" + name + "\"\r\n\r\n"));
                body.AddRange(bytes);
                body.AddRange(Encoding.ASCII.GetBytes("\r\n"));
            }
            // The closing boundary ends with "--"; with no names the body holds only this line.
            body.AddRange(Encoding.ASCII.GetBytes("--b0und4ry--\r\n"));
            string answer = Host.Post("wcfImageUpload.svc/" + query, body.ToArray(), "multipart/form-data; boundary=b0und4ry");
            // The reply is a JSON string wrapping the service's JSON; an empty string means no
            // JSON and maps to null.
            answer = JsonConvert.DeserializeObject<string>(answer);
            return answer == "" ? null : JToken.Parse(answer);
        }

        static void AssertStored(string folder, string name)
        {
            Assert.Equal(sent[name], File.ReadAllBytes(Path.Combine(Host.Root, "src", folder, name)));
        }

        [Fact]
        public void PhotoAlbumIsStoredWithItsCoverAndImages()
        {
            string[] made = Host.NewEvent();
            // The occasion id is taken from the first row the new event answers.
            string occId = (string)Host.Login(new { Function = "WeddingInfoJson", EventId = made[1] })["data"][0]["occid"];
            string query = "StorePhotoAlbumWithImg?AlbumName=Mehendi&OccId=" + occId + "&EventId=" + made[1] + "&UserId=" + made[0] + "&AccessFlag=0";
            JToken album = Upload(query, "cover.jpg");
            Assert.Equal("1", (string)album["success"]);
            string albumId = (string)album["data"];
            AssertStored("AlbumCoverImage/" + albumId, "cover.jpg");
            // Storing the same album a second time is expected to answer success "0".
            Assert.Equal("0", (string)Upload(query, "cover.jpg")["success"]);

            JToken images = Upload("MyUpload?UserId=" + made[0] + "&AlbumId=" + albumId, "a.jpg", "b.jpg");
            // The answer's third element is expected to name b.jpg under the album id, joined by a
            // double slash.
            Assert.EndsWith(albumId + "//b.jpg", (string)images[2]["FileName"]);
            AssertStored("AlbumImage/" + albumId, "a.jpg");
            AssertStored("AlbumImage/" + albumId, "b.jpg");
            // PostgreSQL answers count(*) as a bigint, hence the long 2L.
            Assert.Equal(2L, Host.Sql("SELECT count(*) FROM AlbumImage WHERE AlbumId = @p0", int.Parse(albumId)));
        }

        [Fact]
        public void SaveTheDateImageIsReplacedWithTheOldFileRemoved()
        {
            string[] made = Host.NewEvent();
            string folder = "SaveTheDate/" + made[1];
            // bSTDId=0 and STDId=0 with an empty OldFileName make a new entry, whose STDId comes
            // in the answer's second element.
            string stdId = (string)Upload("MySaveTheDate?EventId=" + made[1] + "&UserId=" + made[0] + "&bSTDId=0&STDId=0&OldFileName=", "first.jpg")[1]["STDId"];
            AssertStored(folder, "first.jpg");

            // With bSTDId=1 the same STDId must come back, the new file must be stored, and the
            // file named by OldFileName must be removed.
            Assert.Equal(stdId, (string)Upload("MySaveTheDate?EventId=" + made[1] + "&UserId=" + made[0] + "&bSTDId=1&STDId=" + stdId + "&OldFileName=first.jpg", "second.jpg")[1]["STDId"]);
            AssertStored(folder, "second.jpg");
            Assert.False(File.Exists(Path.Combine(Host.Root, "src", folder, "first.jpg")));
            Assert.Equal("second.jpg", Host.Sql("SELECT ImageName FROM SaveTheDate WHERE STDId = @p0", int.Parse(stdId)));

            // A new image under the old one's name stays.
            Upload("MySaveTheDate?EventId=" + made[1] + "&UserId=" + made[0] + "&bSTDId=1&STDId=" + stdId + "&OldFileName=second.jpg", "second.jpg");
            AssertStored(folder, "second.jpg");
        }

        [Fact]
        public void VendorImagesAreStoredReplacedAndDeleted()
        {
            // A random vendor id below 1000000 gives each run its own folder and rows; no vendor
            // record is made first.
            int vendorId = new Random().Next(1000000);
            string query = "StoreVendorImg?VendorId=" + vendorId + "&DeleteImgIds=";
            // Each part name is file|flag|ImageId: an ImageId of 0 adds an image, and an existing
            // one is replaced, as the c.jpg upload below shows.
            Upload(query, "a.jpg|1|0", "b.jpg|0|0");
            AssertStored("Vendor/" + vendorId, "a.jpg");
            // Host.Sql answers null when no row matches, which the deletion check relies on.
            Func<string, object> imageId = name => Host.Sql("SELECT ImageId FROM VendorImage WHERE VendorId = @p0 AND ImageName = @p1", vendorId, name);
            object idOfA = imageId("a.jpg"), idOfB = imageId("b.jpg");

            Upload(query, "c.jpg|0|" + idOfB);
            Assert.Equal(idOfB, imageId("c.jpg"));
            // An upload with no file parts and one id in DeleteImgIds is expected to delete image
            // a.
            Upload(query + idOfA);
            Assert.Null(imageId("a.jpg"));
            // Deleting the same id again is expected to answer text containing the not-found
            // message.
            Assert.Contains("No such vendor image", (string)Upload(query + idOfA));
        }

        [Fact]
        public void LoveStoryImageIsStoredAndShown()
        {
            string[] made = Host.NewEvent();
            Upload("StoreLSDImage?EventId=" + made[1] + "&UserId=" + made[0], "us.jpg");
            AssertStored("LoveStory/" + made[1], "us.jpg");
            string details = Host.Call("wcfLoveStory.svc/LoveStorys", new { Function = "GetLSDetails", EventId = made[1], RoleId = "2" });
            // The guest view answers one row whose imageurl is built from Host.Url, the LoveStory
            // folder, the event id and the file name.
            Assert.Equal(Host.Url + "LoveStory/" + made[1] + "/us.jpg", (string)JObject.Parse(details)["data"].Single()["imageurl"]);
        }

        [Fact]
        public void FileNameThatClimbsOutOfItsFolderIsRefused()
        {
            string name = Guid.NewGuid().ToString("N") + ".jpg";
            // A name with "../" must be refused with an answer starting "Error :" and leave no
            // file in the parent folder.
            Assert.StartsWith("Error :", (string)Upload("MyUpload?UserId=1&AlbumId=1", "../" + name));
            Assert.False(File.Exists(Path.Combine(Host.Root, "src/AlbumImage", name)));
            // A name ending in .aspx must be refused in the same way, and no file written.
            Assert.StartsWith("Error :", (string)Upload("MyUpload?UserId=1&AlbumId=1", name + ".aspx"));
            Assert.False(File.Exists(Path.Combine(Host.Root, "src/AlbumImage/1", name + ".aspx")));
        }

        [Fact]
        public void ImageAfterAPlainFieldWithCapitalizedHeadersIsStored()
        {
            byte[] bytes = new byte[1000];
            new Random().NextBytes(bytes);
            string name = Guid.NewGuid().ToString("N") + ".jpg";
            // Capitalized header names, a plain text field before the file, and Content-Type after
            // Content-Disposition: the file must still land under AlbumImage/1.
            List<byte> body = new List<byte>(Encoding.ASCII.GetBytes("--b0und4ry\r\nContent-Disposition: form-data; name=\"caption\"\r\n\r\nOur day\r\n"
                + "--b0und4ry\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\nContent-Type: image/jpeg\r\n\r\n"));
            body.AddRange(bytes);
            body.AddRange(Encoding.ASCII.GetBytes("\r\n--b0und4ry--\r\n"));
            // The answer is ignored; only the stored bytes are checked.
            Host.Post("wcfImageUpload.svc/MyUpload?UserId=1&AlbumId=1", body.ToArray(), "multipart/form-data; boundary=b0und4ry");
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Host.Root, "src/AlbumImage/1", name)));
        }
    }
}
