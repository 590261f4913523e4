/*
 * While flagged as the bootstrap scene, every Update queues another load of the build-index-1
 * scene 0.85 seconds later, until that scene replaces this one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoLoad : MonoBehaviour {
    [SerializeField] private bool isBootStrapScene = false;

    private void Update() {
        // auto load if in bootstrap scene
        if (isBootStrapScene) {
            Invoke("LoadFromBootStrap", 0.85f);
        }
    }

    public void LoadFromBootStrap() => SceneManager.LoadScene(1);
}
