/*
 * Declares the data access for reading a business's discount settings, either all of them or one
 * by discount id.
 */
using System.Collections.Generic;

namespace ALROREN.Park.DiscountSet
{
    public interface DiscountSetDao
    {
        List<DiscountSetModel> GetDiscountSetList(int businessID);
        DiscountSetModel GetDiscountSet(int businessID, int discountID);
    }
}
