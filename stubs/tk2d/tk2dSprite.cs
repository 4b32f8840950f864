// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite): each holds which sprite of its
// collection it shows, its colour and scale; nothing is drawn. There is no art, so the collection knows every name.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	// The one sprite collection: a name gets the next id the first time it is asked for.
	static readonly List<string> names = new List<string>();

	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	[SerializeField] int _spriteId = -1;

	/// <summary>The id in the collection of the sprite shown; an id the collection lacks changes nothing.</summary>
	public int spriteId {
		get { return _spriteId < 0 ? 0 : _spriteId; }
		set { SetSprite(value); }
	}

	/// <summary>The name of the sprite shown ("" before any is set).</summary>
	public string spriteName { get { return _spriteId < 0 ? "" : names[_spriteId]; } }

	/// <summary>The id of the sprite with that name; -1 for an empty name.</summary>
	public int GetSpriteIdByName(string name)
	{
		if (string.IsNullOrEmpty(name)) return -1;
		int id = names.IndexOf(name);
		if (id < 0) { id = names.Count; names.Add(name); }
		return id;
	}

	/// <summary>Shows the named sprite; false (and nothing changes) when there is none of that name.</summary>
	public bool SetSprite(string name)
	{
		int id = GetSpriteIdByName(name);
		if (id < 0) return false;
		_spriteId = id;
		return true;
	}

	/// <summary>Shows the sprite with that id; false (and nothing changes) when the collection has none.</summary>
	public bool SetSprite(int id)
	{
		if (id < 0 || id >= names.Count) return false;
		_spriteId = id;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	/// <summary>The size of the sliced sprite, in pixels.</summary>
	public Vector2 dimensions = new Vector2(50, 50);
}
