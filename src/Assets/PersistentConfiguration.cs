/*
 * Keeps one configuration object alive across scene loads, holding the team count and a music
 * toggle on the M key that mutes the main camera's AudioSource. A duplicate created when a scene
 * reloads reapplies the surviving instance's music setting to that scene's camera and destroys
 * itself.
 */
using UnityEngine;

public class PersistentConfiguration : MonoBehaviour {
    private static PersistentConfiguration instance;
    [SerializeField]
    private int teamCount = 2;

    private bool music;

    public static PersistentConfiguration Instance { get { return instance; } }

    void Awake(){
        if (instance != null && instance != this) {
            RefreshMusicActivation();
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        Music = true;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            Music = !Music;
        }
    }

    protected bool Music
    {
        get { return music; }
        set { music = value; RefreshMusicActivation(); }
    }

    public int TeamCount
    {
        get { return teamCount; }
        set { teamCount = value; }
    }

    void RefreshMusicActivation()
    {
        Camera.main.GetComponent<AudioSource>().mute = !Instance.Music;
    }
}
