// Stand-in for the scroll-view adapter package (frame8.Logic.Misc.Visual.UI, ScrollRectItemsAdapter):
// its parameters and views-holder bases. Nothing scrolls or recycles here; each item has its own views.
using UnityEngine;

namespace frame8.Logic.Misc.Visual.UI
{
    public class ScrollRectItemsAdapter
    {
        [System.Serializable]
        public class BaseParams
        {
            /// <summary>
            /// The list's content: the items' parent.
            /// </summary>
            public RectTransform content;
        }

        public class BaseItemViewsHolder
        {
            public RectTransform root;
            public int ItemIndex;

            /// <summary>
            /// Makes the item's views from the prefab under the content, named after the prefab and the index.
            /// </summary>
            public void Init(RectTransform rootPrefab, RectTransform content, int itemIndex)
            {
                root = Object.Instantiate(rootPrefab, content);
                root.gameObject.name = rootPrefab.gameObject.name + " " + itemIndex;
                ItemIndex = itemIndex;
                CollectViews();
            }

            public virtual void CollectViews()
            {
            }
        }
    }
}
