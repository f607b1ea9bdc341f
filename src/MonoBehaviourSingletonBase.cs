/*
 * Keeps one component of type T alive across scene loads. The first instance to Awake claims a
 * static slot, and later ones remove themselves. Because statics are per closed generic type, each
 * T has its own slot. The Instantiate helper finds or creates a named GameObject and adds T, whose
 * Awake then runs this registration.
 */
using UnityEngine;

using Object = UnityEngine.Object;

public class MonoBehaviourSingletonBase<T> : MonoBehaviour where T : Component
{
    protected static T InstanceBase { get; private set; }
    public static bool Instanced { get; protected set; }

    protected bool InDestroying;
    
    protected virtual void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        if (InstanceBase == null)
        {
            InstanceBase = this as T;
            Instanced = true;
        }
        else
        {
            InDestroying = true;
            // An object holding only its Transform and this component is destroyed whole;
            // otherwise only this component goes, so the other components survive.
            if (GetComponents<Component>().Length <= 2)
                Destroy(gameObject);
            else
                Destroy(this);
        }
    }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the flag; destroying a duplicate leaves it set.
        if (InstanceBase == this)
        {
            Instanced = false;
        }
    }

    protected static void Instantiate(string gameObjectName)
    {
        GameObject gameObject = GameObject.Find(gameObjectName);
        if (gameObject == null)
            gameObject = new GameObject(gameObjectName);

        gameObject.AddComponent<T>();
    }
}
