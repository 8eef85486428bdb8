/*
 * Names the kinds of location a template may use; S3 is the only member.
 */
namespace CommonControls.Code.QCEye.Templates {
    public enum LocationType {
        S3
    }
}
