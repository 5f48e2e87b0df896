using UnityEngine;
using UnityEngine.SceneManagement;

public class MiscEventHandling : MonoBehaviour {
	// Use this for initialization
	void Start () {
        // Slow motion for the title and end screens. GameManager sets the scale back to 1 when
        // play starts.
        Time.timeScale = 0.07f;
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetKey(KeyCode.Escape)) {
            Application.Quit();
        }

        // Any key or mouse button loads the "Level" scene.
        if (Input.anyKey) {
            LoadLevel();
        }
	}

    public void LoadLevel () {
        SceneManager.LoadScene("Level");
    }
}
