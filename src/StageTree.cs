using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tree of a stage: grows three fruits over the stage's timeToMature, drops them as pooled
/// Fruit objects and starts again. A tap drops the fruits at once and makes the tree glow.
/// </summary>
public class StageTree : MonoBehaviour
{
    public RectTransform rectTransform
    {
        get
        {
            return (RectTransform)transform;
        }
    }
    public Button buttonTree;
    [SerializeField] private Image imageTree;
    [SerializeField] private Image[] imagesFruit;

    private int stageIndex;
    private int indexTree;
    private Sprite tree;
    private Sprite treeWhite;
    private IEnumerator coroutineGrow;

    void Awake()
    {
        buttonTree.onClick.AddListener(() => OnClickButtonTree(true));
    }

    public void Init(float delay, int stageIndex, Sprite tree, Sprite treeWhite, Sprite fruit, int indexTree)
    {
        this.stageIndex = stageIndex;
        this.indexTree = indexTree;
        this.tree = tree;
        this.treeWhite = treeWhite;

        ResetStage();
        for (int i = 0; i < imagesFruit.Length; i++)
        {
            imagesFruit[i].sprite = fruit;
            imagesFruit[i].rectTransform.anchoredPosition = GameManager.StagesData[stageIndex].fruitsPosition[i];
        }
        StartCycle(delay);
    }

    /// <summary>
    /// glowTrees is true for the player's tap; the trees listed for this one then glow with false,
    /// so the glow does not spread further.
    /// </summary>
    public void OnClickButtonTree(bool glowTrees)
    {
        LeanTween.cancel(imageTree.gameObject);
        imageTree.sprite = treeWhite;
        imageTree.rectTransform.localScale = Vector3.one;
        LeanTween.scale(imageTree.rectTransform, new Vector3(1.05f, 1.05f, 1f), 0.2f).setOnComplete(() =>
        {
            imageTree.sprite = tree;
            imageTree.rectTransform.localScale = Vector3.one;
        });

        DropFruits();
        StartCycle(0);

        if (glowTrees)
        {
            UIManager.instance.GetStage(stageIndex).GlowTrees(indexTree);
        }
    }

    public void ResetStage()
    {
        if (coroutineGrow != null)
        {
            StopCoroutine(coroutineGrow);
        }
        LeanTween.cancel(imageTree.gameObject);
        imageTree.sprite = tree;
        imageTree.rectTransform.localScale = Vector3.one;
        for (int i = 0; i < imagesFruit.Length; i++)
        {
            imagesFruit[i].gameObject.SetActive(false);
        }
    }

    void StartCycle(float delay)
    {
        if (coroutineGrow != null)
        {
            StopCoroutine(coroutineGrow);
        }
        ShowFruits();
        coroutineGrow = Grow(delay);
        StartCoroutine(coroutineGrow);
    }

    IEnumerator Grow(float delay)
    {
        yield return new WaitForSeconds(delay);
        while (true)
        {
            // Read every cycle, so a speed change applies from the next growth on.
            float time = UIManager.instance.GetStage(stageIndex).timeToMature;
            for (float passed = 0; passed < time; passed += Time.deltaTime)
            {
                for (int i = 0; i < imagesFruit.Length; i++)
                {
                    imagesFruit[i].rectTransform.localScale = Vector3.one * (passed / time);
                }
                yield return null;
            }
            DropFruits();
            ShowFruits();
        }
    }

    /// <summary>
    /// New fruits start at scale 0, so a tap always has fruit to drop.
    /// </summary>
    void ShowFruits()
    {
        for (int i = 0; i < imagesFruit.Length; i++)
        {
            imagesFruit[i].rectTransform.localScale = Vector3.zero;
            imagesFruit[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Swaps each shown fruit for a pooled Fruit that falls to 50 below the tree's position; when
    /// the stage's pool is used up, that fruit is lost.
    /// </summary>
    void DropFruits()
    {
        Stage stage = UIManager.instance.GetStage(stageIndex);
        for (int i = 0; i < imagesFruit.Length; i++)
        {
            if (!imagesFruit[i].gameObject.activeSelf)
            {
                continue;
            }
            imagesFruit[i].gameObject.SetActive(false);

            Fruit fruit = stage.objectPoolerFruits.Pop();
            if (fruit != null)
            {
                fruit.Fall(rectTransform.anchoredPosition + imagesFruit[i].rectTransform.anchoredPosition, rectTransform.anchoredPosition.y - 50f);
            }
        }
    }
}
