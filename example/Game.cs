// Does Unity's part for the two scripts: builds the scene as the Unity scene would hold it, runs the
// frames, draws the board and the prompt as text and takes each line as a click, a drag or typing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// Only their pieces go to processor.pieces, as the map counts the opponent's moves; your
    /// pieces are only drawn by Screen.
    /// </summary>
    public readonly Proccesor processor;
    readonly List<GameObject> theirs = new List<GameObject>(), mine = new List<GameObject>();

    public Game(params string[] lines)
    {
        // The scene and the coroutines are static, so without this the pieces and indicators of an
        // earlier Game would stay in the scene.
        PlayerLoop.Clear();
        var cam = new GameObject().AddComponent<Camera>();
        var board = new GameObject();
        board.transform.position = new Vector2(3, 3);
        processor = board.AddComponent<Proccesor>();
        processor.inputField = new GameObject().AddComponent<InputField>();
        processor.inputField.onValueChanged += _ => processor.OnTextChange();
        processor.prompt = new GameObject().AddComponent<Text>();
        // Kept out of the scene as a prefab, so FindGameObjectsWithTag finds only its copies.
        processor.indicator = new GameObject(inScene: false) { tag = "Indicator" };
        processor.indicator.AddComponent<Text>();
        for (int x = 0; x < 6; x++)
        {
            theirs.Add(Piece(x, 5, cam));
            mine.Add(Piece(x, 0, cam));
        }
        processor.pieces.AddRange(theirs);
        processor.validCardVectors.AddRange(new[] { new Vector2(0, 1), new Vector2(0, 2), new Vector2(1, 1), new Vector2(-1, 1),
            new Vector2(1, 0), new Vector2(-1, 0), new Vector2(1, -1), new Vector2(-1, -1) });
        // With deltaTime 1/16 one second is 16 frames, so Start has run before the first line is
        // entered.
        Frames(1);
        foreach (var line in lines) Enter(line);
    }

    static GameObject Piece(int x, int y, Camera cam)
    {
        var piece = new GameObject();
        piece.transform.position = new Vector2(x, y);
        piece.AddComponent<DragNDrop>().cam = cam;
        return piece;
    }

    static void Frames(float seconds)
    {
        for (float time = 0; time < seconds; time += PlayerLoop.deltaTime) PlayerLoop.RunFrame();
    }

    // A line is the click of the Shuffle button, a drag of the mouse, or else what is typed into the input field.
    public void Enter(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Only the exact line "shuffle" clicks the button; it never reaches the input field.
        if (line == "shuffle") processor.shuffleDeck();
        else if (words.Length == 5 && words[0] == "drag") Drag(words.Skip(1).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray());
        else processor.inputField.text = line;
        Frames(1);
    }

    // Presses the left button at (from x, from y), moves the pointer there over a few frames to (to x, to y) and releases it.
    static void Drag(float[] points)
    {
        // RunFrame clears pressed, so the button is seen down only in step 0, at the starting
        // point.
        Input.pressed = true;
        for (int step = 0; step <= 4; step++)
        {
            // Steps in quarters from start to end, e.g. x 1.5 to 1.4 passes 1.475, 1.45 and 1.425.
            Input.mousePosition = new Vector2((points[0] * (4 - step) + points[2] * step) / 4, (points[1] * (4 - step) + points[3] * step) / 4);
            PlayerLoop.RunFrame();
        }
        Input.released = true;
        PlayerLoop.RunFrame();
    }

    // Each square: its indicator's number, then E for their piece or P for yours; the prompt while the input field is active.
    public string Screen()
    {
        // Two active indicators on one square would make ToDictionary throw.
        var numbers = GameObject.FindGameObjectsWithTag("Indicator").ToDictionary(obj => (Vector2)obj.transform.position, obj => obj.GetComponentInChildren<Text>().text);
        var sides = new Dictionary<Vector2, char>();
        foreach (var piece in mine) sides[piece.transform.position] = 'P';
        // Written after yours, so a square holding both shows E.
        foreach (var piece in theirs) sides[piece.transform.position] = 'E';
        var screen = new StringBuilder();
        for (int y = 5; y >= 0; y--)
        {
            screen.Append(y);
            for (int x = 0; x < 6; x++)
            {
                var square = new Vector2(x, y);
                // A square with no indicator gets four spaces, e.g. "   2E" or "     ".
                screen.Append($"{numbers.GetValueOrDefault(square),4}{sides.GetValueOrDefault(square, ' ')}");
            }
            screen.AppendLine();
        }
        screen.AppendLine("     0    1    2    3    4    5");
        if (processor.inputField.gameObject.activeSelf) screen.AppendLine(processor.prompt.text);
        return screen.ToString();
    }

    static void Main()
    {
        var game = new Game();
        Console.Write(game.Screen());
        for (string line; (line = Console.ReadLine()) != null; Console.Write(game.Screen())) game.Enter(line);
    }
}
