// Stand-in for 2D Toolkit's tk2dButton: a tap that begins and ends on the button's collider (or a call to Press, or Hold then Release) clicks it:
// its events are raised and its message is sent to its target object. Nothing is drawn; sounds are only "played".
using System.Runtime.CompilerServices;
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	/// <summary>The camera that sees the button; Camera.main when none is set.</summary>
	public Camera viewCamera;
	/// <summary>Receives messageName (with this button as its argument) when the button is clicked.</summary>
	public GameObject targetObject;
	public string messageName = "";
	public AudioClip buttonDownSound, buttonUpSound, buttonPressedSound;
	/// <summary>Sprites shown on this object's tk2dSprite while up, while held and after a click; none when empty.</summary>
	public string buttonDownSprite = "", buttonUpSprite = "", buttonPressedSprite = "";

	// Subscribers are kept outside the component's fields: like Unity, Instantiate copies fields but never delegates,
	// so a copy of a button starts with no subscribers.
	class Handlers { public ButtonHandlerDelegate pressed, autoFire, down, up; }
	static readonly ConditionalWeakTable<tk2dButton, Handlers> handlers = new ConditionalWeakTable<tk2dButton, Handlers>();
	Handlers On { get { return handlers.GetOrCreateValue(this); } }

	public event ButtonHandlerDelegate ButtonPressedEvent { add { On.pressed += value; } remove { On.pressed -= value; } }
	public event ButtonHandlerDelegate ButtonAutoFireEvent { add { On.autoFire += value; } remove { On.autoFire -= value; } }
	public event ButtonHandlerDelegate ButtonDownEvent { add { On.down += value; } remove { On.down -= value; } }
	public event ButtonHandlerDelegate ButtonUpEvent { add { On.up += value; } remove { On.up -= value; } }

	bool held;
	int heldFinger = -2;
	// The finger of Hold: the host's, on the button itself.
	const int HOST_FINGER = -3;

	/// <summary>True while a touch or the mouse holds the button down.</summary>
	public bool pressed { get { return held; } }

	void Awake()
	{
		if (collider == null) gameObject.AddComponent<BoxCollider>();
	}

	void OnDisable() { held = false; heldFinger = -2; }

	/// <summary>A whole tap (down, up, click), as a finger would make it; nothing happens while the button is disabled or inactive.</summary>
	public bool Press()
	{
		if (!this || !enabled || !gameObject.activeInHierarchy) return false;
		Down();
		if (this) Up(true);
		return true;
	}

	/// <summary>A finger put on the button and kept there (down, then auto-fire each frame) until Release; false while the button is disabled or inactive.</summary>
	public bool Hold()
	{
		if (!this || !enabled || !gameObject.activeInHierarchy) return false;
		heldFinger = HOST_FINGER;
		Down();
		return true;
	}

	/// <summary>Lifts the finger of Hold on the button: up, then a click.</summary>
	public void Release()
	{
		if (this && held && heldFinger == HOST_FINGER) Up(true);
	}

	void Update()
	{
		if (held && heldFinger == HOST_FINGER) { AutoFire(); return; }
		Camera cam = viewCamera != null ? viewCamera : Camera.main;
		if (cam == null) return;
		if (Input.touchCount > 0) {
			foreach (Touch t in Input.touches) {
				if (held && t.fingerId != heldFinger) continue;
				if (!held && t.phase == TouchPhase.Began && Over(cam, t.position)) { heldFinger = t.fingerId; Down(); }
				else if (held && (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)) Up(t.phase == TouchPhase.Ended && Over(cam, t.position));
				else if (held) AutoFire();
				if (!this) return;
			}
		} else {
			if (!held && Input.GetMouseButtonDown(0) && Over(cam, Input.mousePosition)) { heldFinger = -1; Down(); }
			else if (held && heldFinger == -1 && Input.GetMouseButtonUp(0)) Up(Over(cam, Input.mousePosition));
			else if (held && heldFinger == -1) AutoFire();
		}
	}

	/// <summary>Whether the ray through the screen point hits this button's collider before any other.</summary>
	bool Over(Camera cam, Vector3 screenPoint)
	{
		Collider mine = collider;
		if (mine == null) return false;
		RaycastHit hit;
		return Physics.Raycast(cam.ScreenPointToRay(screenPoint), out hit, Mathf.Infinity) && hit.collider == mine;
	}

	void Down()
	{
		held = true;
		Sound(buttonDownSound);
		ShowSprite(buttonDownSprite);
		if (On.down != null) On.down(this);
	}

	void AutoFire()
	{
		if (On.autoFire != null) On.autoFire(this);
	}

	void Up(bool click)
	{
		held = false;
		heldFinger = -2;
		Sound(buttonUpSound);
		ShowSprite(buttonUpSprite);
		if (On.up != null) On.up(this);
		if (!click || !this) return;
		Sound(buttonPressedSound);
		ShowSprite(buttonPressedSprite);
		if (targetObject != null && !string.IsNullOrEmpty(messageName))
			targetObject.SendMessage(messageName, this, SendMessageOptions.RequireReceiver);
		if (On.pressed != null) On.pressed(this);
	}

	void Sound(AudioClip clip)
	{
		if (clip != null) AudioSource.PlayClipAtPoint(clip, transform.position);
	}

	void ShowSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName)) return;
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null) sprite.SetSprite(spriteName);
	}
}
