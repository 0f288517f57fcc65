/*
 * Walks the user through a card game with text prompts and shows, on a 6x6 grid, how many ways the
 * opponent's unseen cards could reach each square. SetUp drives the sequence by starting
 * PromtPlayer coroutines. Each one gets its question and accepted answers from setTextToAsk, waits
 * until response matches one of them, and records the typed card in cardsInHand or usedCards.
 * After the opening draws and after every turn, calculateProbibitity fills occurancesPerSquare and
 * displayProbibility redraws one indicator per square. Cards are Vector2 moves typed as digit
 * pairs such as 12, 1-2, -12 or -1-2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Proccesor : MonoBehaviour
{
    /// <summary>
    /// Set by the answer to the first prompt, then flipped after each turn so that turns alternate.
    /// </summary>
    private bool playerFirst;
    public List<GameObject> pieces = new List<GameObject>();

    public InputField inputField;
    public Text prompt;

    public GameObject indicator;

    private string response;

    /// <summary>
    /// Filled once by ProliferateDictionary with each piece's position at start-up.
    /// </summary>
    private Dictionary<GameObject, Vector2> currentPos = new Dictionary<GameObject, Vector2>();
    /// <summary>
    /// Rebuilt by every calculateProbibitity call and used as the answer list for the opponent
    /// prompt.
    /// </summary>
    public List<Vector2> possibleEnemeyCards = new List<Vector2>();
    public List<Vector2> usedCards = new List<Vector2>();
    public List<Vector2> cardsInHand = new List<Vector2>();

    /// <summary>
    /// The 36 grid squares in row-major order, from (0,0) to (5,5).
    /// </summary>
    private Vector2[] spacePos = new Vector2[36];
    /// <summary>
    /// Its keys are exactly the spacePos squares, so any position outside the grid is skipped
    /// during counting.
    /// </summary>
    private Dictionary<Vector2,int> occurancesPerSquare = new Dictionary<Vector2,int>();
    private Dictionary<Vector2, float> squareFrequency = new Dictionary<Vector2,float>();

    /// <summary>
    /// Shared by every prompt: setTextToAsk rebuilds it, and the waits in both SetUp and
    /// PromtPlayer end once response appears in it.
    /// </summary>
    public List<string> validResponses = new List<string>();
    /// <summary>
    /// The full deck of card moves, used both for the draw prompt and as the starting set of enemy
    /// candidates.
    /// </summary>
    public List<Vector2> validCardVectors = new List<Vector2>();

    void Start()
    {
        StartCoroutine(SetUp());
    }
    IEnumerator SetUp()
    {
        // This must run first because calculateProbibitity builds its square keys from spacePos.
        ProliferateDictionary();
        StartCoroutine(PromtPlayer(1));
        // StartCoroutine runs PromtPlayer up to its first yield immediately, so validResponses is
        // already rebuilt for this prompt before this wait is first checked.
        yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
        // The pause gives PromtPlayer's own wait, which checks the same condition, time to end and
        // record the answer before the next prompt clears validResponses.
        yield return new WaitForSeconds(0.25f);
        // The opening hand is three draws, each answered through prompt 2.
        StartCoroutine(PromtPlayer(2));
        yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(PromtPlayer(2));
        yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(PromtPlayer(2));
        yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
        yield return new WaitForSeconds(0.25f);
        calculateProbibitity();
        displayProbibility();
        while (true)
        {
            if (playerFirst == true)
            {
                StartCoroutine(PromtPlayer(3));
                yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
                yield return new WaitForSeconds(0.25f);
                // A draw is asked for only after the player actually played a card.
                if (response != "n")
                {
                    StartCoroutine(PromtPlayer(2));
                    yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
                    yield return new WaitForSeconds(0.25f);
                }
                playerFirst = false;
            }
            else
            {
                StartCoroutine(PromtPlayer(4));
                yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
                yield return new WaitForSeconds(0.25f);
                playerFirst = true;
            }
            // Counts are recomputed after every turn, so the display reflects the latest hand, the
            // used cards and the current piece positions.
            calculateProbibitity();
            displayProbibility();
        }
    }

    private void ProliferateDictionary()
    {
        // Add throws if the same piece appears twice in the list.
        foreach (GameObject piece in pieces)
        {
            currentPos.Add(piece, piece.transform.position);
        }
        int row = 0;
        int column = 0;
        for(int i = 0; i <= 35; i++)
        {
            // Index i maps to (i % 6, i / 6). For example, i = 13 gives (1, 2).
            spacePos[i] = new Vector2(column, row);
            column++;
            if(column == 6)
            {
                column = 0;
                row++;
            }
        }
    }

    IEnumerator PromtPlayer(int promptNumber)
    {
        // Building the question also rebuilds validResponses for this prompt.
        string outputText = setTextToAsk(promptNumber);
        inputField.gameObject.SetActive(true);
        inputField.text = "Type answer here...";
        inputField.ActivateInputField();
        prompt.text = outputText;
        yield return new WaitWhile(() => { return !(validResponses.Contains(response)); });
        if(promptNumber == 1)
        {
            // Only Y or y counts as going first. N or n sets playerFirst to false.
            if(response == "Y" || response == "y")
            {
                playerFirst = true;
            }else
            {
                playerFirst = false;
            }
        }
        else if(promptNumber == 2)
        {
            char[] chars = response.ToCharArray();
            char[] negChar = "-".ToCharArray();
            Vector2 cardMoved = new Vector2(0, 0);
            // Parses the typed card by checking where a minus sign appears. For example, "1-2"
            // gives (1, -2), "-12" gives (-1, 2) and "-1-2" gives (-1, -2). Each component is read
            // as a single digit.
            if(chars[0] != negChar[0])
            {
                if (chars[1] != negChar[0])
                {
                    cardMoved = new Vector2(chars[0] - '0', chars[1] - '0');
                }
                else
                {
                    cardMoved = new Vector2(chars[0] - '0', -chars[2] + '0');

                }
            }else
            {
                if(chars[2] != negChar[0])
                {
                    cardMoved = new Vector2(-chars[1] + '0', chars[2] - '0');

                }
                else
                {
                    cardMoved = new Vector2(-chars[1] + '0', -chars[3] + '0');
                }
            }
            // A drawn card joins the hand but is not marked as used.
            cardsInHand.Add(cardMoved);
        }
        else if (promptNumber == 3)
        {
            if (response != "n")
            {
                char[] chars = response.ToCharArray();
                char[] negChar = "-".ToCharArray();
                Vector2 cardMoved = new Vector2(0, 0);
                if (chars[0] != negChar[0])
                {
                    if (chars[1] != negChar[0])
                    {
                        cardMoved = new Vector2(chars[0] - '0', chars[1] - '0');
                    }
                    else
                    {
                        cardMoved = new Vector2(chars[0] - '0', -chars[2] + '0');

                    }
                }
                else
                {
                    if (chars[2] != negChar[0])
                    {
                        cardMoved = new Vector2(-chars[1] + '0', chars[2] - '0');

                    }
                    else
                    {
                        cardMoved = new Vector2(-chars[1] + '0', -chars[3] + '0');
                    }
                }
                usedCards.Add(cardMoved);
                // Remove takes out only the first equal entry, so one played copy leaves the hand.
                cardsInHand.Remove(cardMoved);
            }
        }
        else if (promptNumber == 4)
        {
            if (response != "n")
            {
                char[] chars = response.ToCharArray();
                char[] negChar = "-".ToCharArray();
                Vector2 cardMoved = new Vector2(0, 0);
                if (chars[0] != negChar[0])
                {
                    if (chars[1] != negChar[0])
                    {
                        cardMoved = new Vector2(chars[0] - '0', chars[1] - '0');
                    }
                    else
                    {
                        cardMoved = new Vector2(chars[0] - '0', -chars[2] + '0');

                    }
                }
                else
                {
                    if (chars[2] != negChar[0])
                    {
                        cardMoved = new Vector2(-chars[1] + '0', chars[2] - '0');

                    }
                    else
                    {
                        cardMoved = new Vector2(-chars[1] + '0', -chars[3] + '0');
                    }
                }
                // The opponent's card is only marked used. Nothing is taken from cardsInHand.
                usedCards.Add(cardMoved);
            }
        }
        inputField.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the question for a prompt number and replaces validResponses with the exact strings
    /// that prompt accepts. It returns null for any number other than 1 to 4.
    /// </summary>
    private string setTextToAsk(int promptNumber)
    {
        if (promptNumber == 1)
        {
            validResponses.Clear();
            validResponses.Add("Y");
            validResponses.Add("N");
            validResponses.Add("y");
            validResponses.Add("n");
            return "Are you going first?";
        }
        else if(promptNumber == 2)
        {
            validResponses.Clear();
            foreach (Vector2 card in validCardVectors)
            {
                // Builds the typed form of each card by picking digit characters at fixed indexes
                // in Vector2.ToString. Only single-digit components in text like (1.0, 2.0) yield
                // "12". Negative components shift the indexes by one, which is why each sign case
                // uses different positions.
                string cardString = card.ToString();
                if(card.x >= 0)
                {
                    if (card.y >= 0)
                    {
                        char[] chars = cardString.ToCharArray();
                        string x = chars[1].ToString();
                        string y = chars[6].ToString();
                        validResponses.Add(x + y);
                    }
                    else
                    {
                        char[] chars = cardString.ToCharArray();
                        string x = chars[1].ToString();
                        string y = chars[7].ToString();
                        validResponses.Add(x + "-" + y);
                    }
                }else if(card.y >= 0)
                {
                    char[] chars = cardString.ToCharArray();
                    string x = chars[2].ToString();
                    string y = chars[7].ToString();
                    validResponses.Add("-" + x + y);
                }else
                {
                    char[] chars = cardString.ToCharArray();
                    string x = chars[2].ToString();
                    string y = chars[8].ToString();
                    validResponses.Add("-" + x + "-" + y);
                }
            }
            return "What card did you draw?";
        }
        else if(promptNumber == 3)
        {
            validResponses.Clear();
            foreach (Vector2 card in cardsInHand)
            {
                string cardString = card.ToString();
                if (card.x >= 0)
                {
                    if (card.y >= 0)
                    {
                        char[] chars = cardString.ToCharArray();
                        string x = chars[1].ToString();
                        string y = chars[6].ToString();
                        validResponses.Add(x + y);
                    }
                    else
                    {
                        char[] chars = cardString.ToCharArray();
                        string x = chars[1].ToString();
                        string y = chars[7].ToString();
                        validResponses.Add(x + "-" + y);
                    }
                }
                else if (card.y >= 0)
                {
                    char[] chars = cardString.ToCharArray();
                    string x = chars[2].ToString();
                    string y = chars[7].ToString();
                    validResponses.Add("-" + x + y);
                }
                else
                {
                    char[] chars = cardString.ToCharArray();
                    string x = chars[2].ToString();
                    string y = chars[8].ToString();
                    validResponses.Add("-" + x + "-" + y);
                }
            }
            // "n" lets the player skip the turn without playing a card.
            validResponses.Add("n");
            return "What card did you play? Move your pieces now. If you did not play one type: n";
        }
        else if (promptNumber == 4)
        {
            validResponses.Clear();
            foreach (Vector2 card in possibleEnemeyCards)
            {
                string cardString = card.ToString();
                if (card.x >= 0)
                {
                    if (card.y >= 0)
                    {
                        char[] chars = cardString.ToCharArray();
                        string x = chars[1].ToString();
                        string y = chars[6].ToString();
                        validResponses.Add(x + y);
                    }
                    else
                    {
                        char[] chars = cardString.ToCharArray();
                        string x = chars[1].ToString();
                        string y = chars[7].ToString();
                        validResponses.Add(x + "-" + y);
                    }
                }
                else if (card.y >= 0)
                {
                    char[] chars = cardString.ToCharArray();
                    string x = chars[2].ToString();
                    string y = chars[7].ToString();
                    validResponses.Add("-" + x + y);
                }
                else
                {
                    char[] chars = cardString.ToCharArray();
                    string x = chars[2].ToString();
                    string y = chars[8].ToString();
                    validResponses.Add("-" + x + "-" + y);
                }
            }
            validResponses.Add("n");
            return "What card did they play? Move their pieces now. If they did not play one type: n";
        }
        return null;
    }

    /// <summary>
    /// Derives the cards the opponent could still hold, then counts for every grid square how many
    /// piece-and-card combinations land on it or on the square directly below it.
    /// </summary>
    private void calculateProbibitity()
    {
        // Candidates start as the full deck, minus each card in hand and each used card. Each
        // Remove drops a single copy.
        possibleEnemeyCards = new List<Vector2>(validCardVectors);
        foreach(Vector2 card in cardsInHand)
        {
            possibleEnemeyCards.Remove(card);
        }
        if(usedCards.Capacity != 0)
        {
            foreach(Vector2 card in usedCards)
            {
                possibleEnemeyCards.Remove(card);
            }
        }
        // Counts restart at zero for all 36 squares on every call.
        occurancesPerSquare.Clear();
        foreach (Vector2 vector in spacePos)
        {
            occurancesPerSquare.Add(vector, 0);
        }

        // One square lower on the y axis. It marks the square below each landing spot and below
        // the hill.
        Vector2 adjustment = new Vector2(0, -1);
        foreach (GameObject piece in pieces)
        {
            foreach (Vector2 card in possibleEnemeyCards)
            {
                
                // The card move is applied in reverse from the piece's position. For example, a
                // piece at (2, 4) with card (1, 2) adds one to (1, 2) and one to (1, 1).
                Vector2 vectorAhead = new Vector2(-card.x, -card.y);
                Vector2 piecePosition = piece.transform.position;
                Vector2 finalPosition = vectorAhead + piecePosition;
                // Keys match only exact whole-number positions, which DragNDrop's snapping
                // produces. Landing spots off the grid are skipped.
                if (occurancesPerSquare.ContainsKey(finalPosition))
                {
                    occurancesPerSquare[finalPosition] = occurancesPerSquare[finalPosition] + 1;
                }
                if (occurancesPerSquare.ContainsKey(finalPosition + adjustment))
                {
                    occurancesPerSquare[finalPosition + adjustment] = occurancesPerSquare[finalPosition + adjustment] + 1;
                }
            }
        }
        Vector2 hill = transform.position;
        // One extra count goes to the square below this object's own position. That square must be
        // on the grid, because the indexer throws on a missing key.
        occurancesPerSquare[hill + adjustment] = occurancesPerSquare[hill + adjustment] + 1;
    }

    private void displayProbibility()
    {
        // Clears the previous indicators first, so each redraw leaves one indicator per square.
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Indicator"))
        {
            Destroy(obj);
        }
        foreach (KeyValuePair<Vector2, int> square in occurancesPerSquare)
        {
            // Places an indicator at each square's world position and shows that square's count in
            // its child Text.
            Text numberIndicatorText = Instantiate(indicator, square.Key, Quaternion.identity).GetComponentInChildren<Text>();
            numberIndicatorText.text = square.Value.ToString();
        }
    }

    /// <summary>
    /// Moves every used card back into the enemy candidates and empties usedCards.
    /// </summary>
    public void shuffleDeck()
    {
        // Iterates over a copy because removing from the list being enumerated would throw.
        foreach(Vector2 vector in new List<Vector2>(usedCards))
        {
            possibleEnemeyCards.Add(vector);
            usedCards.Remove(vector);
        }
    }

    /// <summary>
    /// This is the only place response changes, so every prompt wait advances only when this runs.
    /// </summary>
    public void OnTextChange()
    {
        response = inputField.text;
    }

    public void Update()
    {
        // Once counts exist, logs the count for square (3, 2) every frame.
        if (occurancesPerSquare.ContainsKey(new Vector2(3, 2)))
        {
            Debug.Log(occurancesPerSquare[new Vector2(3, 2)]);
        }
    }
}
