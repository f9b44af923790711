/*
 * Holds the local player's name behind a static Instance assigned in Start.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public static PlayerManager Instance;
    public string PlayerName { get; set; }
    void Start()
    {
        Instance = this;
    }
}
