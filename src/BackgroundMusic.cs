using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps one persistent instance that loops the music clip named for each scene; a scene with no
/// clip of its own lets the music go on.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour
{
    public static BackgroundMusic instance;

    /// <summary>
    /// Music clips by name; OneShotSound leaves these names out of its one-shot sounds.
    /// </summary>
    public Name_Audio bgMusic;

    /// <summary>
    /// For a music clip's name, the build index of the scene that starts it.
    /// </summary>
    [SerializeField]
    private Name_Back_Scene musicScenes;

    private AudioSource audioSource;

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

        audioSource = GetComponent<AudioSource>();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (string clipName in musicScenes.Keys)
        {
            if (musicScenes[clipName] == scene.buildIndex)
            {
                audioSource.clip = bgMusic[clipName];
                audioSource.loop = true;
                audioSource.Play();
                return;
            }
        }
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
