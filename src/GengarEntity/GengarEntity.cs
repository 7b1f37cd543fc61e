/*
 * Defines the download stage and app status enums, which JSON writes as their EnumMember strings.
 * DownloadStageEnum numbers a preprocess, download and postprocess step, each with a start and an
 * end, and then task success.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MewCommon.GengarEntity
{
    /// <summary>
    /// Values jump from 2 to 5, so 3 and 4 match no member; a stored number is valid only if it
    /// appears here.
    /// </summary>
    public enum DownloadStageEnum
    {
        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_PREPROCESS_STARTED")]
        DownloadPreprocessStarted = 1,
        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_PREPROCESS_ENDED")]
        DownloadPreprocessEnded = 2,
        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_STARTED")]
        DownloadStarted = 5,
        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_ENDED")]
        DownloadEnded = 6,
        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_POSTPROCESS_STARTED")]
        DownloadPostprocessStarted = 7,
        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_POSTPROCESS_ENDED")]
        DownloadPostprocessEnded = 8,
        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_TASK_SUCCEED")]
        DownloadTaskSucceed = 9,
    }

    /// <summary>
    /// Numbering starts at 1, so an unset value of 0 matches neither member.
    /// </summary>
    public enum AppStatusEnum
    {
        [System.Runtime.Serialization.EnumMember(Value = "RUNNING")]
        Running = 1,
        [System.Runtime.Serialization.EnumMember(Value = "CLOSED")]
        Closed = 2,
    }
}
