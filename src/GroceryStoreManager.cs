/*
 * Runs a grocery store screen that drains a stock balance into fruit baskets, sells them for money
 * and animates the belts. A coroutine started in Awake checks each frame whether the process
 * interval has passed, stock remains and the previous basket has cleared the spawn area. When all
 * three hold, it pops a pooled basket worth up to the current capacity and subtracts that amount
 * from stock. Selling a basket adds its value, doubled while an ad bonus runs, to the main balance
 * and floats a pooled price text. A right swipe briefly shortens the interval and speeds the
 * wheels, and UpdateUI highlights the upgrade button whenever the cached upgrade cost, taken from
 * per-level tables scaled by powers of ten, is affordable.
 */
using System.Collections;
using System.Collections.Generic;
using DigitalRubyShared;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GroceryStoreManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; a later instance replaces an earlier one.
    /// </summary>
    public static GroceryStoreManager instance;

    [SerializeField]
    private TextMeshProUGUI textBalanceToSell;
    [SerializeField]
    private TextMeshProUGUI textUpgrade;

    public Button buttonUpgrade;
    [SerializeField]
    private Image imageArrowUpgrade;

    [SerializeField]
    private RectTransform rectTransformGroceryStore;
    [SerializeField]
    private RectTransform rectTransformGroceryStoreTube;
    [SerializeField]
    private RectTransform rectTransformMill;

    /// <summary>
    /// Base belt speed, recomputed by UpdateSpeed from the store level and the animation bonus.
    /// </summary>
    public float speed;
    /// <summary>
    /// Extra speed added during a swipe boost; Swipe_Updated sets it and ProcessTimeSwipe resets it
    /// to zero.
    /// </summary>
    public float boost;
    /// <summary>
    /// Accumulated belt travel that only grows; Update uses its fractional part for the wheel angle
    /// and its whole value for the conveyor texture offset.
    /// </summary>
    private double curPosition = 0.0;
    [SerializeField]
    private RectTransform[] rectTransformWheels;

    /// <summary>
    /// Bounds and per-level step for timeProcess: UpdateSpeed subtracts the step once per level and
    /// clamps the result between timeProcessFinal and timeProcessInitial.
    /// </summary>
    [SerializeField]
    private float timeProcessInitial;
    [SerializeField]
    private float timeProcessFinal;
    [SerializeField]
    private float timeProcessPerLevel;

    [SerializeField]
    private RawImage rawImageConveyer1;
    [SerializeField]
    private RawImage rawImageConveyer2;

    private ObjectPooler<FruitBasket> objectPoolerFruitBasket;
    [SerializeField]
    private RectTransform transformPoolerFruitBasket;
    [SerializeField]
    private FruitBasket fruitBasketPrefab;
    public Vector2 positionSpawnFruitBasket;

    /// <summary>
    /// Most recently spawned basket; the sell coroutine waits until it has moved to x of at least
    /// -131.5 before spawning the next one.
    /// </summary>
    private FruitBasket lastFruitBasket;

    private ObjectPooler<TextMeshProUGUI> objectPoolerTexts;
    [SerializeField]
    private RectTransform transformPoolerTexts;
    public TextMeshProUGUI textPricesPrefab;

    /// <summary>
    /// Up to four fruit sprites handed to each new basket; ChooseNewFruits refills it every five
    /// seconds, and unused slots are null.
    /// </summary>
    private Sprite[] fruits = new Sprite[4];
    /// <summary>
    /// Scratch pool of stage indices, cleared and refilled on each ChooseNewFruits call.
    /// </summary>
    private List<int> listFruitsRandom = new List<int>();

    [SerializeField]
    private double initialCost;
    [SerializeField]
    private double coeficientCost;

    [SerializeField]
    private double initialProfit;
    [SerializeField]
    private double coeficientProfit;

    [SerializeField]
    private double initialCapacity;
    [SerializeField]
    private double coeficientCapacity;

    /// <summary>
    /// Indexed by level minus one for levels 1 to 20, so it needs at least 20 entries.
    /// </summary>
    [SerializeField]
    private double[] capacityLevel1To21;

    /// <summary>
    /// Ten-entry tables reused for every block of ten levels, each block scaled by a further power
    /// of ten; see GetCostNextLevel and GetNextCapacity.
    /// </summary>
    [SerializeField]
    private double[] capacityLevel21ToInfinity;
    [SerializeField]
    private double[] costLevel21ToInfinity;

    /// <summary>
    /// Cached result of the last GetCostNextLevel call, compared against the balance in UpdateUI.
    /// </summary>
    private BigDouble nextCost;

    private double multiplier = 1.0;

    /// <summary>
    /// Handle of the running boost timer, so a new swipe can stop it before starting a fresh one.
    /// </summary>
    IEnumerator coroutineSwipeTime;

    [HideInInspector]
    public SwipeGestureRecognizer swipe;
    public GameObject Image;
    public SwipeGestureRecognizerEndMode SwipeMode;
    public int SwipeTouchCount = 1;
    /// <summary>
    /// Seconds between basket spawns, multiplied by timeProcessBoost (1 normally, 0.2 during a
    /// swipe boost).
    /// </summary>
    public float timeProcess = 1.5f;
    public float timeProcessBoost = 1f;
    public float vel;

    void Awake()
    {
        instance = this;

        objectPoolerFruitBasket = new ObjectPooler<FruitBasket>();
        objectPoolerFruitBasket.Init(fruitBasketPrefab, 6, transformPoolerFruitBasket);
        // One basket is taken up front and parked at x -100, already past the -131.5 threshold, so
        // the first real basket can spawn without waiting for a predecessor.
        lastFruitBasket = objectPoolerFruitBasket.Pop();
        lastFruitBasket.rectTransform.anchoredPosition = new Vector2(-100, 0);

        objectPoolerTexts = new ObjectPooler<TextMeshProUGUI>();
        objectPoolerTexts.Init(textPricesPrefab, 15, transformPoolerTexts);

        // The sell coroutine loops forever, checking once per frame.
        StartCoroutine(ProcessGroceryStoreSell());

        SetButton();

        // Fills nextCost before UpdateUI compares it with the balance.
        GetCostNextLevel();
        UpdateUI();
        UpdateTexts();

        // Endless full turn every two seconds.
        LeanTween.rotate(rectTransformMill, -360f, 2f).setLoopCount(-1);
    }

    void Start()
    {
        imageArrowUpgrade.rectTransform.localScale = Vector3.one;
        LeanTween.scale(imageArrowUpgrade.rectTransform, new Vector3(1.1f, 1.1f, 1f), 0.2f).setLoopPingPong(-1);

        swipe = new SwipeGestureRecognizer();
        swipe.StateUpdated += Swipe_Updated;
        swipe.DirectionThreshold = 3f;
        // Minimum and maximum are the same value, so the swipe is only recognised with exactly
        // SwipeTouchCount touches.
        swipe.MaximumNumberOfTouchesToTrack = swipe.MinimumNumberOfTouchesToTrack = SwipeTouchCount;
        swipe.PlatformSpecificView = Image;
        FingersScript.Instance.AddGesture(swipe);

        TapGestureRecognizer TapGesture = new TapGestureRecognizer();
        FingersScript.Instance.AddGesture(TapGesture);

        // From here on, UpdateUI, UpdateTexts and UpdateSpeed rerun whenever these static events
        // fire.
        GameManager.OnUpdateBalanceToSell += UpdateUI;
        GameManager.OnUpdateBalance += UpdateUI;
        UIManager.OnUpdateTexts += UpdateTexts;
        GameManager.OnUpdateSpeed += UpdateSpeed;

        GameManager.instance.UpdateSpeedBonus();

        // First call runs immediately, then repeats every five seconds.
        InvokeRepeating("ChooseNewFruits", 0f, 5f);
    }

    #region Buttons
    public void SetButton()
    {
        buttonUpgrade.onClick.AddListener(delegate { ModalManager.instance.OpenModalLevelUpgrade(); UIManager.instance.ClickSound(); });
    }
    #endregion

    #region UI
    private void UpdateTexts()
    {
        textUpgrade.text = MultipleLanguageDatabase.Instance.upgrade.ToUpper();
    }

    public void UpdateSpeed()
    {
        // Example: level 20 with bonus 1 gives (7 + 0.05 × 20) × 1 = 8; a bonus of 1.5 gives 12.
        speed = (7f + 0.05f * (int)PlayerDataManager.instance.groceryStoreLevel) * GameManager.instance.speedBonusAnimation;
        // A larger bonus shortens the interval. With initial 2, step 0.05, level 10 and bonus 2,
        // (2 − 0.5) × 0.5 = 0.75, which is then clamped into the final–initial range, so the
        // interval never exceeds timeProcessInitial.
        timeProcess = Mathf.Clamp((timeProcessInitial - timeProcessPerLevel * (int)PlayerDataManager.instance.groceryStoreLevel) * (1 / GameManager.instance.speedBonusAnimation), timeProcessFinal, timeProcessInitial);
    }

    public void CreateFruitBasket(BigDouble valueFruitBasket)
    {
        // Cancelling first lets rapid spawns restart the squash-and-return pulse instead of
        // stacking tweens.
        LeanTween.cancel(rectTransformGroceryStoreTube.gameObject);
        LeanTween.scaleY(rectTransformGroceryStoreTube.gameObject, 0.9f, 0.1f).setOnComplete(() =>
        {
            LeanTween.scaleY(rectTransformGroceryStoreTube.gameObject, 1f, 0.1f);
        });

        FruitBasket fruitBasketAux = objectPoolerFruitBasket.Pop();
        fruitBasketAux.gameObject.SetActive(true);
        // The shared fruits array is passed as it stands, so its current contents decide the
        // basket's fruits.
        fruitBasketAux.CreateFruitBasket(valueFruitBasket, positionSpawnFruitBasket, gameObject.transform, fruits);
        // Recorded for the spawn-spacing check in ProcessGroceryStoreSell.
        lastFruitBasket = fruitBasketAux;
    }

    private void ChooseNewFruits()
    {
        int lastStageBought = GameManager.GetLastStageBought();
        // Slot 0 always shows the newest stage's fruit; the branches below fill the other slots
        // with older stages in descending order.
        fruits[0] = UIManager.instance.GetStageFruit(lastStageBought);

        if (lastStageBought == 0)
        {
            fruits[1] = fruits[2] = fruits[3] = null;
        }
        else if (lastStageBought == 1)
        {
            fruits[1] = UIManager.instance.GetStageFruit(0);
            fruits[2] = fruits[3] = null;
        }
        else if (lastStageBought == 2)
        {
            fruits[1] = UIManager.instance.GetStageFruit(1);
            fruits[2] = UIManager.instance.GetStageFruit(0);
            fruits[3] = null;
        }
        else if (lastStageBought == 3)
        {
            fruits[1] = UIManager.instance.GetStageFruit(2);
            fruits[2] = UIManager.instance.GetStageFruit(1);
            fruits[3] = UIManager.instance.GetStageFruit(0);
        }
        else
        {
            // From stage 4 up, three distinct stages are drawn at random from 0 to lastStageBought
            // − 2, skipping stage lastStageBought − 1; for stage 4 the pool is {0, 1, 2}, so all
            // three appear in random order.
            listFruitsRandom.Clear();
            for (int i = 0; i < lastStageBought - 1; i++)
            {
                listFruitsRandom.Add(i);
            }
            int rand = 0;
            for (int i = 1; i < 4; i++)
            {
                rand = Random.Range(0, listFruitsRandom.Count);
                fruits[i] = UIManager.instance.GetStageFruit(listFruitsRandom[rand]);
                // Removing the pick keeps the three sprites distinct.
                listFruitsRandom.RemoveAt(rand);
            }
        }
    }

    public void SellBasketFruit(BigDouble basketValue)
    {
        // Doubles the payout while the ad bonus end time is still in the future, compared in UTC.
        double auxMultiplier = System.DateTime.UtcNow < PlayerDataManager.instance.dateTimeAdBonusFinish ? 2d : 1d;
        basketValue *= auxMultiplier;

        GameManager.instance.AddToBalance(basketValue);

        TextMeshProUGUI textAux = objectPoolerTexts.Pop();
        // A pooled text may still be mid-animation from an earlier sale, so its tweens are stopped
        // before reuse.
        LeanTween.cancel(textAux.gameObject);

        float posXAux = Random.Range(507f, 527f);
        textAux.rectTransform.anchoredPosition = new Vector2(posXAux, -70f);
        textAux.text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", basketValue);
        textAux.color = new Color32(255, 255, 255, 255);

        // The text rises from y -70 to a random height between 0 and 15 over 0.4 s, fades out
        // during the second 0.2 s and is hidden at 0.4 s.
        LeanTween.move(textAux.rectTransform, new Vector3(posXAux, Random.Range(0f, 15f)), 0.4f).setEaseOutCirc();
        LeanTween.value(textAux.gameObject, new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 0), 0.2f).setOnUpdate(
            delegate (Color color) {
                textAux.color = color;
            }).setDelay(0.2f);

        textAux.gameObject.SetActive(true);
        LeanTween.delayedCall(0.4f, () =>
        {
            textAux.gameObject.SetActive(false);
        });
    }

    public void UpdateUI()
    {
        // Stock balance shown after an inline sprite, formatted with the current language's
        // culture.
        textBalanceToSell.text = string.Format(MultipleLanguageDatabase.Instance.culture, "<sprite=0> {0}", GameManager.instance.BalanceGroceryStore);

        // The check uses whatever GetCostNextLevel last stored in nextCost.
        if (nextCost <= GameManager.instance.Balance)
        {
            // The activeSelf check makes the highlight start only on the transition into
            // affordable, not on every balance update.
            if (!imageArrowUpgrade.gameObject.activeSelf)
            {
                imageArrowUpgrade.gameObject.SetActive(true);
                buttonUpgrade.image.color = new Color32(17, 202, 90, 255);
                // Pulses between 175×65 and about 186×69; the size is reset first so the loop
                // starts from the base.
                if (!LeanTween.isTweening(buttonUpgrade.gameObject))
                {
                    buttonUpgrade.image.rectTransform.sizeDelta = new Vector2(175f, 65f);
                    LeanTween.size(buttonUpgrade.image.rectTransform, new Vector2(185.89f, 69.04f), 0.2f).setLoopPingPong(-1);
                }
            }
        }
        else
        {
            // Stops the pulse and restores the base size; an alpha of 90 dims the button.
            if (LeanTween.isTweening(buttonUpgrade.gameObject))
            {
                LeanTween.cancel(buttonUpgrade.gameObject);
                buttonUpgrade.image.rectTransform.sizeDelta = new Vector2(175f, 65f);
            }
            imageArrowUpgrade.gameObject.SetActive(false);
            buttonUpgrade.image.color = new Color32(17, 202, 90, 90);
        }
    }
    #endregion

    #region Data
    public BigDouble GetCostNextLevel()
    {
        // Levels come in blocks of ten: the exponent is ceil(level/10) − 1 and the index is the
        // position within the block. Level 23 gives exponent 2 and index 23 − 20 − 1 = 2, so the
        // cost is costLevel21ToInfinity[2] × 100; level 20 gives exponent 1 and index 9; level 1
        // gives exponent 0 and index 0.
        int level21ToInfinity = Mathf.CeilToInt((int)PlayerDataManager.instance.groceryStoreLevel / 10f) - 1;
        int indexArray = (int)PlayerDataManager.instance.groceryStoreLevel - (level21ToInfinity * 10) - 1;

        // Computed in double, then cast, and also cached in nextCost.
        return nextCost = (BigDouble)(costLevel21ToInfinity[indexArray] * System.Math.Pow(10, level21ToInfinity));
    }

    public GroceryLevelDataModal GetCurrentGroceryStoreData()
    {
        // Both the current and the total capacity entries are the stored capacity value.
        BigDouble capacityCurrent = GetCapacity();
        // Level 1 gives 100, and each further level adds one.
        float productionKg = (int)PlayerDataManager.instance.groceryStoreLevel - 1 + 100;
        BigDouble totalCapacity = GetCapacity();

        GroceryLevelDataModal groceryLevelDataModal = new GroceryLevelDataModal(capacityCurrent, productionKg, totalCapacity);
        return groceryLevelDataModal;
    }

    public GroceryLevelDataModal GetNextGroceryStoreData()
    {
        // Both the capacity and total-cost entries use the next capacity, and production is fixed
        // at 1.
        BigDouble capacityLevel = GetNextCapacity();
        BigDouble totalCostUpgrade = GetNextCapacity();

        GroceryLevelDataModal groceryLevelDataModal = new GroceryLevelDataModal(capacityLevel, 1, totalCostUpgrade);
        return groceryLevelDataModal;
    }

    public BigDouble GetCapacity()
    {
        // Capacity is read from saved player data, not derived from the tables here.
        return PlayerDataManager.instance.groceryStoryCapacityAndProfit;
    }

    public BigDouble GetNextCapacity()
    {
        // Levels 1 to 20 read capacityLevel1To21 directly at index level − 1.
        if ((int)PlayerDataManager.instance.groceryStoreLevel <= 20)
        {
            return (BigDouble)capacityLevel1To21[(int)PlayerDataManager.instance.groceryStoreLevel - 1];
        }
        else
        {
            // Same block split as GetCostNextLevel but scaled one power of ten lower: level 23
            // gives capacityLevel21ToInfinity[2] × 10, and level 21 gives
            // capacityLevel21ToInfinity[0] × 10.
            int level21ToInfinity = Mathf.CeilToInt((int)PlayerDataManager.instance.groceryStoreLevel / 10f) - 1;
            int indexArray = (int)PlayerDataManager.instance.groceryStoreLevel - (level21ToInfinity * 10) - 1;

            return (BigDouble)(capacityLevel21ToInfinity[indexArray] * System.Math.Pow(10, level21ToInfinity - 1));
        }
    }
    #endregion

    #region Update
    private void Update()
    {
        // Wheels and conveyors run at a speed of at most 40.
        float speedAux = speed + boost;
        speedAux = System.Math.Min(speedAux, 40.0f);
        // At speed 8 with no boost, this advances 1.6 units per second.
        curPosition += (Time.deltaTime * 0.2f * speedAux);
        var fraction = (float)(curPosition - System.Math.Floor(curPosition));
        // A fraction of 0–1 maps to 0–180°, so the angle wraps back to 0 once per unit of travel;
        // at 1.6 units per second that is 288° per second.
        var angle = fraction * 360.0f * 0.5f;
        for (var i = 0; i < rectTransformWheels.Length; i++)
        {
            rectTransformWheels[i].localEulerAngles = new Vector3(0.0f, 0.0f, -angle);
        }

        // The conveyors use the whole running value, scrolled in opposite directions at a tenth of
        // the travel.
        float speedSideConveyer = (float)(curPosition * 0.1f);
        rawImageConveyer1.uvRect = new Rect(-speedSideConveyer, 0f, 1f, 1f);
        rawImageConveyer2.uvRect = new Rect(speedSideConveyer, 0f, 1f, 1f);
    }
    #endregion

    #region Process
    IEnumerator ProcessGroceryStoreSell()
    {
        float currentTimeAux = 0f;
        while (true)
        {
            currentTimeAux += Time.deltaTime;
            // The interval shrinks to a fifth during a swipe boost, and nothing spawns while stock
            // is zero.
            if (currentTimeAux >= timeProcess * timeProcessBoost && GameManager.instance.BalanceGroceryStore > 0)
            {
                // The timer keeps counting while the belt is blocked, so a basket spawns on the
                // first frame the previous one clears.
                if (lastFruitBasket.rectTransform.anchoredPosition.x >= -131.5f)
                {
                    currentTimeAux = 0f;

                    // A basket holds min(stock, capacity): stock 250 with capacity 100 gives 100
                    // and leaves 150; stock 40 gives 40.
                    BigDouble basketValueAux = GameManager.instance.BalanceGroceryStore > GetCapacity() ? GetCapacity() : GameManager.instance.BalanceGroceryStore;

                    CreateFruitBasket(basketValueAux);
                    // Stock is reduced by exactly the amount given to the basket.
                    GameManager.instance.AddToBalanceToSell(-basketValueAux);
                }
            }
            yield return null;
        }
    }
    #endregion

    #region Fingers
    IEnumerator ProcessTimeSwipe(float time)
    {
        yield return new WaitForSeconds(time);
        // Ends the boost after the delay.
        timeProcessBoost = 1f;
        boost = 0f;
    }

    private void Swipe_Updated(GestureRecognizer gesture)
    {
        SwipeGestureRecognizer sg = gesture as SwipeGestureRecognizer;
        // Only completed right swipes count; other directions and states are ignored.
        if (sg.State == GestureRecognizerState.Ended)
        {
            if (sg.EndDirection == SwipeGestureRecognizerDirection.Right)
            {
                timeProcessBoost = 0.2f;
                // Update then runs at speed × 4, still capped at 40, and the spawn interval drops
                // to 20%.
                boost = speed * 3f;

                // Restarting the timer means repeated swipes keep the boost until 1.2 s after the
                // last one instead of ending early.
                if (coroutineSwipeTime != null)
                {
                    StopCoroutine(coroutineSwipeTime);
                }
                coroutineSwipeTime = ProcessTimeSwipe(1.2f);
                StartCoroutine(coroutineSwipeTime);
            }
        }
    }
    #endregion

    #region ScrollProgressBars
    IEnumerator ScrollProgressBar()
    {
        while (true)
        {
            yield return null;
        }
    }
    #endregion
}
