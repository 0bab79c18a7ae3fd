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

	// A body the ray casts hit: a sphere of radius 0.5 a metre up, within the height of a man.
	public static void Body(GameObject go)
	{
		CapsuleCollider body = go.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0, 1, 0);
		body.radius = 0.5f;
	}

	// Sets a field the scripts of a kind share by name, not through a type.
	public static void SetField(object script, string field, object value)
	{
		script.GetType().GetField(field).SetValue(script, value);
	}
}

// One team's side of a level: the object its places are made under, by name.
public class SceneSide
{
	protected GameObject holder;

	public Transform Spot(string name, Vector3 at)
	{
		Transform spot = SceneKit.Make(name, holder.transform).transform;
		spot.position = at;
		return spot;
	}

	public Transform[] Spots(string field, params Vector3[] places)
	{
		Transform[] spots = new Transform[places.Length];
		for (int i = 0; i < places.Length; i++)
			spots[i] = Spot(field + " " + i, places[i]);
		return spots;
	}

	// SWAT trucks, off until the script sends them in, in a row from the first one's place.
	public GameObject[] Trucks(int count, Vector3 first, Vector3 step, float yaw)
	{
		GameObject[] trucks = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			trucks[i] = Spot("swatTrucks " + i, first + step * i).gameObject;
			trucks[i].transform.eulerAngles = new Vector3(0, yaw, 0);
			trucks[i].SetActive(false);
		}
		return trucks;
	}
}
