/*
 * When it starts, it loads the Persistent scene and then Level_01 additively on top of the current
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitializeScene : MonoBehaviour
{
    private void Start()
    {
        SceneManager.LoadScene("Persistent", LoadSceneMode.Additive);
        
        SceneManager.LoadScene("Level_01", LoadSceneMode.Additive);
    }
}
