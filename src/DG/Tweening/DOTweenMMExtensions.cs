/*
 * Adds DOTween extension methods for SVGRenderer that animate its color through getter and setter
 * lambdas over the given duration.
 */
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenMMExtensions
    {
        public static Tweener DOFade(this SVGRenderer svgRend, float targetAlpha, float duration)
        {
            // ToAlpha changes only the alpha channel, while DOColor below tweens all four
            // channels.
            return DOTween.ToAlpha(() => svgRend.color, (x) => svgRend.color = x, targetAlpha, duration);
        }

        public static Tweener DOColor(this SVGRenderer svgRend, Color targetColor, float duration)
        {
            return DOTween.To(() => svgRend.color, (x) => svgRend.color = x, targetColor, duration);
        }
    }
}
