// The start: does the host's part that Unity's scene files do. It builds the menu and game scenes in
// code, wires the scripts' fields, and plays frames on commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Prefab assets by name. Prefabs() fills it before any scene is built, and Game() and the
    /// spawn command read it. These objects stay out of Engine.scene, so they never get frames or
    /// messages. A second Start replaces each entry by name.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static void Main()
    {
        Start();
        string line;
        // Quit is checked before the next line is read, so no command after the one that quit is
        // read. End of input also ends the run.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Run(line);
            Console.Write(Screen());
        }
    }

    // Registers the scenes, makes the prefabs and loads the menu.
    public static void Start()
    {
        // Clearing first lets Start run again, as the tests do, without duplicate scenes. The
        // order gives the indices: Menu is 0 and Game is 1. LoadScene only marks the load as
        // pending, and the Frame that follows builds the menu at its end.
        SceneManager.scenes.Clear();
        SceneManager.scenes.Add(("Menu", Menu));
        SceneManager.scenes.Add(("Game", Game));
        Prefabs();
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // Any command other than hold releases the button, even a command that turns out to be
        // invalid.
        Input.held = words[0] == "hold";
        // Each number word becomes a float, or NaN if it does not parse. For spawn the prefab name
        // is skipped too, so "spawn heart -3 -3.5" gives [-3, -3.5]. The invariant culture keeps
        // the decimal point a dot.
        float[] numbers = words.Skip(words[0] == "spawn" ? 2 : 1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        if ((words[0] == "hold" || words[0] == "wait") && numbers.Length == 1 && numbers[0] >= 0)
        {
            // Seconds become whole frames of 1/60 s, rounded: hold 1 plays 60 frames and wait 0.1
            // plays 6. A NaN or negative duration fails the test above and falls to the usage
            // line.
            for (int i = 0; i < Math.Round(numbers[0] * 60); i++)
                Engine.Frame();
        }
        else if (words[0] == "spawn" && numbers.Length == 2 && !numbers.Any(float.IsNaN) && prefabs.ContainsKey(words[1]))
            UnityEngine.Object.Instantiate(prefabs[words[1]], new Vector3(numbers[0], numbers[1], 0), Quaternion.identity);
        else if (words[0] == "click" && words.Length is 2 or 3 && Click(words[1], words.Length == 3 ? words[2] : null) is Action press)
            Engine.Frame(press);
        else
            Console.WriteLine("? " + line + ": hold S | wait S | click METHOD [OBJECT] | spawn PREFAB X Y");
    }

    // A button press, which the frame's input step makes: the public method of that name on the
    // scene's UI script.
    static Action Click(string name, string objectName)
    {
        // Only the active object named UI is searched. Its first script that declares, rather than
        // inherits, a public instance method of that name is used.
        var script = GameObject.Find("UI")?.components.OfType<MonoBehaviour>().FirstOrDefault(s => Method(s, name) != null);
        if (script == null)
            return null;
        var method = Method(script, name);
        var animator = objectName == null ? null : GameObject.Find(objectName)?.GetComponent<Animator>();
        // A one-parameter method needs the named object's Animator, and a parameterless method
        // must get none; a mismatch gives null and the usage line. A named object that is missing
        // or has no Animator leaves animator null, so a parameterless method still runs and the
        // name is ignored.
        if ((method.GetParameters().Length == 1) != (animator != null))
            return null;
        // The call is deferred: Frame runs it after physics and before Update, as the frame's
        // input step.
        return () => method.Invoke(script, animator == null ? null : new object[] { animator });
    }

    static MethodInfo Method(MonoBehaviour script, string name) => script.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

    // The scene's name and time, then each active object with what it shows.
    public static string Screen()
    {
        var screen = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "{0}, time {1:0.00}\n", Application.loadedLevelName, Time.time));
        foreach (var g in Engine.scene.Where(g => g.activeSelf))
        {
            screen.AppendFormat(CultureInfo.InvariantCulture, "  {0} ({1:0.00}, {2:0.00})", g.name, g.transform.position.x, g.transform.position.y);
            // An Animator lists only its true parameters, the skeleton lists every track's
            // animation and the renderer gives its texture's x offset. Any other component adds
            // nothing.
            foreach (var part in g.components)
                screen.Append(part switch
                {
                    Text t => " text \"" + t.text + "\"",
                    Animator a => " [" + string.Join(" ", a.parameters.Where(p => p.Value).Select(p => p.Key)) + "]",
                    SkeletonAnimation s => " animation " + string.Join(" ", s.state.tracks.Values),
                    MeshRenderer m => string.Format(CultureInfo.InvariantCulture, " offset {0:0.00}", m.material.mainTextureOffset.x),
                    Camera c => string.Format(CultureInfo.InvariantCulture, " aspect {0:0.00}", c.aspect),
                    AudioSource music => music.isPlaying ? " music playing" : " music stopped",
                    _ => string.Empty
                });
            screen.AppendLine();
        }
        return screen.ToString();
    }

    /// <summary>
    /// The engine's scene load calls this after the old objects are removed, and every new
    /// GameObject joins the scene. The high score panel starts hidden.
    /// </summary>
    static void Menu()
    {
        var music = Add<AudioSource>("Music");
        var ui = Add<UIControl>("UI");
        ui.audio1 = music;
        ui.Panel = Add<Text>("HighScorePanel").gameObject;
        ui.Panel.AddComponent<HighScore>();
        ui.Panel.SetActive(false);
        Add<Animator>("PanelMenu");
    }

    /// <summary>
    /// The floor is 40 wide and 1 high at y -4.5, so its top is at -4 and the 1-high player rests
    /// at -3.5. The ceiling's underside is at 5. Of these objects only the player gets a
    /// Rigidbody2D, so only the player falls and is pushed out of solid boxes.
    /// </summary>
    static void Game()
    {
        Add<Camera>("Main Camera").gameObject.AddComponent<ControllCamera>();
        Add<MeshRenderer>("Background").gameObject.AddComponent<ScrollBackground>();
        Place(Box(new GameObject("Ground"), "Ground", 40, 1, false), 0, -4.5f);
        Place(Box(new GameObject("Ceiling"), "Untagged", 40, 1, false), 0, 5.5f);
        var player = Box(new GameObject("MainCharacter"), "Player", 1, 1, false);
        Place(player, -6, -3.5f);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<SkeletonAnimation>();
        var hero = player.AddComponent<CharController>();
        hero.jumpHight = 5;
        var score = Add<Text>("Score").gameObject.AddComponent<ScoreManager>();
        Add<Text>("Life").gameObject.AddComponent<HeartManager>();
        hero.txtmana = Add<Text>("Mana");
        hero.txttime = Add<Text>("Time");
        Add<Text>("Best").gameObject.AddComponent<HighScore>();
        // Each panel starts hidden except PanelHitEnemy. Each carries an Animator whose parameters
        // Screen shows.
        hero.panelEndgame = Panel("Panel", false);
        hero.panelTextCd = Panel("paneltext", false);
        score.panelPb = Panel("PanelPb", false);
        score.panelPb.AddComponent<Text>();
        score.panelPb.AddComponent<TextPbScore>();
        var pause = Panel("PanelPause", false);
        hero.PanelHitEnemy = Panel("PanelHitEnemy", true);
        hero.theShield = new GameObject("Shield");
        hero.theShield.SetActive(false);
        var ui = Add<UIControllers>("UI");
        // This lookup needs Prefabs() to have run; Start calls it before any scene loads.
        ui.bulletPrefab = prefabs["dan"];
        ui.thePlayer = player;
        ui.panelPause = pause;
        ui.panelEndgame = hero.panelEndgame;
    }

    // Assets that the levels place: enemies, items, bullets and effects.
    static void Prefabs()
    {
        // Size 0 gives no collider, so EnemyDie and Eff never touch anything. Enemies, the boss,
        // bullets and dan are triggers. The items are solid boxes, so their contacts with the
        // solid player arrive as OnCollision messages.
        var enemyDie = Prefab("EnemyDie", "Untagged", 0, true);
        var eff = Prefab("Eff", "Untagged", 0, true);
        Prefab("dan", "dan", 0.5f, true).AddComponent<DanController>().gameObject.AddComponent<Animator>();
        var bullet = Prefab("bulletEnemy", "bulletEnemy", 0.5f, true);
        // The bullet and the enemy share the one EnemyDie prefab. Instantiate copies fields as
        // they are, so every clone refers to these same prefab objects.
        bullet.AddComponent<EnemyController>().Enemy1Die = enemyDie;
        var enemy = Prefab("enemy", "enemy", 1, true);
        enemy.AddComponent<EnemyController>().Enemy1Die = enemyDie;
        enemy.AddComponent<ShootingCreep>().bulletPrefab = bullet;
        Prefab("boss", "boss", 2, true).AddComponent<ShootingMore>().bulletPrefab = bullet;
        foreach (var item in new[] { "heart", "shield", "speed", "boom" })
            Prefab(item, item, 1, false).AddComponent<ItemController>().Eff = eff;
    }

    static GameObject Prefab(string name, string tag, float size, bool trigger)
    {
        var prefab = prefabs[name] = new GameObject(name, true);
        return size > 0 ? Box(prefab, tag, size, size, trigger) : prefab;
    }

    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static GameObject Panel(string name, bool active)
    {
        var panel = Add<Animator>(name).gameObject;
        panel.SetActive(active);
        return panel;
    }

    /// <summary>
    /// The tag is set only here, so a size-0 prefab keeps the default tag whatever tag Prefab is
    /// given.
    /// </summary>
    static GameObject Box(GameObject g, string tag, float width, float height, bool trigger)
    {
        var box = g.AddComponent<Collider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        g.tag = tag;
        return g;
    }

    static void Place(GameObject g, float x, float y) => g.transform.position = new Vector3(x, y, 0);
}
