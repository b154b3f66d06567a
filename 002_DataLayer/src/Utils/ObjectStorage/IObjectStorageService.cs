/*
 * Declares object storage calls: a time-limited link for a key, upload of a form file, and rename
 * inside a folder.
 */
using Microsoft.AspNetCore.Http;

namespace DataLayer.Utils.ObjectStorage
{
    public interface IObjectStorageService
    {
        Task<string> GetObject(string key, int minutes);
        Task<dynamic> CreateObject(string path, IFormFile file, string fileName = "", bool isPublic = false);
        Task<dynamic> RenameObject(string folder, string oldName, string newName, bool isPublic = false);
    }
}
