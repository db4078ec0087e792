using UnityEngine;

/// <summary>
/// Keeps one persistent instance and the game settings read from Resources/GameSettings.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public static SettingsManager instance;
    public static GameSettings s;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        s = Resources.Load<GameSettings>("GameSettings");
    }
}
