/*
 * Builds the ResponseType answers the repositories return: either a plain status with a title and
 * optional data, or one page of a query with its paging counts.
 */
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Utils
{
    /// <summary>
    /// Zero-based paging in the shape the repositories answer with; an empty page is 404.
    /// </summary>
    public static class Paging
    {
        public static async Task<ResponseType> PageAsync<T>(IQueryable<T> query, int pageNo, int pageSize, string itemsName, string title, Func<T, Task<object>>? shape = null)
        {
            int totalCount = await query.CountAsync();
            // Counts the whole query first, then fetches one page: pageNo 2 with pageSize 10 skips
            // 20 rows and takes up to 10.
            var items = await query.Skip(pageNo * pageSize).Take(pageSize).ToListAsync();
            if (items.Count == 0)
            {
                return new ResponseType
                {
                    StatusCode = 404,
                    Title = "Data not found."
                };
            }

            var shaped = new List<object>();
            foreach (var item in items)
            {
                // When a shape function is given, each item is awaited through it one at a time,
                // in order.
                shaped.Add(shape == null ? item : await shape(item));
            }

            return new ResponseType
            {
                StatusCode = 200,
                Title = title,
                Data = new Dictionary<string, object>
                {
                    ["hasNext"] = totalCount > (pageNo + 1) * pageSize,
                    ["hasPrevious"] = pageNo > 0,
                    ["pageNo"] = pageNo,
                    ["totalCount"] = totalCount,
                    ["totalPages"] = (int)Math.Ceiling(totalCount / (double)pageSize),
                    [itemsName] = shaped
                }
            };
        }

        public static ResponseType Result(int statusCode, string title, object data = null)
        {
            return new ResponseType
            {
                StatusCode = statusCode,
                Title = title,
                Data = data
            };
        }
    }
}
