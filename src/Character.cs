/*
 * Networked player character built on FishNet. The server picks a random color and holds the
 * synced score and name. Each client registers instances in the static list, marks its owned one
 * as main, and records main's position every frame. Name changes update the name tag through the
 * SyncVar callback. Color shifts run as a server RPC that advances the hue and relays the result
 * to observers.
 */
using System.Collections.Generic;
using UnityEngine;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using FishNet.Connection;
using TMPro;

public class Character : NetworkBehaviour
{
    public static Character main;
    public static Vector3 mainPos;
    public static List<Character> all = new List<Character>();
    public TextMeshProUGUI nameTag;
    public TextMeshProUGUI scoreText;
    public int scoreDeciPlaces = 2;
    public Rigidbody rigbod;
    public SpriteRenderer sprite;
    public bool alive = true;
    [SyncVar]
    public float score;

    public float speed = 1;
    public float hueShiftSpeed = 1;
    public bool setColor;

    [SyncVar]
    public Color color;

    public override void OnStartServer()
    {
        base.OnStartServer();
        // Runs on the server, so the random hue is chosen once and reaches clients through the
        // SyncVar.
        color = GetRandomHue();
    }

    [ServerRpc(RequireOwnership = false)]
    public void ResyncForNew()
    {
        // Writes each listed character's score back to itself on the server.
        foreach (var character in all)
        {
            character.SetScore(character.score);
        }
    }

    [SyncVar (OnChange = nameof(OnNameChange))]
    public string characterName;
    public override void OnStartClient()
    {
        base.OnStartClient();
        all.Add(this);
        SetupCharacter();
        if (IsOwner)
        {
            main = this;
            ResyncForNew();
        }
    }

    public void MoveCharacter(Vector3 direction)
    {
        transform.position += direction * speed;
    }

    public void SetupCharacter()
    {
        if (setColor)
        {
            SetColor(color);
        }
    }

    [ServerRpc]
    public void SetName(string name)
    {
        characterName = name;
    }

    public void OnNameChange(string prev, string next, bool asServer)
    {
        nameTag.text = characterName;
    }

    public static Color GetRandomHue()
    {
        return Color.HSVToRGB(Random.Range(0, 1f), 1, 1);
    }

    public static Color GetNextHue(Color start, float speed)
    {
        Color.RGBToHSV(start, out float h, out float s, out float v);
        // Mathf.Repeat wraps the hue into [0,1); for example, h 0.95 plus a step of 0.1 gives
        // 0.05.
        return Color.HSVToRGB(Mathf.Repeat(h + speed * Time.deltaTime, 1), s, v);
    }

    public void SetColor(Color color)
    {
        sprite.color = color;
    }

    void Update()
    {
        scoreText.text = Leaderboard.FormatScore(score, scoreDeciPlaces);

        if (main == this)
        {
            mainPos = transform.position;
        }
    }

    [ServerRpc]
    public void ToggleColorServer(Character character)
    {
        // Advances the stored hue by one frame's step, then sends the new color to observers so
        // their sprites match.
        color = GetNextHue(color, hueShiftSpeed);
        ToggleColorObserver(character, color);
    }

    [ObserversRpc]
    public void ToggleColorObserver(Character character, Color color)
    {
        character.SetColor(color);
    }

    public void AddScore(float value)
    {
        SetScore(score + value);
    }

    public void SetScore(float value)
    {
        score = value;
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        all.Remove(this);
    }
}
