/*
 * Wraps an S3 client to upload, rename and hand out temporary links to files in one bucket. The
 * constructor reads the service URL, keys and bucket name from configuration once, and every
 * method then uses that one client. Upload and rename both end by calling GetObject for a
 * 30-minute link, and they report success or failure in an ExpandoObject with StatusCode and
 * Message rather than throwing.
 */
using System.Dynamic;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace DataLayer.Utils.ObjectStorage
{
    /// <summary>
    /// S3-compatible object storage: endpoint, bucket and keys from the ObjectStorage settings,
    /// path-style addressing.
    /// </summary>
    public class ObjectStorageService : IObjectStorageService
    {
        private readonly AmazonS3Client _client;
        private readonly string _bucketName;

        public ObjectStorageService(IConfiguration configuration)
        {
            var config = new AmazonS3Config
            {
                ServiceURL = configuration["ObjectStorage:ServiceURL"],
                ForcePathStyle = true,
                AuthenticationRegion = "us-east-1",
                RequestChecksumCalculation = RequestChecksumCalculation.WHEN_REQUIRED,
                ResponseChecksumValidation = ResponseChecksumValidation.WHEN_REQUIRED
            };
            _client = new AmazonS3Client(configuration["ObjectStorage:AccessKey"], configuration["ObjectStorage:SecretKey"], config);
            _bucketName = configuration["ObjectStorage:BucketName"];
        }

        /// <summary>
        /// A pre-signed GET link to the object, valid for the given minutes.
        /// </summary>
        public async Task<string> GetObject(string key, int minutes)
        {
            return await _client.GetPreSignedURLAsync(new GetPreSignedUrlRequest
            {
                BucketName = _bucketName,
                Key = key,
                Verb = HttpVerb.GET,
                Protocol = _client.Config.ServiceURL.StartsWith("https") ? Protocol.HTTPS : Protocol.HTTP,
                Expires = DateTime.UtcNow.AddMinutes(minutes)
            });
        }

        /// <summary>
        /// Stores the file under path/fileName, or under path itself when no file name is given.
        /// </summary>
        public async Task<dynamic> CreateObject(string path, IFormFile file, string fileName = "", bool isPublic = false)
        {
            dynamic result = new ExpandoObject();
            // Path "docs" with fileName "a.pdf" gives key "docs/a.pdf"; with no fileName the key
            // is just "docs".
            string key = string.IsNullOrEmpty(fileName) ? path : path + "/" + fileName;
            try
            {
                // The stream is disposed when the try block ends, after the upload has finished.
                using var stream = file.OpenReadStream();
                await _client.PutObjectAsync(new PutObjectRequest
                {
                    BucketName = _bucketName,
                    Key = key,
                    InputStream = stream,
                    ContentType = string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType,
                    UseChunkEncoding = false
                });
                result.StatusCode = 200;
                result.Message = "File uploaded successfully.";
                // On success the result also carries Key and a 30-minute Url; on failure it holds
                // only StatusCode 500 and the exception message.
                result.Key = key;
                result.Url = await GetObject(key, 30);
            }
            catch (Exception ex)
            {
                result.StatusCode = 500;
                result.Message = ex.Message;
            }
            return result;
        }

        public async Task<dynamic> RenameObject(string folder, string oldName, string newName, bool isPublic = false)
        {
            dynamic result = new ExpandoObject();
            // An empty folder means keys at the bucket root: folder "" renames "a.png" to "b.png",
            // while folder "x" renames "x/a.png" to "x/b.png".
            string prefix = string.IsNullOrEmpty(folder) ? "" : folder + "/";
            try
            {
                // S3 has no rename, so the object is copied and then the old key deleted; if the
                // delete fails after the copy, both keys remain and the result is 500.
                await _client.CopyObjectAsync(new CopyObjectRequest
                {
                    SourceBucket = _bucketName,
                    SourceKey = prefix + oldName,
                    DestinationBucket = _bucketName,
                    DestinationKey = prefix + newName
                });
                await _client.DeleteObjectAsync(_bucketName, prefix + oldName);
                result.StatusCode = 200;
                result.Message = "File renamed successfully.";
                result.Url = await GetObject(prefix + newName, 30);
            }
            catch (Exception ex)
            {
                result.StatusCode = 500;
                result.Message = ex.Message;
            }
            return result;
        }
    }
}
