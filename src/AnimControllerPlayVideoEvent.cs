/// <summary>
/// Event naming the video playback behaviour the animation controller should play.
/// </summary>
public class AnimControllerPlayVideoEvent : GameEvent {
    public AnimControllerPlayVideoEvent(VideoPlaybackBehaviour targetVideo) {
        TargetVideo = targetVideo;
    }

    public VideoPlaybackBehaviour TargetVideo { get; private set; }
}
