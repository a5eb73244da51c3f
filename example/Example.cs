/*
 * Builds a small scene of a title screen, a player with a model, a footprint service and two
 * detectables, then drives it in fixed 0.02 s frames through Engine.Frame. After each frame, Run
 * stands in for the model's animation clips. It fires the rise-end event 1.5 s after Sitting
 * clears, and a footprint event with alternating feet every 0.5 s while Speed is positive. Main
 * reads commands from standard input and prints the state after each one, while the tests call Run
 * directly.
 */
using System;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

// Plays the engine's part: builds the scene, runs its frames, fires the animation events and takes
// the player's input from standard input.
public class Example
{
    public const float Step = 0.02f;
    private const float RiseLength = 1.5f;
    private const float Stride = 0.5f;

    public readonly AudioMixer Mixer = new AudioMixer();
    public readonly Animator Title, Model;
    public readonly GameObject TitleCam;
    public readonly PlayerController Player;
    public readonly EventRelay Relay;

    // 0 before the rise, its end while rising, -1 after.
    private float riseEnd;
    /// <summary>
    /// Seconds left until the next footprint event; it starts at 0, so the first frame with Speed
    /// above 0 fires one at once.
    /// </summary>
    private float stride;
    /// <summary>
    /// Starts at the enum's default value and alternates after each footprint event.
    /// </summary>
    private Foot nextFoot;

    public Example()
    {
        // The engine, detectable list and footprint singleton are static, so without this reset a
        // new Example, as each test builds, would inherit the previous scene.
        Engine.Reset();
        Detectable.Instances.Clear();
        FootprintService.Instance = null;

        Make("Main Camera", new Vector3(0, 4, -6)).AddComponent<Camera>().transform.rotation =
            Quaternion.LookRotation(new Vector3(0, -1, 2));
        var titleCam = Make("Title Cam").AddComponent<CinemachineVirtualCamera>();
        TitleCam = titleCam.gameObject;
        var title = Make("Title");
        Title = title.AddComponent<Animator>();
        var screen = title.AddComponent<TitleScreen>();
        screen.Mixer = Mixer;
        screen.TitleScreenCam = titleCam;
        screen.Chime = title.AddComponent<AudioSource>();
        screen.Chime.clip = new AudioClip { name = "chime" };

        var player = Make("Player");
        player.AddComponent<CharacterController>();
        Player = player.AddComponent<PlayerController>();
        player.AddComponent<AudioSource>();
        player.AddComponent<Detector>().Beeps = new[] { new AudioClip { name = "beep low" }, new AudioClip { name = "beep high" } };
        var model = Make("Model", Vector3.zero, player.transform);
        Model = model.AddComponent<Animator>();
        Model.SetBool("Sitting", true);
        Relay = model.AddComponent<EventRelay>();
        Relay.OnRiseAnimationEnd = new UnityEvent();
        Relay.OnRiseAnimationEnd.AddListener(Player.OnRiseAnimationEnd);

        var footprints = Make("Footprints").AddComponent<FootprintService>();
        footprints.LeftFoot = Make("LeftFoot", new Vector3(-0.15f, 0.1f, 0), model.transform).transform;
        footprints.RightFoot = Make("RightFoot", new Vector3(0.15f, 0.1f, 0), model.transform).transform;
        // Built as a prefab, so it stays out of Engine.Objects: it gets no Start or Update, and
        // Prints never lists it. When it is cloned with Instantiate, the clone's FootprintFade
        // field is retargeted to the clone's own Projector.
        var prefab = new GameObject("Footprint", true);
        var projector = footprints.Prefab = prefab.AddComponent<Projector>();
        projector.material = new Material();
        projector.material.SetFloat("_Fade", 0.5f);
        prefab.AddComponent<FootprintFade>().projector = projector;

        Make("Near", new Vector3(0, 0, 10)).AddComponent<Detectable>();
        Make("Far", new Vector3(30, 0, 0)).AddComponent<Detectable>();
    }

    private static GameObject Make(string name, Vector3 at = default, Transform parent = null)
    {
        var o = new GameObject(name);
        // The parent is set before localPosition, so the offset given is relative to the parent.
        if (parent != null)
            o.transform.SetParent(parent);
        o.transform.localPosition = at;
        return o;
    }

    public Projector[] Prints => Engine.Objects.SelectMany(o => o.Components).OfType<Projector>().ToArray();

    // Holds the axes for the seconds given; a key is pressed on the first frame only.
    public void Run(float seconds, float horizontal = 0, float vertical = 0, bool key = false)
    {
        Input.Axes["Horizontal"] = horizontal;
        Input.Axes["Vertical"] = vertical;
        Input.anyKeyDown = key;
        // Example: 1.88 s gives 94 frames; a span below half a Step gives none.
        for (int i = (int)MathF.Round(seconds / Step); i > 0; i--)
        {
            Engine.Frame(Step);
            Input.anyKeyDown = false;
            // Time.time is a float sum of Steps, hence >= rather than equality; riseEnd only goes
            // from 0 to the end time to -1, so the rise event fires once.
            if (riseEnd == 0 && !Model.GetBool("Sitting"))
                riseEnd = Time.time + RiseLength;
            else if (riseEnd > 0 && Time.time >= riseEnd)
            {
                riseEnd = -1;
                Relay.EndAnimation(EventRelay.AnimationType.RiseAnimation);
            }
            // Thanks to the short-circuit, stride is decremented only while Speed is positive, so
            // standing still keeps the remaining count.
            if (Model.GetFloat("Speed") > 0 && (stride -= Step) <= 0)
            {
                stride = Stride;
                Relay.Footprint(nextFoot);
                nextFoot = nextFoot == Foot.Left ? Foot.Right : Foot.Left;
            }
        }
    }

    public static void Main()
    {
        var game = new Example();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // Each line is "seconds horizontal vertical [key]"; lines with fewer than three fields
            // are skipped, and float.Parse throws on a field it cannot read.
            var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length < 3)
                continue;
            game.Run(float.Parse(a[0]), float.Parse(a[1]), float.Parse(a[2]), a.Length > 3 && a[3] == "key");
            // If MasterVolume was never set, GetFloat fails and volume stays 0.
            game.Mixer.GetFloat("MasterVolume", out float volume);
            var p = game.Player.transform;
            Console.WriteLine($"{Time.time:0.00}s volume {volume:0.0} dB, title camera {(game.TitleCam.activeSelf ? "on" : "off")}, " +
                $"player at {p.position} facing {p.forward}, footprints:" + string.Concat(game.Prints.Where(x => x.gameObject.activeSelf)
                .Select(x => $" {(x.aspectRatio > 0 ? "L" : "R")}{x.transform.position} fade {x.material.GetFloat("_Fade"):0.00}")));
        }
    }
}
