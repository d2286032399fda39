/*
 * Pooled price label that, whenever it is disabled, zeroes its alpha, cancels its text tweens and
 * stays inactive.
 */
using UnityEngine;
using TMPro;

public class TextPrice : MonoBehaviour
{
    public TextMeshProUGUI text;
    public CanvasGroup canvasGroup;

    private void OnDisable()
    {
        canvasGroup.alpha = 0;
        LeanTween.cancel(text.gameObject);
        gameObject.SetActive(false);
    }
}
