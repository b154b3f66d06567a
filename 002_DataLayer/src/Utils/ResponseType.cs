/*
 * The common answer shape: a status code, a title and an optional payload.
 */
namespace DataLayer.Utils
{
    public class ResponseType
    {
        public int StatusCode { get; set; }
        public string Title { get; set; }
        public object Data { get; set; }
    }
}
