using System.Runtime.InteropServices;

namespace IrisVideoPlayerLib
{
    /// <summary>
    /// The player control's coclass as .NET sees it: its default interface _DVideoPlayer together
    /// with its source events. "new VideoPlayer()" creates the registered control through
    /// VideoPlayerClass; the interface GUID is that of _DVideoPlayer.
    /// </summary>
    [ComImport,
    Guid("3C090707-30E0-4440-BD1F-BE22C836EDDD"),
    CoClass(typeof(VideoPlayerClass))]
    public interface VideoPlayer : _DVideoPlayer, _DVideoPlayerEvents_Event
    {
    }

    /// <summary>
    /// The control's class id, the same one AxVideoPlayer hands to AxHost. Everything else is
    /// reached through the VideoPlayer interface the created object is cast to.
    /// </summary>
    [ComImport,
    Guid("3C090707-0DDC-4BBC-839C-EB45113C5A6A"),
    TypeLibType(TypeLibTypeFlags.FControl),
    ClassInterface(ClassInterfaceType.None),
    ComSourceInterfaces(typeof(_DVideoPlayerEvents))]
    public class VideoPlayerClass
    {
    }
}
