/*
 * The four states a face task can be in, Prepare through Failure.
 */
namespace ALROREN.Service.ResultCallback
{
    public enum FaceTaskStatus
    {
        Prepare,
        Doing,
        Success,
        Failure
    }
}
