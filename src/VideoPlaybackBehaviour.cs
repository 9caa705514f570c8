using UnityEngine;

/// <summary>
/// One video on the poster, played through Vuforia's VideoPlayerHelper.
/// </summary>
public class VideoPlaybackBehaviour : MonoBehaviour
{
	public string m_path;

	private VideoPlayerHelper _videoPlayer = new VideoPlayerHelper();
	private bool _runInitLoop = true;

	public VideoPlayerHelper VideoPlayer { get { return _videoPlayer; } }

	// True once the video is loaded, until it is unloaded.
	public bool IsReady { get { return _videoPlayer.GetStatus() != VideoPlayerHelper.MediaState.NOT_READY; } }

	// True until the video has been loaded.
	public bool RunInitLoop { get { return _runInitLoop; } }

	// Playback position in seconds.
	public float Position { get { return _videoPlayer.GetCurrentPosition(); } }

	public void InitialiseLoop()
	{
		if (_videoPlayer.Load(m_path))
			_runInitLoop = false;
	}

	/// <summary>
	/// Stops playback and rewinds; unload also unloads a finished video, which is then not waited
	/// for again.
	/// </summary>
	public void Reset(bool fullScreen, bool unload)
	{
		_videoPlayer.Stop();
		if (unload)
			_videoPlayer.Unload();
	}
}
