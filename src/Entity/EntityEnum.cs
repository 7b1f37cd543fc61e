/*
 * Groups the status and source-type enums shared by the entity classes, each nested in EntityEnum
 * and numbered from 1. The EnumMember values are the strings StringEnumConverter writes and reads
 * in JSON. BuildStatusEnum and SourceStatusEnum share their first four names and differ only in
 * the fifth.
 */
namespace MewCommon.Entity
{
    public class EntityEnum
    {
        /// <summary>
        /// Used for the status of both Block and File.
        /// </summary>
        public enum UploadStatusEnum
        {
            [System.Runtime.Serialization.EnumMember(Value = "CREATED")]
            Created = 1,
            [System.Runtime.Serialization.EnumMember(Value = "UPLOADING")]
            Uploading = 2,
            [System.Runtime.Serialization.EnumMember(Value = "UPLOADED")]
            Uploaded = 3,
        }

        /// <summary>
        /// Used for Build.Status; the fifth value is ALL_SOURCE_READY, where the source enum has
        /// SOURCE_READY.
        /// </summary>
        public enum BuildStatusEnum
        {
            [System.Runtime.Serialization.EnumMember(Value = "CREATED")]
            Created = 1,
            [System.Runtime.Serialization.EnumMember(Value = "FILEPICKER_UPLOADED")]
            FilepickerUploaded = 2,
            [System.Runtime.Serialization.EnumMember(Value = "GDL_FTP_UPLOADED")]
            GdlFtpUploaded = 3,
            [System.Runtime.Serialization.EnumMember(Value = "GDL_PUBLISHING")]
            GdlPublishing = 4,
            [System.Runtime.Serialization.EnumMember(Value = "ALL_SOURCE_READY")]
            AllSourceReady = 5,
        }

        /// <summary>
        /// ItemSourceData.ToUrls switches on this value to choose whether the source content is
        /// read as Filepicker or Gdl JSON.
        /// </summary>
        public enum SourceTypeEnum
        {
            [System.Runtime.Serialization.EnumMember(Value = "FILEPICKER")]
            Filepicker = 1,
            [System.Runtime.Serialization.EnumMember(Value = "GDL")]
            Gdl = 2,
        }

        /// <summary>
        /// Used for ItemSource.SourceStatus.
        /// </summary>
        public enum SourceStatusEnum
        {
            [System.Runtime.Serialization.EnumMember(Value = "CREATED")]
            Created = 1,
            [System.Runtime.Serialization.EnumMember(Value = "FILEPICKER_UPLOADED")]
            FilepickerUploaded = 2,
            [System.Runtime.Serialization.EnumMember(Value = "GDL_FTP_UPLOADED")]
            GdlFtpUploaded = 3,
            [System.Runtime.Serialization.EnumMember(Value = "GDL_PUBLISHING")]
            GdlPublishing = 4,
            [System.Runtime.Serialization.EnumMember(Value = "SOURCE_READY")]
            SourceReady = 5,
        }
    }
}
