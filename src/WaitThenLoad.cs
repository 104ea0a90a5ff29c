using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameTypes
{
    /// <summary>
    /// Starts loading the bootstrap scene once the start scene is up and holds its activation, so that
    /// InitLoadingUI decides when it comes in.
    /// </summary>
    public class WaitThenLoad : MonoBehaviour
    {
        public AsyncOperation LoadBootStrapOperation { get; private set; }

        private void Start()
        {
            LoadBootStrapOperation = SceneManager.LoadSceneAsync(GameConstants.BOOTSTRAP_SCENE);
            LoadBootStrapOperation.allowSceneActivation = false;
        }
    }
}
