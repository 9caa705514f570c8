using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD button: its UI Button's click raises a ButtonPressEvent carrying this button.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIButton : MonoBehaviour
{
	private bool _initialized;

	// A button first activated after the HUD was set up, such as the torch's, wires itself.
	void Awake()
	{
		Initialize();
	}

	// HudController calls this on every HUD enable; the click is connected once only.
	public void Initialize()
	{
		if (_initialized)
			return;
		_initialized = true;
		GetComponent<Button>().onClick.AddListener(() => Events.instance.Raise(new ButtonPressEvent(this)));
	}
}
