/*
 * Wraps LeanTween so that each tween started through Launch is recorded in one static dictionary,
 * keyed by the GameObject of the tween's transform. Launch first cancels any tracked tween of the
 * same type on that object, then sets a completion action that removes the new entry again before
 * running the caller's callback. The cancel, query and HasTweenOfType methods read and edit only
 * this dictionary, so tweens created directly with LeanTween are invisible to them. Keys stay in
 * the dictionary with an empty list after their tweens end, because every removal here leaves
 * removeGameObject false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX
{
    /// <summary>
    /// Wrapper of Leantween
    /// </summary>
    public static class Tween
    {
        /// <summary>
        /// Wrapper to add simple object size tween
        /// </summary>
        public static LTDescr LaunchScale(GameObject gameObject, float scaleMultiplier, float time, Action onCompleteCallback = null)
        {
            // The target is the current local scale times the multiplier on every axis, e.g. (2,
            // 2, 1) with multiplier 1.5 becomes (3, 3, 1.5).
            LTDescr result = Tween.LaunchScale(gameObject, gameObject.transform.localScale * scaleMultiplier, time, onCompleteCallback);
            return result;
        }

        /// <summary>
        /// Wrapper to add simple object size tween
        /// </summary>
        public static LTDescr LaunchScale(GameObject gameObject, Vector3 targetScale, float time, Action onCompleteCallback = null)
        {
            LTDescr result = LeanTween.scale(gameObject, targetScale, time);

            // Passing the descriptor through Launch records it and cancels any earlier tracked
            // tween of the same type on this object.
            return Tween.Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Wrapper to add simple rotation in z tween
        /// </summary>
        public static LTDescr LaunchRotationZ(GameObject gameObject, float targetRotation, float time, Action onCompleteCallback = null)
        {
            // targetRotation is handed to rotateAround as the angle around Vector3.forward; the
            // tween is then tracked like the others.
            LTDescr result = LeanTween.rotateAround(gameObject, Vector3.forward, targetRotation, time);
            return Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Wrapper to add simple move tween
        /// </summary>
        public static LTDescr LaunchMove(GameObject gameObject, Vector3 worldPosition, float time, Action onCompleteCallback = null)
        {
            LTDescr result = LeanTween.move(gameObject, worldPosition, time);
            return Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Wrapper to add simple move ui tween
        /// </summary>
        public static LTDescr LaunchMove(RectTransform rectTransform, Vector3 targetPosition, float time, Action onCompleteCallback = null)
        {
            LTDescr result = LeanTween.move(rectTransform, targetPosition, time);
            return Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Wrapper to add simple local move tween
        /// </summary>
        public static LTDescr LaunchMoveLocal(GameObject gameObject, Vector3 worldPosition, float time, Action onCompleteCallback = null)
        {
            LTDescr result = LeanTween.moveLocal(gameObject, worldPosition, time);
            return Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Wrapper to add simple alpha tween
        /// </summary>
        public static LTDescr LaunchAlpha(GameObject gameObject, float targetAlpha, float time, Action onCompleteCallback = null)
        {
            LTDescr result = LeanTween.alpha(gameObject, targetAlpha, time);
            return Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Wrapper to add simple canvasgroup alpha tween
        /// </summary>
        public static LTDescr LaunchAlpha(CanvasGroup canvasGroup, float targetAlpha, float time, Action onCompleteCallback = null)
        {
            LTDescr result = LeanTween.alphaCanvas(canvasGroup, targetAlpha, time);
            return Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Wrapper to add simple value tween
        /// </summary>
        public static LTDescr LaunchValue(GameObject gameObject, float startValue, float endValue, float time, Action onCompleteCallback = null)
        {
            LTDescr result = LeanTween.value(gameObject, startValue, endValue, time);
            return Launch(result, onCompleteCallback);
        }

        /// <summary>
        /// Launch Leantween and hold it in a collection to cancel it later
        /// </summary>
        public static LTDescr Launch(LTDescr descr, Action onCompleteCallback = null)
        {
            // The tween's toggle is off while it is registered and its completion is set, and it
            // is switched back on only at the end of this method.
            descr.toggle = false;
            var go = descr.trans.gameObject;
            if (GameObjectTweens.ContainsKey(go))
            {
                // Walking backwards keeps the indices still to be visited valid when an entry is
                // removed inside the loop.
                int i = GameObjectTweens[go].Count - 1;
                for (; i >= 0; i--)
                {
                    // Replacement is by type only, e.g. launching a second scale tween cancels the
                    // running scale tween on the object but leaves a move tween running.
                    if (GameObjectTweens[go][i].type == descr.type)
                    {
                        LTDescr old = GameObjectTweens[go][i];
                        GameObjectTweens[go][i].toggle = false;
                        if (onCompleteCallback != null)
                        {
                            // The replaced tween is cancelled with its own completion; the new
                            // callback waits for the new tween.
                            LeanTween.cancel(GameObjectTweens[go][i].id, true);
                        }
                        else
                        {
                            LeanTween.cancel(GameObjectTweens[go][i].id, false);
                        }
                        // Cancelling with completion can already have removed the entry and shrunk
                        // the list, so the old tween is removed by reference, not by index.
                        GameObjectTweens[go].Remove(old);
                    }
                }
                // The new descriptor is added only after the loop, so it can never match itself
                // and be cancelled.
                GameObjectTweens[go].Add(descr);
            }
            else
            {
                // This is the first tracked tween for the object, so its list is created here.
                GameObjectTweens.Add(go, new List<LTDescr>());
                GameObjectTweens[go].Add(descr);
            }

            // Removal always runs first; the caller's callback is chained after it with +=, and a
            // null callback leaves only the removal.
            Action onCompleteCallbackAction1 = () =>
            {
                Tween.RemoveFromList(go, descr);
            };
            onCompleteCallbackAction1 += onCompleteCallback;

            if (onCompleteCallbackAction1 != null)
            {
                descr.setOnComplete(onCompleteCallbackAction1);
            }

            descr.toggle = true;

            return descr;
        }

        /// <summary>
        /// Builds an eased, delayed scale tween, launches it (cancelling tracked scale tweens),
        /// then relabels its type as tweenAction. From then on, CancelTween, HasTweenOfType and
        /// later Launch calls match it under tweenAction rather than as a scale tween.
        /// </summary>
        public static LTDescr OnCompleteLaunchTween(GameObject go, Vector3 to, float time, TweenAction tweenAction, LeanTweenType easeType, float delay = 0f)
        {
            LTDescr result = LeanTween.scale(go, to, time).setEase(easeType).setDelay(delay);
            result = Tween.Launch(result);
            result.toggle = false;
            result.type = tweenAction;
            result.toggle = true;
            return result;
        }

        /// <summary>
        /// Same as the Vector3 overload, but the tween is built with scaleX, so the float target is
        /// used for the x scale only.
        /// </summary>
        public static LTDescr OnCompleteLaunchTween(GameObject go, float to, float time, TweenAction tweenAction, LeanTweenType easeType, float delay = 0f)
        {
            LTDescr result = LeanTween.scaleX(go, to, time).setEase(easeType).setDelay(delay);
            result = Tween.Launch(result);
            result.toggle = false;
            result.type = tweenAction;
            result.toggle = true;
            return result;
        }

        /// <summary>
        /// Cancel all tween of a GameObject
        /// </summary>
        public static bool CancelTweensInGameObject(GameObject gameObject, bool callOnComplete = true)
        {
            // Returns false when the object was never tracked or its list is empty; otherwise it
            // cancels every listed tween and returns true.
            if (GameObjectTweens.ContainsKey(gameObject))
            {
                if (GameObjectTweens[gameObject].Count <= 0)
                    return false;

                int i = GameObjectTweens[gameObject].Count - 1;
                for (; i >= 0; i--)
                {
                    LTDescr tween = GameObjectTweens[gameObject][i];
                    LeanTween.cancel(tween.uniqueId, callOnComplete);
                    // When callOnComplete is true, the completion action set by Launch may already
                    // have removed the entry, so the list is checked before removing.
                    if (GameObjectTweens[gameObject].Contains(tween))
                    {
                        Tween.RemoveFromList(gameObject, tween);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the newest matching tween is cancelled, the first one found walking backwards, and
        /// the method returns right away. The extra callback is appended to that tween's onComplete
        /// and so runs alongside the removal action when the tween is cancelled with completion.
        /// </summary>
        public static bool CancelTween(GameObject gameObject, TweenAction actionType, Action callbackAction = null)
        {
            if (GameObjectTweens.Count <= 0)
                return false;

            if (GameObjectTweens.ContainsKey(gameObject))
            {
                int i = GameObjectTweens[gameObject].Count - 1;
                for (; i >= 0; i--)
                {
                    if (GameObjectTweens[gameObject][i].type == actionType)
                    {
                        if (callbackAction != null)
                            GameObjectTweens[gameObject][i]._optional.onComplete += callbackAction;

                        LeanTween.cancel(GameObjectTweens[gameObject][i].id, true);

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the live dictionary itself, so changes made by callers change the tracking.
        /// </summary>
        public static Dictionary<GameObject, List<LTDescr>> TweensDictionary() => GameObjectTweens;

        /// <summary>
        /// Returns the live list or null for an untracked object; an object whose tweens have all
        /// ended gives an empty list instead.
        /// </summary>
        public static List<LTDescr> TweensOfGameObject(GameObject go)
        {
            if (GameObjectTweens.ContainsKey(go))
            {
                return GameObjectTweens[go];
            }
            return null;
        }

        /// <summary>
        /// Cancel tween by id
        /// </summary>
        public static bool CancelTween(GameObject gameObject, int id, bool callOnComplete = false)
        {
            // With the default callOnComplete false, the completion action never runs, so the
            // entry is removed explicitly; if the completion did run, RemoveFromList then simply
            // finds nothing.
            if (GameObjectTweens.Count <= 0)
                return false;

            if (GameObjectTweens.ContainsKey(gameObject))
            {
                int i = GameObjectTweens[gameObject].Count - 1;
                for (; i >= 0; i--)
                {
                    if (GameObjectTweens[gameObject][i].id == id)
                    {
                        LTDescr tween = GameObjectTweens[gameObject][i];
                        LeanTween.cancel(tween.id, callOnComplete);
                        Tween.RemoveFromList(gameObject, tween);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if gameobject has a tween of a certain type
        /// </summary>
        public static bool HasTweenOfType(GameObject gameObject, TweenAction actionType)
        {
            if (GameObjectTweens.Count <= 0)
                return false;

            if (GameObjectTweens.ContainsKey(gameObject))
            {
                int i = GameObjectTweens[gameObject].Count - 1;
                for (; i >= 0; i--)
                {
                    if (GameObjectTweens[gameObject][i].type == actionType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Remove the tween from the collection
        /// </summary>
        static void RemoveFromList(GameObject go, LTDescr tween, bool removeGameObject = false)
        {
            // The GameObject key is dropped only when removeGameObject is set and its list has
            // become empty.
            if (GameObjectTweens.ContainsKey(go))
            {
                if (GameObjectTweens[go].Contains(tween))
                {
                    GameObjectTweens[go].Remove(tween);
                }

                if (removeGameObject)
                {
                    if (GameObjectTweens[go].Count <= 0)
                    {
                        GameObjectTweens.Remove(go);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the collection
        /// </summary>
        public static void ClearDictionary()
        {
            // Only the tracking is cleared; running tweens keep going, and their completion
            // actions later find no key and do nothing.
            GameObjectTweens.Clear();
        }

        /// <summary>
        /// Counts GameObject keys, including keys whose list is empty, not individual tweens.
        /// </summary>
        public static int NumberOfActiveTweens()
        {
            return GameObjectTweens.Count;
        }

        /// <summary>
        /// Collection of active tweens
        /// </summary>
        static Dictionary<GameObject, List<LTDescr>> GameObjectTweens = new Dictionary<GameObject, List<LTDescr>>();
    }
}
