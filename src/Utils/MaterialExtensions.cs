/*
 * Enables or disables a list of shader keywords on a material and returns the same material so
 * calls can chain. A null material or null keyword array does nothing. Disabling skips null or
 * empty keywords, while enabling passes each keyword on as given.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class MaterialExtensions
    {
        public static Material EnableKeywords(this Material self, params string[] keywords)
        {
            if (self != null && keywords != null)
            {
                foreach (var keyword in keywords)
                    self.EnableKeyword(keyword);
            }

            return self;
        }

        public static Material DisableKeywords(this Material self, params string[] keywords)
        {
            if (self != null && keywords != null)
            {
                foreach (var keyword in keywords)
                {
                    if (!string.IsNullOrEmpty(keyword))
                        self.DisableKeyword(keyword);
                }
            }

            return self;
        }
    }
}
