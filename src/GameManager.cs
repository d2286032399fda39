/*
 * Runs the core economy of an idle game in which bought stages grow trees whose output flows into
 * a grocery-store balance, while purchases, level-ups and rewards act on the main balance kept by
 * PlayerDataManager. Awake and Start set up the level threshold, the reset multiplier and the
 * speed bonus before offline earnings are credited, then start repeating checks for the boost
 * buttons and the ladybug and a once-per-second income tick. Per-stage cost and output come from
 * StagesData, which is loaded lazily from a JSON resource and cached in a static field. Changes
 * are announced through three static events. Saving happens on pause, after purchases and
 * level-ups, and from LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts may only use it from their Start onwards.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// Amount computed by the last CheckOfflineEarnings run; ShowBalanceOffline checks it before
    /// opening the modal.
    /// </summary>
    public BigDouble balanceOffline;
    public float timeToMatureFruits;
    /// <summary>
    /// Highest number of trees UpgradeStage lets a single stage reach.
    /// </summary>
    public int upgradeMaxStageLevel;
    public int resetMaxStageLevel;
    public int upgradeMaxGroceryLevel;
    [HideInInspector]
    public double multiplierProfitReset;
    [Range(0, 1)]
    [SerializeField]
    double multiplierProfitResetPerc;
    /// <summary>
    /// Divisor for tree maturing time while a speed boost runs without the ad flag; speedBoostAd is
    /// used while the ad flag is also in the future.
    /// </summary>
    public int speedBoostNormal;
    public int speedBoostAd;
    public BigDouble Balance
    {
        get
        {
            return PlayerDataManager.instance.balance;
        }
        set
        {
            PlayerDataManager.instance.balance = value;
        }
    }
    public BigDouble BalanceGroceryStore
    {
        get
        {
            return PlayerDataManager.instance.balanceGroceryStore;
        }
        set
        {
            PlayerDataManager.instance.balanceGroceryStore = value;
        }
    }
    public double initialBalanceLevel;
    public double coeficientBalanceLevel;
    public BigDouble balanceToLevelUp;
    public double[] balanceToLevelUpValues;
    public delegate void UpdateBalance();
    public static event UpdateBalance OnUpdateBalance;
    public delegate void UpdateBalanceToSell();
    public static event UpdateBalanceToSell OnUpdateBalanceToSell;
    public delegate void UpdateSpeed();
    public static event UpdateSpeed OnUpdateSpeed;
    /// <summary>
    /// Divides GetStageTimeToMature, so a value of 2 halves maturing time and doubles CPS; 1 means
    /// no boost.
    /// </summary>
    float speedBonus = 1;
    public float speedBonusAnimation = 1;
    IEnumerator coroutineProcessBoostDoubleProfit;
    IEnumerator coroutineProcessBoostDoubleSpeed;
    bool gameLoaded;

    [SerializeField]
    Ladybug ladyBug;
    [SerializeField]
    float timeToShowLadyBug;

    void Awake()
    {
        instance = this;
        // Computes the level-up threshold before any Start runs, so UI reading balanceToLevelUp
        // sees a value.
        GetBalanceToLevelUp((int)PlayerDataManager.instance.level);
        // Sets LeanTween's capacity for simultaneous tweens to 1000 before any tween is created.
        LeanTween.init(1000);
        // The multiplier has to exist before Start, because CheckOfflineEarnings uses it through
        // GetStageProduction.
        UpdateMultiplier();
    }

    void Start()
    {
        // Must run before CheckOfflineEarnings, because offline CPS is divided by the current
        // speed bonus.
        UpdateSpeedBonus();

        CheckOfflineEarnings();
        // Only from here on does an unpause pay the time away, so the unpause that Unity sends as the
        // app starts does not pay what the line above paid.
        gameLoaded = true;

        // Each delayed check repeats forever at its interval; the first call comes only after one
        // full interval.
        StartCoroutine(DelayCallCheck(10, CheckButtonDoubleProfit));
        StartCoroutine(DelayCallCheck(45, CheckButtonDoubleSpeed));
        StartCoroutine(DelayCallCheck(timeToShowLadyBug, () => { ladyBug.ShowLadyBug(); }));

        // Resumes countdowns for boosts that were still running when the game was last saved.
        if (PlayerDataManager.instance.dateTimeAdBonusFinish > DateTime.UtcNow)
        {
            coroutineProcessBoostDoubleProfit = ProcessBoostDoubleProfit();
            StartCoroutine(coroutineProcessBoostDoubleProfit);
        }
        if (PlayerDataManager.instance.dateTimeAdBonusSpeedFinish > DateTime.UtcNow)
        {
            coroutineProcessBoostDoubleSpeed = ProcessBoostDoubleSpeed();
            StartCoroutine(coroutineProcessBoostDoubleSpeed);
        }
        // InvokeRepeating finds methods by name and needs a parameterless one, so these strings
        // must match the void overloads below. The first tick comes after 3 s, then one tick every
        // second. The choice between the two is made once, here.
        if (PlayerDataManager.instance.stages[0].bought <= 16 && GetCountStagesBought() == 1)
        {
            InvokeRepeating("ProcessProfitAllStagesStage0", 3, 1);
        }
        else
        {
            InvokeRepeating("ProcessProfitAllStages", 3, 1);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background saves and schedules reminders. Coming back credits the time
        // away, but only after Start has finished and once total playtime exceeds 100 s.
        if (pauseStatus == true)
        {
            PlayerDataManager.instance.SavePlayerData();
            SetNotifications();
        }
        else if (gameLoaded && instance != null && PlayerDataManager.instance.totalPlaytime.TotalSeconds > 100)
        {
            CheckOfflineEarnings();
        }
    }

    /// <summary>
    /// Pays for the time since the last save. Output is computed from current stage CPS and the
    /// grocery process time, scaled by an ad-bonus factor and by 0.67. A clock that went backwards
    /// takes the same amount away.
    /// </summary>
    public void CheckOfflineEarnings()
    {
        // A default DateTime means nothing has been saved yet, so there is no offline time to pay.
        if (PlayerDataManager.instance.dateTimeSaved.Equals(new DateTime()))
        {
            return;
        }

        balanceOffline = 0;
        TimeSpan ts = DateTime.UtcNow - PlayerDataManager.instance.dateTimeSaved;
        double bonusAdAux = 1;

        // If the double-profit boost ended during the absence, the factor covers only the boosted
        // share of that time. For example, boost end 5 min after the save and 20 min away gives
        // time = 25 and a factor of 1.25. A boost still running gives 2.
        if (PlayerDataManager.instance.dateTimeSaved < PlayerDataManager.instance.dateTimeAdBonusFinish)
        {
            if ((DateTime.UtcNow - PlayerDataManager.instance.dateTimeAdBonusFinish).TotalMinutes < 0)
            {
                bonusAdAux = 2;
            }
            else
            {
                double time = (PlayerDataManager.instance.dateTimeAdBonusFinish - PlayerDataManager.instance.dateTimeSaved).TotalMinutes * 100 / Math.Abs(ts.TotalMinutes);
                bonusAdAux = 1 + time / 100;
            }
        }

        // Offline income is capped at one day, 86400 seconds, however long the game was closed (or
        // the clock went back).
        double maximumOfflineDuration = Math.Abs(ts.TotalSeconds) > 86400 ? 86400 : Math.Abs(ts.TotalSeconds);
        // Refreshes timeProcess, which the loop below divides by.
        GroceryStoreManager.instance.UpdateSpeed();
        for (int i = 0; i < PlayerDataManager.instance.stages.Count; i++)
        {
            if (PlayerDataManager.instance.stages[i].bought > 0)
            {
                balanceOffline += GetStageCPS(i) * maximumOfflineDuration / GroceryStoreManager.instance.timeProcess;
            }
        }
        balanceOffline *= bonusAdAux;
        balanceOffline *= 0.67;

        // Negative elapsed time means the device clock is behind the save time. The amount is
        // subtracted and the balance is clamped at 0 instead of going negative.
        if (ts.TotalSeconds < 0)
        {
            PlayerDataManager.instance.balance = Balance > balanceOffline ? Balance - balanceOffline : 0;
            PlayerDataManager.instance.balanceLifetime.Add(-balanceOffline);
        }
        else
        {
            AddToBalance(balanceOffline);
            ShowBalanceOffline(ts);
            gameLoaded = true;
        }
    }

    void ShowBalanceOffline(TimeSpan timeSpan)
    {
        // Short absences of 50 s or less, or zero earnings, open no modal. The half-second delay
        // lets the scene finish appearing first.
        if (timeSpan.TotalSeconds > 50 && balanceOffline > 0)
        {
            LeanTween.delayedCall(0.5f, () => { ModalManager.instance.OpenModalOfflineEarnigs(); });
        }
    }

    public void BonusOfflineProfit(BigDouble balanceOfflineAux)
    {
        AddToBalance(balanceOfflineAux);
    }

    /// <summary>
    /// Cancels every scheduled notification and schedules five new ones with ids 10 to 14. Three
    /// production reminders come at 1, 2 and 3 days, and two come-back reminders at 2 and 8 hours.
    /// Afterwards 15 is left stored under "idNotification".
    /// </summary>
    public void SetNotifications()
    {
        PlayerPrefs.SetInt("idNotification", 10);
        Notifications.CancelAllNotification();
        int idNotification = PlayerPrefs.GetInt("idNotification", 10);
        Notifications.SetNotification(idNotification, MultipleLanguageDatabase.Instance.notificationProdutionTitle, MultipleLanguageDatabase.Instance.notificationProdutionMessage, 86400);
        PlayerPrefs.SetInt("idNotification", ++idNotification);
        Notifications.SetNotification(idNotification, MultipleLanguageDatabase.Instance.notificationProdutionTitle, MultipleLanguageDatabase.Instance.notificationProdutionMessage, 86400 * 2);
        PlayerPrefs.SetInt("idNotification", ++idNotification);
        Notifications.SetNotification(idNotification, MultipleLanguageDatabase.Instance.notificationProdutionTitle, MultipleLanguageDatabase.Instance.notificationProdutionMessage, 86400 * 3);
        PlayerPrefs.SetInt("idNotification", ++idNotification);
        Notifications.SetNotification(idNotification, MultipleLanguageDatabase.Instance.notificationBackToPlay1Title, MultipleLanguageDatabase.Instance.notificationBackToPlay1Message, 3600 * 2);
        PlayerPrefs.SetInt("idNotification", ++idNotification);
        Notifications.SetNotification(idNotification, MultipleLanguageDatabase.Instance.notificationBackToPlay2Title, MultipleLanguageDatabase.Instance.notificationBackToPlay2Message, 3600 * 8);
        PlayerPrefs.SetInt("idNotification", ++idNotification);
    }

    /// <summary>
    /// Every change to the main balance goes through here so listeners of OnUpdateBalance are
    /// notified. Only positive amounts, judged by the sign of mantis, raise level-up progress and
    /// lifetime earnings, so spending never lowers them.
    /// </summary>
    public void AddToBalance(BigDouble value)
    {
        Balance += value;

        if (value.mantis > 0)
        {
            PlayerDataManager.instance.balanceToLevelUp += value;
            PlayerDataManager.instance.balanceLifetime += value;
        }
        if (OnUpdateBalance != null)
        {
            OnUpdateBalance();
        }
    }

    /// <summary>
    /// Stage output goes to the grocery-store balance, not to the main balance.
    /// </summary>
    public void AddToBalanceToSell(BigDouble value)
    {
        BalanceGroceryStore += value;
        if (OnUpdateBalanceToSell != null)
        {
            OnUpdateBalanceToSell();
        }
    }

    /// <summary>
    /// Buys one more tree for a stage if the balance covers the cost and the stage is below
    /// upgradeMaxStageLevel. If either check fails, nothing happens and nothing is saved.
    /// </summary>
    public void UpgradeStage(int stageIndex)
    {
        BigDouble balance = GetNextCostStage(stageIndex);
        if (balance <= Balance)
        {
            if (PlayerDataManager.instance.stages[stageIndex].bought < upgradeMaxStageLevel)
            {
                AddToBalance(-balance);
                PlayerDataManager.instance.stages[stageIndex].bought++;
                // bought - 1 is the zero-based index of the tree just added; for example, the
                // third purchase creates tree 2.
                UIManager.instance.GetStage(stageIndex).CreateTree(PlayerDataManager.instance.stages[stageIndex].bought - 1);
                UIManager.instance.GetStage(stageIndex).UpdateUI();
                PlayerDataManager.instance.SavePlayerData();
                // The first purchase is the stage unlock. It logs analytics, resets the stage
                // scroll and plays the buy sound instead of the upgrade sound.
                if (PlayerDataManager.instance.stages[stageIndex].bought == 1)
                {
                    FacebookAnalytics.instance.UnlockedUnit(stageIndex.ToString(), PlayerDataManager.instance.totalPlaytime.ToString());
                    ScrollStage.instance.ResetScroll();
                    SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.BUY_STAGE);
                }
                else
                {
                    SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.UPDATE_STAGE);
                }
            }
        }
    }

    /// <summary>
    /// Unlike UpgradeStage, it saves and refreshes the grocery speed even when the player cannot
    /// afford the level.
    /// </summary>
    public void UpgradeLevelGroceryStore()
    {
        BigDouble balance = GroceryStoreManager.instance.GetCostNextLevel();
        if (balance <= Balance)
        {
            AddToBalance(-balance);
            PlayerDataManager.instance.groceryStoryCapacityAndProfit += GroceryStoreManager.instance.GetNextCapacity();
            PlayerDataManager.instance.groceryStoreLevel++;
            SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.UPDATE_STAGE);
        }
        PlayerDataManager.instance.SavePlayerData();
        GroceryStoreManager.instance.UpdateSpeed();
    }

    /// <summary>
    /// Sums reset counts over all stages and adds the per-reset percentage to a base of 1. For
    /// example, 0.1 and three resets in total give 1.3.
    /// </summary>
    public void UpdateMultiplier()
    {
        int count = 0;
        for (int i = 0; i < PlayerDataManager.instance.stages.Count; i++)
        {
            count += PlayerDataManager.instance.stages[i].reset;
        }

        multiplierProfitReset = multiplierProfitResetPerc * count + 1;
    }

    /// <summary>
    /// Expects a level of at least 1 and reads the level from PlayerDataManager. Levels 1 to 10 use
    /// the table, with level 1 at index 0. Higher levels use exp((level + 11.065) / 1.8355); level
    /// 11 gives about 166,000. The result is doubled, stored in balanceToLevelUp and returned.
    /// </summary>
    public BigDouble GetBalanceToLevelUp(int level)
    {
        BigDouble value;
        if ((int)PlayerDataManager.instance.level <= 10)
        {
            value = balanceToLevelUpValues[(int)PlayerDataManager.instance.level - 1];
        }
        else
        {
            value = Mathf.Exp(((int)PlayerDataManager.instance.level + 11.065f) / 1.8355f);
        }
        return balanceToLevelUp = value * 2;
    }

    /// <summary>
    /// Same curve as the threshold above 10, without doubling, so the reward is half of the
    /// threshold for those levels.
    /// </summary>
    public BigDouble GetBalanceRewardLevelUp()
    {
        return Mathf.Exp(((int)PlayerDataManager.instance.level + 11.065f) / 1.8355f);
    }

    /// <summary>
    /// The first tree costs initialCost; after that the price rises linearly. With initialCost 100,
    /// coeficientCost is 40 and the fourth tree (bought 3) costs 120.
    /// </summary>
    public BigDouble GetNextCostStage(int stageIndex)
    {
        if (PlayerDataManager.instance.stages[stageIndex].bought == 0)
        {
            return StagesData[stageIndex].initialCost;
        }
        return PlayerDataManager.instance.stages[stageIndex].bought * StagesData[stageIndex].coeficientCost;
    }

    /// <summary>
    /// The reward is computed before the level goes up, so it uses the old level. Progress is
    /// cleared after AddToBalance so the reward does not count toward the next level. The threshold
    /// is then recomputed for the new level.
    /// </summary>
    public void LevelUp(double bonusDouble = 1)
    {
        AddToBalance(GetBalanceRewardLevelUp() * bonusDouble);
        Singleton<AdManager>.Instance.ShowInterstitial(false);
        PlayerDataManager.instance.balanceToLevelUp = 0;
        PlayerDataManager.instance.level++;
        PlayerDataManager.instance.SavePlayerData();
        GetBalanceToLevelUp((int)PlayerDataManager.instance.level);
        FacebookAnalytics.instance.LogLevelAchieved(PlayerDataManager.instance.level.ToString(), PlayerDataManager.instance.totalPlaytime.TotalMinutes.ToString());
        UIManager.instance.LevelUp();
    }

    static StageData[] stagesData;
    /// <summary>
    /// Loads on first access and caches the result for later calls. On failure it logs the error
    /// and returns null without caching, so the next access tries to load again, while callers that
    /// index the result will throw.
    /// </summary>
    public static StageData[] StagesData
    {
        get
        {
            if (stagesData != null)
            {
                return stagesData;
            }
            try
            {
                string pathStages = "Settings/stages";
                TextAsset stagesTextAsset = Resources.Load<TextAsset>(pathStages);
                StageJson[] stageJsonArray = JsonHelper.GetJsonArray<StageJson>(stagesTextAsset.text);

                stagesData = new StageData[stageJsonArray.Length];
                for (int i = 0; i < stageJsonArray.Length; i++)
                {
                    // Passing the index makes revenues depend on stage position, not on the JSON
                    // revenue fields.
                    stagesData[i] = new StageData(stageJsonArray[i], i);
                }

                return stagesData;
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Error loading Stage Settings: {0}", e.Message));
                Debug.LogError(e.StackTrace);
                return null;
            }
        }
    }

    /// <summary>
    /// A speed finish time in the future turns the boost on. The second finish time picks the
    /// larger ad values (speedBoostAd, animation 2.5) over the normal ones (speedBoostNormal, 1.5).
    /// With no boost both values are 1.
    /// </summary>
    public void UpdateSpeedBonus()
    {
        speedBonus = PlayerDataManager.instance.dateTimeAdBonusSpeedFinish > DateTime.UtcNow ? PlayerDataManager.instance.dateTimeAdBonusSpeedFinishAd > DateTime.UtcNow ? speedBoostAd : speedBoostNormal : 1;
        speedBonusAnimation = PlayerDataManager.instance.dateTimeAdBonusSpeedFinish > DateTime.UtcNow ? PlayerDataManager.instance.dateTimeAdBonusSpeedFinishAd > DateTime.UtcNow ? 2.5f : 1.5f : 1;
        if (OnUpdateSpeed != null)
        {
            OnUpdateSpeed();
        }
    }

    IEnumerator DelayCallCheck(float time, Action action)
    {
        while (true)
        {
            yield return new WaitForSeconds(time);
            action();
        }
    }

    /// <summary>
    /// Shows the double-profit button only when a rewarded video is available and the last boost
    /// ended more than 4 minutes ago. While a boost runs the difference is negative, so the button
    /// stays off.
    /// </summary>
    void CheckButtonDoubleProfit()
    {
        if (Singleton<AdManager>.Instance.IsRewardVideoAvailable() && (DateTime.UtcNow - PlayerDataManager.instance.dateTimeAdBonusFinish).TotalMinutes > 4)
        {
            UIManager.instance.buttonBoostDouble.interactable = true;
            UIManager.instance.buttonBoostDouble.gameObject.SetActive(true);
            if (!UIManager.instance.particleSystemBoostSpeed.isEmitting)
            {
                UIManager.instance.particleSystemBoostSpeed.Play();
            }
        }
        else
        {
            UIManager.instance.buttonBoostDouble.interactable = false;
            UIManager.instance.particleSystemBoostSpeed.Stop();
        }
    }

    /// <summary>
    /// Offers the speed button once 6 minutes have passed since the last speed boost ended. When
    /// shown, it pulses and its mask drains from full to empty over 10 s, then the pulse stops and
    /// the button hides.
    /// </summary>
    void CheckButtonDoubleSpeed()
    {
        UIManager.instance.buttonBoostSpeed.gameObject.SetActive((DateTime.UtcNow - PlayerDataManager.instance.dateTimeAdBonusSpeedFinish).TotalMinutes > 6);
        if (UIManager.instance.buttonBoostSpeed.gameObject.activeSelf)
        {
            UIManager.instance.imageBoostSpeedMask.rectTransform.localScale = Vector3.one;
            LeanTween.scale(UIManager.instance.imageBoostSpeedMask.transform.parent.gameObject, new Vector3(0.95f, 0.95f, 1), 0.2f).setLoopPingPong(-1);
            UIManager.instance.imageBoostSpeedMask.fillAmount = 1;
            LeanTween.value(1, 0, 10).setOnUpdate((float val) => { UIManager.instance.imageBoostSpeedMask.fillAmount = val; }).setOnComplete(() =>
            {
                LeanTween.cancel(UIManager.instance.imageBoostSpeedMask.transform.parent.gameObject);
                UIManager.instance.buttonBoostSpeed.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Any new boost lasts 5 minutes from now. A running countdown is stopped first so only one
    /// coroutine updates the label.
    /// </summary>
    public void InitProcessBoostDoubleProfit()
    {
        PlayerDataManager.instance.dateTimeAdBonusFinish = DateTime.UtcNow.AddMinutes(5);
        if (coroutineProcessBoostDoubleProfit != null)
        {
            StopCoroutine(coroutineProcessBoostDoubleProfit);
        }
        coroutineProcessBoostDoubleProfit = ProcessBoostDoubleProfit();
        StartCoroutine(coroutineProcessBoostDoubleProfit);
    }

    /// <summary>
    /// Refreshes the mm:ss label ten times a second until the finish time passes, then checks the
    /// offer button again and hides the label.
    /// </summary>
    IEnumerator ProcessBoostDoubleProfit()
    {

        UIManager.instance.buttonBoostDouble.gameObject.SetActive(false);
        UIManager.instance.gameObjectActiveBoost.SetActive(true);
        while (PlayerDataManager.instance.dateTimeAdBonusFinish >= DateTime.UtcNow)
        {
            TimeSpan ts = PlayerDataManager.instance.dateTimeAdBonusFinish - DateTime.UtcNow;
            UIManager.instance.textActiveBoostTime.text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
            yield return new WaitForSeconds(0.1f);
        }

        CheckButtonDoubleProfit();
        UIManager.instance.gameObjectActiveBoost.SetActive(false);
    }

    /// <summary>
    /// The speed bonus is applied before the countdown starts, so output speeds up at once. The
    /// boost runs 3 minutes.
    /// </summary>
    public void InitProcessBoostDoubleSpeed()
    {
        PlayerDataManager.instance.dateTimeAdBonusSpeedFinish = DateTime.UtcNow.AddMinutes(3);
        UpdateSpeedBonus();
        if (coroutineProcessBoostDoubleSpeed != null)
        {
            StopCoroutine(coroutineProcessBoostDoubleSpeed);
        }
        coroutineProcessBoostDoubleSpeed = ProcessBoostDoubleSpeed();
        StartCoroutine(coroutineProcessBoostDoubleSpeed);
    }

    IEnumerator ProcessBoostDoubleSpeed()
    {

        UIManager.instance.buttonBoostSpeed.gameObject.SetActive(false);
        UIManager.instance.gameObjectActiveBoostSpeed.SetActive(true);
        while (PlayerDataManager.instance.dateTimeAdBonusSpeedFinish >= DateTime.UtcNow)
        {
            TimeSpan ts = PlayerDataManager.instance.dateTimeAdBonusSpeedFinish - DateTime.UtcNow;
            UIManager.instance.textActiveBoostSpeedTime.text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
            yield return new WaitForSeconds(0.1f);
        }

        // UpdateSpeedBonus at the end brings speed back to normal once the finish time has passed.
        CheckButtonDoubleSpeed();
        UIManager.instance.gameObjectActiveBoostSpeed.SetActive(false);
        UpdateSpeedBonus();
    }

    /// <summary>
    /// Negative indexes are ignored. After the stage's prestige reset, the multiplier is recomputed
    /// from all stages' reset counts.
    /// </summary>
    public void ResetStage(int stageIndex)
    {
        if (stageIndex < 0)
        {
            return;
        }
        SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.RESET_STAGE);
        UIManager.instance.GetStage(stageIndex).ResetStagePrestige();
        UpdateMultiplier();
    }

    IEnumerator CoroutineSaveGame()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);
            if ((DateTime.UtcNow - PlayerDataManager.instance.dateTimeSaved).TotalSeconds >= 4)
            {
                PlayerDataManager.instance.SavePlayerData();
            }
        }
    }

    /// <summary>
    /// Output of one fruit batch: a linear base in the tree count times the global reset multiplier
    /// times a per-stage factor d. d is 1 with no resets, 2 after one and 4 after two. For stage 0
    /// with 1 tree, no resets and multiplier 1, this gives 5.
    /// </summary>
    public BigDouble GetStageProduction(int amount, int stageIndex)
    {
        double d = PlayerDataManager.instance.stages[stageIndex].reset > 0 ? PlayerDataManager.instance.stages[stageIndex].reset * 2d : 1;
        return (StagesData[stageIndex].initialRevenue + ((amount - 1) * StagesData[stageIndex].coeficientRevenue)) * multiplierProfitReset * d;
    }

    /// <summary>
    /// Production per maturing cycle, times 3, times the tree count. Because speedBonus shortens
    /// the cycle, a boost raises CPS.
    /// </summary>
    public BigDouble GetStageCPS(int stageIndex)
    {
        return (GetStageProduction(PlayerDataManager.instance.stages[stageIndex].bought, stageIndex) / GetStageTimeToMature(stageIndex)) * 3 * PlayerDataManager.instance.stages[stageIndex].bought;
    }

    /// <summary>
    /// Each tree bought cuts 0.04 s off the base time before the speed bonus divides it. A base of
    /// 3 with 10 trees and no boost gives 2.6.
    /// </summary>
    public float GetStageTimeToMature(int stageIndex)
    {
        return (timeToMatureFruits - (PlayerDataManager.instance.stages[stageIndex].bought) * 0.04f) / speedBonus;
    }

    IEnumerator ProcessProfitAllStages(float time)
    {
        yield return new WaitForSeconds(3f);
        while (true)
        {
            yield return new WaitForSeconds(time);
            BigDouble balanceStages = 0;
            for (int i = 0; i < PlayerDataManager.instance.stages.Count; i++)
            {
                if (PlayerDataManager.instance.stages[i].bought > 0)
                {
                    balanceStages += GetStageCPS(i) / time;
                }
            }

            AddToBalanceToSell(balanceStages);
        }
    }

    /// <summary>
    /// Called once per second by InvokeRepeating, so one second of CPS is added to the
    /// grocery-store balance.
    /// </summary>
    void ProcessProfitAllStages()
    {
        BigDouble balanceStages = 0;
        for (int i = 0; i < PlayerDataManager.instance.stages.Count; i++)
        {
            if (PlayerDataManager.instance.stages[i].bought > 0)
            {
                balanceStages += GetStageCPS(i) / 1;
            }
        }

        AddToBalanceToSell(balanceStages);
    }

    IEnumerator ProcessProfitAllStagesStage0(float time)
    {
        yield return new WaitForSeconds(3f);
        while (true)
        {
            yield return new WaitForSeconds(time);
            int auxFor = 0;
            if (PlayerDataManager.instance.stages[0].bought <= 16 && GetCountStagesBought() == 1)
            {
                auxFor = 1;
            }
            BigDouble balanceStages = 0;
            for (int i = auxFor; i < PlayerDataManager.instance.stages.Count; i++)
            {
                if (PlayerDataManager.instance.stages[i].bought > 0)
                {
                    balanceStages += GetStageCPS(i) / time;
                }
            }

            AddToBalanceToSell(balanceStages);
        }
    }

    /// <summary>
    /// While stage 0 has at most 16 trees and is the only stage bought, the loop starts at index 1
    /// and leaves stage 0 out of the tick. For example, 5 trees in stage 0 and nothing else gives a
    /// tick of 0. Buying any other stage or a seventeenth tree brings stage 0 back in.
    /// </summary>
    void ProcessProfitAllStagesStage0()
    {
        int auxFor = 0;
        if (PlayerDataManager.instance.stages[0].bought <= 16 && GetCountStagesBought() == 1)
        {
            auxFor = 1;
        }
        BigDouble balanceStages = 0;
        for (int i = auxFor; i < PlayerDataManager.instance.stages.Count; i++)
        {
            if (PlayerDataManager.instance.stages[i].bought > 0)
            {
                balanceStages += GetStageCPS(i) / 1;
            }
        }

        AddToBalanceToSell(balanceStages);
    }

    [HideInInspector] public BigDouble moneyLadybug = 0;
    /// <summary>
    /// Sums CPS without the active speed boost, then multiplies by a random factor between 2 and
    /// 10. The result is stored for LadybugClose.
    /// </summary>
    public BigDouble GetMoneyForLadybug()
    {
        moneyLadybug = 0;
        for (int i = 0; i < PlayerDataManager.instance.stages.Count; i++)
        {
            if (PlayerDataManager.instance.stages[i].bought > 0)
            {
                moneyLadybug += (GetStageCPS(i) / speedBonus);
            }
        }
        moneyLadybug *= (UnityEngine.Random.Range(2f, 10f));
        return moneyLadybug;
    }

    /// <summary>
    /// Pays the stored ladybug amount times the multiplier, then clears it, so a second close pays
    /// nothing.
    /// </summary>
    public void LadybugClose(double multiplier = 1)
    {
        AddToBalance(moneyLadybug * multiplier);
        moneyLadybug = 0;
        Singleton<AdManager>.Instance.ShowInterstitial(false);
    }

    public static int GetCountStagesBought()
    {
        int auxCount = 0;
        for (int i = 0; i < PlayerDataManager.instance.stages.Count; i++)
        {
            if (PlayerDataManager.instance.stages[i].bought > 0)
            {
                auxCount++;
            }
        }

        return auxCount;
    }


    /// <summary>
    /// Returns the highest index with at least one tree, or 9 when no stage is bought.
    /// </summary>
    public static int GetLastStageBought()
    {
        for (int i = PlayerDataManager.instance.stages.Count - 1; i >= 0; i--)
        {
            if (PlayerDataManager.instance.stages[i].bought > 0)
            {
                return i;
            }
        }

        return 9;
    }

    /// <summary>
    /// Ten minutes of total playtime counts as complete on its own. Otherwise all six tutorial
    /// flags in ObscuredPrefs must be set.
    /// </summary>
    public bool AllTutorialComplete()
    {
        if (PlayerDataManager.instance.totalPlaytime.TotalMinutes >= 10)
        {
            return true;
        }

        int countTrue = 0;
        if (ObscuredPrefs.GetBool("tutorialTapTree", false))
        {
            countTrue++;
        }
        if (ObscuredPrefs.GetBool("tutorialSwipe", false))
        {
            countTrue++;
        }
        if (ObscuredPrefs.GetBool("tutorialTapTree2", false))
        {
            countTrue++;
        }
        if (ObscuredPrefs.GetBool("tutorialTapUpgradeStage1", false))
        {
            countTrue++;
        }
        if (ObscuredPrefs.GetBool("tutorialTapUpgradeGroceryStore", false))
        {
            countTrue++;
        }
        if (ObscuredPrefs.GetBool("tutorialTapLevelUp", false))
        {
            countTrue++;
        }

        if (countTrue == 6)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checked every frame; saves whenever the stored save time is at least 5 seconds old.
    /// </summary>
    private void LateUpdate()
    {
        if ((DateTime.UtcNow - PlayerDataManager.instance.dateTimeSaved).TotalSeconds >= 5)
        {
            PlayerDataManager.instance.SavePlayerData();
        }
    }
}

[Serializable]
public class StageJson
{
    public string id;
    public string tree;
    public string initialCost;
    public string coeficientCost;
    public string initialRevenue;
    public string coeficientRevenue;
    public string[] fruit1;
    public string[] fruit2;
    public string[] fruit3;
}

[Serializable]
public class StageData
{
    public string id;
    public string tree;
    public double initialCost;
    public double coeficientCost;
    public double initialRevenue;
    public double coeficientRevenue;
    public Vector2[] fruitsPosition;

    public StageData() { }

    /// <summary>
    /// Takes all four economy values from the strings as given. Each fruit array needs at least two
    /// entries.
    /// </summary>
    public StageData(string id, string tree, string initialCost, string coeficientCost, string initialRevenue, string coeficientRevenue, string[] fruit1, string[] fruit2, string[] fruit3)
    {
        this.id = id;
        this.tree = tree;
        this.initialCost = double.Parse(initialCost);
        this.coeficientCost = double.Parse(coeficientCost);
        this.initialRevenue = double.Parse(initialRevenue);
        this.coeficientRevenue = double.Parse(coeficientRevenue);
        this.fruitsPosition = new Vector2[3];
        this.fruitsPosition[0] = new Vector2(float.Parse(fruit1[0]), float.Parse(fruit1[1]));
        this.fruitsPosition[1] = new Vector2(float.Parse(fruit2[0]), float.Parse(fruit2[1]));
        this.fruitsPosition[2] = new Vector2(float.Parse(fruit3[0]), float.Parse(fruit3[1]));
    }

    /// <summary>
    /// Only initialCost comes from JSON; the other values are derived from it and from the index.
    /// Index 0 gives coeficientRevenue 2.5 and initialRevenue 5, and index 1 gives 25 and 50.
    /// initialCost 100 gives coeficientCost 40.
    /// </summary>
    public StageData(StageJson stageJson, int index)
    {
        this.id = stageJson.id;
        this.tree = stageJson.tree;
        this.initialCost = double.Parse(stageJson.initialCost);
        this.coeficientCost = this.initialCost / 2.5;
        this.coeficientRevenue = 2.5 * Mathf.Pow(10f, index);
        this.initialRevenue = this.coeficientRevenue * 2;
        this.fruitsPosition = new Vector2[3];
        this.fruitsPosition[0] = new Vector2(float.Parse(stageJson.fruit1[0]), float.Parse(stageJson.fruit1[1]));
        this.fruitsPosition[1] = new Vector2(float.Parse(stageJson.fruit2[0]), float.Parse(stageJson.fruit2[1]));
        this.fruitsPosition[2] = new Vector2(float.Parse(stageJson.fruit3[0]), float.Parse(stageJson.fruit3[1]));
    }

    public override string ToString()
    {
        return string.Format("ID: {0} || Tree: {5} || Initial Cost: {1} || Coeficient Cost: {2} || Initial Revenue: {3} || Coeficient Revenue: {4}", this.id, this.initialCost, this.coeficientCost, this.initialRevenue, this.coeficientRevenue, this.tree);
    }
}

[Serializable]
public class StageDataModal
{
    public int trees;
    public float speed;
    public BigDouble production;

    public StageDataModal() { }

    public StageDataModal(int trees, float speed, BigDouble production)
    {
        this.trees = trees;
        this.speed = speed;
        this.production = production;
    }
}

[Serializable]
public class GroceryLevelDataModal
{
    public BigDouble profit;
    public float speed;
    public BigDouble capacity;

    public GroceryLevelDataModal() { }

    public GroceryLevelDataModal(BigDouble profit, float speed, BigDouble capacity)
    {
        this.profit = profit;
        this.speed = speed;
        this.capacity = capacity;
    }
}
