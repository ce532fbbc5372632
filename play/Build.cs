using System;
using UnityEngine;

/// <summary>
/// What the Unity editor would hold as scene and prefab data, made in code: objects are built inactive,
/// given their components and fields, then activated, so each Awake sees the whole object.
/// </summary>
public static class Build
{
	// A scene object at (x, y), child of parent when given. Call Done(go) once its fields are set.
	public static GameObject Object(string name, float x = 0, float y = 0, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	// Activates a scene object built with Object.
	public static GameObject Done(GameObject go)
	{
		go.SetActive(true);
		return go;
	}

	// Turns a finished hierarchy into a prefab asset that Instantiate copies.
	public static T Prefab<T>(T component) where T : Component
	{
		Prefab(component.gameObject);
		return component;
	}

	public static GameObject Prefab(GameObject go)
	{
		EngineHost.MakePrefab(go);
		go.SetActive(true);
		return go;
	}

	// A component with a sprite renderer and an animator, the shape most game objects have.
	public static T Sprite<T>(GameObject go) where T : Component
	{
		go.AddComponent<SpriteRenderer>();
		Animator animator = go.AddComponent<Animator>();
		animator.runtimeAnimatorController = Controller(go.name);
		return go.AddComponent<T>();
	}

	// Missing art is a blank placeholder.
	public static Sprite BlankSprite(int width = 16, int height = 16)
	{
		return UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 1);
	}

	public static Sprite[] BlankSprites(int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) sprites[i] = BlankSprite();
		return sprites;
	}

	// A silent clip of the given length.
	public static AudioClip Clip(string name, float seconds = 1)
	{
		return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
	}

	public static RuntimeAnimatorController Controller(string name)
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.name = name;
		return controller;
	}

	// A MenuText with its TextMesh, as the menus' labels are.
	public static MenuText Text(string name, Transform parent, params string[] paragraph)
	{
		GameObject go = Object(name, 0, 0, parent);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>();
		MenuText text = go.AddComponent<MenuText>();
		text.paragraph = paragraph;
		Done(go);
		return text;
	}

	// A hit box with its edges as offsets from the owner, switched on.
	public static FPHitBox Box(float left, float top, float right, float bottom)
	{
		FPHitBox box = new FPHitBox();
		box.left = left;
		box.top = top;
		box.right = right;
		box.bottom = bottom;
		box.enabled = true;
		return box;
	}

	// A solid box of terrain between two corners.
	public static void Solid(string name, float left, float bottom, float right, float top)
	{
		GameObject go = Object(name, (left + right) * 0.5f, (bottom + top) * 0.5f);
		go.tag = "Terrain Solid";
		go.AddComponent<BoxCollider2D>().size = new Vector2(right - left, top - bottom);
		Done(go);
	}

	// A blank sprite object of that size, under parent when given.
	public static GameObject SpriteObject(string name, float x, float y, Transform parent, int width = 16, int height = 16)
	{
		GameObject go = Object(name, x, y, parent);
		go.AddComponent<SpriteRenderer>().sprite = BlankSprite(width, height);
		return Done(go);
	}
}
