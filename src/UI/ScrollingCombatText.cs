/*
 * Makes a combat number drift upward, then fade to transparent and shrink before it destroys
 * itself. Start captures the color and size set by whoever spawned it, because Start runs after
 * that setup and before the first Update.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Utils;

namespace IXNOREN.UI
{
    public sealed class ScrollingCombatText : IXNORENBehaviour
    {
        public float ScrollRate = 1.0f;
        public float TimeToFade = 0.5f;
        public float TimeToVanish = 1.0f;
        public float SizeChange = 0.75f;
        public TextMeshProUGUI Text;

        private float StartTime;
        private Color StartColor;
        private Color EndColor;
        private float StartSize;

        private void Start()
        {
            StartTime = Time.time;
            StartColor = Text.color;
            EndColor = new Color(Text.color.r, Text.color.g, Text.color.b, 0.0f);
            StartSize = Text.fontSize;
        }

        private void Update()
        {
            UpdateScroll();
            UpdateFade();
        }

        private void UpdateScroll()
        {
            transform.position = transform.position.SetY(transform.position.y + Time.deltaTime * ScrollRate);
        }

        private void UpdateFade()
        {
            float dt = Time.time - StartTime;
            if (dt < TimeToFade)
                return;

            // With the defaults, at 1.0 seconds t is 0.5, so alpha is halved and the font size is
            // 0.875 of the start. At 1.5 seconds t reaches 1 and the object is destroyed.
            float t = Mathf.Clamp01((dt - TimeToFade) / TimeToVanish);

            if (t < 1.0f)
            {
                Text.color = Color.Lerp(StartColor, EndColor, t);
                Text.fontSize = Mathf.Lerp(StartSize, StartSize * SizeChange, t);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
