/*
 * Declares two events: one that starts interactive mode, and one that carries a VideoEvents value.
 */
using UnityEngine;

public class StartInteractiveModeEvent : GameEvent {
}

public class InteractiveVideoEvent : GameEvent {
    public InteractiveVideoEvent(VideoEvents videoEvent) {
        VideoEvent = videoEvent;
    }
    public VideoEvents VideoEvent { get; private set; }
}
