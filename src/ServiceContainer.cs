using UnityEngine;

/// <summary>
/// The GameObject that holds agents for the whole run, made on first use.
/// </summary>
public static class ServiceContainer
{
    private static GameObject _gameObject;
    private static Transform _uiHolder;

    public static GameObject gameObject
    {
        get
        {
            if (!_gameObject)
            {
                _gameObject = new GameObject("ServiceContainer");
            }
            return _gameObject;
        }
    }

    public static T AddComponent<T>() where T : Component
    {
        return gameObject.AddComponent<T>();
    }

    public static GameObject Instantiate(GameObject prefab)
    {
        return Object.Instantiate(prefab, gameObject.transform);
    }

    /// <summary>
    /// UI goes under its own holder; with addBeginning the copy comes first among its siblings.
    /// </summary>
    public static GameObject InstantiateUI(GameObject prefab, bool addBeginning)
    {
        if (!_uiHolder)
        {
            _uiHolder = new GameObject("UI").transform;
            _uiHolder.SetParent(gameObject.transform, false);
        }

        var spawn = Object.Instantiate(prefab, _uiHolder);
        if (addBeginning) spawn.transform.SetAsFirstSibling();
        return spawn;
    }
}
