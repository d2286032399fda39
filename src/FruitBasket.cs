/*
 * Moves a fruit basket rightward on each frame and turns it into income once it passes
 * positionSellX. CreateFruitBasket must run first: it fixes the basket's sale value, parent,
 * position and shown fruit. Update then reads the store's speed and boost on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A basket on the store's conveyor: moves right and is sold at positionSellX.
/// </summary>
public class FruitBasket : MonoBehaviour
{
    public RectTransform rectTransform
    {
        get
        {
            return (RectTransform)transform;
        }
    }
    [SerializeField] private Image[] imagesFruit;
    [SerializeField] private float positionSellX = 500f;
    /// <summary>
    /// Pixels per second for each unit of the store's speed.
    /// </summary>
    [SerializeField] private float pixelsPerSpeed = 25f;
    private BigDouble value;

    public void CreateFruitBasket(BigDouble value, Vector2 position, Transform parent, Sprite[] fruits)
    {
        this.value = value;
        rectTransform.SetParent(parent);
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition = position;
        for (int i = 0; i < imagesFruit.Length; i++)
        {
            // Image slots beyond the given sprites are hidden, and sprites beyond the slots are
            // ignored.
            Sprite fruit = i < fruits.Length ? fruits[i] : null;
            imagesFruit[i].sprite = fruit;
            imagesFruit[i].gameObject.SetActive(fruit != null);
        }
    }

    void Update()
    {
        Vector2 position = rectTransform.anchoredPosition;
        // Speed and boost add before scaling. For example, speed 2 plus boost 1 at 25 gives 75
        // pixels per second, so a basket starting at x 0 reaches 500 in about 6.7 s.
        position.x += Time.deltaTime * (GroceryStoreManager.instance.speed + GroceryStoreManager.instance.boost) * pixelsPerSpeed;
        rectTransform.anchoredPosition = position;

        if (position.x >= positionSellX)
        {
            GroceryStoreManager.instance.SellBasketFruit(value);
            // Deactivating stops Update, so the same basket is not sold again on the next frame.
            gameObject.SetActive(false);
        }
    }
}
