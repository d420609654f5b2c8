using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Falling items are pooled between activeItems and inactiveItems. A moth that leaves past the
/// right edge of the centre panel scores a point, and so does debris that leaves past the left
/// edge. Any item sorted to the wrong side loses a point. An item that falls fully below the
/// panel's bottom edge costs a life.
/// </summary>
public class SortingGame : MonoBehaviour
{
    public DroppedItem droppedItemTemplate;
    public Camera gameCamera;
    public RectTransform centrePanel;
    public TMP_Text scoreCountText;
    public TMP_Text highScoreLabelText;
    public TMP_Text highScoreCountText;
    public TMP_Text gameOverText;
    public GameObject plusOneTextTemplate;
    public GameObject minusOneTextTemplate;
    public RectTransform glassPane;
    public Image cursor;
    public Button tryAgainButton;
    public Button mainMenuButton;

    [Tooltip("Initial delay between item drops (in sec)")]
    public float initialDropRate = 2f;

    [Tooltip("Minimum drop rate (in sec)")]
    public float minDropRate = 0.2f;
    [Tooltip("Change in drop rate curve. 1 is linear, <1 is logarithmic >1 is exponential")]
    [Range(0.2f, 2f)]
    public float dropRateAccelerationPower = 0.75f;
    [Tooltip("Rate of drop rate change (modified by dropRateAccelerationPower). 0 is no acceleration. >0 accelerates per item dropped")]
    [Range(0, 1f)]
    public float dropRateConstant = 0.1f;

    [Tooltip("Delay between start of game and first item drop (in sec)")]
    public float startPause = 2;


    [Tooltip("How many lives the player has at start")]
    public int maxLives;

    [Tooltip("Maximum offset in X axis from start position (+-ve units)")]
    public float startPositionXOffsetMax = 400;

    public float initialVelocity;
    public float velocityIncreasePerSecond;
    
    public Sprite mothHeathLive;
    public Sprite mothHeathDead;
    public List<Image> healthBarMoths;
    
    private List<DroppedItem> activeItems = new List<DroppedItem>();
    private List<DroppedItem> inactiveItems = new List<DroppedItem>();
    
    private float currentDropRate;
    private float nextDropTime;
    private int currentLives;
    private int score;
    private int hiScore;

    private int itemsDropped;
    private Vector3[] _corners = new Vector3[4];
    private float bottomY;
    private float leftX;
    private float rightX;
    
    public List<Sprite> fallingMoths;
    public List<Sprite> fallingDebris;

    private Vector3 startVelocity = Vector3.zero;

    private bool _gameOver;
    private const string HighScoreKey = "HighScoreSortingGame";

    [Tooltip("Wait at least this many scores between encouragements")]
    public int minScoresBetweenEncouragement = 5;
    [Tooltip("Chance of encouragement per score, after waiting the minimum gap")]
    public float encouragementChance = 0.2f;
    /// <summary>
    /// -1 means no countdown yet. The first increaseScore call sets it to
    /// minScoresBetweenEncouragement.
    /// </summary>
    private int encouragementCountDown = -1;

    /// <summary>
    /// Assign through this property rather than _gameOver so the try-again button's visibility
    /// stays in step with the flag.
    /// </summary>
    private bool gameOver
    {
        get { return _gameOver; }
        set
        {
            _gameOver = value;
            tryAgainButton.gameObject.SetActive(_gameOver);
        }
    }

    [Header("Sounds")] 
    public Sound ambientLoopSound;
    public Sound intructionsVox;
    public Sound hiScoreVox;
    public Sound gameOverSound;
    public Sound gameRestartSound;
    public Sound scorePointSound;
    public Sound losePointSound;
    public SoundGroup fernHitSounds;
    public SoundGroup mothHitSounds;
    public SoundGroup encouragementVox;
    
    List<GameObject> plusOneCache = new List<GameObject>();
    List<GameObject> minusOneCache = new List<GameObject>();
    
    private void Start()
    {
        AudioManager.instance.playSoundInNSeconds(this, intructionsVox, 3);
        ambientLoopSound.play();

        //So that the GameOverText can be edited in the inspector as visible, while still being invisble on start.
        gameOverText.gameObject.SetActive(true);

        // This runs while gameOverText and the templates are still active. FindObjectsOfType skips
        // inactive objects, so hiding them before this loop would leave their text untranslated.
        if (GameManager.instance.useTeReo)
        {
            var allText = FindObjectsOfType(typeof(TMP_Text));
            foreach (TMP_Text text in allText)
            {
                text.text = GameManager.instance.translateToMaori(text.text);
            }
        }
        
        Vector3[] corners = new Vector3[4];
        gameOverText.gameObject.SetActive(false);
        
        droppedItemTemplate.gameObject.SetActive(false);
        plusOneTextTemplate.gameObject.SetActive(false);
        minusOneTextTemplate.gameObject.SetActive(false);

        //Get the high score, if previous game has been played. Otherwise dont display it.
        if (PlayerPrefs.HasKey(HighScoreKey))
        {
            hiScore = PlayerPrefs.GetInt(HighScoreKey);
            highScoreCountText.text = hiScore.ToString();
            highScoreLabelText.gameObject.SetActive(true);
            highScoreCountText.gameObject.SetActive(true);
        }
        else
        {
            highScoreLabelText.gameObject.SetActive(false);
            highScoreCountText.gameObject.SetActive(false);
        }

        // World corners come back as bottom-left, top-left, top-right, bottom-right. Corners 0 and
        // 3 therefore give the panel's bottom edge and its x range. These bounds are read once, so
        // moving or resizing the panel later is not picked up.
        centrePanel.GetWorldCorners(corners);
        bottomY = corners[0].y;
        leftX = corners[0].x;
        rightX = corners[3].x;

        resetGame();
    }

    public void resetGame()
    {
        gameRestartSound.play();
        nextDropTime = Time.time + startPause;
        currentLives = maxLives;
        updateLivesBar();
        itemsDropped = 0;

        //Reset score!
        score = 0;
        scoreCountText.text = "0";

        //Reset game start velocity to user set starting velocity.
        startVelocity = new Vector3(0, -initialVelocity, 0);

        //Reset starting drop rate to user set starting drop rate.
        currentDropRate = initialDropRate;

        //Reset match ended flag to false, ready for next match to start.
        gameOverText.gameObject.SetActive(false);
        tryAgainButton.gameObject.SetActive(false);

        //gameOver = false so Update() can do calculations.
        gameOver = false;
    }

    private bool isPaused;
    
    public void launchMenu()
    {
        // Time.timeScale is global and survives a scene load, so a pause must be undone before
        // leaving.
        if (isPaused)
        {
            AudioManager.instance.stopAllPaused();
            Time.timeScale = 1;
        }
        ambientLoopSound.stop();
        SceneManager.LoadScene("MenuScene");
    }

    // Update is called once per frame
    private void Update()
    {
        if (gameOver == true)
        {
            return;
        }

        //Pause/resume functionality
        if (Input.GetKeyDown(KeyCode.Space))
        {
            isPaused = !isPaused;
            if (isPaused)
            {
                AudioManager.instance.pauseAll();
                Time.timeScale = 0;
            }
            else
            {
                AudioManager.instance.resumeAll();
                Time.timeScale = 1;
            }
        }
        // Update still runs at timeScale 0, so returning here is what stops drops, the cursor and
        // scoring while paused.
        if (isPaused) return;

        //Matches the current time with where we should be along time,
        //to calculate our change in velocity. We use this to increase drop speed of how long it takes each item to hit the ground.
        startVelocity.y -= Time.deltaTime * velocityIncreasePerSecond;

        //Check to see if we should drop a new item this frame. If we should drop a new item(s) - drop.
        if (Time.time >= nextDropTime)
        {
            dropNewItem();

            //Handle timers for the difficulty and stuff.
            nextDropTime = Time.time + currentDropRate;
            itemsDropped++;
            // Example with initialDropRate 2, power 0.75 and constant 0.1: after 16 items, 16^0.75
            // = 8, so the rate is 2 - 0.8 = 1.2 s. It reaches the 0.2 s floor after about 48
            // items.
            currentDropRate = Mathf.Max(minDropRate, initialDropRate - Mathf.Pow(itemsDropped, dropRateAccelerationPower) * dropRateConstant);
        }

        //Have the user controlled cursor follow the mouse.
        cursor.rectTransform.position = gameCamera.ScreenToWorldPoint(Input.mousePosition);

        //Calculate matches, decide whether to kill or not, and match speed.
        updateDroppedItems();
    }

    /// <summary>
    /// Track active dropped items and see if they have hit the bin or left on either side of the centre panel.
    /// </summary>
    private void updateDroppedItems()
    {
        // Iterate backwards because items are removed from activeItems inside the loop.
        for (int i = activeItems.Count - 1; i >= 0; i--)
        {
            DroppedItem item = activeItems[i];

            //We want at least 1s between dropping the item and being able to register a bin collision.
            if (Time.time <= item.spawnTime + 1)
            {
                continue;
            }

            //Get our items screen corners, figure out if we hit the bin, if so, cleanup and that's a kill.
            item.rectTransform.GetWorldCorners(_corners);
            // The bin counts as hit only when all four corners are at or below bottomY, that is,
            // when the item is entirely below the panel.
            bool hitBin = true;
            foreach (Vector3 corner in _corners)
            {
                if (corner.y > bottomY)
                {
                    hitBin = false;
                    break;
                }
            }

            // hitMid stays true unless a corner lies within the panel's x range. Every branch in
            // the loop below breaks, so only the first corner is ever examined.
            bool hitMid = true;
            bool hitRight = false;
            bool hitLeft = false;

            if (!hitBin)
            {
                foreach (Vector3 corner in _corners)
                {
                    if (corner.x >= leftX && corner.x <= rightX)
                    {
                        hitMid = false;
                        break;
                    }
                    if (corner.x > rightX)
                    {
                        hitRight = true;
                        break;
                    }
                    if (corner.x < leftX)
                    {
                        hitLeft = true;
                        break;
                    }
                }
            }


            // When hitBin is set, hitLeft and hitRight are both still false, so only a life is
            // lost.
            if (hitBin || hitMid)
            {
                inactiveItems.Add(item);
                activeItems.RemoveAt(i);
                item.gameObject.SetActive(false);
                if (hitBin)
                {
                    loseALife();
                }
                else if (hitRight)
                {
                    if (item.type == DroppedItem.Type.Moth)
                    {
                        StartCoroutine(animateScore(item.transform.position, true));
                        increaseScore();
                    }
                    else
                    {
                        StartCoroutine(animateScore(item.transform.position, false));
                        decreaseScore();
                    }
                }
                else if (hitLeft)
                {
                    if (item.type == DroppedItem.Type.Debris)
                    {
                        StartCoroutine(animateScore(item.transform.position, true));
                        increaseScore();
                    }
                    else
                    {
                        StartCoroutine(animateScore(item.transform.position, false));
                        decreaseScore();
                    }
                }

                // loseGame has just cleared activeItems, so continuing the loop would index into
                // the emptied list.
                if (gameOver)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Takes a +1 or -1 text from its pool. The text rises 2 units per second while its alpha fades
    /// from 1 to 0 over about a second, then it goes back to the pool. It runs on Time.deltaTime,
    /// so it freezes while paused.
    /// </summary>
    System.Collections.IEnumerator animateScore(Vector3 postion, bool plus)
    {
        List <GameObject> cache = plus ? plusOneCache : minusOneCache;

        GameObject textObj;
        if (cache.Count > 0)
        {
            textObj = cache[cache.Count - 1];
            cache.RemoveAt(cache.Count - 1);
        }
        else
        {
            textObj = Instantiate(plus ? plusOneTextTemplate : minusOneTextTemplate, glassPane.transform);
        }

        textObj.transform.position = postion;
        textObj.SetActive(true);
        TMP_Text txt = textObj.GetComponent<TMP_Text>();

        float t = 1;
        while (t > 0)
        {
            t -= Time.deltaTime;
            var p = textObj.transform.position;
            p.y += Time.deltaTime * 2;
            textObj.transform.position = p;

            var c = txt.color;
            c.a = t;
            txt.color = c;

            yield return 0;
        }

        textObj.SetActive(false);
        cache.Add(textObj);
    }

    public void cursorHit(DroppedItem item, float soundScale)
    {
        if (item.type == DroppedItem.Type.Moth)
        {
            mothHitSounds.play(soundScale);
        }
        else if (item.type == DroppedItem.Type.Debris)
        {
            fernHitSounds.play(soundScale);
        }
    }

    /// <summary>
    /// Expects exactly three images. Image 0 is lit only at 3 lives, image 1 at 2 or more, and
    /// image 2 at 1 or more.
    /// </summary>
    private void updateLivesBar() {
        healthBarMoths[0].sprite = currentLives == 3 ? mothHeathLive : mothHeathDead;
        healthBarMoths[1].sprite = currentLives >= 2 ? mothHeathLive : mothHeathDead;
        healthBarMoths[2].sprite = currentLives >= 1 ? mothHeathLive : mothHeathDead;
    }

    /// <summary>
    /// Called when the player loses a life. Updates the lives bar and ends the game when no lives remain.
    /// </summary>
    private void loseALife()
    {
        currentLives--;
        updateLivesBar();
        if (currentLives == 0) 
        {
            loseGame();
        }
    }

    /// <summary>
    /// Increases player score when an item leaves on its correct side.
    /// </summary>
    private void increaseScore()
    {
        score++;
        scoreCountText.text = score.ToString();
        scorePointSound.play();

        // With a gap of 5, the first five scores count down 4, 3, 2, 1, 0. The sixth score rolls
        // encouragementChance. A failed roll leaves the count at 0, so every later score rolls
        // again until one succeeds.
        if (encouragementCountDown < 0) encouragementCountDown = minScoresBetweenEncouragement;
        //Play vox every once in a while
        if (encouragementCountDown == 0) { 
            if (Random.value < encouragementChance)
            {
                encouragementVox.play(-1);
                encouragementCountDown = minScoresBetweenEncouragement;
            }
        }
        else
        {
            encouragementCountDown--;
        }
    }

    /// <summary>
    /// Decreases player score on a unsuccessful collision. This lets the player know that they have sorted an item incorrectly.
    /// </summary>
    private void decreaseScore()
    {
        // The score can go negative.
        score--;
        scoreCountText.text = score.ToString();
        losePointSound.play();
        // A wrong sort restarts the full gap before encouragement can play.
        encouragementCountDown = minScoresBetweenEncouragement;
    }

    /// <summary>
    /// Ends the game, clears all active items and records a new high score if one was reached.
    /// </summary>
    private void loseGame()
    {
        gameOver = true;
        gameOverText.gameObject.SetActive(true);
        gameOverSound.play();
        // Items go back to the pool here. Clear runs after the loop because changing a list during
        // foreach throws.
        foreach (var activeItem in activeItems)
        {
            inactiveItems.Add(activeItem);
            activeItem.gameObject.SetActive(false);
        }
        activeItems.Clear();

        // hiScore is 0 when no key is saved, so a first game ending at 0 or below saves nothing
        // and the high score stays hidden.
        if (score > hiScore)
        {
            hiScore = score;
            PlayerPrefs.SetInt(HighScoreKey, score);
            highScoreCountText.text = hiScore.ToString();
            highScoreLabelText.gameObject.SetActive(true);
            highScoreCountText.gameObject.SetActive(true);
            AudioManager.instance.playSoundInNSeconds(this, hiScoreVox, 2);
        }
    }

    /// <summary>
    /// Spawns a new falling item with a random offset, velocity and spin. Reuses an inactive item if one
    /// is available, otherwise creates a new one.
    /// </summary>
    private void dropNewItem()
    {
        DroppedItem item;
        
        if (inactiveItems.Count > 0)
        {
            item = inactiveItems[0];
            inactiveItems.RemoveAt(0);
        }
        else
        {
            item = Instantiate(droppedItemTemplate, centrePanel);
        }
        item.gameObject.SetActive(true);

        item.spawnTime = Time.time;
        // Pooled items keep their old transform, so both position and rotation are reset from the
        // template.
        item.transform.position = droppedItemTemplate.transform.position;
        item.transform.rotation = droppedItemTemplate.transform.rotation;

        // Uniform offset in [-max, +max]; with 400 that is -400 to 400. Translate moves in local
        // space.
        var xOffset = ((-1 + 2 * Random.value) * startPositionXOffsetMax);
        item.transform.Translate(xOffset, 0, 0);


        var body = item.GetComponent<Rigidbody2D>();
        var v = startVelocity;
        // Horizontal velocity is in [-2, 2] and spin in [-240, 240] degrees per second.
        v.x = ((Random.value * 2) - 1) * 2;
        body.velocity = v;
        body.angularVelocity = ((Random.value * 2) - 1) * 240;
        // Moth and debris are equally likely. Random.Range with ints excludes the upper bound, and
        // both sprite lists must be non-empty.
        if (Random.value < 0.5) {
            var r = Random.Range(0, fallingMoths.Count);
            item.image.sprite = fallingMoths[r];
            item.type = DroppedItem.Type.Moth;
        } else {
            var r = Random.Range(0, fallingDebris.Count);
            item.image.sprite = fallingDebris[r];
            item.type = DroppedItem.Type.Debris;
        }
        activeItems.Add(item);
    }
}
