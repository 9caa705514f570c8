/// <summary>
/// Event naming the video playback behaviour whose playback the animation controller finished.
/// </summary>
public class AnimControllerFinishedVideoEvent : GameEvent {
    public AnimControllerFinishedVideoEvent(VideoPlaybackBehaviour targetVideo) {
        TargetVideo = targetVideo;
    }

    public VideoPlaybackBehaviour TargetVideo { get; private set; }
}
