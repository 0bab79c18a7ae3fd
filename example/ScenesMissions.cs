// The single-player mission scenes, under the names MainMenu loads.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	static void RegisterMissions()
	{
	}
}
