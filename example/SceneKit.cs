// The host's scene tools: objects as a scene holds them, and blank placeholders for the art the scripts are handed.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class SceneKit
{
	public static GameObject Make(string name, Transform parent = null, bool active = true, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (tag != null)
			go.tag = tag;
		if (parent != null)
			go.transform.SetParent(parent, false);
		if (!active)
			go.SetActive(false);
		return go;
	}

	public static T Make<T>(string name, Transform parent = null, bool active = true, string tag = null) where T : Component
	{
		return Make(name, parent, active, tag).AddComponent<T>();
	}

	public static Animation Clips(GameObject go, params object[] namesAndLengths)
	{
		Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		for (int i = 0; i + 1 < namesAndLengths.Length; i += 2)
			animation.AddClip((string)namesAndLengths[i], Convert.ToSingle(namesAndLengths[i + 1]));
		return animation;
	}

	// Fills each public field the scene left empty with a blank placeholder of its type, under the component's object.
	public static T Fill<T>(T component) where T : Component
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType;
			if (type.IsArray)
			{
				Array array = (Array)field.GetValue(component);
				if (array == null)
					continue;
				for (int i = 0; i < array.Length; i++)
					if (array.GetValue(i) == null)
						array.SetValue(Placeholder(type.GetElementType(), field.Name + i, component.transform), i);
			}
			else if (IsNull(field.GetValue(component)))
			{
				object value = Placeholder(type, field.Name, component.transform);
				if (value != null)
					field.SetValue(component, value);
			}
		}
		return component;
	}

	static bool IsNull(object value)
	{
		UnityEngine.Object unityObject = value as UnityEngine.Object;
		return value == null || (unityObject is object && unityObject == null);
	}

	static object Placeholder(Type type, string name, Transform parent)
	{
		if (type == typeof(GameObject))
			return Make(name, parent);
		if (type == typeof(Transform))
			return Make(name, parent).transform;
		if (type == typeof(Texture2D) || type == typeof(Texture))
			return new Texture2D(64, 64) { name = name };
		if (type == typeof(Sprite))
			return new Sprite { name = name };
		if (type == typeof(AudioClip))
			return new AudioClip { name = name };
		if (type == typeof(GUIStyle))
			return new GUIStyle();
		if (type == typeof(Text) || type == typeof(Image) || type == typeof(Button) || type == typeof(Slider)
			|| type == typeof(Toggle) || type == typeof(InputField) || type == typeof(AudioSource)
			|| type == typeof(Animation) || type == typeof(ParticleSystem) || type == typeof(Camera)
			|| type == typeof(NavMeshAgent) || type == typeof(Renderer))
			return Make(name, parent).AddComponent(type);
		return null;
	}
}
