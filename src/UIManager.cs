using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Main screen: balance and level texts, the level-up, boost and no-ads buttons, the per-stage
/// sprites and tree layout the stages read, and the Android back key.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    public delegate void UpdateTexts();
    public static event UpdateTexts OnUpdateTexts;

    [SerializeField] private TextMeshProUGUI textBalance;
    [SerializeField] private TextMeshProUGUI textLevel;
    [SerializeField] private TextMeshProUGUI textLevelProgress;

    public Button buttonLevelUp;
    public Button buttonBoostDouble;
    public Button buttonBoostSpeed;
    [SerializeField] private Button buttonNoAds;
    public Image imageBoostSpeedMask;
    public ParticleSystem particleSystemBoostSpeed;
    public GameObject gameObjectActiveBoost;
    public TextMeshProUGUI textActiveBoostTime;
    public GameObject gameObjectActiveBoostSpeed;
    public TextMeshProUGUI textActiveBoostSpeedTime;

    public TextPrice textPricesPrefab;
    public Fruit fruitObjectPrefab2;
    public StageTree treePrefab;
    [SerializeField] private FruitTube fruitTubePrefab;
    public ObjectPooler<FruitTube> objectPoolerFruitTube;

    /// <summary>
    /// One slot a tree in a stage's production area; listTreeAnimation[i] lists the trees that
    /// glow when tree i is tapped.
    /// </summary>
    public Vector2[] positionsTree;
    public int[][] listTreeAnimation;
    /// <summary>
    /// Tube fruit spawns at a random x between entries 0 and 2.
    /// </summary>
    public float[] positionsSpawnTubeFruits;

    public Sprite[] spritesIconButtonStage;
    public Sprite[] spritesIconButtonStageReset;
    [SerializeField] private Sprite[] spritesStageFruit;
    [SerializeField] private Sprite[] spritesStageTree;
    [SerializeField] private Sprite[] spritesStageTreeWhite;

    void Awake()
    {
        instance = this;

        objectPoolerFruitTube = new ObjectPooler<FruitTube>();
        objectPoolerFruitTube.Init(fruitTubePrefab, 20, transform);

        // GameManager shows the boost buttons and timers when they apply.
        buttonBoostDouble.gameObject.SetActive(false);
        buttonBoostSpeed.gameObject.SetActive(false);
        gameObjectActiveBoost.SetActive(false);
        gameObjectActiveBoostSpeed.SetActive(false);

        SetButtonLevelUp();
        buttonBoostDouble.onClick.AddListener(() =>
        {
            ClickSound();
            Singleton<AdManager>.Instance.ShowRewardVideo(AdManager.RewardTypes.BOOST_DOUBLE_PROFIT);
        });
        buttonBoostSpeed.onClick.AddListener(() =>
        {
            ClickSound();
            ModalManager.instance.OpenModalBonusSpeed();
        });
        buttonNoAds.onClick.AddListener(() =>
        {
            ClickSound();
            IAPManager.instance.BuyProduct("no_ads");
        });
    }

    void Start()
    {
        GameManager.OnUpdateBalance += UpdateUI;
        UpdateUI();
        CheckLayout();
    }

    void Update()
    {
        // Android back key: closes the open modal, or asks whether to quit when none is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!ModalManager.instance.CloseModals())
            {
                ModalManager.instance.OpenSimpleModal(MultipleLanguageDatabase.Instance.quitTitle, MultipleLanguageDatabase.Instance.quitMessage, MultipleLanguageDatabase.Instance.yes, MultipleLanguageDatabase.Instance.no, null, () => Application.Quit(), () => { });
            }
        }
    }

    void UpdateUI()
    {
        textBalance.text = string.Format(MultipleLanguageDatabase.Instance.culture, "${0}", GameManager.instance.Balance);
        textLevel.text = string.Format("{0} {1}", MultipleLanguageDatabase.Instance.level, (int)PlayerDataManager.instance.level);
        textLevelProgress.text = string.Format(MultipleLanguageDatabase.Instance.culture, "{0}/{1}", PlayerDataManager.instance.balanceToLevelUp, GameManager.instance.balanceToLevelUp);
        buttonLevelUp.interactable = PlayerDataManager.instance.balanceToLevelUp >= GameManager.instance.balanceToLevelUp;
    }

    public void SetButtonLevelUp()
    {
        buttonLevelUp.onClick.AddListener(() =>
        {
            ClickSound();
            ModalManager.instance.OpenModalLevelUp();
        });
    }

    /// <summary>
    /// Called after GameManager has raised the level: refreshes the level texts and lets every
    /// listener show its new locked or unlock state.
    /// </summary>
    public void LevelUp()
    {
        UpdateUI();
        if (OnUpdateTexts != null)
        {
            OnUpdateTexts();
        }
    }

    public void CheckLayout()
    {
        buttonNoAds.gameObject.SetActive(!IAPManager.instance.IsNoAdsPurchased());
    }

    public void ClickSound()
    {
        SoundManager.instance.PlayEffecs(SoundManager.ClipsTypeInterface.CLICK);
    }

    /// <summary>
    /// The Stage of list item i, or null when the list does not show it.
    /// </summary>
    public Stage GetStage(int stageIndex)
    {
        ScrollStageViewsHolder viewsHolder = ScrollStage.instance.GetItemViewsHolder(stageIndex);
        return viewsHolder != null ? viewsHolder.item : null;
    }

    public Sprite GetStageFruit(int stageIndex)
    {
        return spritesStageFruit[stageIndex];
    }

    public Sprite GetStageTree(int stageIndex)
    {
        return spritesStageTree[stageIndex];
    }

    public Sprite GetStageTreeWhite(int stageIndex)
    {
        return spritesStageTreeWhite[stageIndex];
    }
}
