/*
 * Plays the GameLevel scene to check player movement and its sounds, the landing noise that alerts
 * rats, death freezing input, the camera's follow, bounds and tilt, and the timing of the thought
 * bubble. Positions are in world units, with the player starting at x 0 on a floor at height 0.8.
 */
using UnityEngine;
using Xunit;

/// <summary>PlayerMovement, the camera and the thought bubble.</summary>
public class PlayerTests
{
    public PlayerTests() => Play.Scene("GameLevel");

    [Fact]
    public void WalksJumpsCrawlsAndClimbsTheWall()
    {
        PlayerMovement player = Play.Player;
        Play.Do("hold d 0.5");
        // Half a second of walking from x 0 covers 1.4 to 1.5 units, a speed of about 2.8 to 3
        // units per second.
        Assert.InRange(player.transform.position.x, 1.4f, 1.5f);

        Play.Do("press space", "wait 0.3");
        Assert.True(player.transform.position.y > 1.5f);
        Play.Do("wait 1");
        // After the jump the player is back on the floor at 0.8, and the landing plays its sound
        // once.
        Assert.Equal(0.8f, player.transform.position.y, 2);
        Assert.Equal(1, Play.Playing(SoundID.Player_Land));

        float x = player.transform.position.x;
        Play.Do("hold s+a 0.5");
        // Crouching while moving left for 0.5 s covers only 0.45 to 0.6 units, far less than
        // walking.
        Assert.InRange(x - player.transform.position.x, 0.45f, 0.6f);

        // Walking left reaches the wall; holding w against it climbs above height 2.5 in the Climb
        // animator state.
        Play.Do("hold a 1.5", "hold w+a 1");
        Assert.True(player.IsClimbing);
        Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Climb"));
        Assert.True(player.transform.position.y > 2.5f);
    }

    [Fact]
    public void LandingAlertsOnlyRatsWithinEarshot()
    {
        RatAI near = Play.Named("Rat").GetComponent<RatAI>();
        RatAI far = Play.Named("AggressiveRat").GetComponent<RatAI>();
        // Dropping from height 4, 4 units left of the near rat, makes a landing noise that must
        // alert only that rat and not the far one.
        Play.Teleport(near.transform.position.x - 4f, 4f);
        Play.Do("wait 1");
        Assert.True(Play.Private<bool>(near, "isAlertedByNoise"));
        Assert.False(Play.Private<bool>(far, "isAlertedByNoise"));
    }

    [Fact]
    public void NothingMovesOnceDead()
    {
        Play.Player.Die();
        Play.Do("hold d 1", "press space");
        // Input given after death must leave the player at the start x of 0.
        Assert.Equal(0f, Play.Player.transform.position.x, 2);
    }

    [Fact]
    public void CameraFollowsPastTheDeadZoneInsideTheBoundsAndRocks()
    {
        Transform cam = Play.Named("Main Camera").transform;
        Play.Do("wait 2");
        // At rest the camera sits at -4 plus 5·16/9 (about 8.89), so at about 4.89, where the
        // bound holds it.
        Assert.Equal(-4f + 5f * 16f / 9f, cam.position.x, 1);
        Play.Do("hold d 4", "wait 2");
        // Once the player has walked past the dead zone, the camera trails the player by half of
        // 8.89, about 4.44 units.
        Assert.Equal(Play.Player.transform.position.x - 5f * 16f / 9f * 0.5f, cam.position.x, 1);

        float tilt = Play.Find<SmartCamera>().GetCameraTilt;
        Assert.NotEqual(0f, tilt);
        // eulerAngles.z runs from 0 to 360, so values over 180 are shifted by -360 to compare with
        // the signed tilt; the sun ray then sits at 30 plus five times that tilt.
        Assert.Equal(tilt, cam.eulerAngles.z > 180f ? cam.eulerAngles.z - 360f : cam.eulerAngles.z, 3);
        Assert.Equal(30f + tilt * 5f, Play.Named("SunRay").transform.eulerAngles.z, 1);
    }

    [Fact]
    public void HintShowsOnceThenHides()
    {
        Play.Do("hold d 2.6");
        Assert.Equal("Хм, кажется, здесь сквозит... Где-то должен быть выход.", Play.Thought);
        Assert.Equal(1, Play.Playing(SoundID.Player_Hmm));
        Play.Do("wait 4.5");
        Assert.Null(Play.Thought);
        // Walking away and back again must not show the hint a second time.
        Play.Do("hold a 1", "hold d 1");
        Assert.Null(Play.Thought);
    }

    [Fact]
    public void NewThoughtReplacesTheOldAndKeepsItsOwnTime()
    {
        PlayerThoughts thoughts = Play.Find<PlayerThoughts>();
        thoughts.ShowThought("Первая", 1f);
        Play.Do("wait 0.8");
        thoughts.ShowThought("Вторая", 1f);
        // The second thought, shown at 0.8 s, is still up at 1.3 s and gone by 1.9 s, so it runs
        // its own 1 s and does not end on the first thought's timer.
        Play.Do("wait 0.5");
        Assert.Equal("Вторая", Play.Thought);
        Play.Do("wait 0.6");
        Assert.Null(Play.Thought);
    }

    [Fact]
    public void HintIgnoresADeadPlayer()
    {
        Play.Player.Die();
        // Moving the dead player to x 8 and waiting must not show any thought.
        Play.Teleport(8f);
        Play.Do("wait 0.5");
        Assert.Null(Play.Thought);
    }
}
