/*
 * Contract for a processor that accepts FaceCouter items and exposes a Count.
 */
namespace ALROREN.Service.ResultCallback
{
    public interface IResultCallbackProcessor
    {
        int Count { get; }
        void AddData(FaceCouter order);

    }
}
