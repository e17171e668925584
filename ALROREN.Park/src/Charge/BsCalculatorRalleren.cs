/*
 * Subclass of BsCalculator that adds no members and only passes its DbContext to the base
 * constructor.
 */
using TordeNia.Common.Data;
using System.Data.Common;

namespace ALROREN.Park.Charge
{
    public class BsCalculatorRalleren : BsCalculator
    {
        public BsCalculatorRalleren(DbContext db)
            : base(db)
        {

        }
    }
}
