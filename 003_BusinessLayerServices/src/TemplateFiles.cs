using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services
{
    public static class TemplateFiles
    {
        public static bool IsPdfFile(IFormFile file)
        {
            return file != null && string.Equals(Path.GetExtension(file.FileName), ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores an uploaded template under its folder with a time-stamped name; answers the file
        /// name, or null with the storage error.
        /// </summary>
        public static async Task<(string? fileName, ResponseType? error)> Store(IObjectStorageService objectStorageService, IFormFile file, string folder)
        {
            string fileName = $"{Path.GetFileNameWithoutExtension(file.FileName)}_{DateTime.Now:yyyyMMddHHmmssfff}{Path.GetExtension(file.FileName)}";
            dynamic res = await objectStorageService.CreateObject(folder, file, fileName);
            if (res.StatusCode != 200)
            {
                return (null, new ResponseType { StatusCode = 500, Title = res.Message });
            }
            return (fileName, null);
        }
    }
}
