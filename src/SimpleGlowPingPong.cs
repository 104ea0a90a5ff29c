/*
 * Each frame sets the image to white with alpha bouncing from MinAlpha to MinAlpha + AlphaDelta
 * (0.4 to 0.6 by default); a larger GlowSpeed slows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleGlowPingPong : MonoBehaviour
{
    public Image ImageToModifyAlpha;
    public float GlowSpeed = .5f;
    public float MinAlpha = .4f;
    public float AlphaDelta = .2f;

    private void Update()
    {
        var alphaOffset = Mathf.PingPong(Time.time / GlowSpeed, AlphaDelta);
        ImageToModifyAlpha.color = new Color(1, 1, 1, alphaOffset + MinAlpha);
    }
}
