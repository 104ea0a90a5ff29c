/*
 * Moves GlowImage along the edges of BgImage's rect, shifted by OffsetForGlow, one straight leg
 * per corner, so a full lap takes 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Example : MonoBehaviour
{
    public Image BgImage;
    public Image GlowImage;

    private Vector2[] _targets;
    public Vector2 OffsetForGlow;

    private int _currentIndex;
    private float _elapsedTime;
    private const float TIME_TO_ANIMATE_COMPLETELY = 1.5f;

    void Start()
    {
        // The points in lap order are top-left, top-right, bottom-right and bottom-left, built
        // from the rect's width and height plus the offset.
        _targets = new Vector2[4];
        Rect bgRect = BgImage.rectTransform.rect;

        _targets[0] = new Vector2(OffsetForGlow.x, bgRect.height + OffsetForGlow.y);
        _targets[1] = new Vector2(bgRect.width + OffsetForGlow.x, bgRect.height + OffsetForGlow.y);
        _targets[2] = new Vector2(bgRect.width + OffsetForGlow.x, OffsetForGlow.y);
        _targets[3] = new Vector2(OffsetForGlow.x, OffsetForGlow.y);
    }

    void Update()
    {
        _elapsedTime += Time.deltaTime;

        // Each leg gets 1.5 / 4 = 0.375 seconds. Clamp01 makes t exactly 1 once that time has
        // passed, and the equality check below relies on that.
        float t = Mathf.Clamp01(_elapsedTime / (TIME_TO_ANIMATE_COMPLETELY / _targets.Length));

        Vector2 start = _currentIndex == 0 ? _targets[3] : _targets[_currentIndex - 1];
        Vector2 glowPos = Vector2.Lerp(start, _targets[_currentIndex], t);

        GlowImage.rectTransform.anchoredPosition = glowPos;

        if (t == 1)
        {
            _elapsedTime = 0;
            _currentIndex++;
            _currentIndex %= _targets.Length;
        }
    }
}
