using System;
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

namespace QuabeRex.UI
{
    /// <summary>
    /// Fades the graphic on this object between transparent and AlpValue, then calls back.
    /// </summary>
    public class ImageFade : MonoBehaviour
    {
        private const float FadeDuration = 0.2f;

        public float AlpValue = 1f;

        private MTActionState _action;

        /// <summary>
        /// With fromTransparent set the fade starts from alpha 0, otherwise from the alpha the
        /// graphic has now.
        /// </summary>
        public void FadeInAnim(Action callBack, bool fromTransparent = true)
        {
            StopActionAnim();
            if (fromTransparent)
            {
                gameObject.SetAlpha(0f);
            }
            FadeTo(AlpValue, callBack);
        }

        public void FadeOutAnim(Action callBack)
        {
            FadeTo(0f, callBack);
        }

        public void StopActionAnim()
        {
            MTActionManager.StopAction(_action);
            _action = null;
        }

        private void FadeTo(float alpha, Action callBack)
        {
            StopActionAnim();
            _action = MTActionManager.RunActions(gameObject,
                new MTFadeTo(FadeDuration, alpha),
                new MTCallFunc(() =>
                {
                    _action = null;
                    if (callBack != null)
                    {
                        callBack();
                    }
                }));
        }
    }
}
