/*
 * xUnit tests that each build a fresh Example, redirect standard output into a StringWriter so the
 * lines AudioSource writes can be read back, and drive the scene with Run. The asserts read the
 * mixer's MasterVolume, Animator parameters, transforms and the times of heard clips, all in game
 * seconds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time; each builds a fresh scene.
public class JobTests
{
    private readonly Example game = new Example();
    private readonly StringWriter heard = new StringWriter();

    public JobTests() => Console.SetOut(heard);

    /// <summary>
    /// NaN when MasterVolume was never set, so an equality assert cannot pass by default.
    /// </summary>
    private float Volume => game.Mixer.GetFloat("MasterVolume", out float v) ? v : float.NaN;

    /// <summary>
    /// Times of the lines naming the clip, read from the text before the "s" that ends the time
    /// prefix.
    /// </summary>
    private float[] Heard(string clip) =>
        heard.ToString().Split('\n').Where(l => l.Contains(clip)).Select(l => float.Parse(l[..l.IndexOf('s')])).ToArray();

    // Starts the game and runs until the player has control.
    private void Play()
    {
        game.Run(8);
        game.Run(6, key: true);
    }

    [Fact]
    public void SoundFadesIn()
    {
        // One frame gives -79.2 dB; at 1.90 s the volume is still below 0 and at 2.10 s it is 0.
        game.Run(Example.Step);
        Assert.Equal(-79.2f, Volume, 3);
        game.Run(1.88f);
        Assert.True(Volume < 0);
        game.Run(0.2f);
        Assert.Equal(0, Volume);
    }

    [Fact]
    public void KeyAfterTheTitleStartsTheGameOnce()
    {
        // The run ends at about 7.40 s; the key at 0.02 s and the one at 7.42 s are ignored, and
        // the one at 7.52 s sets Start.
        game.Run(7.4f, key: true);
        game.Run(0.1f, key: true);
        Assert.False(game.Title.GetBool("Start"));
        game.Run(0.1f, key: true);
        Assert.True(game.Title.GetBool("Start"));
        game.Run(2.4f);
        Assert.True(game.Model.GetBool("Sitting"));
        game.Run(0.2f);
        Assert.False(game.Model.GetBool("Sitting"));
        game.Run(1.8f, key: true);
        Assert.True(game.TitleCam.activeSelf);
        game.Run(0.2f);
        Assert.False(game.TitleCam.activeSelf);
        Assert.Single(Heard("chime"));
    }

    [Fact]
    public void PlayerTakesControlASecondAfterTheRiseEnds()
    {
        float risenAt = 0;
        game.Relay.OnRiseAnimationEnd.AddListener(() => risenAt = Time.time);
        // A stray sit event before any frame; the later asserts show it gives no early control.
        game.Relay.EndAnimation(EventRelay.AnimationType.SitAnimation);
        game.Run(8, 0, 1);
        game.Run(Example.Step, 0, 1, true);
        while (game.Player.transform.position.magnitude == 0 && Time.time < 20)
            game.Run(Example.Step, 0, 1);
        Assert.InRange(risenAt, 12, 13);
        Assert.InRange(Time.time - risenAt, 0.98f, 1.06f);
    }

    [Fact]
    public void PlayerWalksWhereTheCameraLooks()
    {
        Play();
        var player = game.Player.transform;
        game.Run(1, 0.2f);
        Assert.Equal(0.6f, player.position.x, 1);
        Assert.Equal(1, player.forward.z, 3);

        Camera.main.transform.rotation = Quaternion.LookRotation(new Vector3(1, -1, 0));
        game.Model.transform.localPosition = Vector3.up;
        game.Run(0.1f, 1, 1);
        Assert.Equal(0, game.Model.transform.localPosition.magnitude);
        game.Run(1, 1, 1);
        Assert.Equal(3, game.Model.GetFloat("Speed"), 3);
        var start = player.position;
        game.Run(1, 1, 1);
        // With the camera looking along +x, input (1, 1) moves along forward (+x) plus right (-z)
        // at magnitude 1: 3 × 0.707 = 2.12 per second.
        Assert.Equal(2.12f, (player.position - start).x, 2);
        Assert.Equal(0.71f, player.forward.x, 2);
        Assert.Equal(-0.71f, player.forward.z, 2);
    }

    [Fact]
    public void DetectorBeepsOnlyWithinMaxDistance()
    {
        game.Run(5);
        var beeps = Heard("beep");
        Assert.Equal(3, beeps.Length);
        Assert.InRange(beeps[1] - beeps[0], 1.59f, 1.63f);
        // Far, at 30, never beeps, so once this one is moved away the count stays 3.
        Detectable.Instances[0].transform.position = new Vector3(0, 0, 20);
        game.Run(5);
        Assert.Equal(3, Heard("beep").Length);
    }

    [Fact]
    public void FootprintsFadeAndAreReused()
    {
        Play();
        var service = FootprintService.Instance;
        game.Run(Example.Step, 0, 1);
        var left = game.Prints.Single();
        Assert.Equal(1, left.aspectRatio);
        Assert.Equal(0, (left.transform.position - service.LeftFoot.position - Vector3.up * 0.7f).magnitude, 3);
        Assert.Equal(-1, left.transform.forward.y, 3);
        Assert.Equal(-1, (left.transform.rotation * Vector3.up).z, 3);
        game.Run(0.5f, 0, 1);
        Assert.Equal(-1, game.Prints.Last().aspectRatio);
        game.Run(2);
        // The prefab's material stays at 0.5 while this print reaches 0.25, so each print has its
        // own Material.
        Assert.Equal(0.25f, left.material.GetFloat("_Fade"), 2);
        Assert.Equal(0.5f, service.Prefab.material.GetFloat("_Fade"));
        game.Run(3.5f);
        Assert.DoesNotContain(game.Prints, p => p.gameObject.activeSelf);
        // Walking again yields no third print: the inactive left one is reactivated.
        game.Run(0.5f, 0, 1);
        Assert.Equal(2, game.Prints.Length);
        Assert.True(left.gameObject.activeSelf);
    }
}
