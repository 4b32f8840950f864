using UnityEngine;

/// <summary>
/// Keeps a reference to the component it is attached to. The property is not static, so reading it
/// needs a reference to this component already.
/// </summary>
public class ServerModel : MonoBehaviour {
	
	/////////////////////////////////////////////////////////////////////////////////
	// ServerModel instance                                                        //
	/////////////////////////////////////////////////////////////////////////////////
	public ServerModel instance { get; private set;}
	
	/////////////////////////////////////////////////////////////////////////////////
	// General class methods                                                       //
	/////////////////////////////////////////////////////////////////////////////////
	
	// Awake is called first
	void Awake() {
		// Set in Awake so the property is filled before any Start runs.
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
