/*
 * Builds one page of a query's result rows plus paging metadata. Page takes a 1-based page number
 * and slices the query's Data, while PageInfo derives the page count from item count and page
 * size.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class PageInfo
    {
        [DataMember]
        public int PageNumber { get; set; }
        [DataMember]
        public int PageSize { get; set; }
        [DataMember]
        public int TotalItems { get; set; }
        [DataMember]
        public int TotalPages
        {
            // Rounds up, so 25 items at size 10 give 3 pages. A PageSize of 0 throws
            // DivideByZeroException.
            get => (int)System.Math.Ceiling((decimal) TotalItems / PageSize);
            set {}
        }
    }

    [DataContract]
    public class Page
    {
        public Page(SqlQuery query, int pageNumber, int pageSize)
        {
            PageInfo = new PageInfo()
            {
                PageNumber = pageNumber,
                PageSize = pageSize,
                TotalItems = query.Data.Count()
            };

            // Page 1 skips no rows. Page 3 at size 10 skips 20 rows and takes up to 10.
            Items = query.Data
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .ToArray();
        }

        [DataMember]
        public string QueryId { get; set; }

        [DataMember]
        public object[][] Items { get; set; }

        [DataMember]
        public PageInfo PageInfo { get; set; }
    }
}
