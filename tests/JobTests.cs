// One test a job of shared/GAME.md, each through scene 0 as the start builds and drives it.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void Menu()
    {
        // Joining with no host prints the notice and spawns no character; hosting afterwards
        // spawns your character, your player and the game manager, all owned by you.
        Assert.Contains("No server answered", Game.New("join", "frames 1"));
        Assert.Empty(Character.all);
        Game.Run("host", "frames 1");
        Assert.True(Game.Me.IsOwner && Player.networkPlayer.IsOwner && GameManager.Instance.IsSpawned);
        Assert.Single(Character.all);
        // Scene 5 has no registered builder, so the load only logs an error and the running game
        // survives, while reloading scene 0 tears it down and leaves no character on screen.
        Assert.Contains("not in the build settings", Game.Run("scene 5"));
        Assert.True(Game.Me);
        string screen = Game.Run("scene 0", "show");
        Assert.False(Game.Me);
        Assert.DoesNotContain("Character", screen);
    }

    [Fact]
    public void YourCharacter()
    {
        Game.Host();
        Character me = Game.Me;
        // The character's colour must show on its sprite both at spawn and after the server
        // toggles it.
        Assert.Equal(me.color, me.sprite.color);
        Assert.Contains("text NameTag: Ana", Game.Run("show"));
        Game.Run("name Bo", "frames 2");
        Assert.Equal("Bo", me.nameTag.text);
        // The camera follows your character, ten units back on z, once the frames have run.
        Assert.Equal(me.transform.position + new Vector3(0, 0, -10), Camera.main.transform.position);
        Color before = me.color;
        me.ToggleColorServer(me);
        Assert.NotEqual(before, me.color);
        Assert.Equal(me.color, me.sprite.color);
    }

    [Fact]
    public void Moving()
    {
        Game.Host();
        Character other = Game.Other(new Vector3(-2, -2));
        // After 50 frames the expected point lies one unit along the diagonal, so diagonal input
        // moves no faster than straight input, and the other player's character, fed by no input,
        // stays where it was put.
        Game.Run("axis Horizontal 1", "axis Vertical -1", "frames 50");
        Game.Near(new Vector3(Mathf.Sqrt(0.5f), -Mathf.Sqrt(0.5f)), Game.Me.transform.position);
        Game.Near(new Vector3(-2, -2), other.transform.position);
    }

    [Fact]
    public void Grabbing()
    {
        Game.Host();
        Character me = Game.Me;
        var grab = me.GetComponent<GrabBehavior>();
        var line = me.GetComponent<LineRenderer>();
        var buoy = Game.Find<Grabbable>("Buoy 1");
        buoy.rigbod.position = new Vector3(2, 0);
        buoy.rigbod.velocity = new Vector3(0, 1);
        // The mouse at 400 300 aims at your character, and 520 300 aims right, toward the buoy
        // moved to (2, 0); one frame grabs it and both bodies end with one shared velocity, half
        // of the buoy's (0, 1), since yours was zero.
        Game.Run("mouse 520 300", "press 1", "frames 1");
        Assert.Equal(grab, buoy.grabber);
        Assert.Equal(new Vector3(0, 0.5f), me.rigbod.velocity);
        Assert.Equal(me.rigbod.velocity, buoy.rigbod.velocity);
        // Aiming below the hold point for ten frames gives the buoy more upward speed and takes
        // some from you.
        Game.Run("mouse 520 360", "frames 10");
        Assert.True(buoy.rigbod.velocity.y > 0.5f && me.rigbod.velocity.y < 0.5f);
        // Holding LeftShift while releasing the button keeps the grab; a press and release without
        // it lets go and clears the buoy's grabber.
        Game.Run("key LeftShift down", "release 1", "frames 1");
        Assert.Equal(buoy, grab.grabTarget);
        Game.Run("key LeftShift up", "press 1", "frames 1", "release 1", "frames 1");
        Assert.False(grab.grabTarget);
        Assert.Null(buoy.grabber);
        // With no grab the line runs from your character to the hand, and it shrinks back to zero
        // once the aim returns to your character.
        Assert.Equal(Vector3.zero, line.GetPosition(0));
        Assert.Equal(grab.handPos, line.GetPosition(1));
        Game.Run("mouse 400 300", "frames 1");
        Assert.Equal(Vector3.zero, line.GetPosition(1));
        Game.Run("mouse 520 300", "press 1", "frames 1");
        Assert.Equal(buoy, grab.grabTarget);
        // Aiming far to the other side for 30 frames breaks the grab.
        Game.Run("mouse 220 300", "frames 30");
        Assert.False(grab.grabTarget);
    }

    [Fact]
    public void Missiles()
    {
        Game.Host();
        var launcher = Game.Me.GetComponent<MissileLauncher>();
        // Firing right spawns the missile one unit ahead, pushes you back at 0.25 and spends one
        // of three amo.
        Game.Run("mouse 520 300", "press 0", "frames 1", "release 0");
        Missile missile = Engine.Active<Missile>().Single();
        Game.Near(new Vector3(1, 0), missile.transform.position);
        Game.Near(new Vector3(-0.25f, 0), Game.Me.rigbod.velocity);
        Assert.Equal(2, launcher.amo);
        // By frame 40 the missile heads back toward you, and by frame 140 it is caught, giving the
        // amo back.
        Game.Run("frames 40");
        Assert.True(missile.rigbod.velocity.x < 0);
        Game.Run("frames 100");
        Assert.False(missile);
        Assert.Equal(3, launcher.amo);
        // A missile fired while moving away is still present 139 frames after launch and gone 15
        // frames later, and this time the amo is not returned.
        Game.Run("axis Horizontal -1", "press 0", "frames 1", "release 0", "frames 138");
        Assert.True(Engine.Active<Missile>().Single());
        Game.Run("frames 15");
        Assert.Empty(Engine.Active<Missile>());
        Assert.Equal(2, launcher.amo);
    }

    [Fact]
    public void Tokens()
    {
        Game.Host();
        var token = Game.Find<Token>("Token 1");
        Assert.InRange(token.score, 1, 20);
        // A token 0.6 from your character is picked up in one frame, adding its score to the base
        // of 5 and a tenth of its score to the base mass of 1.
        token.rigbod.position = new Vector3(0.6f, 0);
        Game.Run("frames 1");
        Assert.Equal(5 + token.score, Game.Me.score);
        Assert.Equal(1 + 0.1f * token.score, Game.Me.rigbod.mass, 4);
        Assert.False(token);
    }

    [Fact]
    public void Death()
    {
        Game.Host();
        Character me = Game.Me;
        me.score = 12;
        me.rigbod.mass = 1.3f;
        var buoy = Game.Find<Grabbable>("Buoy 1");
        // Two buoys 0.9 away, each closing at 5, hit your character in the same frame from both
        // sides and kill it.
        buoy.rigbod.position = new Vector3(0.9f, 0);
        buoy.rigbod.velocity = new Vector3(-5, 0);
        var second = Game.Find<Rigidbody>("Buoy 2");
        second.position = new Vector3(-0.9f, 0);
        second.velocity = new Vector3(5, 0);
        Game.Run("frames 1");
        Assert.False(me.gameObject.activeSelf || me.alive);
        // Death drops tokens carrying the whole score of 12 and resets you to score 5 and mass 1;
        // within 50 frames the character is back, active and moving.
        Assert.Equal(12, Engine.Active<Token>().Where(t => t.gameObject.name == "Token(Clone)").Sum(t => t.score), 3);
        Assert.Equal(5, me.score);
        Assert.Equal(1, me.rigbod.mass);
        Game.Run("frames 50");
        Assert.True(me.gameObject.activeSelf && me.alive);
        Assert.NotEqual(Vector3.zero, me.rigbod.velocity);
    }

    [Fact]
    public void Scores()
    {
        Game.Host();
        Assert.Contains("text ScoreText: 5.00", Game.Run("show"));
        Character other = Game.Other(new Vector3(-2, -2));
        other.characterName = "Bo";
        other.score = 7;
        // Bo's 7 ranks above Ana's 5, and every score shows two decimals.
        Assert.Contains("text Leaderboard: leaderboard / 1 Bo 7.00 / 2 Ana 5.00", Game.Run("frames 1", "show"));
    }

    [Fact]
    public void WrappingWorld()
    {
        // The background field appears only after hosting, with five sprites shown, each scaled
        // between 0.3 and 1.5 and drifting at 0.2 to 1.
        Assert.DoesNotContain("BackgroundObject", Game.New("frames 2", "show"));
        Game.Host();
        var field = Engine.Active<BackgroundObject>().ToList();
        Assert.Equal(5, field.Count(o => o.sprite.enabled));
        foreach (var o in field)
        {
            Assert.InRange(o.transform.localScale.x, 0.3f, 1.5f);
            Assert.InRange(o.velocity.magnitude, 0.2f, 1.001f);
        }
        // The world repeats every 8 units: seen from (3.9, 0) the buoy at (-3.9, 0) lies at (4.1,
        // 0), and a character pushed to (4.5, 0) reappears at (-3.5, 0).
        Game.Me.transform.position = new Vector3(3.9f, 0);
        var buoy = Game.Find<Grabbable>("Buoy 1");
        buoy.rigbod.position = new Vector3(-3.9f, 0);
        Game.Run("frames 1");
        Game.Near(new Vector3(4.1f, 0), buoy.transform.position);
        Game.Me.transform.position = new Vector3(4.5f, 0);
        Game.Run("frames 1");
        Game.Near(new Vector3(-3.5f, 0), Game.Me.transform.position);
        // Setting generate replaces the whole field with five new objects and destroys the old
        // ones.
        Engine.Active<BackgroundSpawner>().Single().generate = true;
        Game.Run("frames 2");
        Assert.All(field, o => Assert.False(o));
        Assert.Equal(5, Engine.Active<BackgroundObject>().Count());
    }

    [Fact]
    public void DangerColours()
    {
        Game.Host();
        var buoy = Game.Find<SpeedColor>("Buoy 1");
        Game.Run("frames 1");
        // A buoy at rest is blue and one moving at 2 is red.
        Assert.Equal(Color.blue, buoy.sprite.color);
        buoy.rigbod.velocity = new Vector3(2, 0);
        Game.Run("frames 1");
        Assert.Equal(Color.red, buoy.sprite.color);
    }

    [Fact]
    public void Sync()
    {
        Game.New("host", "frames 1");
        // Hosting launches the three buoys at distinct speeds, each above zero and at most 2.
        var speeds = Engine.Active<SyncRigbod>().Where(s => s.gameObject.name.StartsWith("Buoy")).Select(s => s.rigbod.velocity.magnitude).ToList();
        Assert.Equal(3, speeds.Count);
        Assert.All(speeds, s => Assert.InRange(s, 0.0001f, 2));
        Assert.NotEqual(speeds[0], speeds[1]);
    }
}
