/*
 * Each test loads the "First" scene, drives it with text commands through Program.Command and with
 * single Host.Frame calls, and checks what the game printed to the console as well as the state of
 * its components. Console output is sent into one StringWriter; Run and Until measure its length
 * before acting, so each check sees only the text written since then. Helpers find the bird by
 * tag, choose its ward from its z position, and infect patients by name. Tests change a shared
 * console and scene, so parallel runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads "First" as the example does and drives it with the example's commands.</summary>
public class GameTests
{
    /// <summary>
    /// The whole log for this test instance; only Run and Until read slices of it, starting from
    /// the length recorded when they begin.
    /// </summary>
    readonly StringWriter printed = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh writer and a freshly
    /// loaded scene. Output goes to the writer before the scene loads, so start-up output such as
    /// "play Music/Menu on BGM" is captured.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(printed);
        Program.Register();
        SceneManager.LoadScene("First");
    }

    /// <summary>
    /// Returns only the text printed while these commands ran. Earlier output is left out, so a
    /// Contains check cannot match text from before the call.
    /// </summary>
    string Run(params string[] commands)
    {
        int from = printed.ToString().Length;
        foreach (var command in commands) Program.Command(command);
        return printed.ToString()[from..];
    }

    /// <summary>Runs frames until the text is printed; gives the game time then.</summary>
    float Until(string text)
    {
        int from = printed.ToString().Length;
        for (int i = 0; i < 900 && !printed.ToString()[from..].Contains(text); i++) Host.Frame();
        Assert.Contains(text, printed.ToString()[from..]);
        return Time.time;
    }

    /// <summary>
    /// Looked up by tag on every use, so it still works after the scene is reloaded.
    /// </summary>
    static Transform Bird => GameObject.FindGameObjectWithTag("Player").transform;
    /// <summary>
    /// A z below 10 counts as WardA and anything else as WardB. The ward test moves the bird to z
    /// 10 to leave its ward and to z 0 or 20 to return to it.
    /// </summary>
    static string Ward => Bird.position.z < 10 ? "WardA" : "WardB";
    static T Get<T>(string path) => GameObject.Find(path).GetComponent<T>();

    /// <summary>
    /// Infects Patient{from} up to Patient{from + count - 1}; for example, Infect(ward, 1, 10)
    /// infects only Patient10.
    /// </summary>
    static void Infect(string ward, int count, int from = 0)
    {
        for (int i = from; i < from + count; i++) Get<Patient>($"{ward}/Patient{i}").StartCoroutine("SetIsInfected");
    }

    /// <summary>
    /// Holds the bird still, infects half its ward (and others in the other ward) and puts the
    /// bird 5 units before the guard that comes, once it has roamed half a second.
    /// </summary>
    Transform Guard(int others = 0)
    {
        Bird.GetComponent<Seagull>().enabled = false;
        var ward = Ward;
        Infect(ward, 11);
        Infect(ward == "WardA" ? "WardB" : "WardA", others);
        Until("Guard(Clone) made");
        var guard = GameObject.Find("Guard(Clone)").transform;
        Run("0.5");
        Bird.position = guard.position + new Vector3(-5, 1, 0);
        return guard;
    }

    /// <summary>
    /// The timer text is compared with Time.time one frame back, rounded. After a reload, 181 s
    /// pass before StartGame, and exactly one source may still be playing, at volume 1.
    /// </summary>
    [Fact]
    public void StartCrossFadesFromMenuIntoIdleAndTimesTheGame()
    {
        Assert.Contains("play Music/Menu on BGM", printed.ToString());
        var run = Run("send GameManager StartGame", "2");
        Assert.Contains("play Music/Idle on BGM pitch 1.00 loop", run);
        Assert.Contains("stop Music/Menu", run);
        Assert.Equal(Mathf.Round(Time.time - Time.deltaTime).ToString(), Get<Text>("GameManager/Timer").text);
        SceneManager.LoadScene("First");
        Run("181", "send GameManager StartGame");
        Assert.Equal(1, SoundManager.instance.GetComponents<AudioSource>().Single(s => s.isPlaying).volume);
    }

    /// <summary>
    /// The bird starts at x -25, y 1. One second later it has moved 3.5 units along +x at yaw 90.
    /// The camera rig is moved away to test how it follows, and at the end it must be within 1.5
    /// units of the point 7.5 units above the bird.
    /// </summary>
    [Fact]
    public void BirdFliesFromAWindowAlongTheRowSteersAndTiltsTheCamera()
    {
        Assert.Equal(new Vector3(-25, 1, Bird.position.z), Bird.position);
        Run("1");
        Assert.Equal(90, Bird.eulerAngles.y, 1);
        Assert.Equal(-21.5, Bird.position.x, 2);
        Assert.InRange(Bird.position.y, 1.05f, 1.1f);
        var camera = GameObject.Find("CameraRig/Camera").transform;
        camera.parent.position = new Vector3(25, 8.5f, Bird.position.z);
        Host.Frame();
        Assert.Equal(8.5, camera.parent.position.y, 1);
        Run("0.5 Horizontal=1", "1 Vertical=-1");
        Assert.Equal(180, Bird.eulerAngles.y, 1);
        Assert.Equal(45, camera.localEulerAngles.x, 1);
        Run("2 Vertical=1");
        Assert.Equal(0, camera.localEulerAngles.x, 1);
        Assert.InRange(Vector3.Distance(camera.parent.position, Bird.TransformPoint(new Vector3(0, 7.5f, 0))), 0, 1.5f);
    }

    /// <summary>
    /// Patient0 lies under the flight path. Its outline colour is 0 at 1.2 s and 2 at 1.5 s, after
    /// the bird has passed.
    /// </summary>
    [Fact]
    public void PatientUnderTheBirdIsHighlightedUntilItLeaves()
    {
        var outline = Get<cakeslice.Outline>(Ward + "/Patient0");
        Run("1.2");
        Assert.Equal(0, outline.color);
        Run("0.3");
        Assert.Equal(2, outline.color);
    }

    /// <summary>
    /// After the drop, Patient0 is infected again by hand. The count still reads "1 of 44", so the
    /// same patient counts only once. The kill cam is off again within 5 s.
    /// </summary>
    [Fact]
    public void DropInfectsThePatientUnderTheBirdOnce()
    {
        var ward = Ward;
        var run = Run("1.2", "0.6 Fire1");
        Assert.Contains("Poop(Clone) made", run);
        Assert.Contains("play Sounds/Player/Attack on SFX", run);
        Assert.Contains("Notification2: \"Transmitted!\"", run);
        Assert.Null(GameObject.Find("Poop(Clone)"));
        Assert.True(Get<RawImage>("GameManager/KillCam").enabled);
        Assert.Contains("Patient0 IsInfected = True", run);
        Assert.Contains("BloodSpatter shown", run);
        Assert.Contains("play Sounds/Enemies/Vomit", run);
        Assert.Equal(1, Get<cakeslice.Outline>(ward + "/Patient0").color);
        Infect(ward, 1);
        Run("5");
        Assert.Equal("1 of 44", Get<Text>("GameManager/Patients").text);
        Assert.False(Get<RawImage>("GameManager/KillCam").enabled);
    }

    /// <summary>
    /// Calling SetIsntInfected on a healthy patient prints nothing about Patients. After two
    /// infections, undoing one leaves "1 of 44", and the patient returns to DefaultColor 2.
    /// </summary>
    [Fact]
    public void SetIsntInfectedUndoesOnlyAnInfection()
    {
        Assert.DoesNotContain("Patients", Run("send WardA/Patient0 SetIsntInfected"));
        Infect("WardA", 2);
        Run("1", "send WardA/Patient0 SetIsntInfected");
        Assert.Equal("1 of 44", Get<Text>("GameManager/Patients").text);
        Assert.Equal(2, Get<Patient>("WardA/Patient0").DefaultColor);
    }

    /// <summary>
    /// Ten infected patients bring no guard, and the eleventh does. Moving the bird to z 10 hides
    /// the guard and switches to idle music; moving it back shows the guard and switches to attack
    /// music.
    /// </summary>
    [Fact]
    public void WardShowsOutlinesAndItsGuardWhileTheBirdIsIn()
    {
        var ward = Ward;
        Assert.Equal("0 of 44", Get<Text>("GameManager/Patients").text);
        Assert.False(Get<cakeslice.Outline>(ward + "/Patient5").enabled);
        Run("1");
        Assert.True(Get<cakeslice.Outline>(ward + "/Patient5").enabled);
        Infect(ward, 10);
        Assert.DoesNotContain("Guard", Run("1"));
        Infect(ward, 1, 10);
        var run = Run("1.2");
        Assert.Contains("play Sounds/Enemies/Catch", run);
        Assert.Contains("GuardVision RawImage enabled", run);
        Assert.Contains("play Music/Attack on BGM", run);
        Bird.position = new Vector3(0, 1, 10);
        run = Run("0.1");
        Assert.Contains("Guard(Clone) hidden", run);
        Assert.Contains("play Music/Idle on BGM", run);
        Bird.position = new Vector3(0, 1, ward == "WardA" ? 0 : 20);
        run = Run("0.1");
        Assert.Contains("Guard(Clone) shown", run);
        Assert.Contains("play Music/Attack on BGM", run);
    }

    /// <summary>
    /// WardC is built at z 40 with 3 patients. One infection spawns a guard at (0, 0, 40), and a
    /// second infection spawns none.
    /// </summary>
    [Fact]
    public void WardSpawnsOneGuardAtHalfItsPatientsRoundedDown()
    {
        var wardA = Get<NPCSpawner>("WardA");
        Program.Ward("WardC", 40, 3, wardA.GuardPrefab, wardA.guardVision);
        Assert.DoesNotContain("Guard", Run("1"));
        Infect("WardC", 1);
        Assert.Contains("Guard(Clone) made at (0.00, 0.00, 40.00)", Run("1"));
        Infect("WardC", 1, 1);
        Assert.DoesNotContain("Guard", Run("1"));
    }

    /// <summary>
    /// In one frame the guard moves 5/30 units. After the strike the bird is back at x -25. The
    /// Normal post-process settings return between 3.5 s and 4 s after the hit.
    /// </summary>
    [Fact]
    public void GuardRoamsChasesAtItsSpeedWarnsAndStrikes()
    {
        Assert.DoesNotContain("post-process", printed.ToString());
        var guard = Guard();
        Assert.NotEqual(0, guard.position.x);
        var from = guard.position;
        Host.Frame();
        Assert.Equal(5 / 30f, Vector3.Distance(from, guard.position), 3);
        Until("Barrel Roll!");
        Until("Too Slow");
        var run = Run("0.1");
        Assert.Contains("play Sounds/Player/GetHit", run);
        Assert.Contains("post-process settings Hit", run);
        Assert.Equal(-25, Bird.position.x);
        Assert.DoesNotContain("Normal", Run("3.5"));
        Assert.Contains("post-process settings Normal", Run("0.5"));
    }

    /// <summary>
    /// Strikes measures warning to strike (window) and warning to the next warning (between). It
    /// puts the bird back after one frame, because a strike moves it to x -25.
    /// </summary>
    [Fact]
    public void RollWindowAndTimeBetweenStrikesShrinkAsMoreAreInfected()
    {
        (float, float) Strikes(int others)
        {
            Guard(others);
            var near = Bird.position;
            float warned = Until("Barrel Roll!"), struck = Until("Too Slow");
            Host.Frame();
            Bird.position = near;
            return (struck - warned, Until("Barrel Roll!") - warned);
        }
        // With 11 of 44 infected (33 healthy), the window is 2 s and the gap is 8 s. The upper
        // bounds allow 0.05 s of frame lag.
        var (window, between) = Strikes(0);
        Assert.InRange(window, 2f, 2.05f);
        Assert.InRange(between, 8f, 8.05f);
        // Reloading resets the infections. Strikes(10) then leaves 21 infected and 23 healthy: the
        // window is 0.5 + 23/22 ≈ 1.55 s and the gap is 2 + 46/11 ≈ 6.18 s. Both cases fit 0.5 +
        // healthy/22 and 2 + 2·healthy/11.
        SceneManager.LoadScene("First");
        (window, between) = Strikes(10);
        Assert.InRange(window, 0.5f + 23 / 22f, 0.55f + 23 / 22f);
        Assert.InRange(between, 2 + 46 / 11f, 2.05f + 46 / 11f);
    }

    /// <summary>
    /// The Seagull is turned on again so Fire2 can start a roll. During the roll, Horizontal input
    /// leaves the yaw at 90 while the model's z angle turns past 90. No strike comes in the next 3
    /// s, and the model ends level.
    /// </summary>
    [Fact]
    public void RollSpinsTheModelFliesStraightAndCancelsTheStrike()
    {
        Guard();
        Until("Barrel Roll!");
        Bird.GetComponent<Seagull>().enabled = true;
        var run = Run("0.1 Fire2", "0.15 Horizontal=1");
        Assert.Contains("play Sounds/Player/Laugh", run);
        Assert.Equal(90, Bird.eulerAngles.y, 1);
        Assert.InRange(Bird.GetChild(0).localEulerAngles.z, 90, 270);
        Assert.DoesNotContain("Too Slow", Run("3"));
        Assert.Equal(0, Bird.GetChild(0).localEulerAngles.z);
    }

    /// <summary>
    /// A hit of 0.5 leaves HP at 1 and a hit of 1 kills the guard. It comes back about 5 s later
    /// with HP 1, at x 0, y 0 on its own z, with the model shown again.
    /// </summary>
    [Fact]
    public void HitGuardDiesUnderOneHPAndRevivesAtItsSpawn()
    {
        var enemy = Guard().GetComponent<Enemy>();
        Until("Barrel Roll!");
        Run("send Guard(Clone) GetHit 0.5");
        Assert.Equal(1, enemy.HP);
        Assert.Contains("Model Renderer disabled", Run("send Guard(Clone) GetHit 1"));
        Assert.False(enemy.enabled);
        float died = Time.time;
        Assert.DoesNotContain("Too Slow", Run("3"));
        while (!enemy.enabled) Host.Frame();
        Assert.Equal(5, Time.time - died, 1);
        Assert.Equal(1, enemy.HP);
        Assert.Equal(new Vector3(0, 0, enemy.transform.position.z), enemy.transform.position);
        Assert.Contains("Model Renderer enabled", printed.ToString());
    }

    /// <summary>
    /// The tenth infection plays the alert. Infecting all 44 hides the open notification, plays the
    /// win, and freezes both the timer and the bird for the next 5 s, with no new roll warning.
    /// </summary>
    [Fact]
    public void TenthInfectionAlertsAndTheFortyFourthWinsAndPauses()
    {
        Infect("WardA", 10);
        Assert.Contains("play Announcer/Alert", Run("1"));
        Notifications.Show("Barrel Roll!");
        Infect("WardA", 12, 10);
        Infect("WardB", 22);
        var run = Run("1");
        Assert.Contains("Notification hidden", run);
        Assert.Contains("stop Music/Menu", run);
        Assert.Contains("MissionComplete shown", run);
        Assert.Contains("play Announcer/Win", run);
        var timer = Get<Text>("GameManager/Timer").text;
        var at = Bird.position;
        run = Run("5");
        Assert.Equal(timer, Get<Text>("GameManager/Timer").text);
        Assert.Equal(at, Bird.position);
        Assert.DoesNotContain("Barrel Roll!", run);
    }

    /// <summary>
    /// Pausing before Replay checks that the reloaded game is unpaused, has its count reset to "0
    /// of 44", and plays menu music.
    /// </summary>
    [Fact]
    public void ReplayLoadsAnUnpausedGame()
    {
        Infect("WardA", 3);
        Run("1");
        Pause.StaticPause();
        var run = Run("send GameManager Replay");
        Assert.False(Pause.IsPaused);
        Assert.Equal("0 of 44", Get<Text>("GameManager/Patients").text);
        Assert.Contains("play Music/Menu", run);
    }

    /// <summary>
    /// A Notifications added with no text set uses the Text on its own object. The frame gives the
    /// new component time to start before Show2 is called.
    /// </summary>
    [Fact]
    public void NotificationsShowForTwoSecondsAndFallBackToTheirOwnText()
    {
        var text = Get<Notifications>("GameManager").notificationText;
        Notifications.Show("Barrel Roll!");
        Assert.Equal("Barrel Roll!", text.text);
        Assert.True(text.gameObject.activeSelf);
        Run("2.1");
        Assert.False(text.gameObject.activeSelf);
        var own = new GameObject("Own").AddComponent<Text>();
        own.gameObject.AddComponent<Notifications>();
        Host.Frame();
        Notifications.Show2("Transmitted!");
        Assert.Equal("Transmitted!", own.text);
    }

    /// <summary>
    /// Asking twice for the same path gives the same clip. A missing path throws
    /// NullReferenceException with this exact message.
    /// </summary>
    [Fact]
    public void ClipsAreCachedAndAMissingOneIsNamed()
    {
        var manager = SoundManager.instance;
        Assert.Same(manager.GetClipFromPath("Announcer/Win"), manager.GetClipFromPath("Announcer/Win"));
        var missing = Assert.Throws<NullReferenceException>(() => manager.GetClipFromPath("Music/None"));
        Assert.Equal("Music/None does not exists!", missing.Message);
    }

    /// <summary>
    /// Twenty placed sounds must have pitches in 0.9–1.3, not all equal, each at its own position.
    /// All their objects are destroyed within 1 s, while the UI channel reuses its pooled source
    /// for the next sound.
    /// </summary>
    [Fact]
    public void SoundsPlayOnTheirOwnObjectsOrOnPooledSources()
    {
        var placed = Enumerable.Range(0, 20).Select(i => SoundManager.SFX.Play("Sounds/Player/Laugh", new Vector3(i, 0, 1))).ToList();
        Assert.All(placed, s => Assert.InRange(s.pitch, 0.9f, 1.3f));
        Assert.True(placed.Select(s => s.pitch).Distinct().Count() > 1);
        Assert.Equal(new Vector3(3, 0, 1), placed[3].transform.position);
        var pooled = SoundManager.UI.Play("Announcer/Win");
        Run("1");
        Assert.All(placed, s => Assert.False(s.gameObject));
        Assert.Same(pooled, SoundManager.UI.Play("Announcer/Alert"));
    }

    /// <summary>
    /// Starting a second fade stops Music/Menu from the first one at once. Idle then stands at 5/6
    /// and Attack at 1/6, and after 2 s only Attack plays, at volume 1. UI sounds still play at
    /// volume 1.
    /// </summary>
    [Fact]
    public void FadeIntoDuringAFadeFinishesTheOldOneFirst()
    {
        SoundManager.BGM.FadeInto("Music/Idle");
        var idle = SoundManager.instance.GetComponents<AudioSource>()[1];
        Run("0.1");
        Assert.InRange(idle.volume, 0.1f, 0.9f);
        SoundManager.BGM.FadeInto("Music/Attack");
        Assert.Contains("stop Music/Menu", printed.ToString());
        Assert.Equal(5 / 6f, idle.volume, 3);
        var attack = SoundManager.instance.GetComponents<AudioSource>().Single(s => s.clip.name == "Music/Attack");
        Assert.Equal(1 / 6f, attack.volume, 3);
        Run("2");
        Assert.False(idle.isPlaying);
        Assert.Equal(1, attack.volume);
        Assert.Equal(1, SoundManager.UI.Play("Announcer/Win").volume);
        SoundManager.BGM.StopAll();
        Assert.False(attack.isPlaying);
    }

    [Fact]
    public void SpeakersPlayOnTheirChannels()
    {
        // Each speaker is sent DoPlaySound with an index. The SFX speaker's sound plays at (0, 1,
        // 10).
        var run = Run("send SpeakerBGM DoPlaySound 1", "send SpeakerSFX DoPlaySound 0", "send SpeakerAnnouncer DoPlaySound 0", "send SpeakerUI DoPlaySound 1");
        Assert.Contains("play Music/Attack on BGM pitch 1.00 loop", run);
        Assert.Contains("play Sounds/Player/Laugh on SFX", run);
        Assert.Equal(new Vector3(0, 1, 10), GameObject.Find("Play at Location").transform.position);
        Assert.Contains("play Announcer/Alert on Ann", run);
        Assert.Contains("play Sounds/Player/GetHit on UI", run);
    }

    /// <summary>
    /// A guard placed at the entrance does not trigger the greeting. The bird triggers it the first
    /// time but not when it is put back again.
    /// </summary>
    [Fact]
    public void EntranceGreetsOnlyThePlayerAndOnlyOnce()
    {
        var guard = Get<NPCSpawner>("WardA").GuardPrefab;
        UnityEngine.Object.Instantiate(guard, new Vector3(-23, 0, 0), Quaternion.identity);
        Assert.DoesNotContain("DoYouKnow", Run("0.1"));
        Bird.position = new Vector3(-25, 1, 0);
        Assert.Contains("play Announcer/DoYouKnow", Run("1"));
        Bird.position = new Vector3(-25, 1, 0);
        Assert.DoesNotContain("DoYouKnow", Run("1"));
    }
}
