/*
 * Two interfaces with the same two members: one reads business all-free records and one updates a
 * time by card in/out ID.
 */
using System.Collections.Generic;

namespace ALROREN.Park.BusinessAllFree
{
    public interface BusinessAllFreeDao
    {
        List<BusinessAllFreeModel> Getbusinessallfree();
        int UpdateMTime(int cardInOutId);
    }

    public interface IBusinessAllFreeService
    {
        List<BusinessAllFreeModel> Getbusinessallfree();
        int UpdateMTime(int cardInOutId);

    }
}
