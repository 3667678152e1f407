using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inactive copies of prefabs kept for reuse, one pool per prefab.
/// </summary>
public static class ObjectsPool {
	static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>> ();
	static Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject> ();

	public static void PreLoadInstances (GameObject prefab, int count, Transform parent) {
		for(int i = 0; i < count; i++) {
			GameObject instance = Object.Instantiate (prefab, parent);
			prefabOfInstance [instance] = prefab;
			AddInstance (instance);
		}
	}

	/// <summary>
	/// Hands out a free copy, or a new one when the pool is empty, parented and active.
	/// </summary>
	public static GameObject GetInstance (GameObject prefab, Transform parent) {
		GameObject instance = null;
		Stack<GameObject> pool;
		if(pools.TryGetValue (prefab, out pool)) {
			while(instance == null && pool.Count > 0) {
				instance = pool.Pop ();
			}
		}
		if(instance == null) {
			instance = Object.Instantiate (prefab, parent);
			prefabOfInstance [instance] = prefab;
		}
		instance.transform.SetParent (parent, false);
		instance.SetActive (true);
		return instance;
	}

	/// <summary>
	/// Deactivates the instance and returns it to its prefab's pool.
	/// </summary>
	public static void AddInstance (GameObject instance) {
		instance.SetActive (false);
		GameObject prefab;
		if(!prefabOfInstance.TryGetValue (instance, out prefab)) {
			return;
		}
		Stack<GameObject> pool;
		if(!pools.TryGetValue (prefab, out pool)) {
			pool = new Stack<GameObject> ();
			pools [prefab] = pool;
		}
		if(!pool.Contains (instance)) {
			pool.Push (instance);
		}
	}

	/// <summary>
	/// Forgets the copies of the previous scene.
	/// </summary>
	public static void Clear () {
		pools.Clear ();
		prefabOfInstance.Clear ();
	}
}
