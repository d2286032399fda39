/*
 * Drives the game's overlay panels: stage upgrade, grocery-store level upgrade, one reward-video
 * panel shared by level-up, offline earnings, ladybug and speed bonus, stage unlock purchase, a
 * timed stage-unlocked celebration screen, and a generic yes/no dialog. The Open methods fill
 * texts from MultipleLanguageDatabase and the game managers. Before wiring a button, they clear
 * its listeners so a reopened panel holds a single handler. Most panels then slide up from y -1500
 * while their black mask fades in. While a panel is open it may subscribe to
 * GameManager.OnUpdateBalance or AdManager.OnUpdateRewardVideo to refresh button state and a
 * pulsing icon; the matching Close methods remove those subscriptions, cancel tweens and
 * deactivate the root once the slide-out tween completes. CloseModals and ModalsOpened let other
 * code query or close panels by checking which roots are active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scene-level controller reached through the static instance; all panel state lives in serialized
/// references and a few cached prices.
/// </summary>
public class ModalManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is only usable after this component has awakened; a second instance
    /// would overwrite it.
    /// </summary>
    public static ModalManager instance;

    /// <summary>
    /// Seconds used for every slide and mask fade, and also the delay between buying a stage and
    /// showing the unlocked screen, so that screen appears as the unlock modal finishes sliding
    /// out.
    /// </summary>
    [SerializeField] float timeAnimation;

    [Header("Stage Upgrade")]
    [SerializeField] RectTransform stageUpgradeRectTransform;
    [SerializeField] RectTransform stageUpgradeRectTransformModal;
    [SerializeField] CanvasGroup stageUpgradeImageBlackMask;

    [SerializeField] Button stageUpgradeButtonClose;

    [SerializeField] Text stageUpgradeTextTitle;
    /// <summary>
    /// Row labels, in the order 0 trees, 1 speed, 2 production, as set in UpdateTexts; the Current
    /// and Upgrade arrays below use the same row order.
    /// </summary>
    [SerializeField] Text[] stageUpgradeTextsUpgrades;
    [SerializeField] Text[] stageUpgradeTextsUpgradesCurrent;
    [SerializeField] Text[] stageUpgradeTextsUpgradesUpgrade;
    /// <summary>
    /// Only indices 0 (tree sprite) and 2 (fruit sprite) are assigned in this class.
    /// </summary>
    [SerializeField] Image[] stageUpgradeImageIcon;

    /// <summary>
    /// AnimationTree indexes this array, the matching canvas-group array and the stage's
    /// fruitsPosition together, so both of the others need at least as many entries as this one.
    /// </summary>
    [SerializeField] Image[] stageUpgradeImageFruits;
    /// <summary>
    /// Rotated around Z: reset to 45 degrees on a fresh open, then tweened by tree count, or to 225
    /// when the stage is at max level.
    /// </summary>
    [SerializeField] Image stageUpgradeImageMarkSpeed;
    [SerializeField] CanvasGroup[] stageUpgradeCanvasGroupImageFruits;

    [SerializeField] Button stageUpgradeButtonPrice;
    [SerializeField] Text stageUpgradeTextPrice;
    [SerializeField] Text stageUpgradeTextUpgrade;

    /// <summary>
    /// Shown while the stage can still be upgraded; hidden when it is full.
    /// </summary>
    public GameObject stageUpgradeGameObjectUpgradeContent;

    [SerializeField] Image stageUpgradeImageArrowIcon;
    [SerializeField] Image stageUpgradeImageMedalIcon;

    /// <summary>
    /// Shown instead of the upgrade content when the stage is full but resets remain.
    /// </summary>
    [SerializeField] GameObject stageUpgradeGameObjectResetContent;
    [SerializeField] Button stageUpgradeButtonReset;
    [SerializeField] Text stageUpgradeTextButtonReset;
    [SerializeField] Text stageUpgradeTextReset;

    [SerializeField] ParticleSystem stageUpgradeParticleSystem;

    /// <summary>
    /// Holds the running AnimationTree so a new open or a close can stop it; without it, each open
    /// would add another endless loop respawning the same fruit images.
    /// </summary>
    IEnumerator coroutineAnimationTree;
    /// <summary>
    /// Stage shown in the upgrade modal; AnimationTree reads this field on every cycle rather than
    /// capturing it.
    /// </summary>
    public int stageIndex;
    /// <summary>
    /// Cached when the modal opens so UpdateUIStage can compare it with the balance on each balance
    /// event without recomputing the cost.
    /// </summary>
    BigDouble stageUpgradePriceNextLevel;

    [Header("Grocery Level Upgrade")]
    [SerializeField] RectTransform levelUpgradeRectTransform;
    [SerializeField] RectTransform levelUpgradeRectTransformModal;
    [SerializeField] CanvasGroup levelUpgradeImageBlackMask;

    [SerializeField] Button levelUpgradeButtonClose;

    [SerializeField] Image levelUpgradeImageArrowIcon;

    [SerializeField] Text levelUpgradeTextTitle;
    [SerializeField] Text[] levelUpgradeTextsUpgrades;
    [SerializeField] Text[] levelUpgradeTextsUpgradesCurrent;
    [SerializeField] Text[] levelUpgradeTextsUpgradesUpgrade;

    public Button levelUpgradeButtonPrice;
    [SerializeField] Text levelUpgradeTextPrice;
    [SerializeField] Text levelUpgradeTextUpgrade;

    /// <summary>
    /// Cached in OpenModalLevelUpgrade and read by UpdateUIGroceryStore on balance changes.
    /// </summary>
    BigDouble levelUpgradePriceNextLevel;

    [Header("Reward Video")]
    [SerializeField] RectTransform rewardVideoRectTransform;
    [SerializeField] RectTransform rewardVideoRectTransformModal;
    [SerializeField] CanvasGroup rewardVideoImageBlackMask;
    [SerializeField] Text rewardVideoTextTitle;
    [SerializeField] Text rewardVideoTextMessage;
    [SerializeField] Text rewardVideoTextButtonClaim;
    [SerializeField] Text rewardVideoTextButtonClaimVideo;
    [SerializeField] Image rewardVideoImageIcon;
    [SerializeField] Button rewardVideoButtonClaim;
    [SerializeField] Button rewardVideoButtonClaimVideo;

    [Header("Stage Unlock")]
    [SerializeField] RectTransform stageUnlockRectTransform;
    [SerializeField] RectTransform stageUnlockRectTransformModal;
    [SerializeField] CanvasGroup stageUnlockImageBlackMask;

    [SerializeField] Button stageUnlockButtonClose;

    [SerializeField] Image stageUnlockImageBuyIcon;
    [SerializeField] Text stageUnlockTextMessage;
    [SerializeField] Text stageUnlockText;
    [SerializeField] Text stageUnlockTextButtonPrice;
    [SerializeField] Button stageUnlockButtonPrice;
    [SerializeField] Image stageUnlockImageTree;

    /// <summary>
    /// Cached in OpenModalStageUnlock and compared with the balance by UpdateUIStageUnlock.
    /// </summary>
    BigDouble stageUnlockPrice;

    [Header("Screen Stage Unlocked")]
    [SerializeField] RectTransform stageUnlockedRectTransform;
    /// <summary>
    /// Fades the whole celebration screen; the close fades it to 0, so the open resets it to 1.
    /// </summary>
    [SerializeField] CanvasGroup stageUnlockedCanvasGroup;
    [SerializeField] CanvasGroup stageUnlockedImageBlackMask;
    [SerializeField] Image stageUnlockedImageFruit;
    [SerializeField] Image stageUnlockedImageGodray;
    [SerializeField] Text stageUnlockTextName;

    [Header("Simple Modal")]
    [SerializeField] RectTransform simpleModalRectTransform;
    [SerializeField] RectTransform simpleModalRectTransformModal;
    [SerializeField] CanvasGroup simpleModalImageBlackMask;

    [SerializeField] Image simpleModalImageIcon;
    [SerializeField] Text simpleModalTextTitle;
    [SerializeField] Text simpleModalTextMessage;
    [SerializeField] Text simpleModalTextButtonYes;
    [SerializeField] Text simpleModalTextButtonNo;
    [SerializeField] Button simpleModalButtonYes;
    [SerializeField] Button simpleModalButtonNo;

    #region START / DESTROY
    /// <summary>
    /// Init and UpdateTexts run here, before OnEnable subscribes to language updates, so labels are
    /// filled even if no update event ever fires.
    /// </summary>
    void Awake()
    {
        instance = this;

        Init();
        UpdateTexts();
    }

    /// <summary>
    /// Paired with OnDisable so a disabled manager stops receiving text refreshes and the static
    /// event does not keep a handler for it.
    /// </summary>
    void OnEnable()
    {
        UIManager.OnUpdateTexts += UpdateTexts;
    }

    void OnDisable()
    {
        UIManager.OnUpdateTexts -= UpdateTexts;
    }
    #endregion

    #region Methods
    /// <summary>
    /// The close buttons are wired once here and never cleared, unlike the price and claim buttons,
    /// whose listeners are rebuilt on every open.
    /// </summary>
    void Init()
    {
        stageUpgradeButtonClose.onClick.AddListener(() => CloseModalStageUpgrade());
        levelUpgradeButtonClose.onClick.AddListener(() => CloseModalLevelUpgrade());
        stageUnlockButtonClose.onClick.AddListener(() => CloseModalStageUnlock());        
    }

    /// <summary>
    /// Refreshes only fixed labels; values, titles and prices are written when a modal opens, so an
    /// open modal keeps those in the old language until it is reopened.
    /// </summary>
    public void UpdateTexts()
    {
        stageUpgradeTextsUpgrades[0].text = MultipleLanguageDatabase.Instance.trees;
        stageUpgradeTextsUpgrades[1].text = MultipleLanguageDatabase.Instance.speed;
        stageUpgradeTextsUpgrades[2].text = MultipleLanguageDatabase.Instance.production;
        stageUpgradeTextButtonReset.text = MultipleLanguageDatabase.Instance.resetStage;
        stageUpgradeTextReset.text = MultipleLanguageDatabase.Instance.modalUpgradeStageReset;
        levelUpgradeTextUpgrade.text = MultipleLanguageDatabase.Instance.upgrade;
        stageUnlockTextMessage.text = MultipleLanguageDatabase.Instance.stageUnlockMessage;
    }

    #region OpenScreen

    /// <summary>
    /// updateBalace is true for a fresh open and false when the price button's listener re-enters
    /// after a purchase. True restarts the fruit animation, snaps the speed mark to 45 degrees and
    /// subscribes to balance updates; false only rewrites the content, so repeated purchases do not
    /// stack subscriptions or restart the animation. Three layouts follow: stage at max level with
    /// all resets used (no content), at max level with a reset left (ad-driven reset), or still
    /// upgradable (price and deltas).
    /// </summary>
    public void OpenModalStageUpgrade(int stageIndex, bool updateBalace = true)
    {
        this.stageIndex = stageIndex;

        stageUpgradeImageIcon[0].sprite = UIManager.instance.GetStageTree(stageIndex);
        stageUpgradeImageIcon[2].sprite = UIManager.instance.GetStageFruit(stageIndex);

        // Current-level values for the three rows; the Next data is fetched further down only when
        // an upgrade is possible.
        StageDataModal stage = UIManager.instance.GetStage(stageIndex).GetCurrentStageDataLevel();

        stageUpgradeTextsUpgradesCurrent[0].text = stage.trees.ToString();
        stageUpgradeTextsUpgradesCurrent[1].text = string.Format(MultipleLanguageDatabase.Instance.culture, "{0}%", stage.speed.ToString());
        stageUpgradeTextsUpgradesCurrent[2].text = string.Format(MultipleLanguageDatabase.Instance.culture, "${0}", stage.production);

        if (updateBalace)
        {
            // Stops the previous loop before replacing the reference; otherwise the old coroutine
            // could no longer be stopped.
            if (coroutineAnimationTree != null)
                StopCoroutine(coroutineAnimationTree);

            coroutineAnimationTree = AnimationTree();
            StartCoroutine(coroutineAnimationTree);

            // Snapped before the rotateZ tween below so the needle always sweeps from the base
            // angle on a fresh open.
            stageUpgradeImageMarkSpeed.rectTransform.localEulerAngles = new Vector3(0, 0, 45);
        }


        // Level cap reached: every upgrade cell shows the upper-cased full word and the needle
        // goes to 225 degrees.
        if (PlayerDataManager.instance.stages[stageIndex].bought >= GameManager.instance.upgradeMaxStageLevel)
        {
            LeanTween.rotateZ(stageUpgradeImageMarkSpeed.gameObject, 225f, 0.5f).setEaseOutBack().setDelay(updateBalace ? 0.5f : 0.1f);

            stageUpgradeTextTitle.text = string.Format("{0} {1} - {2} {3}", MultipleLanguageDatabase.Instance.stage, stageIndex + 1, MultipleLanguageDatabase.Instance.level, MultipleLanguageDatabase.Instance.full);
            stageUpgradeTextsUpgradesUpgrade[0].text = string.Format("{0}", MultipleLanguageDatabase.Instance.full.ToUpper());
            stageUpgradeTextsUpgradesUpgrade[1].text = string.Format("{0}", MultipleLanguageDatabase.Instance.full.ToUpper());
            stageUpgradeTextsUpgradesUpgrade[2].text = string.Format("{0}", MultipleLanguageDatabase.Instance.full.ToUpper());

            // Resets also exhausted, so both content blocks are hidden and only the current values
            // and the title remain.
            if (PlayerDataManager.instance.stages[stageIndex].reset >= GameManager.instance.resetMaxStageLevel)
            {
                stageUpgradeTextTitle.text = string.Format("{0} {1} - {2} {3}", MultipleLanguageDatabase.Instance.stage, stageIndex + 1, MultipleLanguageDatabase.Instance.reset, MultipleLanguageDatabase.Instance.full);

                stageUpgradeGameObjectUpgradeContent.SetActive(false);
                stageUpgradeGameObjectResetContent.SetActive(false);
            }
            else
            {
                // Keeps the reset button in step with ad availability while the modal is open;
                // CloseModalStageUpgrade removes this handler.
                AdManager.OnUpdateRewardVideo += UpdateUIStageAd;
                stageUpgradeParticleSystem.Play();

                // Medal sprite is picked by the current reset count, which here is below
                // resetMaxStageLevel, so the sprite array needs at least resetMaxStageLevel
                // entries.
                stageUpgradeImageMedalIcon.sprite = UIManager.instance.spritesIconButtonStageReset[(int)PlayerDataManager.instance.stages[stageIndex].reset];

                stageUpgradeGameObjectUpgradeContent.SetActive(false);
                stageUpgradeGameObjectResetContent.SetActive(true);

                stageUpgradeButtonReset.onClick.RemoveAllListeners();
                // The reset is requested through the RESET_STAGE reward type and the modal closes
                // at once, without waiting for the video result.
                stageUpgradeButtonReset.onClick.AddListener(() =>
                {
                    Singleton<AdManager>.Instance.ShowRewardVideo(AdManager.RewardTypes.RESET_STAGE);
                    CloseModalStageUpgrade();
                });

                // Called directly so the button state is right before any ad event arrives.
                UpdateUIStageAd();
            }            
        }
        else
        {
            // Needle angle is 45 - 7.2 * (trees - 1). For example, 1 tree gives 45, 6 trees give
            // 9, and 26 trees give -135, which is the same on-screen angle as the 225 used when
            // full. The tween waits 0.5 s after a fresh open and 0.1 s after an in-place refresh.
            LeanTween.rotateZ(stageUpgradeImageMarkSpeed.gameObject, 45f - (7.2f * (stage.trees - 1)), 0.4f).setEaseOutBack().setDelay(updateBalace ? 0.5f : 0.1f);

            stageUpgradeTextTitle.text = string.Format("{0} {1} - {2} {3}", MultipleLanguageDatabase.Instance.stage, stageIndex + 1, MultipleLanguageDatabase.Instance.level, PlayerDataManager.instance.stages[stageIndex].bought);

            stageUpgradeGameObjectUpgradeContent.SetActive(true);
            stageUpgradeGameObjectResetContent.SetActive(false);

            // The price must be cached before UpdateUIStage runs on the next lines, since that
            // method only reads the field.
            stageUpgradePriceNextLevel = GameManager.instance.GetNextCostStage(stageIndex);
            stageUpgradeTextPrice.text = string.Format(MultipleLanguageDatabase.Instance.culture, "${0}", stageUpgradePriceNextLevel);
            UpdateUIStage();

            // Only fresh opens subscribe; refresh calls pass false, so the listener never adds a
            // second copy of this handler.
            if (updateBalace)
                GameManager.OnUpdateBalance += UpdateUIStage;

            // Next-level data is shown as deltas with a leading plus sign beside the current
            // values.
            StageDataModal stageUpgradeDataModal = UIManager.instance.GetStage(stageIndex).GetNextStageDataLevel();

            stageUpgradeTextsUpgradesUpgrade[0].text = string.Format("+{0}", stageUpgradeDataModal.trees.ToString());
            stageUpgradeTextsUpgradesUpgrade[1].text = string.Format("+{0}%", stageUpgradeDataModal.speed.ToString());
            stageUpgradeTextsUpgradesUpgrade[2].text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", stageUpgradeDataModal.production.ToString());

            // Cleared because this method re-runs after every purchase; each run would otherwise
            // add another listener and upgrade several times per tap.
            stageUpgradeButtonPrice.onClick.RemoveAllListeners();

            stageUpgradeButtonPrice.onClick.AddListener(() =>
            {
                // First tap during the tutorial notifies the tutorial and closes the modal; the
                // upgrade below still runs in that case.
                if (!ObscuredPrefs.GetBool("tutorialTapUpgradeStage1Modal") && TutorialManager.instance != null)
                {
                    TutorialManager.instance.EventUpgradeStage1Modal();
                    CloseModalStageUpgrade();
                }

                GameManager.instance.UpgradeStage(stageIndex);

                // Re-checked after UpgradeStage: reaching the cap shows an interstitial and
                // closes, otherwise the modal refreshes in place with updateBalace false.
                if (PlayerDataManager.instance.stages[stageIndex].bought >= GameManager.instance.upgradeMaxStageLevel)
                {
                    Singleton<AdManager>.Instance.ShowInterstitial();
                    CloseModalStageUpgrade();
                }
                else
                    OpenModalStageUpgrade(stageIndex, false);
            });
        }

        // Refresh calls find the root already active and skip the slide-in, so only the content
        // changes.
        if (!stageUpgradeRectTransform.gameObject.activeSelf)
        {
            stageUpgradeImageBlackMask.alpha = 0;
            // Starting offscreen at y -1500 with an invisible mask gives the slide and fade tweens
            // below their start values.
            stageUpgradeRectTransformModal.anchoredPosition = new Vector2(0, -1500);

            stageUpgradeRectTransform.gameObject.SetActive(true);            

            LeanTween.alphaCanvas(stageUpgradeImageBlackMask, 1f, timeAnimation);
            LeanTween.move(stageUpgradeRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();
        }
    }

    /// <summary>
    /// Endless fruit-drop loop for the upgrade modal. Each cycle resets every fruit to scale 0 and
    /// alpha 0 at the stage's preset position. After a random 0.1 to 0.4 s delay, the fruit fades
    /// and grows in over time seconds, then falls to y -50 while fading out. time = (0.3 * y + 50)
    /// / 75, so y 100 gives about 1.07 s and y 0 gives about 0.67 s. Cycles repeat every 2.3 to 3.8
    /// s until StopCoroutine ends the loop.
    /// </summary>
    IEnumerator AnimationTree()
    {
        for (int i = 0; i < stageUpgradeImageFruits.Length; i++)
        {
            // Sprites are set once per coroutine start, so a stage change needs a restart, which
            // OpenModalStageUpgrade does on fresh opens.
            LeanTween.cancel(stageUpgradeImageFruits[i].gameObject);
            stageUpgradeImageFruits[i].sprite = UIManager.instance.GetStageFruit(stageIndex);
        }

        while (true)
        {
            for (int i = 0; i < stageUpgradeImageFruits.Length; i++)
            {
                stageUpgradeImageFruits[i].rectTransform.localScale = Vector3.zero;
                stageUpgradeCanvasGroupImageFruits[i].alpha = 0;
                stageUpgradeImageFruits[i].rectTransform.anchoredPosition = GameManager.StagesData[stageIndex].fruitsPosition[i];

                // Per-iteration copy so each delayed closure targets its own fruit instead of the
                // final value of i.
                int index = i;
                float time = (0.3f * GameManager.StagesData[stageIndex].fruitsPosition[i].y + 50) / 75f;

                LeanTween.delayedCall(Random.Range(0.1f, 0.4f), () =>
                {
                    LeanTween.alphaCanvas(stageUpgradeCanvasGroupImageFruits[index], 1f, time);

                    LeanTween.scale(stageUpgradeImageFruits[index].rectTransform, Vector3.one, time).setEaseInQuad().setOnComplete(() =>
                    {
                        LeanTween.move(stageUpgradeImageFruits[index].rectTransform, new Vector2(stageUpgradeImageFruits[index].rectTransform.anchoredPosition.x, -50f), time);

                        // Fade-out starts at 60 percent of the fall and lasts the remaining 40
                        // percent, so it ends together with the move.
                        LeanTween.alphaCanvas(stageUpgradeCanvasGroupImageFruits[index], 0f, time * 0.4f).setDelay(time * 0.6f);
                    });
                });
            }

            yield return new WaitForSeconds(Random.Range(2.3f, 3.8f));
        }
    }

    /// <summary>
    /// Stopping the coroutine prevents new cycles, but tweens already scheduled by it still play
    /// out. The icons' scale is reset to 1 because cancelling a ping-pong can leave them mid-pulse.
    /// Both event removals are made unconditionally; removing a handler that was never added has no
    /// effect in C#.
    /// </summary>
    void CloseModalStageUpgrade()
    {
        if (coroutineAnimationTree != null)
            StopCoroutine(coroutineAnimationTree);

        if (stageUpgradeParticleSystem.isPlaying)
            stageUpgradeParticleSystem.Stop();

        LeanTween.cancel(stageUpgradeImageArrowIcon.gameObject);
        LeanTween.cancel(stageUpgradeImageMedalIcon.gameObject);

        stageUpgradeImageArrowIcon.rectTransform.localScale = Vector3.one;
        stageUpgradeImageMedalIcon.rectTransform.localScale = Vector3.one;

        // Mask fade starts 0.1 s after the panel begins sliding down; the root is deactivated only
        // when the slide completes.
        LeanTween.alphaCanvas(stageUpgradeImageBlackMask, 0, timeAnimation).setDelay(0.1f);
        LeanTween.move(stageUpgradeRectTransformModal, new Vector2(0, -1500), timeAnimation).setEaseInBack().setOnComplete(() =>
        {
            stageUpgradeRectTransform.gameObject.SetActive(false);
        });

        GameManager.OnUpdateBalance -= UpdateUIStage;
        AdManager.OnUpdateRewardVideo -= UpdateUIStageAd;
    }

    /// <summary>
    /// The button is enabled exactly when the cached price is affordable. The isTweening check
    /// keeps each balance event from stacking another endless pulse on the arrow, and the pulse is
    /// cancelled as soon as the price exceeds the balance.
    /// </summary>
    void UpdateUIStage()
    {
        stageUpgradeButtonPrice.interactable = stageUpgradePriceNextLevel <= GameManager.instance.Balance;

        if (!LeanTween.isTweening(stageUpgradeImageArrowIcon.gameObject) && stageUpgradePriceNextLevel <= GameManager.instance.Balance)
            LeanTween.scale(stageUpgradeImageArrowIcon.rectTransform, new Vector3(1.1f, 1.1f, 1f), 0.2f).setLoopPingPong(-1);
        else if (stageUpgradePriceNextLevel > GameManager.instance.Balance)
            LeanTween.cancel(stageUpgradeImageArrowIcon.gameObject);
    }

    /// <summary>
    /// Same pattern as UpdateUIStage, driven by reward-video availability instead of the balance.
    /// </summary>
    void UpdateUIStageAd()
    {
        stageUpgradeButtonReset.interactable = Singleton<AdManager>.Instance.IsRewardVideoAvailable();

        if (!LeanTween.isTweening(stageUpgradeImageMedalIcon.gameObject) && Singleton<AdManager>.Instance.IsRewardVideoAvailable())
            LeanTween.scale(stageUpgradeImageMedalIcon.rectTransform, new Vector3(1.1f, 1.1f, 1f), 0.2f).setLoopPingPong(-1);
        else if (!Singleton<AdManager>.Instance.IsRewardVideoAvailable())
            LeanTween.cancel(stageUpgradeImageMedalIcon.gameObject);
    }

    /// <summary>
    /// Unlike the stage modal, this method has no refresh flag: it removes its balance handler
    /// before adding it, so the purchase listener can call it again after each upgrade and a single
    /// subscription remains. Current rows are 0 profit, 1 speed and 2 capacity.
    /// </summary>
    public void OpenModalLevelUpgrade()
    {
        GroceryLevelDataModal groceryStore = GroceryStoreManager.instance.GetCurrentGroceryStoreData();

        levelUpgradeTextsUpgradesCurrent[0].text = string.Format(MultipleLanguageDatabase.Instance.culture, "${0}", groceryStore.profit);
        levelUpgradeTextsUpgradesCurrent[1].text = string.Format("{0}%", groceryStore.speed.ToString());
        levelUpgradeTextsUpgradesCurrent[2].text = groceryStore.capacity.ToString();

        if (PlayerDataManager.instance.groceryStoreLevel >= GameManager.instance.upgradeMaxGroceryLevel)
        {
            // Only placeholders 0, 2 and 3 appear in the format, so the title reads store name,
            // level word and the full word.
            levelUpgradeTextTitle.text = string.Format("{0} - {2} {3}", MultipleLanguageDatabase.Instance.groceryStore, PlayerDataManager.instance.groceryStoreLevel, MultipleLanguageDatabase.Instance.level, MultipleLanguageDatabase.Instance.full);
            levelUpgradeTextsUpgradesUpgrade[0].text = string.Format("{0}", MultipleLanguageDatabase.Instance.full.ToUpper());
            levelUpgradeTextsUpgradesUpgrade[1].text = string.Format("{0}", MultipleLanguageDatabase.Instance.full.ToUpper());
            levelUpgradeTextsUpgradesUpgrade[2].text = string.Format("{0}", MultipleLanguageDatabase.Instance.full.ToUpper());
        }
        else
        {
            // Same format as above; here the last placeholder shows the current store level
            // number.
            levelUpgradeTextTitle.text = string.Format("{0} - {2} {3}", MultipleLanguageDatabase.Instance.groceryStore, PlayerDataManager.instance.groceryStoreLevel, MultipleLanguageDatabase.Instance.level, PlayerDataManager.instance.groceryStoreLevel);

            // Cached before UpdateUIGroceryStore reads it on the next line.
            levelUpgradePriceNextLevel = GroceryStoreManager.instance.GetCostNextLevel();
            levelUpgradeTextPrice.text = string.Format(MultipleLanguageDatabase.Instance.culture, "${0}", levelUpgradePriceNextLevel);
            UpdateUIGroceryStore();

            GameManager.OnUpdateBalance -= UpdateUIGroceryStore;
            GameManager.OnUpdateBalance += UpdateUIGroceryStore;

            GroceryLevelDataModal groceryStoreModal = GroceryStoreManager.instance.GetNextGroceryStoreData();

            levelUpgradeTextsUpgradesUpgrade[0].text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", groceryStoreModal.profit.ToString());
            levelUpgradeTextsUpgradesUpgrade[1].text = string.Format("+{0}%", groceryStoreModal.speed.ToString());
            levelUpgradeTextsUpgradesUpgrade[2].text = string.Format("+{0}", groceryStoreModal.capacity.ToString());

            levelUpgradeButtonPrice.onClick.RemoveAllListeners();

            levelUpgradeButtonPrice.onClick.AddListener(() =>
            {
                // Upgrade first, then reopen to rebuild texts, price and this listener; the
                // tutorial check runs afterwards and can close the freshly refreshed modal.
                GameManager.instance.UpgradeLevelGroceryStore();
                OpenModalLevelUpgrade();

                if (!ObscuredPrefs.GetBool("tutorialTapUpgradeGroceryStoreModal") && TutorialManager.instance != null)
                {
                    TutorialManager.instance.EventUpgradeGroceryStoreModal();
                    CloseModalLevelUpgrade();
                }
            });
        }

        if (!levelUpgradeRectTransform.gameObject.activeSelf)
        {
            levelUpgradeImageBlackMask.alpha = 0;
            levelUpgradeRectTransformModal.anchoredPosition = new Vector2(0, -1500);

            levelUpgradeRectTransform.gameObject.SetActive(true);

            LeanTween.alphaCanvas(levelUpgradeImageBlackMask, 1f, timeAnimation);
            LeanTween.move(levelUpgradeRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();
        }
    }

    /// <summary>
    /// Cancels the arrow pulse and restores its scale before sliding out; the balance handler is
    /// removed so a hidden panel stops reacting to balance events.
    /// </summary>
    void CloseModalLevelUpgrade()
    {
        LeanTween.cancel(levelUpgradeImageArrowIcon.gameObject);
        levelUpgradeImageArrowIcon.rectTransform.localScale = Vector3.one;

        LeanTween.alphaCanvas(levelUpgradeImageBlackMask, 0, timeAnimation).setDelay(0.1f);
        LeanTween.move(levelUpgradeRectTransformModal, new Vector2(0, -1500), timeAnimation).setEaseInBack().setOnComplete(() =>
        {
            levelUpgradeRectTransform.gameObject.SetActive(false);
        });

        GameManager.OnUpdateBalance -= UpdateUIGroceryStore;
    }

    /// <summary>
    /// The ternary equals an AND: the button is enabled only when the price is affordable and the
    /// store is below its max level. The pulse starts under the same two conditions when no pulse
    /// is running, and is cancelled when either fails.
    /// </summary>
    void UpdateUIGroceryStore()
    {
        levelUpgradeButtonPrice.interactable = levelUpgradePriceNextLevel <= GameManager.instance.Balance ? PlayerDataManager.instance.groceryStoreLevel < GameManager.instance.upgradeMaxGroceryLevel : false;

        if (!LeanTween.isTweening(levelUpgradeImageArrowIcon.gameObject) && levelUpgradePriceNextLevel <= GameManager.instance.Balance && PlayerDataManager.instance.groceryStoreLevel < GameManager.instance.upgradeMaxGroceryLevel)
            LeanTween.scale(levelUpgradeImageArrowIcon.rectTransform, new Vector3(1.1f, 1.1f, 1f), 0.2f).setLoopPingPong(-1);
        else if (levelUpgradePriceNextLevel > GameManager.instance.Balance || PlayerDataManager.instance.groceryStoreLevel >= GameManager.instance.upgradeMaxGroceryLevel)
            LeanTween.cancel(levelUpgradeImageArrowIcon.gameObject);
    }

    /// <summary>
    /// The reward-video panel is shared by four openers, each of which removes and re-adds the
    /// availability handler, rebuilds both button listeners, loads an icon from Resources and
    /// writes its own texts. Claiming here closes the panel before GameManager.LevelUp runs. The
    /// video button requests the DOUBLE_BONUS_LEVEL_UP reward and leaves the panel open.
    /// </summary>
    public void OpenModalLevelUp()
    {
        AdManager.OnUpdateRewardVideo -= UpdateUIRewardVideo;
        AdManager.OnUpdateRewardVideo += UpdateUIRewardVideo;

        // groceryStore holds the level-up reward; the video label shows it doubled, so a reward of
        // 500 reads +$500 and +$1000.
        BigDouble groceryStore = GameManager.instance.GetBalanceRewardLevelUp();

        // Hides the video button when no ad is ready, before the panel is shown.
        UpdateUIRewardVideo();
        rewardVideoButtonClaim.onClick.RemoveAllListeners();
        rewardVideoButtonClaim.onClick.AddListener(() =>
        {            
            CloseModalRewardVideo();
            GameManager.instance.LevelUp();
        });
        rewardVideoButtonClaimVideo.onClick.RemoveAllListeners();
        rewardVideoButtonClaimVideo.onClick.AddListener(() => Singleton<AdManager>.Instance.ShowRewardVideo(AdManager.RewardTypes.DOUBLE_BONUS_LEVEL_UP));

        rewardVideoImageIcon.sprite = Resources.Load<Sprite>(string.Format("Sprites/Icons/levelUp"));
        rewardVideoTextTitle.text = MultipleLanguageDatabase.Instance.levelUp;
        rewardVideoTextMessage.text = MultipleLanguageDatabase.Instance.levelUpMessage;
        rewardVideoTextButtonClaim.text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", groceryStore);
        rewardVideoTextButtonClaimVideo.text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", groceryStore * 2);

        // Unlike the upgrade modals, the reward panel always restarts its slide-in, even if it is
        // already visible.
        rewardVideoImageBlackMask.alpha = 0;
        rewardVideoRectTransformModal.anchoredPosition = new Vector2(0, -1500);

        rewardVideoRectTransform.gameObject.SetActive(true);

        LeanTween.alphaCanvas(rewardVideoImageBlackMask, 1f, timeAnimation);
        LeanTween.move(rewardVideoRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();

        SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.LEVEL_UP);
    }

    /// <summary>
    /// Public so reward handling outside this class can close the panel; it also drops the
    /// availability handler added by the openers.
    /// </summary>
    public void CloseModalRewardVideo()
    {
        AdManager.OnUpdateRewardVideo -= UpdateUIRewardVideo;

        LeanTween.alphaCanvas(rewardVideoImageBlackMask, 0, timeAnimation).setDelay(0.1f);
        LeanTween.move(rewardVideoRectTransformModal, new Vector2(0, -1500), timeAnimation).setEaseInBack().setOnComplete(() =>
        {
            rewardVideoRectTransform.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// The claim button only closes the panel; this method itself does not add balanceOffline to
    /// the balance.
    /// </summary>
    public void OpenModalOfflineEarnigs()
    {
        AdManager.OnUpdateRewardVideo -= UpdateUIRewardVideo;
        AdManager.OnUpdateRewardVideo += UpdateUIRewardVideo;

        BigDouble groceryStore = GameManager.instance.balanceOffline;

        UpdateUIRewardVideo();
        rewardVideoButtonClaim.onClick.RemoveAllListeners();
        rewardVideoButtonClaim.onClick.AddListener(() =>
        {
            CloseModalRewardVideo();
        });
        rewardVideoButtonClaimVideo.onClick.RemoveAllListeners();
        rewardVideoButtonClaimVideo.onClick.AddListener(() => Singleton<AdManager>.Instance.ShowRewardVideo(AdManager.RewardTypes.DOUBLE_PROFIT_OFFLINE));

        rewardVideoImageIcon.sprite = Resources.Load<Sprite>(string.Format("Sprites/Icons/offlineProfit"));
        rewardVideoTextTitle.text = MultipleLanguageDatabase.Instance.offlineTitle;
        rewardVideoTextMessage.text = MultipleLanguageDatabase.Instance.offlineMessage;
        rewardVideoTextButtonClaim.text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", groceryStore);
        rewardVideoTextButtonClaimVideo.text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", groceryStore * 2);

        rewardVideoImageBlackMask.alpha = 0;
        rewardVideoRectTransformModal.anchoredPosition = new Vector2(0, -1500);

        rewardVideoRectTransform.gameObject.SetActive(true);

        LeanTween.alphaCanvas(rewardVideoImageBlackMask, 1f, timeAnimation);
        LeanTween.move(rewardVideoRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();
    }

    /// <summary>
    /// The sound plays on open. Claiming calls GameManager.LadybugClose before closing the panel;
    /// the video button requests LADYBUG_BONUS.
    /// </summary>
    public void OpenModalLadyBug()
    {
        AdManager.OnUpdateRewardVideo -= UpdateUIRewardVideo;
        AdManager.OnUpdateRewardVideo += UpdateUIRewardVideo;

        SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.LADY_BUG);

        BigDouble groceryStore = GameManager.instance.GetMoneyForLadybug();

        UpdateUIRewardVideo();
        rewardVideoButtonClaim.onClick.RemoveAllListeners();
        rewardVideoButtonClaim.onClick.AddListener(() =>
        {
            GameManager.instance.LadybugClose();
            CloseModalRewardVideo();
        });
        rewardVideoButtonClaimVideo.onClick.RemoveAllListeners();
        rewardVideoButtonClaimVideo.onClick.AddListener(() => Singleton<AdManager>.Instance.ShowRewardVideo(AdManager.RewardTypes.LADYBUG_BONUS));

        rewardVideoImageIcon.sprite = Resources.Load<Sprite>(string.Format("Sprites/Icons/ladybug"));
        rewardVideoTextTitle.text = MultipleLanguageDatabase.Instance.ladybugTitle;
        rewardVideoTextMessage.text = MultipleLanguageDatabase.Instance.ladybugMessage;
        rewardVideoTextButtonClaim.text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", groceryStore);
        rewardVideoTextButtonClaimVideo.text = string.Format(MultipleLanguageDatabase.Instance.culture, "+${0}", groceryStore * 2);

        rewardVideoImageBlackMask.alpha = 0;
        rewardVideoRectTransformModal.anchoredPosition = new Vector2(0, -1500);

        rewardVideoRectTransform.gameObject.SetActive(true);

        LeanTween.alphaCanvas(rewardVideoImageBlackMask, 1f, timeAnimation);
        LeanTween.move(rewardVideoRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();
    }

    /// <summary>
    /// No amount is shown: the labels read speed x2 for the claim and speed x4 for the video.
    /// Claiming shows an interstitial, closes, then starts the double-speed boost; the video path
    /// closes the panel first and then requests BOOST_DOUBLE_SPEED.
    /// </summary>
    public void OpenModalBonusSpeed()
    {
        AdManager.OnUpdateRewardVideo -= UpdateUIRewardVideo;
        AdManager.OnUpdateRewardVideo += UpdateUIRewardVideo;

        UpdateUIRewardVideo();
        rewardVideoButtonClaim.onClick.RemoveAllListeners();
        rewardVideoButtonClaim.onClick.AddListener(() =>
        {
            Singleton<AdManager>.Instance.ShowInterstitial();
            CloseModalRewardVideo();
            GameManager.instance.InitProcessBoostDoubleSpeed();
        });
        rewardVideoButtonClaimVideo.onClick.RemoveAllListeners();
        rewardVideoButtonClaimVideo.onClick.AddListener(() =>
        {
            CloseModalRewardVideo();
            Singleton<AdManager>.Instance.ShowRewardVideo(AdManager.RewardTypes.BOOST_DOUBLE_SPEED);
        });

        rewardVideoImageIcon.sprite = Resources.Load<Sprite>(string.Format("Sprites/Icons/speed"));
        rewardVideoTextTitle.text = MultipleLanguageDatabase.Instance.speedBonus;
        rewardVideoTextMessage.text = MultipleLanguageDatabase.Instance.speedBonusMessage;
        rewardVideoTextButtonClaim.text = string.Format(MultipleLanguageDatabase.Instance.culture, "{0} x2", MultipleLanguageDatabase.Instance.speed);
        rewardVideoTextButtonClaimVideo.text = string.Format(MultipleLanguageDatabase.Instance.culture, "{0} x4", MultipleLanguageDatabase.Instance.speed);

        rewardVideoImageBlackMask.alpha = 0;
        rewardVideoRectTransformModal.anchoredPosition = new Vector2(0, -1500);

        rewardVideoRectTransform.gameObject.SetActive(true);

        LeanTween.alphaCanvas(rewardVideoImageBlackMask, 1f, timeAnimation);
        LeanTween.move(rewardVideoRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();
    }

    /// <summary>
    /// Toggles the video button's visibility rather than its interactable state, unlike the stage
    /// reset button.
    /// </summary>
    public void UpdateUIRewardVideo()
    {
        rewardVideoButtonClaimVideo.gameObject.SetActive(Singleton<AdManager>.Instance.IsRewardVideoAvailable());
    }

    /// <summary>
    /// The price comes from the stage's next-level cost. Buying upgrades the stage, closes this
    /// modal, and after timeAnimation, the length of the close slide, opens the celebration screen
    /// for the same stage. The balance subscription added here is removed in CloseModalStageUnlock.
    /// </summary>
    public void OpenModalStageUnlock(int stageIndex)
    {
        GameManager.OnUpdateBalance += UpdateUIStageUnlock;

        stageUnlockPrice = UIManager.instance.GetStage(stageIndex).GetPriceNextLevel();
        stageUnlockTextButtonPrice.text = string.Format(MultipleLanguageDatabase.Instance.culture, "${0}", stageUnlockPrice);

        stageUnlockButtonPrice.onClick.RemoveAllListeners();
        stageUnlockButtonPrice.onClick.AddListener(() =>
        {
            GameManager.instance.UpgradeStage(stageIndex);
            CloseModalStageUnlock();

            LeanTween.delayedCall(timeAnimation, () =>
            {
                OpenScreenStageUnlocked(stageIndex);
            });
        });

        stageUnlockImageTree.sprite = UIManager.instance.GetStageTree(stageIndex);

        // Sets button state and the buy-icon pulse from the cached price before the panel appears.
        UpdateUIStageUnlock();

        stageUnlockRectTransform.gameObject.SetActive(true);

        stageUnlockImageBlackMask.alpha = 0;
        stageUnlockRectTransformModal.anchoredPosition = new Vector2(0, -1500);

        stageUnlockRectTransform.gameObject.SetActive(true);

        LeanTween.alphaCanvas(stageUnlockImageBlackMask, 1f, timeAnimation);
        LeanTween.move(stageUnlockRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();
    }

    /// <summary>
    /// Public; cancels the buy-icon pulse, restores its scale and unsubscribes before the
    /// slide-out.
    /// </summary>
    public void CloseModalStageUnlock()
    {
        LeanTween.cancel(stageUnlockImageBuyIcon.gameObject);
        stageUnlockImageBuyIcon.rectTransform.localScale = Vector3.one;

        GameManager.OnUpdateBalance -= UpdateUIStageUnlock;

        LeanTween.alphaCanvas(stageUnlockImageBlackMask, 0, timeAnimation).setDelay(0.1f);
        LeanTween.move(stageUnlockRectTransformModal, new Vector2(0, -1500), timeAnimation).setEaseInBack().setOnComplete(() =>
        {
            stageUnlockRectTransform.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Same affordability pattern as UpdateUIStage, applied to the unlock price and the buy icon.
    /// </summary>
    public void UpdateUIStageUnlock()
    {
        stageUnlockButtonPrice.interactable = stageUnlockPrice <= GameManager.instance.Balance;

        if (!LeanTween.isTweening(stageUnlockImageBuyIcon.gameObject) && stageUnlockPrice <= GameManager.instance.Balance)
            LeanTween.scale(stageUnlockImageBuyIcon.rectTransform, new Vector3(1.1f, 1.1f, 1f), 0.2f).setLoopPingPong(-1);
        else if (stageUnlockPrice > GameManager.instance.Balance)
            LeanTween.cancel(stageUnlockImageBuyIcon.gameObject);
    }

    /// <summary>
    /// Celebration with no buttons: it closes itself after 3 s. The godray turns -360 degrees every
    /// 5 s indefinitely. The fruit pops from scale 0 to 1 in 0.15 s, then pulses to 1.2 until the
    /// close cancels it.
    /// </summary>
    public void OpenScreenStageUnlocked(int stageIndex)
    {
        stageUnlockedCanvasGroup.alpha = 1;

        SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.NEW_FRUIT);

        stageUnlockedImageFruit.sprite = UIManager.instance.GetStageFruit(stageIndex);
        LeanTween.rotate(stageUnlockedImageGodray.rectTransform, -360f, 5f).setLoopCount(-1);

        // nameOfStages is indexed by stageIndex, so it needs an entry for every stage that can be
        // unlocked.
        stageUnlockTextName.text = MultipleLanguageDatabase.Instance.nameOfStages[stageIndex].ToUpper();

        LeanTween.delayedCall(3f, CloseScreenStageUnlocked);

        stageUnlockedImageBlackMask.alpha = 0;

        stageUnlockedRectTransform.gameObject.SetActive(true);

        stageUnlockedImageFruit.rectTransform.localScale = Vector3.zero;

        LeanTween.scale(stageUnlockedImageFruit.gameObject, Vector3.one, 0.15f).setOnComplete(() =>
        {
            LeanTween.scale(stageUnlockedImageFruit.rectTransform, new Vector3(1.2f, 1.2f, 1f), 0.2f).setLoopPingPong(-1);
        });

        LeanTween.alphaCanvas(stageUnlockedImageBlackMask, 1f, timeAnimation);
    }

    /// <summary>
    /// The whole group fades out first. Deactivation, the interstitial and cancelling the endless
    /// fruit and godray loops happen only after the fade, so those loops keep running while the
    /// screen is still visible.
    /// </summary>
    public void CloseScreenStageUnlocked()
    {
        LeanTween.alphaCanvas(stageUnlockedCanvasGroup, 0, timeAnimation).setOnComplete(() =>
        {
            stageUnlockedRectTransform.gameObject.SetActive(false);
            Singleton<AdManager>.Instance.ShowInterstitial();

            LeanTween.cancel(stageUnlockedImageFruit.gameObject);
            LeanTween.cancel(stageUnlockedImageGodray.gameObject);
        });
    }

    #region Data

    /// <summary>
    /// The yes button is always shown; the no button is hidden when noAction is null. yesAction is
    /// invoked directly, so passing null throws a NullReferenceException, and the dialog then does
    /// not close. Each action runs before CloseSimpleModal.
    /// </summary>
    public void OpenSimpleModal(string title, string message, string yes, string no, Sprite spriteImage, System.Action yesAction, System.Action noAction = null)
    {
        simpleModalImageIcon.sprite = spriteImage;

        simpleModalButtonYes.onClick.RemoveAllListeners();
        simpleModalButtonYes.onClick.AddListener(() =>
        {
            yesAction();
            CloseSimpleModal();
        });

        simpleModalButtonNo.onClick.RemoveAllListeners();
        if (noAction != null)
        {
            simpleModalButtonNo.gameObject.SetActive(true);
            simpleModalButtonNo.onClick.AddListener(() =>
            {
                noAction();
                CloseSimpleModal();
            });
        }
        else
        {
            simpleModalButtonNo.gameObject.SetActive(false);
        }

        simpleModalTextTitle.text = title;
        simpleModalTextMessage.text = message;
        simpleModalTextButtonYes.text = yes;
        // The no label is written even when its button is hidden, so a later dialog that shows it
        // never carries old text.
        simpleModalTextButtonNo.text = no;

        simpleModalImageBlackMask.alpha = 0;
        simpleModalRectTransformModal.anchoredPosition = new Vector2(0, -1500);

        simpleModalRectTransform.gameObject.SetActive(true);

        LeanTween.alphaCanvas(simpleModalImageBlackMask, 1f, timeAnimation);
        LeanTween.move(simpleModalRectTransformModal, Vector3.zero, timeAnimation).setEaseOutBack();
    }

    /// <summary>
    /// No subscriptions or pulses belong to this dialog, so closing only slides it out and
    /// deactivates its root.
    /// </summary>
    void CloseSimpleModal()
    {
        LeanTween.alphaCanvas(simpleModalImageBlackMask, 0, timeAnimation).setDelay(0.1f);
        LeanTween.move(simpleModalRectTransformModal, new Vector2(0, -1500), timeAnimation).setEaseInBack().setOnComplete(() =>
        {
            simpleModalRectTransform.gameObject.SetActive(false);
        });
    }
    #endregion
    #endregion
    #endregion

    #region Tools
    /// <summary>
    /// Checks panels in a fixed order and closes only the first active one, returning true. The
    /// reward-video panel and the unlocked screen also return true but are left open, so a caller
    /// treating true as handled does nothing further while they show. Roots stay active until their
    /// slide-out completes, so a call during a close animation finds that panel and closes it
    /// again.
    /// </summary>
    public bool CloseModals()
    {
        if (stageUpgradeRectTransform.gameObject.activeSelf)
        {
            CloseModalStageUpgrade();
            return true;
        }

        if (levelUpgradeRectTransform.gameObject.activeSelf)
        {
            CloseModalLevelUpgrade();
            return true;
        }

        if (stageUnlockRectTransform.gameObject.activeSelf)
        {
            CloseModalStageUnlock();
            return true;
        }

        if (simpleModalRectTransform.gameObject.activeSelf)
        {
            CloseSimpleModal();
            return true;
        }

        if (rewardVideoRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        if (stageUnlockedRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True if any panel root is active, including a panel that is still sliding out.
    /// </summary>
    public bool ModalsOpened()
    {
        if (stageUpgradeRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        if (levelUpgradeRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        if (stageUnlockRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        if (simpleModalRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        if (rewardVideoRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        if (stageUnlockedRectTransform.gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }
    #endregion
}
