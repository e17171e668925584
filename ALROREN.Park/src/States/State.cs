/*
 * Carries a capacity snapshot: total places and places remaining.
 */
namespace ALROREN.Park.States
{
    public class State
    {
        public long Total { get; set; }
        public long Remain { get; set; }
    }
}
