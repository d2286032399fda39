using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A fruit in the tubes: runs down a stage's tube, then on through each stage below it towards
/// the store; after stage 0 it goes back to the pool.
/// </summary>
public class FruitTube : MonoBehaviour
{
    [SerializeField] private Image image;
    /// <summary>
    /// Where the tube ends, in the tube's own coordinates; fruit from the stage above enters at 0.
    /// </summary>
    [SerializeField] private float positionEndY = -375f;
    /// <summary>
    /// Pixels per second: fruit spawned at -175 reaches the end of stage 0's tube in 2 s.
    /// </summary>
    [SerializeField] private float speed = 100f;
    private int stageIndex;

    private RectTransform rectTransform
    {
        get
        {
            return (RectTransform)transform;
        }
    }

    public void Init(int stageIndex, Sprite sprite, RectTransform tube, Vector2 position, Vector2 size)
    {
        image.sprite = sprite;
        rectTransform.sizeDelta = size;
        MoveDown(tube, stageIndex, position);
    }

    public void Init(RectTransform tube, int stageIndex)
    {
        MoveDown(tube, stageIndex, new Vector2(rectTransform.anchoredPosition.x, 0f));
    }

    void MoveDown(RectTransform tube, int stageIndex, Vector2 position)
    {
        this.stageIndex = stageIndex;
        rectTransform.SetParent(tube);
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition = position;
        LeanTween.move(rectTransform, new Vector2(position.x, positionEndY), (position.y - positionEndY) / speed).setOnComplete(() =>
        {
            Stage stageBelow = stageIndex > 0 ? UIManager.instance.GetStage(stageIndex - 1) : null;
            if (stageBelow != null)
            {
                stageBelow.CreateFruitTube(this);
            }
            else
            {
                gameObject.SetActive(false);
            }
        });
    }
}
