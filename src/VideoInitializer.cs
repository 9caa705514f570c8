/*
 * Each frame, calls InitialiseLoop on every assigned video behaviour whose RunInitLoop flag is
 * set.
 */
using UnityEngine;


public class VideoInitializer : MonoBehaviour {
    public VideoPlaybackBehaviour[] Behaviours;
	
    void Update()
    {
        foreach (VideoPlaybackBehaviour behaviour in Behaviours)
        {
            if (behaviour.RunInitLoop)
                behaviour.InitialiseLoop();
        }
    }
}
