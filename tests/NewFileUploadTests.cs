/*
 * Posts raw bytes to the new-file upload service with the file name in the URL path, then checks
 * the file under run/upload/MyFile. One test sends 70000 random bytes and compares them with the
 * stored file.
 */
using System;
using System.IO;
using Xunit;

namespace WeddingMgntWCF.Tests
{
    public class NewFileUploadTests
    {
        static readonly string folder = Path.Combine(Host.Root, "run/upload");

        [Fact]
        public void UploadFileStoresTheExactBytesInMyFile()
        {
            byte[] bytes = new byte[70000];
            new Random().NextBytes(bytes);
            string name = Guid.NewGuid().ToString("N") + ".jpg";

            Assert.Equal("true", Host.Post("wcfNewFileUpload.svc/UploadFile/" + name, bytes));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "MyFile", name)));
        }

        [Fact]
        public void UploadFileWritesNothingOutsideMyFile()
        {
            string name = Guid.NewGuid().ToString("N") + ".txt";

            // %2F is an encoded slash, so the name reads "../name" once decoded; the answer must
            // not be "true", and no file may appear one folder up.
            Assert.NotEqual("true", Host.Post("wcfNewFileUpload.svc/UploadFile/..%2F" + name, new byte[] { 1, 2, 3 }));
            Assert.False(File.Exists(Path.Combine(folder, name)));
        }
    }
}
