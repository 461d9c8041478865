/*
 * Keeps one live component per subclass T. Awake claims the static slot for the first instance and
 * removes the component from any later one. The Check methods create the instance on demand while
 * none is set, either by adding T to ServiceContainer or by instantiating a Resources prefab. The
 * prefab versions log and return false when the prefab is missing.
 */
using UnityEngine;

public abstract class AgentObject<T> : MonoBehaviour where T : AgentObject<T>
{
    /// <summary>
    /// Static fields of a generic class are separate for each T, so every subclass has its own
    /// instance.
    /// </summary>
    protected static T agent;

    protected AgentObject() { }

    protected void Awake()
    {
        if (agent) Destroy(this);
        else agent = this as T;
    }

    protected static void CheckAgent()
    {
        if (!agent) ServiceContainer.AddComponent<T>();
    }

	protected static bool CheckAgent(string prefab_path)
	{
		if (!agent)
		{
			GameObject prefab_ = Resources.Load<GameObject> (prefab_path);
			if (prefab_) ServiceContainer.Instantiate(prefab_);
			else {
				Debug.LogError (typeof(T) + ": Prefab not found to path " + prefab_path);
				return false;
			}
		}

		return true;
	}

    protected static bool CheckUIAgent(string prefab_path, bool add_beginning = false)
    {
        if (!agent)
        {
            GameObject prefab_ = Resources.Load<GameObject> (prefab_path);
            if (prefab_) ServiceContainer.InstantiateUI(prefab_, add_beginning);
            else {
                Debug.LogError (typeof(T) + ": Prefab not found to path " + prefab_path);
                return false;
            }
        }

        return true;
    }

    public new static void Destroy(Object obj) {
        Destroy(obj, 0f);
    }

    public new static void Destroy(Object obj, float delay) {
        // Only a request for the container's own GameObject is refused and logged.
        if (obj is GameObject && ReferenceEquals(obj, ServiceContainer.gameObject)) {
            Debug.LogError("It is impossible to destroy a service container!");
        } else Object.Destroy(obj, delay);
    }
}
