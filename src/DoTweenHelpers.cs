/*
 * Tweens a CanvasGroup's alpha to a target over a duration, using DOTween's getter/setter
 * overload.
 */
using DG.Tweening;
using UnityEngine;

public static class DoTweenHelpers
{
    public static Tween AlphaTo(CanvasGroup canvas_group, float alpha, float duration)
    {
        return DOTween.To(() => canvas_group.alpha, value => canvas_group.alpha = value, alpha, duration);
    }
}
