/*
 * Derives from Parameter without adding members, giving a distinct type with the same data.
 */
namespace ALROREN.Park.MCardCharge
{
    public class InfoParameter : Parameter
    {
        public InfoParameter() 
        { 
        }
    }
}
