/*
 * Runs a memory game in which players flip pairs of cards to match moth images on a grid.
 * changeGameSize sets the grid dimensions and calls resetGame, which rebuilds cards when the count
 * changes, loads that size's records from PlayerPrefs and shuffles paired sprites onto the cards.
 * CardClicked collects two picks and passes them to checkMatch, which starts a coroutine that
 * either flashes and removes the pair or flips both back. The coroutine's end step can also run
 * early through terminateMatchAnimation, and clearing the last pair calls endGame to save new
 * records. Space pauses time and audio.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MothMatchingGame : MonoBehaviour
{
    /// <summary>
    /// gameSizeUp and gameSizeDown step through these values by integer index, so their order sets
    /// the order of sizes: 4, 9, 12, 16, 20, 25 and 30 cards.
    /// </summary>
    public enum GameSize { _2x2, _3x3, _4x3, _4x4, _5x4, _5x5, _6x5 }
    public static MothMatchingGame instance;
    public RectTransform cardPanel;
    public RectTransform cardTemplate;
    public RectTransform levelSelectionPanel;
    public TMP_Text turnCountText;
    public TMP_Text timeText;
    public Button restartButton;
    public Button menuButton;
    public TMP_Text youWonText;
    public TMP_Text bestTurnsLabel;
    public TMP_Text bestTurnsCount;
    public TMP_Text bestTimeLabel;
    public TMP_Text bestTimeCount;
    public GameSize defaultDemoSize = GameSize._2x2;
    public GameSize defaultGameSize = GameSize._4x4;
    /// <summary>
    /// The current index stepped by gameSizeUp and gameSizeDown. Start overwrites it with
    /// defaultGameSize.
    /// </summary>
    GameSize gameSize = GameSize._4x4;
    /// <summary>
    /// Starts at -1 so the first resetGame always builds cards. After that, cards are rebuilt only
    /// when the card count changes.
    /// </summary>
    int _lastGameCount = -1;
    /// <summary>
    /// The last tenths digit written to timeText. -1 forces the next display call to write.
    /// </summary>
    int _last10thSec = -1;
    public FlexibleGridLayout cardGridLayout;
    [Header("Sounds")]
    public Sound intructionsVox;
    public Sound hiScoreVox;
    public Sound gameRestartSound;
    public Sound cardHighlightThump;
    public SoundGroup cardFlips;
    public List<Sound> mothVox;

    [Header("N matches in a row kiwaha")]
    [Tooltip("How many matches in a row to play one of the following kiwaha")]
    public int requiredMatchesInARowForKiwaha = 3;
    int _matchesInARow;

    [Tooltip("Kiwaha to play when the correct number of matches has occurred")]
    public List<Sound> matchesInARowKiwaha;

    [Header("N mis-matches in a row kiwaha")]
    [Tooltip("How many mismatches (for a given card) in a row per card to play one of the following kiwaha")]
    public int requiredMismatchesInARowForKiwaha = 3;

    [Tooltip("Kiwaha to play when a card has been selected multiple for failed matches")]
    public List<Sound> clickingCardWithoutMatchKiwaha;

    /// <summary>
    /// Counts every mismatch a card has taken part in since the last shuffle. A later match does
    /// not reset it.
    /// </summary>
    Dictionary<Card, int> mismatchCount = new Dictionary<Card, int>();

    int gameSizeX;
    int gameSizeY;
    List<Card> cards;
    Card selectedCard1;
    Card selectedCard2;
    int turnCount;
    int cardsRemaining;
    /// <summary>
    /// Stays at -1 until the first click of a round, so the clock doesn't run before play starts.
    /// </summary>
    float roundStartTime;
    /// <summary>
    /// Not null while a match or no-match coroutine is running. The _anim fields record its cards
    /// and outcome so the end step can be run early.
    /// </summary>
    Coroutine matchAnimation;
    bool _animCardsMatched;
    Card _animCard1;
    Card _animCard2;
    float elapsedSeconds;

    const string bestTurnsKey = "BestTurnsMatchingGame";
    const string bestTimeKey = "BestTimeMatchingGame";
    /// <summary>
    /// A cached "XxY" suffix for PlayerPrefs keys, for example "4x3". resetGame clears it when the
    /// card count changes.
    /// </summary>
    string sizeKey;
    /// <summary>
    /// int.MaxValue here means no saved record, so any finished game beats it.
    /// </summary>
    int bestTurns;
    int bestTime; // time is stored in 10ths of a second.

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The instructions are queued to play three seconds after the scene starts.
        AudioManager.instance.playSoundInNSeconds(this, intructionsVox, 3f);

        if (GameManager.instance.useTeReo)
        {
            TMP_Text[] textMeshComponents;
            textMeshComponents = (TMP_Text[])FindObjectsOfType(typeof(TMP_Text));

            foreach (TMP_Text text in textMeshComponents)
            {
                text.text = GameManager.instance.translateToMaori(text.text);
            }
        }
        
        gameSize = defaultGameSize;
        // This builds the first grid through resetGame.
        changeGameSize(gameSize);
    }

    public void changeGameSize(GameSize newSize)
    {
        // There is no default case, so an unlisted value keeps the previous dimensions but still
        // resets the game.
        switch (newSize)
        {
            case GameSize._2x2:
                gameSizeX = gameSizeY = 2;
                break;

            case GameSize._3x3:
                gameSizeX = gameSizeY = 3;
                break;

            case GameSize._4x3:
                gameSizeX = 4;
                gameSizeY = 3;
                break;

            case GameSize._4x4:
                gameSizeX = gameSizeY = 4;
                break;

            case GameSize._5x4:
                gameSizeX = 5;
                gameSizeY = 4;
                break;

            case GameSize._5x5:
                gameSizeX = gameSizeY = 5;
                break;

            case GameSize._6x5:
                gameSizeX = 6;
                gameSizeY = 5;
                break;

        }
        resetGame();
    }

    public void gameSizeUp()
    {
        // With seven sizes the limit is 6, so at _6x5 the call does nothing. gameSizeDown stops at
        // _2x2 the same way.
        if ((int)gameSize < System.Enum.GetValues(typeof(GameSize)).Length - 1)
        {
            gameSize++;
            changeGameSize(gameSize);
        }
    }

    public void gameSizeDown()
    {
        if ((int)gameSize > 0)
        {
            gameSize--;
            changeGameSize(gameSize);
        }
    }

    public bool isPaused { get; private set; }
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            isPaused = !isPaused;
            if (isPaused)
            {
                AudioManager.instance.pauseAll();
                // A time scale of 0 also stops Time.time and the scaled WaitForSeconds below, so
                // the clock and the card animations freeze while paused.
                Time.timeScale = 0;
            }
            else
            {
                AudioManager.instance.resumeAll();
                Time.timeScale = 1;
            }
        }

        // do not update anything if the app is paused
        if (isPaused) return;

        // The clock runs only after the first click. It runs while more than two cards remain, or
        // exactly two with no animation running. Once the final pair's animation starts,
        // elapsedSeconds stays at the finishing time that endGame records.
        if (roundStartTime > 0 && (cardsRemaining > 2 || (cardsRemaining == 2 && matchAnimation == null)))
        {
            // stop the clock updating during the final match animation (cosmetic issue).
            elapsedSeconds = (Time.time - roundStartTime);
            updateTimeDisplay(elapsedSeconds);
        }
    }

    /// <summary>
    /// Splits seconds into minutes, seconds and tenths. For example, 75.36 gives 1, 15 and (75.36 -
    /// 60 - 15) * 10 = 3.6, truncated to 3, shown as "01:15:3". Best-time writes skip the tenths
    /// check.
    /// </summary>
    void updateTimeDisplay(float elapsedSeconds, bool bestTime = false)
    {
        int minutes = (int)elapsedSeconds / 60;
        int seconds = (int)elapsedSeconds % 60;
        int decimals = (int)((elapsedSeconds - minutes * 60 - seconds) * 10);
        if (bestTime)
        {
            bestTimeCount.text = string.Format("{0:D2}:{1:D2}:{2:D}", minutes, seconds, decimals);
        }
        else
        {
            if (_last10thSec != decimals)
            {
                _last10thSec = decimals;
                timeText.text = string.Format("{0:D2}:{1:D2}:{2:D}", minutes, seconds, decimals);
            }
        }
    }

    public void launchMenu()
    {
        // Time.timeScale is static and carries across scene loads, so it is restored before
        // leaving.
        if (isPaused)
        {
            AudioManager.instance.stopAllPaused();
            Time.timeScale = 1;
        }
        SceneManager.LoadScene("MenuScene");
    }

    string getSizeKey()
    {
        if (sizeKey == null)
        {
            sizeKey = $"{gameSizeX}x{gameSizeY}";
        }
        return sizeKey;
    }

    public void resetGame()
    {
        // If the restart sound is already playing, it is not restarted.
        if (!gameRestartSound.isPlaying())
        {
            gameRestartSound.play();
        }

        // Any unfinished animation is finished first so its cards are hidden or flipped back
        // before they are reused or destroyed.
        if (matchAnimation != null) terminateMatchAnimation();

        int cardCount = 0;
        roundStartTime = -1;
        _last10thSec = -1;
        // With _last10thSec just set to -1, this always writes "00:00:0".
        updateTimeDisplay(0);
        {
            cardCount = gameSizeX * gameSizeY;
            // Resetting at the same size reuses the existing Card objects and only reshuffles
            // them.
            if (cardCount != _lastGameCount)
            {
                _lastGameCount = cardCount;
                sizeKey = null;
                getSizeKey();
                // for an odd number of cards, the middle card will be kept hidden.
                int hiddenCardPosition = -1;
                if (cardCount % 2 == 1)
                {
                    // The card in the middle of the grid is the one hidden. For example, 3x3 = 9
                    // hides index 4 and 5x5 = 25 hides index 12.
                    hiddenCardPosition = cardCount / 2;
                }
                // remove any old cards first.
                for (int i = cardPanel.transform.childCount - 1; i >= 0; i--)
                {
                    // Immediate destruction keeps the old cards out of the GetComponentsInChildren
                    // call below. Destroy would remove them only at the end of the frame.
                    DestroyImmediate(cardPanel.transform.GetChild(i).gameObject);
                }
                for (int i = 0; i < cardCount; i++)
                {
                    Instantiate(cardTemplate, cardPanel.transform);
                }
                // The list follows child order, which is the grid's layout order.
                cards = cardPanel.GetComponentsInChildren<Card>().ToList();

                if (hiddenCardPosition > 0)
                {
                    cards[hiddenCardPosition].HideCard();
                    // The hidden card stays in the panel and keeps its grid slot. It leaves the
                    // list, so shuffling and ShowCard never touch it again.
                    cards.RemoveAt(hiddenCardPosition);
                }
            }
        }

        // Only the turns key is checked. The time key is read with GetInt, which returns 0 if it
        // is missing.
        if (PlayerPrefs.HasKey(bestTurnsKey + getSizeKey()))
        {
            bestTurns = PlayerPrefs.GetInt(bestTurnsKey + getSizeKey());
            bestTime = PlayerPrefs.GetInt(bestTimeKey + getSizeKey());
            bestTurnsCount.text = bestTurns.ToString();
            // The best time is stored in tenths, so 423 displays as 42.3 seconds.
            updateTimeDisplay(bestTime * 0.1f, true);
            bestTurnsLabel.gameObject.SetActive(true);
            bestTurnsCount.gameObject.SetActive(true);
            bestTimeLabel.gameObject.SetActive(true);
            bestTimeCount.gameObject.SetActive(true);
        }
        else
        {
            // no current best for this size game
            bestTurns = int.MaxValue;
            bestTime = int.MaxValue;
            bestTurnsCount.text = "0";
            updateTimeDisplay(0, true);
            bestTurnsLabel.gameObject.SetActive(false);
            bestTurnsCount.gameObject.SetActive(false);
            bestTimeLabel.gameObject.SetActive(false);
            bestTimeCount.gameObject.SetActive(false);
        }
        // Shuffling runs before the layout is rebuilt, so sprites are set when the cards take
        // their positions.
        shuffleCards();

        // now that the card images and positions have been set up set the grid layout and told it to rebuild it's children.
        cardGridLayout.rows = gameSizeY;
        cardGridLayout.columns = gameSizeX;
        // Square grids use Uniform and all others use FixedColumns.
        cardGridLayout.fitType = (gameSizeY == gameSizeX) ? FlexibleGridLayout.FitType.Uniform : FlexibleGridLayout.FitType.FixedColumns;
        LayoutRebuilder.MarkLayoutForRebuild(cardPanel);
        // Forces the layout to update in this frame instead of waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(cardPanel);

        turnCount = 0;
        // This excludes the hidden card, so a 3x3 game starts with 8 cards remaining.
        cardsRemaining = cards.Count;
        _matchesInARow = 0;
        updateTurnText();
        selectedCard1 = selectedCard2 = null;
        foreach (Card card in cards)
        {
            card.game = this;
            card.ShowCard();
        }
        youWonText.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
    }

    void shuffleCards()
    {
        if (matchAnimation != null) terminateMatchAnimation();

        mismatchCount.Clear();
        foreach (Card c in cards)
        {
            mismatchCount[c] = 0;
        }

        // Picks cards.Count / 2 distinct sprites, for example 8 for 4x4. The loop keeps drawing
        // until enough distinct sprites are found, so GameManager must offer at least that many
        // different moths.
        var cardsToShuffle = cards.Count / 2;
        var availableMoths = new List<Sprite>();
        while (cardsToShuffle > 0)
        {
            Sprite moth = GameManager.instance.getRandomMoth().sprite;
            if (!availableMoths.Contains(moth))
            {
                // this is a new moth to use
                availableMoths.Add(moth);
                cardsToShuffle--;
            }
        }
        // now duplicate the list
        for (int i = availableMoths.Count - 1; i >= 0; i--)
        {
            availableMoths.Add(availableMoths[i]);
        }

        // should be an equal number of sprites of each moth in here now. Assign them at random.
        foreach (Card card in cards)
        {
            // Drawing and removing at random gives each card one sprite from the pool without
            // reuse. Every pair is placed randomly.
            int index = Random.Range(0, availableMoths.Count);
            var s = availableMoths[index];
            availableMoths.RemoveAt(index);
            card.spriteImage.sprite = s;
            var moth = GameManager.instance.allMoths.Find(x => x.sprite == s);
            // checkMatch later uses this text to look up the moth's voice clip by name.
            card.nameField.text = moth.maoriCommonName;
        }
    }

    public void CardClicked(Card card)
    {
        // do not allow clicks if the game is paused
        if (isPaused) return;

        // The first click of a round starts the clock.
        if (roundStartTime < 0) roundStartTime = Time.time;

        // Unity's Object bool test also treats destroyed cards as empty.
        if (!selectedCard1)
        {
            selectedCard1 = card;
            // A new first pick ends any running animation at once, either removing the previous
            // pair or flipping it back.
            if (matchAnimation != null) terminateMatchAnimation();
        }
        else if (!selectedCard2)
        {
            // if the user has clicked on the same card again just return
            if (card == selectedCard1)
            {
                return;
            }
            selectedCard2 = card;
            // A turn is counted only when the second card is chosen.
            turnCount++;
            updateTurnText();
        }
        card.ShowSprite();
        cardFlips.play();

        if (selectedCard2 != null)
        {
            checkMatch();
        }
    }

    void updateTurnText()
    {
        turnCountText.SetText(turnCount.ToString());
    }

    void checkMatch()
    {
        if (selectedCard1 == null || selectedCard2 == null) return;
        
        // A match is decided by the two cards sharing the same sprite reference.
        if (selectedCard1.spriteImage.sprite == selectedCard2.spriteImage.sprite)
        {
            matchAnimation = StartCoroutine(matchRoutine(selectedCard1, selectedCard2));
                        
            // count this as a match and play kiwaha if required.
            _matchesInARow++;
            // The streak is not reset after a kiwaha plays. With a threshold of 3, the third,
            // fourth, fifth and later matches each play one until a mismatch.
            if (_matchesInARow >= requiredMatchesInARowForKiwaha)
            {
                var index = Random.Range(0, matchesInARowKiwaha.Count);
                AudioManager.instance.playSoundInNSeconds(this, matchesInARowKiwaha[index], 2f);
            }

            // play the faunal descriptor sound for this match
            var m = mothVox.Find(x => x.name == selectedCard1.nameField.text);
            if (m != null)
            {
                m.play();
            }
        }
        else
        {
            // the 2 cards have no match so hide them
            _matchesInARow = 0;
            matchAnimation = StartCoroutine(noMatchRoutine(selectedCard1, selectedCard2));

            // track the mis-matches and play kiwaha if required
            mismatchCount[selectedCard1] += 1;
            mismatchCount[selectedCard2] += 1;
            if (mismatchCount[selectedCard1] >= requiredMismatchesInARowForKiwaha ||
                    mismatchCount[selectedCard2] >= requiredMismatchesInARowForKiwaha)
            {
                var index = Random.Range(0, clickingCardWithoutMatchKiwaha.Count);
                clickingCardWithoutMatchKiwaha[index].play();
            }
        }
        // The selection is cleared at once because the coroutine keeps its own card references, so
        // the next click starts a new turn.
        selectedCard1 = selectedCard2 = null;
    }

    /// <summary>
    /// These waits are cached for reuse and run on scaled time, so pausing stalls them.
    /// </summary>
    WaitForSeconds wait_0_1 = new WaitForSeconds(0.1f);
    WaitForSeconds wait_0_3 = new WaitForSeconds(0.3f);
    WaitForSeconds wait_1_0 = new WaitForSeconds(1f);

    void terminateMatchAnimation()
    {
        if (matchAnimation != null)
        {
            StopCoroutine(matchAnimation);
            matchAnimation = null;
            // Runs the end step that the stopped coroutine would have run, so a cut-short match
            // still removes its pair and updates cardsRemaining.
            if (_animCardsMatched)
                endMatchRoutine();
            else
                endNoMatchRoutine();
        }
    }

    /// <summary>
    /// Shows the mismatched pair for one second before flipping both back.
    /// </summary>
    IEnumerator noMatchRoutine(Card card1, Card card2)
    {
        _animCard1 = card1; _animCard2 = card2; _animCardsMatched = false;
        card1.isAnimating = true;
        card2.isAnimating = true;
        yield return wait_1_0;
        endNoMatchRoutine();
    }

    void endNoMatchRoutine()
    {
        matchAnimation = null;
        _animCard1.HideSprite();
        _animCard2.HideSprite();
        _animCard1.isAnimating = false;
        _animCard2.isAnimating = false;
    }

    /// <summary>
    /// Waits 0.3 s and then blinks five times at 0.2 s per cycle, about 1.3 s in total.
    /// </summary>
    IEnumerator matchRoutine(Card card1, Card card2)
    {
        _animCard1 = card1; _animCard2 = card2; _animCardsMatched = true;
        card1.isAnimating = true;
        card2.isAnimating = true;
        yield return wait_0_3;
        for (int i = 0; i < 5; i++)
        {
            yield return wait_0_1;
            card1.HideCard();
            card2.HideCard();
            yield return wait_0_1;
            card1.ShowCard();
            card2.ShowCard();
            card1.ShowSprite();
            card2.ShowSprite();
        }
        endMatchRoutine();
    }

    void endMatchRoutine()
    {
        matchAnimation = null;
        _animCard1.HideCard();
        _animCard2.HideCard();
        _animCard1.isAnimating = false;
        _animCard2.isAnimating = false;
        // A 3x3 game starting with 8 cards reaches 0 after four pairs and ends.
        cardsRemaining -= 2;
        if (cardsRemaining == 0)
        {
            endGame();
        }
    }

    /// <summary>
    /// Every hover plays the same thump, whichever card it is.
    /// </summary>
    public void cardHovered(Card card)
    {
        cardHighlightThump.play();
    }

    void endGame()
    {
        bool hiScore = false;

        // Fewer turns is better. Equalling the record does not replace it.
        if (turnCount < bestTurns)
        {
            // new best score
            hiScore = true;
            bestTurns = turnCount;
            PlayerPrefs.SetInt(bestTurnsKey + getSizeKey(), bestTurns);
            bestTurnsCount.text = bestTurns.ToString();
        }
        // For example, 42.37 seconds truncates to 423 tenths.
        int timeInDeciseconds = (int)(elapsedSeconds * 10);
        // Turns and time are compared separately, so either can set a record and trigger the voice
        // line.
        if (timeInDeciseconds < bestTime)
        {
            hiScore = true;
            bestTime = timeInDeciseconds;
            PlayerPrefs.SetInt(bestTimeKey + getSizeKey(), bestTime);
            // elapsedSeconds is the time frozen when the final animation began.
            updateTimeDisplay(elapsedSeconds, true);
        }

        if (hiScore)
        {
            AudioManager.instance.playSoundInNSeconds(this, hiScoreVox, 1.5f);
        }

        bestTurnsLabel.gameObject.SetActive(true);
        bestTurnsCount.gameObject.SetActive(true);
        bestTimeLabel.gameObject.SetActive(true);
        bestTimeCount.gameObject.SetActive(true);
        youWonText.gameObject.SetActive(true);
        restartButton.gameObject.SetActive(true);
        menuButton.gameObject.SetActive(true);
    }

}
