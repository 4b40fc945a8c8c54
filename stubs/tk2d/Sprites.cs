// Stand-in for 2D Toolkit (tk2d): sprites, sprite collections and the sprite animator. Sprites keep their
// id and look names up in their collection; there are no images (the host gives blank ones by name).
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>Host: a collection (kept out of the scene) holding blank sprites with these names, ids in order.</summary>
	public static tk2dSpriteCollectionData Create(string name, params string[] spriteNames)
	{
		return Host.MakeAsset(() =>
		{
			tk2dSpriteCollectionData data = new GameObject(name).AddComponent<tk2dSpriteCollectionData>();
			List<tk2dSpriteDefinition> defs = new List<tk2dSpriteDefinition>();
			foreach (string n in spriteNames) defs.Add(new tk2dSpriteDefinition { name = n });
			data.spriteDefinitions = defs.ToArray();
			return data;
		});
	}

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		Debug.LogError("Sprite '" + name + "' not found in collection " + this.name);
		return -1;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;

	public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length) return null;
			return collection.spriteDefinitions[_spriteId];
		}
	}
	public int GetSpriteIdByName(string name) { return collection == null ? -1 : collection.GetSpriteIdByName(name); }
	public void SetSprite(int newSpriteId) { _spriteId = newSpriteId; }
	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; } = new Vector2(50, 50);
}

/// <summary>Plays nothing.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	public virtual void LateUpdate() { UpdateAnimation(Time.deltaTime); }
	public void UpdateAnimation(float deltaTime) { }
}
