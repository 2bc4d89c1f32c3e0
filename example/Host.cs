/*
 * Runs the scene that Scene.Build makes and drives it from text commands. The constructor loads
 * the scene and runs one frame. Run splits a command into words and acts as the input or physics
 * would: sending NGUI messages, setting slider values, moving objects, faking 2D contacts or
 * firing a projectile at a target. After most commands it runs one more frame and returns Changes.
 * Changes compares every active label, popup list and panel with what the previous Changes call
 * saw, and empties the engine's URL and log buffers so each entry is reported once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The host's part of Unity: loads the scene, runs the player loop at 30 frames a second, turns each
// input command into what Unity, NGUI or the player would do, and tells what changed on screen.
public class Host
{
    // The methods that only the game's animation clips call.
    static readonly string[] ANIMATION_EVENTS = { "OnAttack", "OnKilled" };

    /// <summary>
    /// Path to text as seen by the last Changes call. The whole dictionary is replaced each call,
    /// so a label that disappears and later returns with the same text is reported again.
    /// </summary>
    Dictionary<string, string> m_labels = new Dictionary<string, string>();
    /// <summary>
    /// Panel paths seen by the last Changes call; a panel that closes and reopens produces a new
    /// "open:" line.
    /// </summary>
    HashSet<string> m_panels = new HashSet<string>();
    /// <summary>
    /// Projectiles that Hit has already used, so the next hit takes a different one; nothing in
    /// this class removes entries.
    /// </summary>
    HashSet<Projectile> m_struck = new HashSet<Projectile>();

    public Host()
    {
        // The engine is reset before the builder is assigned and the scene is loaded.
        Engine.Reset();
        Engine.SceneBuilder = Scene.Build;
        Engine.LoadScene();
        // One frame runs before the caller's first Changes call.
        Engine.Frame();
    }

    public void Wait(float seconds)
    {
        // The frame count is seconds divided by FRAME_TIME, rounded: at 30 frames a second, "wait
        // 0.5" runs 15 frames. Zero or negative seconds run none, and a quit stops the loop early.
        for (int i = Mathf.RoundToInt(seconds / Engine.FRAME_TIME); i > 0 && !Engine.QuitRequested; i--)
        {
            Engine.Frame();
        }
    }

    public List<string> Run(string command)
    {
        // Empty entries are dropped, so runs of spaces count as one separator.
        string[] words = command.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank command runs no frame but still reports whatever changed since the last report.
        if (words.Length == 0)
        {
            return Changes();
        }
        // rest is everything after the command word, with inner spaces kept, so object paths that
        // contain spaces reach Click whole.
        string rest = command.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                Wait(Number(words[1]));
                // wait returns here because Wait has already run its frames; it gets no extra
                // frame at the end.
                return Changes();
            case "click":
                Click(rest);
                break;
            case "key":
                // Enum.Parse needs the exact KeyCode member name. This command runs one frame here
                // and a second one after the switch.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Engine.Frame();
                break;
            case "slide":
                // Join drops the last word, which is the value: "slide UI/AimSlider 0.3" targets
                // "UI/AimSlider" with 0.3. In NGUI, UISlider derives from UIProgressBar, so
                // sliders pass this check.
                UIProgressBar bar = Find(Join(words, 1, 1)).GetComponent<UIProgressBar>();
                if (bar == null)
                {
                    throw new ArgumentException(Join(words, 1, 1) + " is not a slider or progress bar");
                }
                bar.value = Number(words[words.Length - 1]);
                break;
            case "drag":
                // The two numbers are the drag delta in x and y, sent to NGUI's fall-through
                // object rather than to a named object.
                UICamera.fallThrough.SendMessage("OnDrag", new Vector2(Number(words[1]), Number(words[2])), SendMessageOptions.DontRequireReceiver);
                break;
            case "wheel":
                Input.SetAxis("Mouse ScrollWheel", Number(words[1]));
                break;
            case "hit":
                Hit(words);
                break;
            case "collide":
                GameObject a = Find(words[1]);
                GameObject b = Find(words[2]);
                // The normal points from b toward a in the xy plane. The contact becomes a trigger
                // contact if either object has an enabled trigger collider on itself or an active
                // child.
                Collide(a, b, ((Vector2)(a.transform.position - b.transform.position)).normalized, HasTrigger(a) || HasTrigger(b));
                break;
            case "push":
                // The last two words are the offset and the rest is the path: "push Castle1/Brick1
                // 2 0" moves that brick by (2, 0, 0) in world space.
                Find(Join(words, 1, 2)).transform.position += new Vector3(Number(words[words.Length - 2]), Number(words[words.Length - 1]), 0);
                break;
            case "anim":
                // Only the method names in ANIMATION_EVENTS may be sent; the path is every word
                // between the command and the event name.
                if (Array.IndexOf(ANIMATION_EVENTS, words[words.Length - 1]) < 0)
                {
                    throw new ArgumentException(words[words.Length - 1] + " is not an animation event");
                }
                Find(Join(words, 1, 1)).SendMessage(words[words.Length - 1], SendMessageOptions.DontRequireReceiver);
                break;
            case "show":
                // show lists the full state without a frame and without updating m_labels or
                // m_panels, so the next Changes still compares against the state before it.
                return Show();
            default:
                // An unknown command runs no frame and discards nothing.
                return new List<string> { "unknown command: " + words[0] };
        }
        // Every command that breaks out of the switch gets one frame, so scripts react before the
        // comparison.
        Engine.Frame();
        return Changes();
    }

    static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same on any machine. Text that is not a
        // number throws FormatException.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static string Join(string[] words, int first, int dropLast)
    {
        // Takes words[first] up to the word before the last dropLast words. For
        // ["slide","A","B","0.3"] with first 1 and dropLast 1 it returns "A B". With too few words
        // the count goes negative and string.Join throws.
        return string.Join(" ", words, first, words.Length - first - dropLast);
    }

    static GameObject Find(string path)
    {
        // GameObject.Find only returns active objects, so a path under an inactive panel fails
        // here.
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            throw new ArgumentException("no active object " + path);
        }
        return go;
    }

    // An NGUI click: OnClick to the object, nothing when its button is disabled; else an item of a
    // shown popup list, picked as NGUI's item click does; else a GUI button's text.
    void Click(string path)
    {
        // A path that matches no active object is read as item text. The first popup list
        // containing it wins; otherwise the text goes to the engine's GUI button click.
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            foreach (UIPopupList list in UnityEngine.Object.FindObjectsOfType<UIPopupList>())
            {
                if (list.items.Contains(path))
                {
                    // Setting the value is the whole selection; no OnClick is sent.
                    list.value = path;
                    return;
                }
            }
            Engine.ClickGui(path);
            return;
        }
        UIButton button = go.GetComponent<UIButton>();
        // An object without a UIButton always receives OnClick.
        if (button == null || button.isEnabled)
        {
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    // The newest special projectile the player fired that has not struck yet, else a cannonball of
    // the current cannon, strikes the object.
    void Hit(string[] words)
    {
        int last = words.Length - 1;
        float speed = 0;
        // An optional trailing number is the speed: "hit Castle1/Prince 25" gives a speed of 25. A
        // path whose last space-separated word is a number is therefore read as a speed.
        if (float.TryParse(words[last], NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
        {
            last--;
        }
        // words[1] through words[last] form the path; for ["hit","Prince","25"], last is 1 and the
        // path is "Prince".
        GameObject target = Find(string.Join(" ", words, 1, last));
        Projectile[] balls = UnityEngine.Object.FindObjectsOfType<Projectile>();
        // The last array entry whose type is not "normal" and that no earlier hit has used.
        Projectile shot = Array.FindLast(balls, b => b.m_type != "normal" && !m_struck.Contains(b));
        if (shot == null)
        {
            // The first BaseCannon found fires one manual shot, and the last projectile in the
            // fresh array is taken as that shot. Indexing [0] throws when no cannon exists.
            BaseCannon cannon = UnityEngine.Object.FindObjectsOfType<BaseCannon>()[0];
            cannon.SpawnManual((GameObject)cannon.m_spawnPrefab);
            balls = UnityEngine.Object.FindObjectsOfType<Projectile>();
            shot = balls[balls.Length - 1];
        }
        m_struck.Add(shot);
        GameObject ball = shot.gameObject;
        Rigidbody2D body = ball.rigidbody2D;
        if (speed > 0)
        {
            // Only the speed changes; the direction is kept. A zero velocity stays zero, since
            // Unity normalizes a zero vector to zero.
            body.velocity = body.velocity.normalized * speed;
        }
        // The ball is moved onto the target. Collide then gives the ball a normal against its
        // motion and gives the target the opposite normal.
        ball.transform.position = target.transform.position;
        Collide(ball, target, -body.velocity.normalized);
    }

    // Physics: the two touch; OnTriggerEnter2D for a trigger contact, else OnCollisionEnter2D on both.
    static void Collide(GameObject a, GameObject b, Vector2 normal, bool trigger = false)
    {
        // An object without a Rigidbody2D counts as standing still.
        Vector2 relative = Velocity(a) - Velocity(b);
        // b's position is the contact point for both sides.
        Vector2 point = b.transform.position;
        if (trigger)
        {
            // Trigger contacts get each other's Collider2D and no Collision2D.
            a.SendMessage("OnTriggerEnter2D", b.collider2D, SendMessageOptions.DontRequireReceiver);
            b.SendMessage("OnTriggerEnter2D", a.collider2D, SendMessageOptions.DontRequireReceiver);
            return;
        }
        // Each side gets the normal from its own point of view: a gets normal and b gets its
        // negation. Both get the same relative velocity.
        ContactPoint2D[] contacts = { new ContactPoint2D(point, normal) };
        a.SendMessage("OnCollisionEnter2D", new Collision2D(b, contacts, relative), SendMessageOptions.DontRequireReceiver);
        contacts = new ContactPoint2D[] { new ContactPoint2D(point, -normal) };
        b.SendMessage("OnCollisionEnter2D", new Collision2D(a, contacts, relative), SendMessageOptions.DontRequireReceiver);
    }

    static Vector2 Velocity(GameObject go)
    {
        return go.rigidbody2D != null ? go.rigidbody2D.velocity : Vector2.zero;
    }

    static bool HasTrigger(GameObject go)
    {
        // GetComponentsInChildren without arguments skips inactive child objects; disabled
        // colliders are ignored as well.
        foreach (Collider2D collider in go.GetComponentsInChildren<Collider2D>())
        {
            if (collider.isTrigger && collider.enabled)
            {
                return true;
            }
        }
        return false;
    }

    public static string PathOf(GameObject go)
    {
        Transform parent = go.transform.parent;
        // Builds the slash path from the root down, for example "UI/Options/MuteButton", the same
        // form that Find takes.
        return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
    }

    // Every active label's text and popup list's value, by path.
    static List<KeyValuePair<string, string>> Texts()
    {
        // FindObjectsOfType only returns active objects. Two objects with the same path both
        // appear in the list.
        List<KeyValuePair<string, string>> texts = new List<KeyValuePair<string, string>>();
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            texts.Add(new KeyValuePair<string, string>(PathOf(label.gameObject), label.text));
        }
        foreach (UIPopupList list in UnityEngine.Object.FindObjectsOfType<UIPopupList>())
        {
            texts.Add(new KeyValuePair<string, string>(PathOf(list.gameObject), list.value));
        }
        return texts;
    }

    // The labels and lists whose text changed, panels that opened, URLs opened and Debug.Log lines.
    public List<string> Changes()
    {
        List<string> lines = new List<string>();
        Dictionary<string, string> labels = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> label in Texts())
        {
            string text;
            labels[label.Key] = label.Value;
            // A label whose path is new, or whose text differs from the last report, is listed
            // with newlines escaped so each entry stays on one line.
            if (!m_labels.TryGetValue(label.Key, out text) || text != label.Value)
            {
                lines.Add(label.Key + ": " + label.Value.Replace("\n", "\\n"));
            }
        }
        // Replacing the map drops paths that have vanished, so they are not reported as removed.
        m_labels = labels;
        HashSet<string> panels = new HashSet<string>();
        foreach (UIPanel panel in UnityEngine.Object.FindObjectsOfType<UIPanel>())
        {
            string path = PathOf(panel.gameObject);
            panels.Add(path);
            // Only newly present panels are reported; closed panels are silently forgotten.
            if (!m_panels.Contains(path))
            {
                lines.Add("open: " + path);
            }
        }
        m_panels = panels;
        foreach (string url in Engine.OpenedUrls)
        {
            lines.Add("url: " + url);
        }
        foreach (string log in Engine.Log)
        {
            lines.Add("log: " + log);
        }
        // Clearing after reading means each URL and log line appears in exactly one report.
        Engine.OpenedUrls.Clear();
        Engine.Log.Clear();
        return lines;
    }

    /// <summary>
    /// Reports current state without touching the diff state or running a frame.
    /// </summary>
    List<string> Show()
    {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> label in Texts())
        {
            lines.Add(label.Key + ": " + label.Value.Replace("\n", "\\n"));
        }
        foreach (UIPanel panel in UnityEngine.Object.FindObjectsOfType<UIPanel>())
        {
            lines.Add("open: " + PathOf(panel.gameObject));
        }
        return lines;
    }
}
