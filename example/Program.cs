// The host's part for the game on the Unity stand-in: builds the level "First" in code (there is
// no scene file), runs its frames and takes typed input, one command a line.
using System;
using System.Globalization;
using System.Linq;
using SleekRender;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public static class Program
{
    public static void Main()
    {
        // Host.Print formats Time.time with the current culture, so setting it to invariant keeps
        // that decimal point a '.' on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Register must come before LoadScene, because Host.Load looks the builder up in
        // Host.Scenes and has no entry for "First" until then.
        Register();
        // Outside a frame the scene loads at once. It kills any objects already in the scene, runs
        // BuildFirst with logging off, then runs Awake and Start before the first command is read.
        SceneManager.LoadScene("First");
        // Reads until end of input, where ReadLine gives null. Frames advance only inside Command,
        // so time stands still between lines.
        for (string line; (line = Console.ReadLine()) != null;) Command(line);
    }

    public static void Register()
    {
        // Index 1 of these names is "Movable", the layer that BuildFirst gives the ground.
        LayerMask.names = new[] { "Default", "Movable" };
        // This key must match the name passed to SceneManager.LoadScene. The same builder runs
        // again each time "First" is loaded, so every load rebuilds the level from nothing.
        Host.Scenes["First"] = BuildFirst;
    }

    /// <summary>
    /// "seconds [Axis=value]... [Button]...": runs that many seconds of frames holding the axes,
    /// the buttons pressed on the first; "send path method [number]": a UI button, animation event
    /// or public call. Then prints the bird's pose and the camera's.
    /// </summary>
    public static void Command(string line)
    {
        // RemoveEmptyEntries makes repeated spaces harmless. A blank line gives no words and
        // returns before printing the poses.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (words[0] == "send")
        {
            // Find reads a path from a root object, such as "WardA/Patient0", and matches only
            // active objects.
            var target = GameObject.Find(words[1]);
            // A missing object is reported, but the poses below are still printed. With a fourth
            // word, the number is parsed as a double, and Host.Call converts it to the receiving
            // method's parameter type.
            if (!target) Console.WriteLine("no object at " + words[1]);
            else if (words.Length > 3) target.SendMessage(words[2], double.Parse(words[3], CultureInfo.InvariantCulture));
            else target.SendMessage(words[2]);
        }
        else
        {
            // Each word after the seconds is either Axis=value, held in Input.axes for the whole
            // run, or a button name added to Input.pressed. Host.Frame clears pressed after each
            // frame, so a button counts only on the first frame.
            foreach (var held in words.Skip(1).Select(w => w.Split('=')))
                if (held.Length == 2) Input.axes[held[0]] = float.Parse(held[1], CultureInfo.InvariantCulture);
                else Input.pressed.Add(held[0]);
            // The frame count is seconds over deltaTime, rounded: "1.5" gives 45 frames at 1/30 s.
            // A "0" runs none and leaves the buttons pressed for the next command's first frame. A
            // first word that is not a number throws FormatException.
            for (double frames = Math.Round(double.Parse(words[0], CultureInfo.InvariantCulture) / Time.deltaTime); frames > 0; frames--)
                Host.Frame();
            // Axes are released after the run so they don't carry into the next command. Buttons
            // are already cleared by Host.Frame.
            Input.axes.Clear();
        }
        // Both lookups see only active objects. The bird is found by its "Player" tag and the rig
        // by its root name.
        var bird = GameObject.FindGameObjectWithTag("Player").transform;
        var rig = GameObject.Find("CameraRig").transform;
        // Angles are whole degrees in 0 to 360. The pitch is the local x angle of the rig's first
        // child, the Camera that BuildFirst creates.
        Host.Log(FormattableString.Invariant($"bird {bird.position} yaw {bird.eulerAngles.y:0} rig {rig.position} pitch {rig.GetChild(0).localEulerAngles.x:0}"));
    }

    /// <summary>
    /// The position is set before the parent, and the parent setter keeps world position, so x, y
    /// and z are world coordinates. For example, Patient0 at (-21, 0.3, 0) under WardA at the
    /// origin gets local position (-21, 0.3, 0).
    /// </summary>
    static GameObject Make(string name, float x, float y, float z, Transform parent = null, Vector3? box = null)
    {
        var made = new GameObject(name);
        made.transform.position = new Vector3(x, y, z);
        made.transform.parent = parent;
        if (box is Vector3 size) made.AddComponent<Collider>().size = size;
        return made;
    }

    /// <summary>
    /// Because it is made at world (0, 0, 0) and then parented, it keeps that world position rather
    /// than its parent's. While inactive, Find and tag searches skip it and Host.Frame runs none of
    /// its scripts.
    /// </summary>
    static GameObject Hidden(string name, Transform parent)
    {
        var hidden = Make(name, 0, 0, 0, parent);
        hidden.SetActive(false);
        return hidden;
    }

    /// <summary>
    /// Returns the component, not its object. The object stays active and findable, while the
    /// component starts disabled.
    /// </summary>
    static T Disabled<T>(string name, Transform parent) where T : Behaviour, new()
    {
        var component = Make(name, 0, 0, 0, parent).AddComponent<T>();
        component.enabled = false;
        return component;
    }

    /// <summary>A ward's area at z with its row of beds along x, 2 apart from x = -21.</summary>
    public static void Ward(string name, float z, int beds, GameObject guard, RawImage guardVision)
    {
        // The trigger box centred at (0, 0, z) is 46 wide, spanning x from -23 to 23 around the
        // beds at -21 to 21.
        var area = Make(name, 0, 0, z, null, new Vector3(46, 6, 6));
        area.GetComponent<Collider>().isTrigger = true;
        var spawner = area.AddComponent<NPCSpawner>();
        spawner.GuardPrefab = guard;
        spawner.guardVision = guardVision;
        // With 22 beds, the last one, i = 21, sits at x = -21 + 42 = 21.
        for (int i = 0; i < beds; i++)
        {
            // Beds are children of the area, so paths such as "WardB/Patient5" reach them.
            var bed = Make("Patient" + i, -21 + 2 * i, 0.3f, z, area.transform, new Vector3(1, 0.6f, 1.8f));
            var patient = bed.AddComponent<Patient>();
            patient.animator = bed.AddComponent<Animator>();
            bed.AddComponent<cakeslice.Outline>();
            // Both start inactive, and by Hidden they sit at world origin rather than at the bed.
            patient.KillCam = Hidden("KillCam", bed.transform);
            patient.BloodSpatter = Hidden("BloodSpatter", bed.transform);
        }
    }

    static void BuildFirst()
    {
        // UI objects are children of GameManager, so their paths begin "GameManager/" and they
        // share its activity.
        var ui = new GameObject("GameManager").transform;
        var game = ui.gameObject.AddComponent<GameManager>();
        var notifications = ui.gameObject.AddComponent<Notifications>();
        ui.gameObject.AddComponent<Pause>();
        // The Text setter logs every assignment, but nothing prints while the level is built
        // because Host.Load sets quiet.
        game.patientNumberText = Make("Patients", 0, 0, 0, ui).AddComponent<Text>();
        game.TimerText = Make("Timer", 0, 0, 0, ui).AddComponent<Text>();
        notifications.notificationText = Hidden("Notification", ui).AddComponent<Text>();
        notifications.notificationText2 = Hidden("Notification2", ui).AddComponent<Text>();
        game.MissionComplete = Hidden("MissionComplete", ui);
        // This KillCam image is kept in no variable. Its object stays active, so the path
        // "GameManager/KillCam" finds it.
        Disabled<RawImage>("KillCam", ui);
        var guardVision = Disabled<RawImage>("GuardVision", ui);

        // Mixer groups are only named objects. Their names appear in the "play ... on ..." lines
        // that Host prints.
        var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.BGMMixerGroup = new AudioMixerGroup { name = "BGM" };
        sound.SFXMixerGroup = new AudioMixerGroup { name = "SFX" };
        sound.UIMixerGroup = new AudioMixerGroup { name = "UI" };
        sound.AnnMixerGroup = new AudioMixerGroup { name = "Ann" };

        // Layer 1 is "Movable" by the names set in Register.
        Make("Ground", 0, -0.5f, 0, null, new Vector3(200, 1, 200)).layer = 1;

        // Host.Prefab removes the guard and its Model child from the scene, so they never run.
        // Copies made by Instantiate join the scene.
        var guard = new GameObject("Guard");
        guard.AddComponent<Enemy>();
        guard.AddComponent<NavMeshAgent>();
        guard.AddComponent<CharacterController>().size = new Vector3(1, 2, 1);
        // A frame after Enemy sets the "Attack" trigger, Animator.Advance consumes it and sends
        // "Attacked" to the guard's scripts.
        guard.AddComponent<Animator>().events["Attack"] = "Attacked";
        Make("Model", 0, 0, 0, guard.transform).AddComponent<Renderer>();
        Host.Prefab(guard);
        var poop = new GameObject("Poop");
        Host.Prefab(poop);

        // Ward A sits at z = 0 and Ward B at z = 20, each with 22 beds. Each window has a yaw of
        // 180, so its forward is (0, 0, -1).
        foreach (var (ward, z) in new[] { ("A", 0f), ("B", 20f) })
        {
            Ward("Ward" + ward, z, 22, guard, guardVision);
            var window = Make("Window" + ward, -25, 1, z);
            window.tag = "Window";
            window.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }

        // Host.Triggers sends OnTriggerEnter to this trigger when a collider with a Rigidbody or
        // CharacterController, such as the bird, begins to overlap it.
        var entrance = Make("Entrance", -23, 1, 0, null, new Vector3(2, 4, 4));
        entrance.GetComponent<Collider>().isTrigger = true;
        entrance.AddComponent<DoYouKnowTheWay>();

        // The Camera is the rig's only child, index 0, which Command reads for the pitch.
        var rig = new GameObject("CameraRig");
        var camera = Make("Camera", 0, 0, 0, rig.transform);
        // The Rigidbody is what lets the bird's collider count in Host.Triggers contacts.
        var bird = Make("Seagull", 0, 0, 0, null, new Vector3(0.4f, 0.4f, 0.4f));
        bird.tag = "Player";
        bird.AddComponent<Rigidbody>();
        Make("Model", 0, 0, 0, bird.transform).AddComponent<Renderer>();
        var seagull = bird.AddComponent<Seagull>();
        seagull.Camera = camera.transform;
        seagull.PoopPrefab = poop;
        seagull.PostProcessor = camera.AddComponent<SleekRenderPostProcess>();
        seagull.NormalPostProcessSettings = new SleekRenderSettings { name = "Normal" };
        seagull.HitPostProcessSettings = new SleekRenderSettings { name = "Hit" };
        rig.AddComponent<FollowTarget>().target = bird.transform;

        // There are four speakers, one per channel, each given two paths. Resources.Load looks for
        // these as Resources/<path>.wav beside the program and gives null for a missing file.
        foreach (var (speaker, channel, first, second) in new[] {
            ("SpeakerBGM", SoundChannelType.BGM, "Music/Idle", "Music/Attack"),
            ("SpeakerSFX", SoundChannelType.SFX, "Sounds/Player/Laugh", "Sounds/Enemies/Vomit"),
            ("SpeakerAnnouncer", SoundChannelType.Announcer, "Announcer/Alert", "Announcer/Win"),
            ("SpeakerUI", SoundChannelType.UI, "Sounds/Player/Attack", "Sounds/Player/GetHit") })
        {
            var play = Make(speaker, 0, 1, 10).AddComponent<PlaySound>();
            play.SoundChannel = channel;
            play.SoundPaths = new[] { first, second };
        }
    }
}
