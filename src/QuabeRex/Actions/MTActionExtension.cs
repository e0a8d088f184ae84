/*
 * Extension methods that hand actions over to MTActionManager, keyed by GameObject. Each Component
 * overload passes on its gameObject, so actions started through a component and through its
 * GameObject go to the same target, and either form of the stop calls reaches them; the two
 * opacity helpers change alpha only.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs and stops MT actions on a GameObject, or on the GameObject of a component.
    /// </summary>
    public static class MTActionExtension
    {
        public static MTActionState RunAction(this GameObject target, MTFiniteTimeAction action)
        {
            return MTActionManager.RunActions(target, action);
        }

        /// <summary>
        /// With params, several actions can be started in one call and come back as a single state.
        /// </summary>
        public static MTActionState RunActions(this GameObject target, params MTFiniteTimeAction[] actions)
        {
            return MTActionManager.RunActions(target, actions);
        }

        public static void StopAction(this GameObject target, int tag)
        {
            MTActionManager.StopActionByTag(target, tag);
        }

        public static void StopAllActions(this GameObject target)
        {
            MTActionManager.StopAllActions(target);
        }

        public static MTActionState RunAction(this Component target, MTFiniteTimeAction action)
        {
            return MTActionManager.RunActions(target.gameObject, action);
        }

        public static MTActionState RunActions(this Component target, params MTFiniteTimeAction[] actions)
        {
            return MTActionManager.RunActions(target.gameObject, actions);
        }

        public static void StopAction(this Component target, int tag)
        {
            MTActionManager.StopActionByTag(target.gameObject, tag);
        }

        public static void StopAllActions(this Component target)
        {
            MTActionManager.StopAllActions(target.gameObject);
        }

        /// <summary>
        /// Opacity 0..1, as the fade actions use it.
        /// </summary>
        public static void setOpacity(this GameObject target, float opacity)
        {
            target.SetAlpha(opacity);
        }

        public static void setTextOpacity(this Text text, float opacity)
        {
            // Color is a struct, so the copy is changed and written back; red, green and blue stay
            // as they were.
            Color color = text.color;
            color.a = opacity;
            text.color = color;
        }
    }
}
