using Mirror;
using UnityEngine.SceneManagement;

public class PlayerSceneHandler : NetworkBehaviour
{
    public void GoToMainMenu()
    {
        SceneManager.LoadScene(CustomNetworkManager.Instance.mainMenuScene);
    }
}
