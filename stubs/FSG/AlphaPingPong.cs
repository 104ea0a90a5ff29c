// Stands in for the maker's alpha ping-pong UI effect (FSG.Util.UI).
using UnityEngine;
using UnityEngine.UI;

namespace FSG.Util.UI
{
    /// <summary>
    /// While enabled, swings the alpha of the Graphic on this object between MinAlpha and MaxAlpha.
    /// </summary>
    public class AlphaPingPong : MonoBehaviour
    {
        public float MinAlpha = 0.4f;
        public float MaxAlpha = 1f;
        public float Speed = 1f;

        private Graphic _graphic;

        private void Awake()
        {
            _graphic = GetComponent<Graphic>();
        }

        private void Update()
        {
            Color color = _graphic.color;
            color.a = MinAlpha + Mathf.PingPong(Time.time * Speed, MaxAlpha - MinAlpha);
            _graphic.color = color;
        }
    }
}
