/*
 * Drives one production stage of the game screen, with its upgrade button, its trees, its conveyor
 * animation, its floating income labels and the fruits it sends into the tube. All of its state
 * lives in PlayerDataManager.instance.stages at stageIndex, so Init must set the index before
 * anything reads StagePlayerData. Init fills the object pools, creates the trees once, then calls
 * ResetStage, which shows one tree per bought level and refreshes the UI. While the stage is
 * enabled, balance, text and speed events refresh the button state or the animation speed. Update
 * animates the stage every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class Stage : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private RectTransform rectTransformProduction;
    [SerializeField] private Button buttonUpgrade;
    [SerializeField] private Image imageArrow;
    [SerializeField] private TextMeshProUGUI textUpgrade;
    [SerializeField] private TextMeshProUGUI textNameStage;
    [SerializeField] private Image imageMedal;
    [SerializeField] private List<StageTree> listTree;
    [SerializeField] private RectTransform[] rectTransformWheels;
    public float speed;
    public float boost;
    /// <summary>
    /// Accumulated conveyor travel. Each frame adds deltaTime * 0.2 * (speed + boost), and the
    /// fractional part sets the wheel angle.
    /// </summary>
    double curPosition;
    [SerializeField] private RawImage rawImageConveyer1;
    [SerializeField] private RawImage rawImageConveyer2;
    public BigDouble nextCost;
    public int stageIndex;
    public ObjectPoolerTexts objectPoolerTexts;
    public ObjectPoolerFruits objectPoolerFruits;
    [HideInInspector] public float timeToMature;
    /// <summary>
    /// Frame counter read by CheckCreateFruitTube. Init seeds it with bought + 2 so the first check
    /// after Init already passes the threshold. For example, bought 5 gives 7, which is at least 1,
    /// so the next check creates a tube and resets the counter to 0.
    /// </summary>
    public int countFruitsTube;
    public RectTransform rectTransformTube;
    public RectTransform rectTransformTubeImage;
    [SerializeField] private RectTransform rectTransformConnection;
    /// <summary>
    /// Becomes true at the end of the first full Init. A later Init on an unbought stage then takes
    /// the short path.
    /// </summary>
    private bool init;
    /// <summary>
    /// Divisor for the conveyor UV offset in Update, so it must be nonzero.
    /// </summary>
    public float vel;
    /// <summary>
    /// Reads and writes through stageIndex, so this is only meaningful after Init. Because
    /// ResetStagePrestige assigns fields through this getter, the entry is a reference type, and
    /// those edits change the stored player data.
    /// </summary>
    [HideInInspector]
    public StagePlayerData StagePlayerData
    {
        get
        {
            return PlayerDataManager.instance.stages[stageIndex];
        }
        set
        {
            PlayerDataManager.instance.stages[stageIndex] = value;
        }
    }

    private void Awake()
    {
        SetButton();
        // The scale is reset before the tween starts, so the arrow ping-pongs between 1 and 1.1
        // every 0.2 s. A loop count of -1 means it never stops.
        imageArrow.rectTransform.localScale = Vector3.one;
        LeanTween.scale(imageArrow.rectTransform, new Vector3(1.1f, 1.1f, 1), 0.2f).setLoopPingPong(-1);
    }

    private void OnEnable()
    {
        // The subscriptions are removed in OnDisable, so a disabled stage ignores balance, text
        // and speed events.
        GameManager.OnUpdateBalance += UpdateUI;
        UIManager.OnUpdateTexts += UpdateTexts;
        GameManager.OnUpdateSpeed += UpdateSpeed;
    }

    private void OnDisable()
    {
        GameManager.OnUpdateBalance -= UpdateUI;
        UIManager.OnUpdateTexts -= UpdateTexts;
        GameManager.OnUpdateSpeed -= UpdateSpeed;
    }

    public void DisableButtons(int stageIndex)
    {
        buttonUpgrade.gameObject.SetActive(false);
        imageArrow.gameObject.SetActive(false);
    }

    public void SetButton()
    {
        //Manage Click Button.
        buttonUpgrade.onClick.AddListener(() =>
        {
            UIManager.instance.ClickSound();
            // The choice is made at click time. A bought stage opens the upgrade modal and an
            // unbought one opens the unlock modal.
            if (StagePlayerData.bought > 0)
            {
                ModalManager.instance.OpenModalStageUpgrade(stageIndex, true);
            }
            else
            {
                ModalManager.instance.OpenModalStageUnlock(stageIndex);
            }
        });
    }

    public void Init(int stageIndex)
    {
        this.stageIndex = stageIndex;
        // The connection graphic appears only once at least one level is bought.
        rectTransformConnection.gameObject.SetActive(StagePlayerData.bought > 0);
        // A second Init on a stage with nothing bought only hides pooled objects, takes this stage's
        // price and resets; pools and trees from the earlier Init stay.
        if (StagePlayerData.bought == 0 && init)
        {
            for (int i = 0; i < objectPoolerFruits.GetList().Count; i++)
            {
                objectPoolerFruits.GetList()[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < objectPoolerTexts.GetList().Count; i++)
            {
                objectPoolerTexts.GetList()[i].gameObject.SetActive(false);
            }

            // The price is fetched before ResetStage because, with bought at 0, ResetStage creates
            // no trees and goes straight to UpdateUI, which compares nextCost with the balance.
            GetPriceNextLevel();
            ResetStage();
            UpdateTexts();
            return;
        }

        countFruitsTube = StagePlayerData.bought + 2;

        GameManager.instance.UpdateSpeedBonus();
        // The text pool is built from the prefab on the first Init only. Later calls just hide the
        // labels that are already pooled.
        if (objectPoolerTexts.GetList().Count == 0)
        {
            objectPoolerTexts.Init(UIManager.instance.textPricesPrefab, 5, objectPoolerTexts.transform, 5);
        }
        else
        {
            for (int i = 0; i < objectPoolerTexts.GetList().Count; i++)
            {
                objectPoolerTexts.GetList()[i].gameObject.SetActive(false);
            }
        }

        if (objectPoolerFruits.GetList().Count == 0)
        {
            objectPoolerFruits.Init(UIManager.instance.fruitObjectPrefab2, 60, objectPoolerFruits.transform, 60);
        }

        // Pooled fruits are reassigned to this stage's fruit sprite and index and hidden, even
        // when the pool already existed.
        for (int i = 0; i < objectPoolerFruits.GetList().Count; i++)
        {
            objectPoolerFruits.GetList()[i].SetFruit(UIManager.instance.GetStageFruit(stageIndex));
            objectPoolerFruits.GetList()[i].gameObject.SetActive(false);
            objectPoolerFruits.GetList()[i].stageIndex = stageIndex;
        }
        // Trees are instantiated only once, and later Inits reuse them.
        if (listTree == null || listTree.Count == 0)
        {
            CreateTrees();
        }
        // ResetStage activates trees 0 to bought - 1. Each of them calls CreateTree, which also
        // refreshes the price and the speed.
        ResetStage();

        GetPriceNextLevel();
        UpdateTexts();

        init = true;
    }

    void UpdateTexts()
    {
        UpdateUI();
    }

    /// <summary>
    /// Three states are shown. A bought stage shows its name, its per-second output and a medal for
    /// its reset count. An unbought stage whose player level has reached stageIndex * 5 offers
    /// Unlock. Otherwise the level needed is shown and the button is hidden.
    /// </summary>
    public void UpdateUI()
    {
        if (StagePlayerData.bought > 0)
        {
            textNameStage.text = String.Format("{0} {1}: {2} <color=#525252><size=30>{3}/s</size></color>", Singleton<MultipleLanguageDatabase>.Instance.stage, stageIndex + 1, Singleton<MultipleLanguageDatabase>.Instance.nameOfStages[stageIndex], GameManager.instance.GetStageCPS(stageIndex));

            textUpgrade.text = Singleton<MultipleLanguageDatabase>.Instance.upgrade.ToUpper();

            buttonUpgrade.gameObject.SetActive(true);
            imageArrow.sprite = UIManager.instance.spritesIconButtonStage[0];
            CheckButtonUpgrade();

            textNameStage.color = new Color32(248, 248, 248, 255);

            if (StagePlayerData.reset > 0)
            {
                imageMedal.gameObject.SetActive(true);
                // The medal sprite index is reset - 1, so reset 1 uses sprite 0.
                imageMedal.sprite = UIManager.instance.spritesIconButtonStageReset[(int)StagePlayerData.reset - 1];
            }
            else
            {
                imageMedal.gameObject.SetActive(false);
            }
        }
        else
        {
            // For example, stage index 3 unlocks at player level 15.
            if (PlayerDataManager.instance.level >= stageIndex * 5)
            {
                textNameStage.text = String.Format("{0} {1}: {2}", Singleton<MultipleLanguageDatabase>.Instance.stage, stageIndex + 1, Singleton<MultipleLanguageDatabase>.Instance.locked);
                textUpgrade.text = Singleton<MultipleLanguageDatabase>.Instance.unlock.ToUpper();

                buttonUpgrade.gameObject.SetActive(true);
                CheckButtonUpgrade();
                imageArrow.gameObject.SetActive(nextCost <= GameManager.instance.Balance);
                imageArrow.sprite = UIManager.instance.spritesIconButtonStage[1];
                textNameStage.color = new Color32(128, 128, 128, 255);

                imageMedal.gameObject.SetActive(false);
            }
            else
            {
                textNameStage.text = String.Format("{0} {1}: {2}", Singleton<MultipleLanguageDatabase>.Instance.stage, stageIndex + 1, string.Format(Singleton<MultipleLanguageDatabase>.Instance.levelToUnlock, stageIndex * 5));
                buttonUpgrade.gameObject.SetActive(false);
                textNameStage.color = new Color32(128, 128, 128, 255);
                imageArrow.gameObject.SetActive(false);
                imageMedal.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// At the maximum level, a reset count below 3 turns the button into a pulsing Reset button,
    /// and a count of 3 or more shows a faded Full button. Below the maximum, whether nextCost is
    /// affordable decides between pulsing with the arrow and a faded button without it.
    /// </summary>
    private void CheckButtonUpgrade()
    {
        if (StagePlayerData.bought >= GameManager.instance.upgradeMaxStageLevel)
        {
            if (StagePlayerData.reset < 3)
            {
                textUpgrade.text = Singleton<MultipleLanguageDatabase>.Instance.reset.ToUpper();
                // The isTweening guard keeps a new size tween from stacking on every UI refresh.
                // The size is reset to 165x60 first, so the pulse always runs between 165x60 and
                // 173.01x62.91.
                if (!LeanTween.isTweening(buttonUpgrade.gameObject))
                {
                    buttonUpgrade.image.rectTransform.sizeDelta = new Vector2(165, 60);
                    LeanTween.size(buttonUpgrade.image.rectTransform, new Vector2(173.01f, 62.91f), 0.2f).setLoopPingPong(-1);
                }
                buttonUpgrade.image.color = new Color32(17, 202, 90, 255);


                imageArrow.gameObject.SetActive(true);
                // Here reset is 0 to 2, which picks the reset icon for the next reset.
                imageArrow.sprite = UIManager.instance.spritesIconButtonStageReset[StagePlayerData.reset];
            }
            else
            {
                textUpgrade.text = Singleton<MultipleLanguageDatabase>.Instance.full.ToUpper();
                LeanTween.cancel(buttonUpgrade.gameObject);
                buttonUpgrade.image.rectTransform.sizeDelta = new Vector2(165, 60);
                // An alpha of 90 fades the button, and the same value marks an unaffordable
                // upgrade below.
                buttonUpgrade.image.color = new Color32(17, 202, 90, 90);

                imageArrow.gameObject.SetActive(false);
            }
        }
        else
        {
            if (nextCost <= GameManager.instance.Balance)
            {
                if (!LeanTween.isTweening(buttonUpgrade.gameObject))
                {
                    buttonUpgrade.image.rectTransform.sizeDelta = new Vector2(165, 60);
                    LeanTween.size(buttonUpgrade.image.rectTransform, new Vector2(173.01f, 62.91f), 0.2f).setLoopPingPong(-1);
                }

                if (!imageArrow.gameObject.activeSelf)
                {
                    imageArrow.gameObject.SetActive(true);
                }
                buttonUpgrade.image.color = new Color32(17, 202, 90, 255);
            }
            else
            {
                if (LeanTween.isTweening(buttonUpgrade.gameObject))
                {
                    LeanTween.cancel(buttonUpgrade.gameObject);
                    buttonUpgrade.image.rectTransform.sizeDelta = new Vector2(165, 60);
                }
                imageArrow.gameObject.SetActive(false);
                buttonUpgrade.image.color = new Color32(17, 202, 90, 90);
            }
        }
    }

    /// <summary>
    /// listTreeAnimation[treeIndex] holds indices into listTree. Only the active trees among them
    /// receive OnClickButtonTree(false).
    /// </summary>
    public void GlowTrees(int treeIndex)
    {
        for (int i = 0; i < UIManager.instance.listTreeAnimation[treeIndex].Length; i++)
        {
            if (listTree[UIManager.instance.listTreeAnimation[treeIndex][i]].gameObject.activeSelf)
                listTree[UIManager.instance.listTreeAnimation[treeIndex][i]].OnClickButtonTree(false);
        }

    }

    /// <summary>
    /// Adds upgradeMaxStageLevel trees. Each position is read from positionsTree at the current
    /// list count, so the positions continue after any trees already in the list.
    /// </summary>
    public void CreateTrees()
    {
        for (int i = 0; i < GameManager.instance.upgradeMaxStageLevel; i++)
        {
            StageTree stageTree = Instantiate(UIManager.instance.treePrefab, rectTransformProduction);
            stageTree.rectTransform.anchoredPosition = UIManager.instance.positionsTree[listTree.Count];
            stageTree.rectTransform.localScale = Vector3.one;
            // Moving each new tree to first sibling draws it behind the trees made before it.
            stageTree.rectTransform.SetAsFirstSibling();
            listTree.Add(stageTree);
        }
    }

    /// <summary>
    /// Indices at or above upgradeMaxStageLevel return after the price and connection refresh and
    /// touch no tree.
    /// </summary>
    public void CreateTree(int indexTree)
    {
        GetPriceNextLevel();
        rectTransformConnection.gameObject.SetActive(StagePlayerData.bought > 0);
        if (indexTree >= GameManager.instance.upgradeMaxStageLevel)
            return;

        listTree[indexTree].gameObject.SetActive(true);
        // The first argument is a random value between 0 and 0.6.
        listTree[indexTree].Init(UnityEngine.Random.Range(0, 0.6f), stageIndex, UIManager.instance.GetStageTree(stageIndex), UIManager.instance.GetStageTreeWhite(stageIndex), UIManager.instance.GetStageFruit(stageIndex), indexTree);
        UpdateSpeed();
    }

    /// <summary>
    /// Pops a label, starts it 30 units above the given point, and moves it to 60 to 80 units above
    /// over 0.4 s. Its alpha fades out during the last 0.2 s and the label is hidden at 0.4 s. Any
    /// exception is caught and ignored.
    /// </summary>
    public void ShowTextForFruit(Vector2 position)
    {
        try
        {
            var textAux = objectPoolerTexts.Pop();
            if (textAux == null)
            {
                return;
            }

            // Hiding the label and cancelling its old tweens keeps a reused label from carrying
            // over a previous animation.
            textAux.canvasGroup.alpha = 0;
            LeanTween.cancel(textAux.gameObject);
            float scaleAux = UnityEngine.Random.Range(0.8f, 0.9f);
            textAux.text.rectTransform.localScale = new Vector3(scaleAux, scaleAux, 1f);
            textAux.text.rectTransform.anchoredPosition = new Vector2(position.x, position.y + 30);
            textAux.text.text = string.Format(Singleton<MultipleLanguageDatabase>.Instance.culture, "+${0}", GameManager.instance.GetStageProduction(StagePlayerData.bought, stageIndex));
            textAux.canvasGroup.alpha = 1;
            LeanTween.move(textAux.text.rectTransform, new Vector3(position.x, UnityEngine.Random.Range(position.y + 60, position.y + 80)), 0.4f).setEaseOutCirc();
            LeanTween.alphaCanvas(textAux.canvasGroup, 0, 0.2f).setDelay(0.2f);
            textAux.gameObject.SetActive(true);
            LeanTween.delayedCall(0.4f, () =>
            {
                textAux.gameObject.SetActive(false);
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// speed = (e^(bought / 9.601) + 10) * bonus. For example, bought 0 gives 11 * bonus, and
    /// bought 10 gives about 12.83 * bonus. Each bought level takes 0.04 off the base maturing time
    /// before dividing by the same bonus.
    /// </summary>
    public void UpdateSpeed()
    {
        speed = (Mathf.Exp(StagePlayerData.bought / 9.601f) + 10) * GameManager.instance.speedBonusAnimation;
        timeToMature = (GameManager.instance.timeToMatureFruits - StagePlayerData.bought * 0.04f) / GameManager.instance.speedBonusAnimation;
    }

    void Update()
    {
        // On an unbought stage, active is 0. curPosition still advances, but the wheels and
        // conveyors stay at zero.
        var active = StagePlayerData.bought > 0 ? 1f : 0f;
        var speedTotal = speed + boost;
        var previousPosition = curPosition;
        curPosition += Time.deltaTime * 0.2f * speedTotal;

        // Only the fractional part is used. Multiplying by 180 sweeps the wheels from 0 to 180
        // degrees over each unit of travel.
        var f = (float)(curPosition - Math.Floor(curPosition));
        var newRot = f * 360f * 0.5f;
        // The cap of 40 is applied after the position step, so it limits only the conveyor scroll
        // and not the wheel speed.
        speedTotal = Math.Min(speedTotal, 40f);
        for (int i = 0; i < rectTransformWheels.Length; i++)
        {
            rectTransformWheels[i].localEulerAngles = new Vector3(0, 0, newRot * active);
        }

        // Both conveyors use the position from before this frame's step. The opposite signs scroll
        // them in opposite directions.
        rawImageConveyer1.uvRect = new Rect((float)previousPosition * 0.5f * speedTotal / vel * active, 0, 1, 1);
        rawImageConveyer2.uvRect = new Rect((float)previousPosition * -0.5f * speedTotal / vel * active, 0, 1, 1);
    }

    public StageDataModal GetCurrentStageDataLevel()
    {
        var level = StagePlayerData.bought;
        // The time starts at 100 for level 1 and grows by 10 per level. For example, bought 5
        // gives 140.
        var time = (StagePlayerData.bought - 1) * 10f + 100f;
        var production = GameManager.instance.GetStageProduction(StagePlayerData.bought, stageIndex);

        return new StageDataModal(level, time, production);
    }

    public StageDataModal GetNextStageDataLevel()
    {
        // The next level is reported as a difference: 1 level, 10 time units, and the production
        // gain from bought to bought + 1.
        var production = GameManager.instance.GetStageProduction(StagePlayerData.bought + 1, stageIndex) - GetCurrentStageDataLevel().production;

        return new StageDataModal(1, 10, production);
    }

    public BigDouble GetPriceNextLevel()
    {
        // The cached nextCost is what UpdateUI and CheckButtonUpgrade compare against the balance.
        return nextCost = GameManager.instance.GetNextCostStage(stageIndex);
    }

    /// <summary>
    /// A prestige reset drops the stage to level 1, counts one more reset, and saves at once. Tree
    /// 0 is kept and every later tree is reset and hidden.
    /// </summary>
    public void ResetStagePrestige()
    {
        StagePlayerData.bought = 1;
        StagePlayerData.reset++;
        PlayerDataManager.instance.SavePlayerData();
        for (int i = 1; i < listTree.Count; i++)
        {
            listTree[i].ResetStage();
            listTree[i].gameObject.SetActive(false);
        }
        UpdateSpeed();
        GetPriceNextLevel();
        UpdateUI();
    }

    public void ResetStage()
    {
        // Trees at or above the bought count are reset and hidden only if active. Trees below it
        // are re-initialised even when already showing. For example, bought 3 re-initialises trees
        // 0 to 2 and hides active trees from index 3 on.
        for (int i = StagePlayerData.bought; i < listTree.Count; i++)
        {
            if (listTree[i].gameObject.activeSelf)
            {
                listTree[i].ResetStage();
                listTree[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < StagePlayerData.bought; i++)
        {
            CreateTree(i);
        }
        UpdateUI();
    }

    public void CheckCreateFruitTube()
    {
        int level = StagePlayerData.bought;

        // On stage 0 at levels up to 16, every call creates a tube. The production for the level
        // captured at call time is added to the sell balance 2 s later.
        if (level <= 16 && stageIndex == 0)
        {
            CreateFruitTube();
            LeanTween.delayedCall(2, () =>
            {
                GameManager.instance.AddToBalanceToSell(GameManager.instance.GetStageProduction(level, 0));
            });
        }
        else if (level > 0 && level <= 17 || GameManager.instance.speedBoostNormal > 1)
        {
            if (countFruitsTube >= 1)
            {
                CreateFruitTube();
                countFruitsTube = 0;
            }
            else
            {
                countFruitsTube++;
            }
        }
        else if (level > 17 && level <= 26)
        {
            if (countFruitsTube >= 3)
            {
                CreateFruitTube();
                countFruitsTube = 0;
            }
            else
            {
                countFruitsTube++;
            }
        }
    }

    /// <summary>
    /// Uses the tube pool shared through UIManager and returns when Pop gives null. The x position
    /// is random between spawn entries 0 and 2, and y is fixed at -175. The size is copied from the
    /// first pooled fruit, so Init must have filled the fruit pool.
    /// </summary>
    public void CreateFruitTube()
    {
        var fruitTubeAux = UIManager.instance.objectPoolerFruitTube.Pop();

        if (fruitTubeAux == null)
        {
            return;
        }

        var pos = new Vector2(UnityEngine.Random.Range(UIManager.instance.positionsSpawnTubeFruits[0], UIManager.instance.positionsSpawnTubeFruits[2]), -175f);
        fruitTubeAux.Init(stageIndex, UIManager.instance.GetStageFruit(stageIndex), rectTransformTube, pos, objectPoolerFruits.GetList()[0].rectTransform.sizeDelta);
        fruitTubeAux.gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves an existing tube to this stage. The object is deactivated before its Init and
    /// reactivated after it.
    /// </summary>
    public void CreateFruitTube(FruitTube fruitTubeAux)
    {
        fruitTubeAux.gameObject.SetActive(false);
        fruitTubeAux.Init(rectTransformTube, stageIndex);
        fruitTubeAux.gameObject.SetActive(true);
    }

    public StageTree GetFirstTree()
    {
        // Needs at least one tree, which Init creates.
        return listTree[0];
    }

    public Button GetButtonUpgrade()
    {
        return buttonUpgrade;
    }
}

/// <summary>
/// The Serializable attribute lets Unity store and edit this positions array when the class is used
/// as a field.
/// </summary>
[System.Serializable]
public class FruitPositionTree
{
    public Vector2[] positions;
}
