/*
 * Data-free event signalling that the intro video should be skipped.
 */
using UnityEngine;

public class SkipIntroVideoEvent : GameEvent {
}
