using UnityEngine;

/// <summary>Small helpers that make scene objects the way an editor scene would hold them.</summary>
public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
	{
		return Obj(name, parent != null ? parent.transform : null, x, y, z);
	}

	/// <summary>An object with a TextMesh.</summary>
	public static TextMesh Text(string name, GameObject parent, string text = "", float x = 0, float y = 0)
	{
		TextMesh t = Obj(name, parent, x, y).AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	/// <summary>A button: a collider and a tk2dUIItem that sends method(arg) to target.</summary>
	public static tk2dUIItem Button(string name, GameObject parent, GameObject target, string method, string arg = null,
		float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		if (parent != null) go.layer = parent.layer;
		go.AddComponent<BoxCollider>();
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		item.SendMessageOnClickArgument = arg;
		return item;
	}

	/// <summary>A sprite with a blank collection holding these names, showing the first.</summary>
	public static tk2dSprite Sprite(GameObject go, params string[] names)
	{
		tk2dSprite s = go.AddComponent<tk2dSprite>();
		s.SetSprite(tk2dSpriteCollectionData.Create(go.name + " sprites", names), 0);
		go.AddComponent<MeshRenderer>();
		return s;
	}

	/// <summary>An orthographic camera; the main one is tagged MainCamera.</summary>
	public static Camera Camera(string name, bool main, float size = 5, int cullingMask = -1, float z = -100)
	{
		GameObject go = Obj(name, (Transform)null, 0, 0, z);
		if (main) go.tag = "MainCamera";
		Camera c = go.AddComponent<Camera>();
		c.orthographicSize = size;
		c.cullingMask = cullingMask;
		return c;
	}

	/// <summary>A blank texture (art is not part of the project).</summary>
	public static Texture Texture(string name, int width = 1, int height = 1)
	{
		return new Texture2D(width, height) { name = name };
	}

	/// <summary>Names 0..count-1 as strings, for collections indexed by number.</summary>
	public static string[] Numbers(int count)
	{
		string[] names = new string[count];
		for (int i = 0; i < count; i++) names[i] = i.ToString();
		return names;
	}
}
