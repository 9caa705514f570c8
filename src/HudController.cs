/*
 * Runs the in-game HUD. It initializes child UIButtons and reacts through the Events bus to button
 * presses, AR on/off, torch support, tracking state, the Escape key and sequence completion.
 * Delayed actions, namely the scene reload to the menu page and the popup reveal, run on a
 * CommandQueue advanced in Update. Assigning a new queue discards whatever was pending. The two
 * torch buttons show opposite states that follow _torchActive.
 */
using UnityEngine;
using Qualcomm.Vuforia;
using UnityEngine.UI;

public class HudController : MonoBehaviour {
	/// <summary>
	/// Seconds waited in returnToMenu before the scene reloads.
	/// </summary>
	private const double MENU_LOAD_DELAY = 0.25;
	public UIButton ExitButton;
	public UIButton HelpButton;
	public UIButton TorchButtonOff;
	public UIButton TorchButtonOn;
	public UIButton ARTarget;
	public UIButton JoinButton;
	public UIButton MaybeLaterButton;
	public Image[] PopupImages;
	private bool _torchActive = false;
	private bool _backButtonDown;
	private bool _hudEnabled = false;
	private CommandLibrary.CommandQueue _queue = new CommandLibrary.CommandQueue();

	void Awake()
	{
		setupButtons();
	}
	void OnEnable()
	{
		Events.instance.AddListener<EnableAREvent>( HandleEnableAREvent );
		Events.instance.AddListener<TorchSupportDeterminedEvent>( HandleTorchSupportDeterminedEvent );
		Events.instance.AddListener<ButtonPressEvent>( HandleButtonPressEvent );
		Events.instance.AddListener<TrackingStateChangedEvent>( HandleTrackingStateChangedEvent );
		Events.instance.AddListener<BackButtonPressedEvent>( HandleBackButtonPressedEvent );
		Events.instance.AddListener<AnimControllerFinishedSequenceEvent>( HandleAnimControllerFinishedSequenceEvent );
		Events.instance.AddListener<TapGestureEvent>( HandleTapGestureEvent );
	}
	void OnDisable()
	{
		Events.instance.RemoveListener<EnableAREvent>( HandleEnableAREvent );
		Events.instance.RemoveListener<TorchSupportDeterminedEvent>( HandleTorchSupportDeterminedEvent );
		Events.instance.RemoveListener<ButtonPressEvent>( HandleButtonPressEvent );
		Events.instance.RemoveListener<TrackingStateChangedEvent>( HandleTrackingStateChangedEvent );
		Events.instance.RemoveListener<BackButtonPressedEvent>( HandleBackButtonPressedEvent );
		Events.instance.RemoveListener<AnimControllerFinishedSequenceEvent>( HandleAnimControllerFinishedSequenceEvent );
		Events.instance.RemoveListener<TapGestureEvent>( HandleTapGestureEvent );
	}
	void Update()
	{
		_queue.Update( Time.deltaTime );
		
		// The latch raises one BackButtonPressedEvent per press however long Escape is held, and
		// key-up releases it.
		if( _backButtonDown == false && Input.GetKeyDown( KeyCode.Escape ) )
		{
			Events.instance.Raise( new BackButtonPressedEvent() );
			_backButtonDown = true;
		}
		else if( Input.GetKeyUp( KeyCode.Escape ) )
		{
			_backButtonDown = false;
		}
	}
	void OnApplicationPause( bool paused )
	{
		// Resets the torch state to off and shows the Off button. The null checks matter because
		// both buttons are nulled when the torch is unsupported.
		if( paused && TorchButtonOn != null && TorchButtonOff != null && _hudEnabled )
		{
			_torchActive = false;
			TorchButtonOff.gameObject.SetActive( true );
			TorchButtonOn.gameObject.SetActive( false );
		}
	}
	private void setupButtons()
	{
		UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>();
		foreach( UIButton button in buttons )
		{
			// GetComponentsInChildren without includeInactive returns only buttons on active
			// objects. When setHudEnabled calls this, only the buttons it just made visible are
			// covered.
			button.Initialize();
		}
	}
	private void setHudEnabled( bool enabled )
	{
		foreach( Transform child in transform )
		{
			// The Unity bool check is false once the torch buttons are destroyed, and those
			// children then fall through to the plain enable.
			if( TorchButtonOn && child.gameObject == TorchButtonOn.gameObject )
			{
				child.gameObject.SetActive( enabled && _torchActive );
			}
			else if( TorchButtonOff && child.gameObject == TorchButtonOff.gameObject )
			{
				child.gameObject.SetActive( enabled && !_torchActive );
			}
			else
			{
				child.gameObject.SetActive( enabled );
			}
		}
		_hudEnabled = enabled;
		setupButtons();
	}
	private void returnToMenu( string returnPage )
	{
		// Replacing the queue cancels any pending popup reveal or earlier menu return.
		_queue = new CommandLibrary.CommandQueue();
		_queue.Enqueue( new CommandLibrary.CommandDelegate[]{ CommandLibrary.Commands.WaitForSeconds( MENU_LOAD_DELAY ) } );
		_queue.Enqueue( new CommandLibrary.CommandDelegate[]{
			CommandLibrary.Commands.Do( delegate() {
				// Load in webview with menu page first...
				PersistantState.WebViewStartPage = returnPage;
				// The start page is stored in PersistantState before the reload, so scene 0 can
				// read it. The events are reset before the level loads.
				Events.ResetEvents();
				Application.LoadLevel( 0 );
			} ),
		} );
	}
	private void setPopupImagesEnabled( bool enabled )
	{
		foreach( Image image in PopupImages )
			image.enabled = enabled;
	}
	private void HandleButtonPressEvent( ButtonPressEvent e )
	{
		// The click sound plays for every button, before the sender is checked.
		audio.Play();
		
		if( e.Sender == ExitButton )
		{
			// Raised before leaving, so listeners such as BallController record the request while
			// the scene is still loaded.
			Events.instance.Raise( new SupressGameSequenceStateSaveEvent( true ) );
			returnToMenu( "mainMenu" );
		}
		if( e.Sender == HelpButton )
		{
			returnToMenu( "helpSlide1" );
		}
		if( e.Sender == JoinButton )
		{
			// Stored in PersistantState so that it is still set after the scene reload.
			PersistantState.SkipBrarazoIntroOnReturn = true;
			returnToMenu( "register" );
		}
		if( e.Sender == MaybeLaterButton )
		{
			setPopupImagesEnabled( false );
			Events.instance.Raise( new StartInteractiveModeEvent() );
		}
		
		if( e.Sender == TorchButtonOn || e.Sender == TorchButtonOff )
		{
			// Either torch button flips the state, and the button for the new state is then shown.
			_torchActive = !_torchActive;
			CameraDevice.Instance.SetFlashTorchMode( _torchActive );
			TorchButtonOn.gameObject.SetActive( _torchActive );
			TorchButtonOff.gameObject.SetActive( !_torchActive );
		}
	}
	private void HandleTorchSupportDeterminedEvent( TorchSupportDeterminedEvent e )
	{
		if( !e.TorchSupported )
		{
			// After this, the null checks in setHudEnabled and OnApplicationPause skip the torch
			// pair.
			Destroy( TorchButtonOn.gameObject );
			TorchButtonOn = null;
			Destroy( TorchButtonOff.gameObject );
			TorchButtonOff = null;
		}
	}
	private void HandleTrackingStateChangedEvent( TrackingStateChangedEvent e )
	{
		// The AR target hint image shows only while no target is tracked.
		ARTarget.gameObject.GetComponent<Image>().enabled = !e.IsTracking;
	}
	private void HandleBackButtonPressedEvent( BackButtonPressedEvent e )
	{
		// The back key leaves for the menu only while the HUD is visible.
		if( _hudEnabled )
		{
			returnToMenu( "mainMenu" );
		}
	}
	private void HandleAnimControllerFinishedSequenceEvent( AnimControllerFinishedSequenceEvent e )
	{
		// The popups appear 2 seconds after the sequence ends. Replacing the queue also drops any
		// pending menu return.
		_queue = new CommandLibrary.CommandQueue();
		_queue.Enqueue( new CommandLibrary.CommandDelegate[]{ CommandLibrary.Commands.WaitForSeconds( 2 ) } );
		_queue.Enqueue( new CommandLibrary.CommandDelegate[]{
			CommandLibrary.Commands.Do( delegate() {
				setPopupImagesEnabled( true );
			} )
		} );
	}
	private void HandleTapGestureEvent( TapGestureEvent e )
	{
		// PopupImages[0].enabled stands for whether the popup is showing, which requires at least
		// one image.
		if( !e.UIEvent && !e.Consumed && PopupImages[0].enabled )
		{
			setPopupImagesEnabled( false );
			Events.instance.Raise( new StartInteractiveModeEvent() );
		}
	}
	private void HandleEnableAREvent( EnableAREvent e )
	{
		// HUD visibility follows the AR state, and the popups are hidden either way.
		setHudEnabled( e.Enable );
		setPopupImagesEnabled( false );
	}
}
