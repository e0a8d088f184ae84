// Stand-in for the Unity player's input from its user: lines read from a reader (the Player's standard input) on a thread of their own, one applied before a frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerInput {
    private const string Usage = "commands: tap NAME, type NAME TEXT, drag X1 Y1 X2 Y2, key NAME, pause, resume, screen, wait N";
    private const int DragFrames = 3;

    private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();
    private readonly Queue<Action> _steps = new Queue<Action>();

    public PlayerInput(TextReader reader) {
        new Thread(() => {
            string line;
            while ((line = reader.ReadLine()) != null) {
                _lines.Enqueue(line);
            }
        }) { IsBackground = true }.Start();
    }

    // Before a frame: the next step of the line in hand (a drag's move, a key's release, a frame waited), else the next line.
    public void BeforeFrame() {
        string line;
        if (_steps.Count > 0) {
            _steps.Dequeue()();
        } else if (_lines.TryDequeue(out line)) {
            try {
                Apply(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
                Console.WriteLine(Usage);
            }
        }
    }

    private void Apply(string[] words) {
        if (words.Length == 0) {
            return;
        }
        switch (words[0]) {
            case "tap":
                GameObject target = GameObject.Find(words[1]);
                if (target == null) {
                    Console.WriteLine("tap: " + words[1] + " is not on screen");
                } else {
                    EventSystem.Tap(target);
                }
                break;
            case "type":
                GameObject input = GameObject.Find(words[1]);
                InputField field = input == null ? null : input.GetComponent<InputField>();
                if (field == null) {
                    Console.WriteLine("type: " + words[1] + " is not on screen");
                } else {
                    field.ActivateInputField();
                    field.text = string.Join(" ", words, 2, words.Length - 2);
                    field.DeactivateInputField();
                }
                break;
            case "drag":
                Vector2 from = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                Vector2 to = new Vector2(float.Parse(words[3]), float.Parse(words[4]));
                // Unity's Input has no way to begin, move or end a touch; these calls exist only
                // in this stub.
                Input.BeginTouch(0, from);
                for (int i = 1; i <= DragFrames; i++) {
                    Vector2 point = Vector2.Lerp(from, to, (float)i / DragFrames);
                    _steps.Enqueue(() => Input.MoveTouch(0, point));
                }
                _steps.Enqueue(() => Input.EndTouch(0));
                break;
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(words[1], true);
                Input.PressKey(key);
                _steps.Enqueue(() => Input.ReleaseKey(key));
                break;
            case "pause":
            case "resume":
                EngineLoop.Pause(words[0] == "pause");
                break;
            case "screen":
                PrintScreen();
                break;
            case "wait":
                for (int i = int.Parse(words[1]); i > 1; i--) {
                    _steps.Enqueue(() => { });
                }
                break;
            default:
                Console.WriteLine(Usage);
                break;
        }
    }

    // What the user sees: the loaded scenes, each active object that takes a tap (a Toggle with its state), each active input field's and text's text, the animation each UI skeleton plays, and each piece on the board at its screen point.
    private static void PrintScreen() {
        List<string> scenes = new List<string>();
        for (int i = 0; i < SceneManager.sceneCount; i++) {
            scenes.Add(SceneManager.GetSceneAt(i).name);
        }
        Console.WriteLine("scenes: " + string.Join(", ", scenes));
        GameObject last = null;
        foreach (Behaviour handler in UnityEngine.Object.FindObjectsOfType<Behaviour>()) {
            if ((handler is IPointerClickHandler || handler is IPointerDownHandler || handler is IPointerUpHandler) && handler.isActiveAndEnabled && handler.gameObject != last
                    && (handler as Selectable)?.interactable != false) {
                last = handler.gameObject;
                Toggle toggle = last.GetComponent<Toggle>();
                Console.WriteLine("tap " + PathOf(last.transform) + (toggle == null ? "" : toggle.isOn ? " (on)" : " (off)"));
            }
        }
        foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>()) {
            Console.WriteLine("input " + PathOf(field.transform) + ": " + field.text);
        }
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) {
            Console.WriteLine("text " + PathOf(text.transform) + ": " + text.text);
        }
        foreach (SkeletonGraphic graphic in UnityEngine.Object.FindObjectsOfType<SkeletonGraphic>()) {
            if (graphic.AnimationState.GetCurrent(0) != null) {
                Console.WriteLine("animation " + PathOf(graphic.transform) + ": " + graphic.AnimationState.GetCurrent(0));
            }
        }
        foreach (ItemView piece in UnityEngine.Object.FindObjectsOfType<ItemView>().OrderBy(p => p.row).ThenBy(p => p.col)) {
            Vector3 point = Camera.main.WorldToViewportPoint(piece.transform.position);
            Console.WriteLine("piece " + Math.Round(point.x * Camera.main.pixelWidth) + " " + Math.Round(point.y * Camera.main.pixelHeight) + ": "
                + (piece.anim.Skeleton.SkinName ?? piece.anim.AnimationName));
        }
    }

    private static string PathOf(Transform t) {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
