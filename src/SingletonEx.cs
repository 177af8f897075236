using UnityEngine;

/// <summary>
/// Singleton for MonoBehaviourEx classes; the instance is found or made as Singleton's is.
/// </summary>
public class SingletonEx<T> : MonoBehaviourEx where T : MonoBehaviour
{
    public static T instance
    {
        get
        {
            return Singleton<T>.instance;
        }
    }
}
