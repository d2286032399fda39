using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dropped fruit from the stage's pool: falls, shows the price and feeds the tube on landing.
/// </summary>
public class Fruit : MonoBehaviour
{
    public RectTransform rectTransform
    {
        get
        {
            return (RectTransform)transform;
        }
    }
    [SerializeField] private Image image;
    public int stageIndex;

    public void SetFruit(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public void Fall(Vector2 position, float positionGroundY)
    {
        rectTransform.anchoredPosition = position;
        rectTransform.localScale = Vector3.one;
        gameObject.SetActive(true);

        Vector2 positionLanding = new Vector2(position.x, positionGroundY);
        LeanTween.move(rectTransform, positionLanding, 0.5f).setEaseInQuad().setOnComplete(() =>
        {
            Stage stage = UIManager.instance.GetStage(stageIndex);
            stage.ShowTextForFruit(positionLanding);
            stage.CheckCreateFruitTube();
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// A fruit hidden mid-fall (the stage is set up again) must not land later.
    /// </summary>
    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }
}
