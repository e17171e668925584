/*
 * Plain paging values: page size, current page number and total page count.
 */
namespace ALROREN.Center.Comm.Packets
{
    /// <summary>
    /// 分页信息
    /// </summary>
    public class Pager
    {
        public int PageSize { get; set; }

        public int PageNo { get; set; }

        public int TotalPage { get; set; }
    }
}
