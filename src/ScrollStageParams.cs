/*
 * Inspector-serializable adapter parameters, adding the prefab used for each stage list item.
 */
using frame8.Logic.Misc.Visual.UI;
using UnityEngine;

[System.Serializable]
public class ScrollStageParams : ScrollRectItemsAdapter.BaseParams
{
    public RectTransform itemPrefab;
}
