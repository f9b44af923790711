/*
 * Wires the menu buttons to FishNet connection start-up. Hosting starts the server and then a
 * client, while joining starts only a client. SetScene loads a scene by build index.
 */
using FishNet;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MultiplayerMenu : MonoBehaviour
{
    public Button hostButton;
    public Button joinButton;

    private void Start()
    {
        hostButton.onClick.AddListener(() => { Host(); });
        joinButton.onClick.AddListener(() => { Join(); });
    }
    public static void Host()
    {
        InstanceFinder.ServerManager.StartConnection();
        // The hosting instance also connects as a client so it can play.
        Join();
    }
    public static void Join()
    {
        InstanceFinder.ClientManager.StartConnection();
    }
    public void SetScene(int index)
    {
        SceneManager.LoadScene(index);
    }
}
