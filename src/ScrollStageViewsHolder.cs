/*
 * Holds one scroll-list row's views; after the base collection runs, it caches the root's Stage
 * component in item.
 */
using frame8.Logic.Misc.Visual.UI.MyGridLayoutGroup;
using frame8.Logic.Misc.Visual.UI;
using UnityEngine;
using UnityEngine.UI;

public class ScrollStageViewsHolder : ScrollRectItemsAdapter.BaseItemViewsHolder
{
    public Stage item;

    public override void CollectViews()
    {
        base.CollectViews();

        item = root.transform.GetComponent<Stage>();
    }
}
