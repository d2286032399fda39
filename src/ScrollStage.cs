using frame8.Logic.Misc.Visual.UI;

/// <summary>
/// The stage list: every bought stage and the next one to unlock.
/// </summary>
public class ScrollStage : ScrollRectItemsAdapter<ScrollStageParams, ScrollStageViewsHolder>
{
    public static ScrollStage instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ResetScroll();
    }

    /// <summary>
    /// Rebuilds the list for the current number of bought stages; items already there are kept and
    /// initialised again.
    /// </summary>
    public void ResetScroll()
    {
        ResetItems(System.Math.Min(GameManager.GetCountStagesBought() + 1, PlayerDataManager.instance.stages.Count));
    }

    protected override ScrollStageViewsHolder CreateViewsHolder(int itemIndex)
    {
        var viewsHolder = new ScrollStageViewsHolder();
        viewsHolder.Init(_Params.itemPrefab, _Params.content, itemIndex);
        return viewsHolder;
    }

    protected override void UpdateViewsHolder(ScrollStageViewsHolder viewsHolder)
    {
        viewsHolder.item.Init(viewsHolder.ItemIndex);
    }
}
