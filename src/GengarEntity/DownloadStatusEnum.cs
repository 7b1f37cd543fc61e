using System.Runtime.Serialization;

namespace MewCommon.GengarEntity
{
    /// <summary>
    /// Numbering starts at 1, so default(DownloadStatusEnum) is 0 and matches no named state. With
    /// DataContractSerializer, each member is written as its EnumMember text rather than its
    /// number, so renaming a Value breaks stored data.
    /// </summary>
    public enum DownloadStatusEnum
    {
        /// <summary>
        /// Running
        /// </summary>
        [EnumMember(Value = "RUNNING")]Running = 1,

        /// <summary>
        /// Pause
        /// </summary>
        [EnumMember(Value = "PAUSE")]Pause = 2,

        /// <summary>
        /// Completed
        /// </summary>
        [EnumMember(Value = "COMPLETED")]Completed = 3,

        /// <summary>
        /// Failed
        /// </summary>
        [EnumMember(Value = "FAILED")]Failed = 4,

        /// <summary>
        /// Canceled
        /// </summary>
        [EnumMember(Value = "CANCELED")]Canceled = 5,
    }

    /// <summary>
    /// Like the status enum, default is 0 and names no reason; serialized data carries the
    /// EnumMember text, which must stay unchanged.
    /// </summary>
    public enum DownloadTaskFailTypeEnum
    {
        /// <summary>
        /// Not Enough Space
        /// </summary>
        [EnumMember(Value = "NOT_ENOUGH_SPACE")]NotEnoughSpace = 1,

        /// <summary>
        /// beforeDownload Error
        /// </summary>
        [EnumMember(Value = "BEFORE_DOWNLOAD_ERROR")]BeforeDownloadError = 2,

        /// <summary>
        /// afterDownload Error
        /// </summary>
        [EnumMember(Value = "AFTER_DOWNLOAD_ERROR")]AfterDownloadError = 3,

        /// <summary>
        /// File IO Error
        /// </summary>
        [EnumMember(Value = "FILE_IO_ERROR")]FileIOError = 4,

        /// <summary>
        /// Network Error
        /// </summary>
        [EnumMember(Value = "NETWORK_ERROR")]NetworkError = 5,

        /// <summary>
        /// App Running Error
        /// </summary>
        [EnumMember(Value = "APP_RUNNING_ERROR")]AppRunningError = 6

    }
}
