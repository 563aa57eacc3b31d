/*
 * Numeric codes that identify message kinds, cast into Message.DataType, and outcome codes that
 * the response models carry in Result.
 */
namespace AppLauncherHubModule.Constants
{
    public enum Commands
    {
        WelvoDexLaunchRequest = 1,
        WelvoDexLaunchResponse = 2,
        StopWelvoDexRequest = 3,
        StopWelvoDexResponse = 4,
        UiDataRequest = 5,
        UiDataResponse = 6,
    }

    public enum WelvoDexResult
    {
        Unknown = 0,
        Success = 1,
        AlreadyStarted = 2,
        AlreadyStopped = 3,
        InternalServerError = 4,
        Error = 5
    }
}
