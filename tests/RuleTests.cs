// The rules that the jobs rest on, related cases grouped.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void NextHueWrapsPastOne()
    {
        // From hue 0.95 the step reaches 1.05 and wraps to 0.05.
        Color.RGBToHSV(Character.GetNextHue(Color.HSVToRGB(0.95f, 1, 1), 5), out float h, out _, out _);
        Assert.Equal(0.05f, h, 3);
    }

    [Fact]
    public void TestForceScalesByMassAndVolumeAndMeasuresAZeroVelocity()
    {
        Game.Host();
        var handler = Game.Me.GetComponent<ForceHandler>();
        var buoy = Game.Find<Rigidbody>("Buoy 1");
        // The force is multiplied by the mass before it is compared with the threshold: 1 times 2
        // equals 2 and passes, 1.01 gives 2.02 and fails.
        handler.threshold = 2;
        handler.considerVolume = false;
        buoy.mass = 2;
        Assert.True(handler.TestForce(buoy, new Vector3(1, 0)));
        Assert.False(handler.TestForce(buoy, new Vector3(1.01f, 0)));
        buoy.velocity = new Vector3(3, 0);
        // With no force given, the body's own velocity is tested: 3 times 2 is 6, over 2.
        Assert.False(handler.TestForce(buoy));
        handler.considerVolume = true;
        buoy.transform.localScale = Vector3.one * 2;
        // With volume counted, doubling the scale lets a force of 12 pass where 1.01 failed
        // before.
        Assert.True(handler.TestForce(buoy, new Vector3(12, 0)));
    }

    [Fact]
    public void FindGrabTargetTakesTheNearestSurfaceWithinTheRadius()
    {
        Game.Host();
        var grab = Game.Me.GetComponent<GrabBehavior>();
        var small = Game.Find<Grabbable>("Buoy 1");
        var big = Game.Find<Grabbable>("Buoy 2");
        small.rigbod.position = new Vector3(2, 0);
        big.rigbod.position = new Vector3(0, 2.2f);
        big.transform.localScale = Vector3.one * 3;
        // From (1, 1) the small buoy's centre is nearer, at about 1.41 against 1.56, yet the big
        // buoy wins because distance is measured to its surface.
        Assert.Equal(big, grab.FindGrabTarget(new Vector3(1, 1)));
        // Neither the origin nor (-2, -2) has a buoy within reach, so both give null.
        Assert.Null(grab.FindGrabTarget(Vector3.zero));
        Assert.Null(grab.FindGrabTarget(new Vector3(-2, -2)));
    }

    [Fact]
    public void MissilesHomeAcrossTheWrapAreCaughtWhenSlowAndNeedAmo()
    {
        Game.Host();
        var launcher = Game.Me.GetComponent<MissileLauncher>();
        var other = Game.Other(new Vector3(-3.9f, 0));
        var missile = Object.Instantiate(launcher.missilePrfb, new Vector3(3.5f, 0), Quaternion.identity);
        // From 3.5 the target at -3.9 is nearer across the wrap, at 4.1, so the direction is (0.6,
        // 0).
        Assert.Equal(other.transform, missile.FindTarget(out Vector3 direction));
        Game.Near(new Vector3(0.6f, 0), direction);

        missile.rigbod.velocity = new Vector3(1, 0);
        Game.Me.rigbod.velocity = new Vector3(0, 1);
        launcher.CatchMissile(missile);
        // The result (0.05, 1) / 1.05 blends your velocity (0, 1) with the missile's (1, 0), as if
        // the missile carried a twentieth of your mass, and catching it adds one amo, from 3 to 4.
        Game.Near(new Vector3(0.05f, 1) / 1.05f, Game.Me.rigbod.velocity);
        Assert.Equal(4, launcher.amo);

        launcher.amo = 0;
        // With no amo, neither the button nor a direct launch creates a missile.
        Game.Run("press 0", "frames 1", "release 0", "frames 1");
        launcher.LaunchMissile(new Vector3(1, 0));
        Assert.DoesNotContain(Engine.Active<Missile>(), m => m != missile);
    }

    [Fact]
    public void AFastMissileBouncesOff()
    {
        Game.Host();
        var launcher = Game.Me.GetComponent<MissileLauncher>();
        var missile = Object.Instantiate(launcher.missilePrfb, new Vector3(0.66f, 0), Quaternion.identity);
        // A missile closing at 2.1 bounces back instead of being caught, pushes you left, leaves
        // you alive and keeps the amo at 3.
        missile.rigbod.velocity = new Vector3(-2.1f, 0);
        Game.Run("frames 1");
        Assert.True(missile && missile.rigbod.velocity.x > 0 && Game.Me.rigbod.velocity.x < 0 && Game.Me.alive);
        Assert.Equal(3, launcher.amo);
    }

    [Fact]
    public void LeaderboardSortsBestFirstAndAddsYourLineBelowTheTop()
    {
        Game.Host();
        var other = Game.Other(new Vector3(-2, -2));
        other.characterName = "Bo";
        other.score = 5;
        Game.Me.score = 0;
        var board = Engine.Active<Leaderboard>().Single();
        board.length = 1;
        Game.Run("frames 1");
        // With length 1 only the top line is listed, then a dashed rule and your own line with its
        // rank; a score of 0 prints as a bare 0.
        Assert.Equal("leaderboard\n1 Bo 5.00\n---------\n2 Ana 0\n", board.board.text);
        Game.Me.score = 5;
        Game.Run("frames 1");
        Assert.Equal("leaderboard\n1 Bo 5.00\n---------\n2 Ana 5.00\n", board.board.text);
        // Scores round to the given number of decimals, and one that rounds to zero prints as 0.
        Assert.Equal("12.35", Leaderboard.FormatScore(12.345f, 2));
        Assert.Equal("0", Leaderboard.FormatScore(0.001f, 2));
    }

    [Fact]
    public void SetFromSumSplitsTheSumEvenly()
    {
        for (int i = 0; i < 20; i++)
        {
            // Twenty runs cover the random part: the sum is always split into equal parts, one to
            // ten of them, that add up to 10, and a sum of 0 gives none.
            List<float> split = TokenSpawner.SetFromSum(10, 1, 20);
            Assert.InRange(split.Count, 1, 10);
            Assert.Equal(10, split.Sum(), 3);
            Assert.All(split, v => Assert.Equal(split[0], v));
        }
        Assert.Empty(TokenSpawner.SetFromSum(0, 1, 20));
    }

    [Fact]
    public void RepeatPositionsWrapWithinTheMap()
    {
        // Positions are shifted by multiples of 8, twice the half-size 4, back into range: 5 minus
        // 8 is -3, and 13 minus 16 is -3.
        Game.Near(Vector3.zero, RepeatObject.GetRepeatPos(new Vector3(3, -3, 0), 4));
        Game.Near(new Vector3(-8, 8, 0), RepeatObject.GetRepeatPos(new Vector3(5, -5, 0), 4));
        Game.Near(new Vector3(-16, 16, 0), RepeatObject.GetRepeatPos(new Vector3(13, -13, 0), 4));
        Game.Host();
        Game.Near(new Vector3(-1, 0), RepeatObject.GetVirtualPos(Vector3.zero, new Vector3(7, 0)));
        // Across the wrap (-3, 0) lies at (5, 0), 2 units from (3, 0); a factor of 0.5 gives (4,
        // 0), and a factor of 2 stops at (5, 0).
        Game.Near(new Vector3(4, 0), RepeatObject.GetNext(new Vector3(3, 0), new Vector3(-3, 0), 0.5f));
        Game.Near(new Vector3(5, 0), RepeatObject.GetNext(new Vector3(3, 0), new Vector3(-3, 0), 2));
    }
}
