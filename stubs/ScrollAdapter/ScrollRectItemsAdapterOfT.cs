// Stand-in for the scroll-view adapter package's generic adapter (frame8.Logic.Misc.Visual.UI): keeps one
// views holder per item, made by the derived list and updated by it.
using System.Collections.Generic;
using UnityEngine;

namespace frame8.Logic.Misc.Visual.UI
{
    public abstract class ScrollRectItemsAdapter<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : ScrollRectItemsAdapter.BaseParams
        where TItemViewsHolder : ScrollRectItemsAdapter.BaseItemViewsHolder
    {
        public TParams _Params;

        List<TItemViewsHolder> viewsHolders = new List<TItemViewsHolder>();

        public int VisibleItemsCount
        {
            get { return viewsHolders.Count; }
        }

        /// <summary>
        /// Keeps the holders of indices below count, destroys the rest, makes the missing ones, then
        /// updates every holder.
        /// </summary>
        public void ResetItems(int count)
        {
            while (viewsHolders.Count > count)
            {
                Destroy(viewsHolders[viewsHolders.Count - 1].root.gameObject);
                viewsHolders.RemoveAt(viewsHolders.Count - 1);
            }
            for (int i = viewsHolders.Count; i < count; i++)
            {
                viewsHolders.Add(CreateViewsHolder(i));
            }
            foreach (var viewsHolder in viewsHolders)
            {
                UpdateViewsHolder(viewsHolder);
            }
        }

        /// <summary>
        /// The item's views holder, null when the index is out of range.
        /// </summary>
        public TItemViewsHolder GetItemViewsHolder(int index)
        {
            return index >= 0 && index < viewsHolders.Count ? viewsHolders[index] : null;
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);
    }
}
