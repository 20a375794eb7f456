/*
 * Plain record of one user action; UploadingInformationRequest fills it and serializes it to JSON,
 * which then travels as the text field of an upload.
 */
namespace AudioRecoding.Help
{
    public class BehaviorRecord
    {
        public string UserId { get; set; }

        public string OperatingTime { get; set; }

        public string InternalNetwork { get; set; }

        public string PublicNetwork { get; set; }

        public string DeviceIdentifier { get; set; }

        public string TextContent { get; set; }

        public string SubsequentActions { get; set; }

        public string AuditStatus { get; set; }
    }

}
