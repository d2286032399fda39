using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ladybug bonus: now and then crosses the screen; tapping it opens the ladybug modal.
/// </summary>
public class Ladybug : MonoBehaviour
{
    [SerializeField] private Button buttonLadybug;
    [SerializeField] private Vector2 positionStart = new Vector2(-450f, 200f);
    [SerializeField] private Vector2 positionEnd = new Vector2(450f, 200f);
    [SerializeField] private float timeCross = 8f;

    void Awake()
    {
        buttonLadybug.onClick.AddListener(() =>
        {
            Hide();
            ModalManager.instance.OpenModalLadyBug();
        });
        buttonLadybug.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing while the ladybug is already out or a modal is open.
    /// </summary>
    public void ShowLadyBug()
    {
        if (buttonLadybug.gameObject.activeSelf || ModalManager.instance.ModalsOpened())
        {
            return;
        }

        RectTransform rectTransformLadybug = (RectTransform)buttonLadybug.transform;
        rectTransformLadybug.anchoredPosition = positionStart;
        buttonLadybug.gameObject.SetActive(true);
        LeanTween.move(rectTransformLadybug, positionEnd, timeCross).setOnComplete(Hide);
    }

    void Hide()
    {
        LeanTween.cancel(buttonLadybug.gameObject);
        buttonLadybug.gameObject.SetActive(false);
    }
}
