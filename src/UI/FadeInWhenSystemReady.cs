/*
 * Keeps an optional button, text and image hidden until the systems report ready. It then fades
 * each one from zero up to the alpha it was authored with over FadeDuration seconds, and finally
 * removes itself. Time only accumulates on ready frames. The authored alphas are captured once,
 * right after the elements are activated.
 */
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Utils;

namespace IXNOREN.UI
{
    public sealed class FadeInWhenSystemReady : IXNORENBehaviour
    {
        public float FadeDuration = 0.5f;
        public ButtonController Button = null;
        public TMPro.TextMeshProUGUI Text = null;
        public RawImage Image = null;

        /// <summary>
        /// Seconds of ready time accumulated so far; the fade ends once this reaches FadeDuration.
        /// </summary>
        private float FadeElapsed = 0;
        private float ButtonTextColorA = 0;
        private float ButtonBackgroundColorA = 0;
        private float TextColorA = 0;
        private float ImageColorA = 0;
        private bool IsSetup = false;


        private void Start()
        {
            Button?.gameObject.SetActive(false);
            Text?.gameObject.SetActive(false);
            Image?.gameObject.SetActive(false);
        }

        private void Update()
        {
            // Remove this script when finished
            if(FadeElapsed >= FadeDuration)
            {
                // The frame that crossed FadeDuration already wrote progress 1, so the authored
                // alphas are in place before the component is removed.
                enabled = false;
                Destroy(this);
                return;
            }

            // Update progress
            float progress = 0;

            if(SystemsReady() == true)
            {
                FadeElapsed += Time.deltaTime;
                // With FadeDuration 0.5 and 0.25 s accumulated, progress is 0.5, so an authored
                // alpha of 0.8 is written as 0.4.
                progress = Mathf.Clamp01(FadeElapsed / FadeDuration);

                // Enable THEN grab colors so everything has been set
                if(IsSetup == false)
                {
                    Button?.gameObject.SetActive(true);
                    Text?.gameObject.SetActive(true);
                    Image?.gameObject.SetActive(true);
                    ButtonTextColorA = Button?.Text.color.a ?? 0;
                    ButtonBackgroundColorA = Button?.Background?.color.a ?? 0;
                    TextColorA = Text?.color.a ?? 0;
                    ImageColorA = Image?.color.a ?? 0;
                    IsSetup = true;
                }
            }
            
            // The authored alphas are read at setup, so nothing is written before it.
            if(IsSetup == false)
            {
                return;
            }

            // Update opacity
            if(Button?.Text != null)
            {
                Button.Text.color = Button.Text.color.SetA(Mathf.Lerp(0, ButtonTextColorA, progress));
            }
            
            if(Button?.Background != null)
            {
                Button.Background.color = Button.Background.color.SetA(Mathf.Lerp(0, ButtonBackgroundColorA, progress));
            }

            if(Text != null)
            {
                Text.color = Text.color.SetA(Mathf.Lerp(0, TextColorA, progress));
            }

            if(Image != null)
            {
                Image.color = Image.color.SetA(Mathf.Lerp(0, ImageColorA, progress));
            }
        }
    }
}
