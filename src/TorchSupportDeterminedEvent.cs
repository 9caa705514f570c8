/*
 * Event reporting whether the device torch is supported.
 */
using UnityEngine;

public class TorchSupportDeterminedEvent : GameEvent {
    public TorchSupportDeterminedEvent(bool torchSupported) {
        TorchSupported = torchSupported;
    }

    public bool TorchSupported { get; private set; }
}
