using UnityEngine;

public class TitleScreen : MonoBehaviour {

	public GUISkin buttons;

    public TextMesh centerText;

    public GameManager gameManagerPrefab;

    public float buttonsYPos = 0.8f;
    public float buttonsWidth = 120;
    public float buttonsHeight = 45;
    public float buttonsOffset = 0.1f;
	
	// Use this for initialization
    void Awake()
    {

	}

    // Use this for initialization
    void Start()
    {

	}

    // Update is called once per frame
    void Update()
    {
        // Holding the left mouse button or pressing joystick button 7 loads the Game scene.
        if (Input.GetMouseButton(0) || Input.GetKeyDown(KeyCode.JoystickButton7) ) {
            Application.LoadLevel("Game");
        }

        if (Input.GetKey(KeyCode.Escape)) {
            // Application.Quit is ignored in the editor, so Escape does nothing there.
            Application.Quit();
            return;
        }
    }

}
