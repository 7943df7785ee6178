/*
 * Gives each component type T its own lazily found static instance. The first Instance access
 * searches loaded objects with FindObjectOfType and caches the result. If none exists, it logs an
 * error, returns null and searches again on the next access.
 */
using UnityEngine;

/// <summary>
/// シングルトンの作字を行う。
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour
    where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));

                if (instance == null)
                {
                    //まあ発生しないだろう
                    Debug.LogError( typeof(T) + "is nothing" );
                }
            }

            return instance;
        }
    }

}
