/*
 * Runs a cooking minigame in which the player drags ingredients into a pot or onto a chef until
 * the chef's target count is reached, then shows a dish built from what went in. A touch begins on
 * an ingredient and spawns a pooled copy, drag updates move it, and release sends it to the pot,
 * to the chef, or lets it fall under physics. Each pot drop raises a per-ingredient count in
 * m_ingredientsInSoup and fills one soup slot. When the count reaches
 * currentTargetNumberOfIngredients, ComputeSoup picks the dominant and secondary ingredients and
 * plays the ending. StartNewGame resets the round, and the target cycles through the configured
 * range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SVGImporter;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.ResourceManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DORVEVO
{
    /// <summary>
    /// Start returns early when the application is not playing, so edit-mode execution does no
    /// setup or touch registration.
    /// </summary>
    [ExecuteInEditMode]
    public class MinigameCookingController : MonoBehaviour, ELLEDEX.Interfaces.ITouchLong, ISoundLoader
    {
        [Header("Main References")] 
        public MinigameCounter minigameCounter;
        public Transform cookingPot;
        public Transform ingredientsFinalPosition;
        public MinigameRewardCoinsSpawner coinsSpawner;
        public Transform chef;
        public Transform chefEatPosition;
        public ParticleSystem particles_IngredientEntered;
        public Explosion particlesFinalCook;
        public GameObject resultDefaultPrefab;
        public Transform thinkingBubblesParent;
        public Button resetButton;
        public SVGRenderer chefNumberSprite;
        /// <summary>
        /// Indexed directly by the target number in SetChefNumberSprite, so it needs an entry at
        /// every index up to the largest target.
        /// </summary>
        public string[] numberResources;
        /// <summary>
        /// MoveIngredientToCookingPot picks one of these at random as the midpoint of the
        /// ingredient's two-leg flight into the pot.
        /// </summary>
        public Transform[] middlePointPositions;

        [Header("Animation")]
        public SkeletonAnimation skeletonAnimation;
        [SpineAnimation(dataField = "skeletonAnimation")]
        public string idleBaseAnim;
        [SpineAnimation(dataField = "skeletonAnimation")] 
        public string idleIngredientSelectedAnim;
        [SpineAnimation(dataField = "skeletonAnimation")]
        public string idleIngredientOnChefAnim;
        [SpineAnimation(dataField = "skeletonAnimation")]
        public string idleIngredientOnPotAnim;
        [SpineAnimation(dataField = "skeletonAnimation")]
        public string actionIngredientToPotAnim;
        [SpineAnimation(dataField = "skeletonAnimation")]
        public string actionIngredientToChefAnim;
        [SpineAnimation(dataField = "skeletonAnimation")]
        public string actionEndingAnim;

        [Header("Params")]
        public bool movingTween;
        public bool computeSoup;

        /// <summary>
        /// The x value is the smallest target and y the largest; both are converted to integers
        /// wherever they are used.
        /// </summary>
        [SerializeField] private Vector2 minMaxNumberOfIngredients = new Vector2(3, 7);
        [SerializeField] private int currentNumberOfIngredients;
        /// <summary>
        /// Overwritten by each StartNewGame from m_receiptNumber, so the inspector value only
        /// matters before the first round.
        /// </summary>
        [SerializeField] private int currentTargetNumberOfIngredients = 3;
        [SerializeField] private float startSoupOffsetYValue = 1;
        [SerializeField] private float targetSoupOffsetYValue = -10;
        [SerializeField] private float insideIngredientUpTweenTime = 1;

        [Header("Soup")]
        [SerializeField] private Transform soupMaterialsParent;
        [SerializeField] private Transform soupLateralNumbersParent;
        /// <summary>
        /// Each entry is a layout for one target count, indexed by target minus the minimum: with
        /// the range 3..7 there are five layouts, and a target of 5 uses entry 2.
        /// </summary>
        [SerializeField] private Transform[] soupMaterialsPositionsAndScalesByNumber;

        [Header("Ingredients")]
        public Ingredient[] ingredients;

        [Serializable]
        public class Ingredient
        {
            [Header("Ingredient")]
            public string name;
            /// <summary>
            /// Reassigned in Start to the entry's position in the ingredients array, so it lines up
            /// with m_ingredientsInSoup.
            /// </summary>
            public int index;
            public Transform transform;
            public Sprite sprite;
            public Material material;
            public GameObject ingredientPrefab;
            /// <summary>
            /// Reused as the cached dish once loaded; when null, AssignResultAndPlayEnding loads it
            /// from the addressable path built from dishPrefabFromResources and stores it here.
            /// </summary>
            public MinigameCookingResult cookingResult;
            public Sprite dishPatternSprite;
            public string pickSound = "minigames/cooking/minigame_cooking";

            [Header("Colors")]
            public Color color1 = Color.white;
            public Color color2 = Color.white;
            public string dishPrefabFromResources = "Prefabs/Minigames/Minigame_Cooking/Cooking_Default_Pattern";

            /// <summary>
            /// The empty name identifies the placeholder ingredient used by ComputeSoup before any
            /// real ingredient is chosen.
            /// </summary>
            public Ingredient()
            {
                name = String.Empty;
                transform = null;
            }
        }
        
        [Serializable]
        public struct IngredientsCountAndName
        {
            public string name;
            public int number;
        }

        [Header("Special Receipts")]
        [SerializeField] private bool useSpecialReceipts = true;
        [SerializeField] private SpecialReceipt[] specialReceipts;

        [Serializable]
        public class SpecialReceipt
        {
            [Serializable]
            public class Condition
            {
                public string ingredientName;

                public enum ConditionType
                {
                    BiggerOrEqualThan,
                    Equal, 
                    SmallerOrEqualThan,
                    /// <summary>
                    /// OnlyContain passes when every other ingredient has a count of zero, whatever
                    /// ingredientNumber is and whether the named one is present.
                    /// </summary>
                    OnlyContain,
                    NotContain
                }
                
                public ConditionType condition;
                public int ingredientNumber;
                
                /// <summary>
                /// Assigned by SpecialReceipt.InConditions just before each evaluation; without it
                /// InCondition returns false.
                /// </summary>
                private MinigameCookingController controller;

                public void SetController(MinigameCookingController controller)
                {
                    this.controller = controller;
                }

                /// <summary>
                /// Reads the controller's current soup counts. receipt stays 0 if no entry has the
                /// given name. Example: with the named ingredient at 2 and nothing else added,
                /// BiggerOrEqualThan 2 gives true, Equal 3 gives false, NotContain gives false and
                /// OnlyContain gives true.
                /// </summary>
                public bool InCondition()
                {
                    if (!controller)
                    {
                        Debug.Log("controller not found! returning false");
                        return false;
                    }
                    
                    var receipt = 0;
                    var hasIngredient = false;
                    var onlyContain = true;
                    
                    for (int i = 0; i < controller.m_ingredientsInSoup.Length; i++)
                    {
                        // Matching is by exact name against the names copied from the ingredients
                        // array in Start.
                        if (controller.m_ingredientsInSoup[i].name.Equals(ingredientName))
                        {
                            receipt = controller.m_ingredientsInSoup[i].number;
                            hasIngredient = receipt > 0;
                        }
                        else if(controller.m_ingredientsInSoup[i].number > 0)
                        {
                            onlyContain = false;
                        }
                    }

                    switch (condition)
                    {
                        case ConditionType.BiggerOrEqualThan:
                            if (receipt >= ingredientNumber) return true;
                            return false;
                        case ConditionType.SmallerOrEqualThan:
                            if (receipt <= ingredientNumber) return true;
                            return false;
                        case ConditionType.Equal:
                            if(receipt == ingredientNumber) return true;
                            return false;
                        case ConditionType.NotContain:
                            if (hasIngredient) return false;
                            return true;
                        case ConditionType.OnlyContain:
                            return onlyContain;
                        default:
                            return false;
                    }
                }
            }

            public string receiptName;
            public string specialReceiptRessourceSpritePath;
            public Condition[] conditions;
            public float scale = 1;
            
            public SpecialReceipt(){}

            /// <summary>
            /// All conditions must hold, so this is a logical AND; a null or empty condition list
            /// counts as not matching.
            /// </summary>
            public bool InConditions(MinigameCookingController controller)
            {
                if (conditions == null || conditions.Length <= 0) return false;
                var inCondition = true;
                
                for (int i = 0; i < conditions.Length; i++)
                {
                    // Each condition gets the controller before it is evaluated, because a
                    // condition has no other way to reach the soup counts.
                    conditions[i].SetController(controller);
                    Debug.Log("condition: "+i + " is: "+ conditions[i].InCondition());
                    if (!conditions[i].InCondition()) inCondition = false;
                }

                return inCondition;
            }
        }

        [Header("Sounds")]
        [SerializeField] private string soundCauldronRattle = "minigames/cooking/minigame_cooking";
        [SerializeField] private string soundCauldronRattleEnd = "minigames/cooking/minigame_cooking";
        [SerializeField] private string soundIngredientFalling = "minigames/cooking/minigame_cooking";
        [SerializeField] private string[] soundsSplash = { "minigames/cooking/minigame_cooking" };
        [SerializeField] private string soundIngredientPlacingToPot = "minigames/cooking/minigame_cooking";
        [SerializeField] private string[] soundsBubbles = { "minigames/cooking/minigame_cooking" };
        [SerializeField] private string soundDishAppereance = "minigames/cooking/minigame_cooking";
        [SerializeField] private string soundDishDiscard = "minigames/cooking/minigame_cooking";
        [SerializeField] private string soundCrabEating = "minigames/cooking/minigame_cooking";
        /// <summary>
        /// Indexed by thinking-bubble child index in SetChefNumberSprite, so it needs at least as
        /// many entries as thinkingBubblesParent has children.
        /// </summary>
        [SerializeField] private string[] soundThinkingBubbles = {"minigames/cooking/minigame_cooking", "minigames/cooking/minigame_cooking", "minigames/cooking/minigame_cooking"};
        
        [Header("Tutorial")] 
        public float showTutorialTime = 3;

        public SpriteRenderer finger;

        public FollowBezierCurve bezierFollower;
        
        [Header("Read Only")]
        [SerializeField] private ChefIdle currentChefIdle;
        [SerializeField] private bool m_inEnding;
        /// <summary>
        /// The target for the next round. It starts at the minimum and StartNewGame advances it by
        /// one, wrapping after the maximum: with 3..7 the rounds ask for 3, 4, 5, 6, 7, 3 and so
        /// on.
        /// </summary>
        private int m_receiptNumber;
        /// <summary>
        /// The pooled ingredient currently held or flying. It is non-null while one is in play, and
        /// that blocks new touches from spawning another.
        /// </summary>
        private GameObject m_spawnedIngredientGO;
        private Ingredient m_selectedIngredient;
        private IngredientsCountAndName[] m_ingredientsInSoup;
        private int m_cookingPotStartOrderInLayer;
        private List<Ingredient> m_patternIngredients = new List<Ingredient>();
        /// <summary>
        /// Accumulates frame time during a drag; OnTouchEnded uses it to tell a quick tap from a
        /// drag.
        /// </summary>
        private float m_ingredientSpawnedTimer;
        private float m_tutorialTimer;
        /// <summary>
        /// True until the first ingredient is picked; that first pick stops the idle pulse on every
        /// ingredient.
        /// </summary>
        private bool m_firstClick = true;
        
        const string kCookingDefaultPatern = "Prefabs/Minigames/Minigame_Cooking/Cooking_Default_Pattern";

        public enum ChefIdle
        {
            basic,
            ingredientSelected,
            onChef,
            onPot
        }
        
        private int m_cookingPotStartSortingLayer;
        private Vector3 m_cookingPotStartPosition;

        private Vector3 m_startingPotScale;
        private Vector3[] m_startingThinkingScales;
        /// <summary>
        /// The pot's looping pulse while an ingredient is held. It is created once per pick and
        /// cancelled on release, which also restores the pot's scale.
        /// </summary>
        private LTDescr m_potTween;
        
        private MinigameCookingResult m_currentResult;

        private void Start()
        {
            if(!Application.isPlaying) return;
            
            // The controller receives touch began, updated and ended callbacks from the touch
            // manager from this point until OnDestroy removes it.
            ELLEDEX.TouchManager.AddTouchListener(this);
            
            if (minigameCounter == null)
            {
                minigameCounter = GetComponentInChildren<MinigameCounter>();
            }

            if (minigameCounter == null)
            {
                minigameCounter = gameObject.AddComponent<MinigameCounter>();
            }

            // The player character is hidden and its touch movement disabled, so drags here only
            // move ingredients.
            if (Manager.PlayerController.Movement != null)
            {
                Manager.PlayerController.Movement.AllowTouchMovement = false;
                Manager.PlayerController.GameObject.SetActive(false);
            }
            
            if (resetButton)
            {
                resetButton.interactable = true;
                resetButton.onClick.AddListener(() =>
                {
                    // Resetting from the button animates the old dish away and starts immediately,
                    // with a delay of zero.
                    StartNewGame(true, 0);
                });

                resetButton.gameObject.SetActive(false);
            }

            // Stored so the pot pulse and its cancellation can return the pot to exactly this
            // scale.
            m_startingPotScale = cookingPot.localScale;

            m_startingThinkingScales = new Vector3[thinkingBubblesParent.childCount];
            for (int i = 0; i < m_startingThinkingScales.Length; i++)
            {
                // The bubbles are shrunk to zero and regrown to these stored scales every time a
                // number is shown.
                m_startingThinkingScales[i] = thinkingBubblesParent.GetChild(i).localScale;
            }

            for (int i = 0; i < ingredients.Length; i++)
            {
                ingredients[i].index = i;
                
                if (ingredients[i].sprite == null)
                {
                    // When no sprite is set, the sprite is taken from the scene object's
                    // SpriteRenderer, and the dish pattern falls back to that sprite as well.
                    ingredients[i].sprite = ingredients[i].transform.GetComponent<SpriteRenderer>().sprite;
                }

                if (ingredients[i].dishPatternSprite == null)
                {
                    ingredients[i].dishPatternSprite = ingredients[i].sprite;
                }
                
                // An endless 15% scale pulse marks the ingredients as pickable until the first
                // click cancels it.
                ELLEDEX.Tween.Launch(LeanTween.scale(ingredients[i].transform.gameObject, ingredients[i].transform.localScale * 1.15f, .5f), null).setEaseInOutSine().setLoopPingPong(-1);
            }

            m_ingredientsInSoup = new IngredientsCountAndName[ingredients.Length];
            for (int i = 0; i < m_ingredientsInSoup.Length; i++)
            {
                // Copies names so special-receipt conditions can look up counts by ingredient
                // name.
                m_ingredientsInSoup[i].name = ingredients[i].name;
            }

            m_cookingPotStartPosition = cookingPot.transform.position;
            m_cookingPotStartOrderInLayer = cookingPot.GetComponent<SVGRenderer>().sortingOrder;
            m_cookingPotStartSortingLayer = SortingLayer.GetLayerValueFromName("Default");
            // The first round asks for the minimum number of ingredients.
            m_receiptNumber = Convert.ToInt32(minMaxNumberOfIngredients.x);

            if (coinsSpawner == null)
            {
                coinsSpawner = GetComponentInChildren<MinigameRewardCoinsSpawner>();
            }

            // The chef's number starts tilted by -15 degrees and then rocks to +15 and back,
            // taking three seconds each way.
            chefNumberSprite.transform.eulerAngles = new Vector3(0, 0, -15f);
            
            ELLEDEX.Tween.Launch(LeanTween.rotateZ(chefNumberSprite.gameObject, 15f, 3).setDelay(.1f).setLoopPingPong(-1).setEaseInOutSine(), null);

            PopulateIngredientsPoolsAndSetResults();
            StartNewGame(false);
        }

        private void Update()
        {
            // The timer only advances while the finger is hidden, nothing is held and no ending is
            // playing; picking an ingredient hides the finger and resets the timer.
            if (finger != null && !finger.gameObject.activeInHierarchy && m_spawnedIngredientGO == null && !m_inEnding)
            {
                m_tutorialTimer += Time.deltaTime;
                if (m_tutorialTimer > showTutorialTime)
                {
                    bezierFollower.ResetFastAnimation();
                    finger.gameObject.SetActive(true);
                }
            }
        }

        private void OnDestroy()
        {
            ELLEDEX.TouchManager.RemoveTouchListener(this);
        }

        /// <summary>
        /// Resets all round state and shows the next target. With time 0 the old result is cleared
        /// at once; otherwise clearing waits in a coroutine while the rest of the reset happens
        /// immediately.
        /// </summary>
        private void StartNewGame(bool animate, float time = 0)
        {
            if (minigameCounter != null)
            {
                minigameCounter.StartNewGame();
            }
            
            if (time == 0)
            {
                ResetMinigameInternal(animate);
            }
            else
            {
                StartCoroutine(ResetMinigameInternalAfterTime(time, animate));
            }
            
            // Clearing this flag lets OnTouchBegan and the tutorial timer work again.
            m_inEnding = false;
            
            // The round's target is set before ResetInsideIngredients, which uses it to choose the
            // soup layout.
            currentTargetNumberOfIngredients = m_receiptNumber;
            SetChefNumberSprite(m_receiptNumber, 1.66f);
            ResetInsideIngredients();
            
            currentNumberOfIngredients = 0;
            m_selectedIngredient = null;

            for (int i = 0; i < m_ingredientsInSoup.Length; i++)
            {
                m_ingredientsInSoup[i].number = 0;
            }

            // The increment happens after the current target has been used, so m_receiptNumber
            // always holds the next round's target.
            m_receiptNumber++;
            if (m_receiptNumber > Convert.ToInt32(minMaxNumberOfIngredients.y))
            {
                m_receiptNumber = Convert.ToInt32(minMaxNumberOfIngredients.x);
            }
            
            PlayChefBaseIdleAnimation();

            // Looked up by scene path only when no button is assigned. A failed lookup is logged
            // and the round goes on without a reset button.
            if (resetButton == null)
            {
                try
                {
                    resetButton = GameObject.Find("MainCanvas/ResetButton").GetComponent<Button>();
                }
                catch
                {
                    Debug.LogError("ResetButton not found!");
                }
            }
            
            // The button stays hidden until the dish has been shown and coins spawned.
            if(resetButton)
                resetButton.gameObject.SetActive(false);

        }

        private void PopulateIngredientsPoolsAndSetResults()
        {
            for (int i = 0; i < ingredients.Length; i++)
            {
                // One instance of each ingredient prefab is pooled ahead of time for the first
                // pick.
                UnityPooler.GameObjectPool.PopulatePool(ingredients[i].ingredientPrefab, 1);
                
                // Dishes already assigned in the scene start hidden and are only shown by the
                // ending.
                if (ingredients[i].cookingResult)
                {
                    ingredients[i].cookingResult.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Bubble i appears after delay + i × 0.25 seconds, each growing for 0.33 seconds with its
        /// own sound. With a delay of 1.66 and three bubbles they start at 1.66, 1.91 and 2.16.
        /// </summary>
        private void SetChefNumberSprite(int number, float delay) 
        {
            chefNumberSprite.vectorGraphics = Resources.Load<SVGAsset>(numberResources[number]);
            
            var chefNumberLoopTime = 0.25f;
            for (int i = 0; i < thinkingBubblesParent.childCount; i++)
            {
                var index = i;
                thinkingBubblesParent.GetChild(i).localScale = ELLEDEX.Constants.Vectors.Zero;

                ELLEDEX.Tween.Launch(
                    LeanTween.scale(thinkingBubblesParent.GetChild(i).gameObject, m_startingThinkingScales[i], .33f)
                        .setEaseInOutSine().setOnStart(() => { ELLEDEX.SoundManager.PlaySound(soundThinkingBubbles[index]); })
                        .setDelay(delay + (i * chefNumberLoopTime)), null);
            }
        }

        /// <summary>
        /// Shrinks the bubbles in the same staggered order they appeared, starting after the given
        /// delay.
        /// </summary>
        private void HideChefNumberSprite(float delay)
        {
            var chefNumberLoopTime = 0.25f;
            for (int i = 0; i < thinkingBubblesParent.childCount; i++)
            {
                ELLEDEX.Tween.Launch(
                    LeanTween.scale(thinkingBubblesParent.GetChild(i).gameObject, ELLEDEX.Constants.Vectors.Zero, .33f)
                        .setEaseInOutSine().setDelay(delay + (i * chefNumberLoopTime)), null);
            }
        }

        /// <summary>
        /// Every soup slot is hidden and its material offset set back to the start value. Only the
        /// first target-count slots are moved to the layout chosen by target minus minimum. The
        /// lateral number child at that same index is the only one left active: a target of 4 with
        /// a minimum of 3 shows child 1.
        /// </summary>
        private void ResetInsideIngredients()
        {
            var minNumber = Convert.ToInt16(minMaxNumberOfIngredients.x);
            for (int i = 0; i < soupMaterialsParent.childCount; i++)
            {
                if (i < currentTargetNumberOfIngredients)
                {
                    soupMaterialsParent.GetChild(i).position =
                        soupMaterialsPositionsAndScalesByNumber[currentTargetNumberOfIngredients - minNumber]
                            .GetChild(i).position;

                    soupMaterialsParent.GetChild(i).localScale =
                        soupMaterialsPositionsAndScalesByNumber[currentTargetNumberOfIngredients - minNumber]
                            .GetChild(i).localScale;
                }

                soupMaterialsParent.GetChild(i).GetComponent<SetMaterialOffset>().SetYOffset(startSoupOffsetYValue);
                soupMaterialsParent.GetChild(i).gameObject.SetActive(false);
            }

            for (int i = 0; i < soupLateralNumbersParent.childCount; i++)
            {
                soupLateralNumbersParent.GetChild(i).gameObject
                    .SetActive(i.Equals(currentTargetNumberOfIngredients - minNumber));
            }
        }

        /// <summary>
        /// A quick tap sends the ingredient straight to the pot. Otherwise a circle cast of radius
        /// 1 around the ingredient decides, and the first relevant hit in the returned order wins:
        /// the pot leads to the pot, the chef leads to the chef, and no hit lets it fall.
        /// </summary>
        private void AnimateSpawnedIngredientOnTouchEnded(bool autoplaceToCookingPot, float velocityXScreen = 0, float velocityYScreen = 0)
        {
            if (m_selectedIngredient.transform == null)
            {
                return;
            }
            
            if (autoplaceToCookingPot)
            {
                Debug.Log("autoplacement");
                MoveIngredientToCookingPot();
            }
            else
            {
                bool foundTarget = false;
                RaycastHit2D[] hits = Physics2D.CircleCastAll(m_spawnedIngredientGO.transform.position, 1, Vector2.zero);
                for (int i = 0; i < hits.Length; i++)
                {
                    Debug.Log("hit: "+hits[i].collider.name);
                    if (hits[i].transform.Equals(cookingPot))
                    {
                        foundTarget = true;
                        break;
                    }
                    if (hits[i].transform.Equals(chef))
                    {
                        MoveIngredientToChef();
                        return;
                    }
                }

                if (foundTarget)
                {
                    MoveIngredientToCookingPot();
                }
                else
                {
                    ReleaseSpawnedObjectWithoutTouchingAnything(velocityXScreen, velocityYScreen);
                }
            }
        }

        /// <summary>
        /// The field is cleared only if it still refers to this object, so a newer ingredient
        /// spawned in the meantime is not lost.
        /// </summary>
        private IEnumerator ReleaseSpawnedIngredientAfterTime(GameObject go, float time)
        {
            yield return new WaitForSeconds(time);
            UnityPooler.GameObjectPool.Release(go);
            
            if (m_spawnedIngredientGO != null && go.Equals(m_spawnedIngredientGO))
            {
                m_spawnedIngredientGO = null;
            }
        }

        /// <summary>
        /// The counts rise as soon as the flight starts, but the soup slot and the end-of-round
        /// check wait until the flight completes. The flight first goes to a random midpoint in 0.4
        /// seconds, then waits 0.25 seconds and takes another 0.4 seconds to the final position,
        /// while spinning 600 degrees over one second.
        /// </summary>
        private void MoveIngredientToCookingPot()
        {
            var middle = middlePointPositions[Random.Range(0, middlePointPositions.Length)];
            currentNumberOfIngredients++;

            m_ingredientsInSoup[m_selectedIngredient.index].number++;
            
            movingTween = true;

            ELLEDEX.SoundManager.PlaySound(soundIngredientPlacingToPot);
            PlayChefIngredientToPotActionAnimation();
            
            ELLEDEX.Tween.Launch(
                LeanTween.rotateAround(m_spawnedIngredientGO, Vector3.forward, 600, 1f).setEaseInOutSine(),
                null);
            
            ELLEDEX.Tween.Launch(LeanTween.move(m_spawnedIngredientGO, middle.position, .4f)
                .setEaseInQuart().setEaseOutSine(), () =>
            {
                ELLEDEX.Tween.Launch(LeanTween.move(m_spawnedIngredientGO, ingredientsFinalPosition.position, .4f).setDelay(.25f).setEaseInOutSine(),
                    () =>
                    {
                        // Closes over the field, so it uses whichever ingredient is selected when
                        // the flight ends; new picks stay blocked until the object is released.
                        OnPotConsumesIngredient(m_selectedIngredient);
                    });
            });
        }

        private void MoveIngredientToChef()
        {
            ELLEDEX.Tween.Launch(
                LeanTween.rotateAround(m_spawnedIngredientGO, Vector3.forward, -720, 1.5f).setEaseInOutSine(),
                null);

            // Throws the ingredient 4 to 8 units right and -4 to 6 units up from where it was
            // dropped before the chef eats it; this path does not change any count.
            var vector = m_spawnedIngredientGO.transform.position;
            vector.x += Random.Range(4f, 8f);
            vector.y += Random.Range(-4f, 6f);

            ELLEDEX.SoundManager.PlaySoundWithDelay(soundCrabEating, .75f);
            
            ELLEDEX.Tween.Launch(LeanTween.move(m_spawnedIngredientGO, vector, .5f)
                .setEaseInQuart().setOnStart(PlayChefEatingSound).setEaseOutSine(), ChefEatsIngredient);
        }
        
        /// <summary>
        /// Shrinks and moves the ingredient into the chef's mouth over 0.5 seconds after a
        /// 0.25-second delay, then releases it through OnChefAteIngredient.
        /// </summary>
        private void ChefEatsIngredient()
        {
            PlayChefIngredientToChefActionAnimation();
            
            ELLEDEX.Tween.Launch(
                LeanTween.scale(m_spawnedIngredientGO, Vector3.zero, .5f).setDelay(.25f),
                null);
                
            ELLEDEX.Tween.Launch(
                    LeanTween.move(m_spawnedIngredientGO, chefEatPosition.position, .5f), OnChefAteIngredient)
                .setDelay(.25f).setEaseInOutSine();
        }

        /// <summary>
        /// The screen-space release velocity is turned into a world vector by subtracting the world
        /// point of the screen origin, which removes the camera offset. That vector becomes the
        /// rigidbody's velocity, with a random spin.
        /// </summary>
        private void ReleaseSpawnedObjectWithoutTouchingAnything(float velocityXScreen, float velocityYScreen)
        {
            ELLEDEX.SoundManager.PlaySound(soundIngredientFalling);
            
            Vector3 camInitPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
            Vector3 pointerInitPos = Camera.main.ScreenToWorldPoint(new Vector3(velocityXScreen, velocityYScreen, 0));
            Vector3 totalPos = pointerInitPos - camInitPos;
            
            Rigidbody2D rb = m_spawnedIngredientGO.GetComponent<Rigidbody2D>();
            if (rb == null) rb = m_spawnedIngredientGO.AddComponent<Rigidbody2D>();
            rb.bodyType = RigidbodyType2D.Dynamic;
            rb.velocity = totalPos;
            rb.angularVelocity = Random.Range(400f, 1000f);

            var go = m_spawnedIngredientGO;
            // The field is cleared at once so a new ingredient can be picked while this one falls.
            // The object itself goes back to the pool after three seconds.
            m_spawnedIngredientGO = null;
            StartCoroutine(ReleaseSpawnedIngredientAfterTime(go, 3));
        }

        /// <summary>
        /// The n-th ingredient added fills soup slot n-1: the first fills slot 0 and the third
        /// fills slot 2. The slot takes the ingredient's material and tweens its Y offset from the
        /// start value to the target value.
        /// </summary>
        private void SetInsideIngredient(Ingredient ingredient)
        {
            var number = Mathf.Clamp(currentNumberOfIngredients - 1, 0,
                (int) Convert.ToInt16(minMaxNumberOfIngredients.y));

            soupMaterialsParent.GetChild(number).GetComponent<Renderer>().material = ingredient.material;

            soupMaterialsParent.GetChild(number).GetComponent<SetMaterialOffset>()
                .TweenYOffset(startSoupOffsetYValue, targetSoupOffsetYValue, insideIngredientUpTweenTime, 0);
            
            soupMaterialsParent.GetChild(number).gameObject.SetActive(true);
            
        }

        /// <summary>
        /// Picks the dominant ingredient by count, then the largest among the rest, using the same
        /// highest-index-wins tie rule. The rest are collected into the pattern list. Example with
        /// counts [2,1,0,2] by index: first is index 3, second is index 0 (2 beats 1), and the
        /// pattern holds index 1 then index 0.
        /// </summary>
        private void ComputeSoup()
        {
            // Setting this blocks further touches and the tutorial finger until the next
            // StartNewGame.
            m_inEnding = true;
            
            var firstIngredient = new Ingredient();
            var secondIngredient = new Ingredient();

            var currentNumber = 0;
            
            var secondNumber = 0;

            // The scan runs from the last ingredient to the first with a strict greater-than, so
            // on a tie the ingredient with the highest index wins. If every count is zero,
            // firstIngredient stays the empty placeholder.
            for (int i = m_ingredientsInSoup.Length-1; i >= 0; i--)
            {
                if (m_ingredientsInSoup[i].number > currentNumber)
                {
                    currentNumber = m_ingredientsInSoup[i].number;
                    firstIngredient = ingredients[i];
                }
            }
            
            for (int i = m_ingredientsInSoup.Length-1; i >= 0; i--)
            {
                if(firstIngredient.index.Equals(i)) continue;
                
                if (m_ingredientsInSoup[i].number > secondNumber)
                {
                    secondNumber = m_ingredientsInSoup[i].number;
                    secondIngredient = ingredients[i];
                }
            }

            // When only one ingredient type was used, the second stays the empty placeholder and
            // is replaced by the first, so the dish colours come from that ingredient.
            if (string.IsNullOrEmpty(secondIngredient.name)) secondIngredient = firstIngredient;

            m_patternIngredients.Clear();
            for (int i = m_ingredientsInSoup.Length-1; i >= 0; i--)
            {
                if(firstIngredient.index.Equals(i)) continue;

                if (m_ingredientsInSoup[i].number > 0)
                {
                    m_patternIngredients.Add(ingredients[i]);
                }
            }

            // With a single ingredient type nothing else is counted, so the pattern falls back to
            // the first ingredient twice.
            if (m_patternIngredients.Count <= 0)
            {
                m_patternIngredients.Add(firstIngredient);
                m_patternIngredients.Add(secondIngredient);
            }
            
            AssignResultAndPlayEnding(firstIngredient, secondIngredient);
        }

        private void AssignResultAndPlayEnding(Ingredient firstIngredient, Ingredient secondIngredient)
        {
            // The secondary ingredient supplies the dish colours, while the first ingredient
            // decides which dish prefab is used.
            var result = firstIngredient.cookingResult;
            
            if(result == null)
            {
                // The asset key is built from a fixed prefix, the ingredient's resource path and a
                // .prefab suffix.
                var dishResource = "Underwater/Addressable_Resources/"+firstIngredient.dishPrefabFromResources+".prefab";
                ELLEDEX.AddressablesManager.LoadAsset<GameObject>(dishResource, op =>
                {
                    if (op.Status == AsyncOperationStatus.Succeeded)
                    {
                        result = Instantiate(op.Result).GetComponent<MinigameCookingResult>();
                        // The spawned dish is cached on the ingredient, so later rounds with the
                        // same dominant ingredient reuse it without loading again.
                        firstIngredient.cookingResult = result;
                        m_currentResult = result;
                        m_currentResult.gameObject.SetActive(false);
                        m_currentResult.Init(secondIngredient.color1, secondIngredient.color2, m_patternIngredients);

                        LaunchEndingAnimation();
                    }
                    else
                    {
                        Debug.LogError("Result not found!");
                        // A failed load skips the ending and starts a fresh round without
                        // animation.
                        StartNewGame(false);
                    }
                });
            }
            else
            {
                m_currentResult = result;
                m_currentResult.gameObject.SetActive(false);
                m_currentResult.Init(secondIngredient.color1, secondIngredient.color2, m_patternIngredients);

                LaunchEndingAnimation();
            }
        }
        
        private void LaunchEndingAnimation()
        {
            if (m_currentResult == null)
            {
                Debug.LogError("this is wrong in everyway, no result found!");
                return;
            }
            
            m_currentResult.ResetToFirstPosition();

            PlayChefEndingAnimation();

            HideChefNumberSprite(.5f);
            
            // The pot is drawn one order above the result background, so it stays visible while
            // the background fades in over it.
            SetCookingPotOrderInLayer(m_currentResult.background.GetComponent<SpriteRenderer>().sortingOrder+1, m_currentResult.background.GetComponent<SpriteRenderer>().sortingLayerID);
            
            ELLEDEX.Tween.Launch(LeanTween.alpha(m_currentResult.background.gameObject, .66f, 1).setEaseInOutSine().setDelay(1.25f),
                null);

            // After 2.5 seconds the pot rocks 5 degrees back and forth for four ping-pong loops.
            // ShowFinalDish runs when the rocking completes.
            LeanTween.rotateZ(cookingPot.gameObject, cookingPot.eulerAngles.z + 5f, 0.033f).setDelay(2.5f)
                .setOnStart(()=> { ELLEDEX.SoundManager.PlaySound(soundCauldronRattleEnd); })
                .setEaseInOutSine().setLoopPingPong(4).setOnComplete(ShowFinalDish);
        }
        
        private void ShowFinalDish()
        {
            if (particlesFinalCook != null)
            {
                particlesFinalCook.Play();
                ELLEDEX.SoundManager.PlayRandomSound(soundsBubbles);
            }

            ELLEDEX.SoundManager.PlaySoundWithDelay(soundDishAppereance, .15f);
            StartCoroutine(SetResetButtonInteractableAfterTimeAndSpawnCoins(1));
            // The dish appears 0.15 seconds after the rattle ends, and at the same moment the pot
            // drops back to its starting sorting so the dish draws over it.
            m_currentResult.ShowFinalDishAfterTime(.15f);
            StartCoroutine(SetPotLayerToBackAfterTime(.15f));
        }

        /// <summary>
        /// The reset button is revealed and coins are spawned one second after the dish appears.
        /// </summary>
        private IEnumerator SetResetButtonInteractableAfterTimeAndSpawnCoins(float time)
        {
            yield return new WaitForSeconds(time);
            if(resetButton)
                resetButton.gameObject.SetActive(true);
            
            if(coinsSpawner)
                coinsSpawner.SpawnRewardCoins();
        }

        private IEnumerator SetPotLayerToBackAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            SetCookingPotOrderInLayer(m_cookingPotStartOrderInLayer, m_cookingPotStartSortingLayer);
        }
        
        private IEnumerator ResetMinigameInternalAfterTime(float seconds, bool animate, UnityEngine.Events.UnityAction onFinished = null)
        {
            yield return new WaitForSeconds(seconds);
            ResetMinigameInternal(animate, onFinished);
        }

        /// <summary>
        /// The animated path fades the background, spins the dish and slides it 30 units left
        /// before destroying it. Only the non-animated path restores the pot's sorting and position
        /// and invokes onFinished.
        /// </summary>
        private void ResetMinigameInternal(bool animate, UnityEngine.Events.UnityAction onFinished = null)
        {
            if (animate)
            {
                if (m_currentResult != null)
                {
                    ELLEDEX.Tween.Launch(
                        LeanTween.alpha(m_currentResult.background.gameObject, 0f, .66f).setEaseInOutSine(), null);
                    
                    ELLEDEX.Tween.Launch(
                        LeanTween.rotateAround(m_currentResult.tweenParent.gameObject, Vector3.forward, 360, 1f).setDelay(0.5f)
                            .setEaseInOutSine(), null);

                    ELLEDEX.Tween.Launch(
                        LeanTween.moveLocalX(m_currentResult.tweenParent.gameObject, -30f, 1.01f).setDelay(.5f)
                            .setOnStart(PlayDishDiscardedSound).setEaseInOutSine(), DestroyCurrentResult);
                }
            }
            else
            {
                if (m_currentResult != null)
                {
                    DestroyCurrentResult();
                }
                SetCookingPotOrderInLayer(m_cookingPotStartOrderInLayer, m_cookingPotStartSortingLayer);
                cookingPot.transform.position = m_cookingPotStartPosition;
                
                if(onFinished != null)
                    onFinished();
            }
        }
        
        /// <summary>
        /// The lateral number renderers that have a mesh renderer are placed one order above the
        /// pot, so the numbers stay on top of it in any layer.
        /// </summary>
        private void SetCookingPotOrderInLayer(int orderInLayer, int sortingLayerID)
        {
            var renderer = cookingPot.GetComponent<SVGRenderer>();
            renderer.sortingOrder = orderInLayer;
            renderer.sortingLayerID = sortingLayerID;

            for (int i = 0; i < soupLateralNumbersParent.childCount; i++)
            {
                for (int j = 0; j < soupLateralNumbersParent.GetChild(i).childCount; j++)
                {
                    renderer = null;
                    renderer = soupLateralNumbersParent.GetChild(i).GetChild(j).GetComponent<SVGRenderer>();
                    if (renderer != null && renderer.meshRenderer != null)
                    {
                        renderer.sortingOrder = orderInLayer + 1;
                        renderer.sortingLayerID = sortingLayerID;
                    }
                }
            }
        }

        /// <summary>
        /// Optional particles and a short pot shake play, then the ingredient moves to the Default
        /// sorting layer and returns to the pool after 0.2 seconds.
        /// </summary>
        private void ConsumeSpawnedIngredientWithAnimation(ParticleSystem particles, bool moveCookingPot)
        {
            if (particles != null)
            {
                particles.Play();
            }

            if (moveCookingPot)
            {
                ELLEDEX.Tween.Launch(
                    LeanTween.rotateZ(cookingPot.gameObject, cookingPot.eulerAngles.z + 3f, 0.026f)
                        .setEaseInOutSine()
                        .setLoopPingPong(4), null);
            }
            
            m_spawnedIngredientGO.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
            
            StartCoroutine(ReleaseSpawnedIngredientAfterTime(m_spawnedIngredientGO, .2f));
        }

        private void OnChefAteIngredient()
        {
            ConsumeSpawnedIngredientWithAnimation(null, false);
        }

        private void OnPotConsumesIngredient(Ingredient ingredient)
        {
            ELLEDEX.SoundManager.PlayRandomSound(soundsBubbles);
            ELLEDEX.SoundManager.PlayRandomSoundWithDelay(soundsSplash, .33f);
            ELLEDEX.SoundManager.PlaySound(soundCauldronRattle); 
            
            SetInsideIngredient(ingredient);
            ConsumeSpawnedIngredientWithAnimation(particles_IngredientEntered, true);
            movingTween = false;
            
            // The round ends once the pot has received at least the target number; ingredients
            // given to the chef do not count.
            if (currentNumberOfIngredients >= currentTargetNumberOfIngredients)
            {
                ComputeSoup();
            }
        }
        
        /// <summary>
        /// The result object is only moved far away and deactivated; it stays cached on its
        /// ingredient for reuse.
        /// </summary>
        private void DestroyCurrentResult()
        {
            m_currentResult.transform.position = ELLEDEX.Constants.Vectors.Far;
            m_currentResult.gameObject.SetActive(false);
            m_currentResult = null;
        }

        private void PlayDishDiscardedSound()
        {
            ELLEDEX.SoundManager.PlaySound(soundDishDiscard);
        }

        private void PlayChefEatingSound()
        {
            ELLEDEX.SoundManager.PlaySound(soundIngredientPlacingToPot);
        }
        
        /// <summary>
        /// Spawns a pooled copy at the picked ingredient. The copy grows to 1.5× while the source
        /// hides at zero scale and regrows after 0.7 seconds. The copy's rigidbody is made
        /// kinematic so it follows the finger instead of physics. The first call also stops the
        /// idle pulse and sets every ingredient to unit scale.
        /// </summary>
        private GameObject InstantiateIngredientSpawner(Ingredient ingredient)
        {
            if (m_firstClick)
            {
                for (int i = 0; i < ingredients.Length; i++)
                {
                    ELLEDEX.Tween.CancelTweensInGameObject(ingredients[i].transform.gameObject);
                    ingredients[i].transform.localScale = ELLEDEX.Constants.Vectors.One;
                }
                
                m_firstClick = false;
            }
            
            finger.gameObject.SetActive(false);
            m_tutorialTimer = 0;
            
            PlayChefIngredientSelectedIdleAnimation();
            ELLEDEX.SoundManager.PlaySound(ingredient.pickSound);

            Vector3 vector = ELLEDEX.Constants.Vectors.One;
            GameObject newIngredient = UnityPooler.GameObjectPool.Get(ingredient.ingredientPrefab);
            newIngredient.transform.position = ingredient.transform.position;
            newIngredient.transform.rotation = ingredient.transform.rotation;
            newIngredient.transform.localScale = vector;
            newIngredient.GetComponent<SpriteRenderer>().sortingLayerName = JALRITO.Constants.SortingLayer.Foreground.ToString();

            Rigidbody2D rigidbody = newIngredient.GetComponent<Rigidbody2D>();
            if (rigidbody)
            {
                rigidbody.bodyType = RigidbodyType2D.Kinematic;
            }

            ELLEDEX.Tween.Launch(LeanTween.scale(newIngredient, vector * 1.5f, .5f), null).setEaseInOutSine();
            ingredient.transform.localScale = Vector3.zero;
            
            ELLEDEX.Tween.Launch(LeanTween.scale(ingredient.transform.gameObject, vector, 1).setEaseInOutSine().setDelay(.7f),
                null);

            if (m_potTween == null)
            {
                m_potTween = LeanTween.scale(cookingPot.gameObject, m_startingPotScale*1.15f, .5f).setEaseInOutSine()
                    .setLoopPingPong(-1);
            }

            return newIngredient;
        }

        /// <summary>
        /// The closest-so-far limit starts at 100 and shrinks with every hit, ingredient or not,
        /// that measures closer. The method returns on the first qualifying hit that is an
        /// ingredient. A nearer non-ingredient hit earlier in the array can therefore cause a later
        /// ingredient hit to be skipped.
        /// </summary>
        bool FindIngredientFromHits(RaycastHit2D[] hits, out Ingredient selectedIngredient)
        {
            float minDistance = 100;
            selectedIngredient = null;
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit2D hit = hits[i];
                if (hit.transform != null && minDistance > Vector3.Distance(hit.point, hit.transform.position))
                {
                    minDistance = Vector3.Distance(hit.point, hit.transform.position);
                    for (int j = 0; j < ingredients.Length; j++)
                    {
                        if (ingredients[j].transform.Equals(hit.transform))
                        {
                            selectedIngredient = ingredients[j];
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void PlayChefBaseIdleAnimation()
        {
            currentChefIdle = ChefIdle.basic;
            skeletonAnimation.AnimationState.SetAnimation(0, idleBaseAnim, true);
        }

        public void PlayChefOnChefIdleAnimation()
        {
            currentChefIdle = ChefIdle.onChef;
            skeletonAnimation.AnimationState.SetAnimation(0, idleIngredientOnChefAnim, true);
        }
        
        public void PlayChefOnPotIdleAnimation()
        {
            currentChefIdle = ChefIdle.onPot;
            skeletonAnimation.AnimationState.SetAnimation(0, idleIngredientOnPotAnim, true);
        }
        
        public void PlayChefIngredientSelectedIdleAnimation()
        {
            currentChefIdle = ChefIdle.ingredientSelected;
            skeletonAnimation.AnimationState.SetAnimation(0, idleIngredientSelectedAnim, true);
        }
        
        /// <summary>
        /// The one-shot action plays first; the looping base idle is queued with a zero delay, so
        /// it starts when the action finishes.
        /// </summary>
        public void PlayChefEndingAnimation()
        {
            skeletonAnimation.AnimationState.SetAnimation(0, actionEndingAnim, false);
            skeletonAnimation.AnimationState.AddAnimation(0, idleBaseAnim, true, 0);
        }

        public void PlayChefIngredientToPotActionAnimation()
        {
            skeletonAnimation.AnimationState.SetAnimation(0, actionIngredientToPotAnim, false);
            skeletonAnimation.AnimationState.AddAnimation(0, idleBaseAnim, true, 0);
        }
        
        /// <summary>
        /// Unlike the other actions this one loops, and the base idle is queued with a delay of 2,
        /// so the chef keeps eating for a while.
        /// </summary>
        public void PlayChefIngredientToChefActionAnimation()
        {
            skeletonAnimation.AnimationState.SetAnimation(0, actionIngredientToChefAnim, true);
            skeletonAnimation.AnimationState.AddAnimation(0, idleBaseAnim, true, 2);
        }

        #region TouchInterface


        /// <summary>
        /// Touches are rejected while an ingredient is in play or the ending runs. The long touch
        /// is also force-ended when nothing pickable lies within the radius-1 circle around the
        /// touch.
        /// </summary>
        public void OnTouchBegan(Vector3 worldPos)
        {
            if (m_spawnedIngredientGO != null || m_inEnding)
            {
                ConsoleProDebug.LogToFilter("already a selected spawned ingredient", "Debug");
                ELLEDEX.TouchManager.Instance.ForceEndLongTouch();
                return;
            }
            
            m_ingredientSpawnedTimer = 0;
            
            // find the nearest child object to the click with SpriteRenderer
            RaycastHit2D[] hits = Physics2D.CircleCastAll(worldPos, 1, Vector2.zero);

            if (FindIngredientFromHits(hits, out m_selectedIngredient))
            {
                m_spawnedIngredientGO = InstantiateIngredientSpawner(m_selectedIngredient);
            }
            else
            {
                ELLEDEX.TouchManager.Instance.ForceEndLongTouch();
            }
        }

        /// <summary>
        /// The chef pose follows the finger: within 5 units of the pot it shows the pot idle,
        /// within 5 of the chef the chef idle, and otherwise the held idle. The pot is checked
        /// first, so it wins when both are in range.
        /// </summary>
        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (m_spawnedIngredientGO == null) return;

            m_ingredientSpawnedTimer += Time.deltaTime;

            if (Vector2.Distance(worldPos, cookingPot.position) < 5)
            {
                if (!currentChefIdle.Equals(ChefIdle.onPot))
                {
                    PlayChefOnPotIdleAnimation();
                }
            }
            else if (Vector2.Distance(worldPos, skeletonAnimation.transform.position) < 5)
            {
                if (!currentChefIdle.Equals(ChefIdle.onChef))
                {
                    PlayChefOnChefIdleAnimation();
                }
            }
            else if(!currentChefIdle.Equals(ChefIdle.ingredientSelected))
            {
                PlayChefIngredientSelectedIdleAnimation();
            }
            
            // Keeps the ingredient's own depth so only its X and Y follow the finger.
            worldPos.z = m_spawnedIngredientGO.transform.position.z;
            m_spawnedIngredientGO.transform.position = worldPos;
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (m_spawnedIngredientGO == null || m_selectedIngredient == null) return;
            
            if (m_potTween != null)
            {
                LeanTween.cancel(m_potTween.uniqueId);
                m_potTween = null;
                cookingPot.localScale = m_startingPotScale;
            }
            
            // Holds shorter than a quarter second count as taps and auto-place the ingredient into
            // the pot.
            if (m_ingredientSpawnedTimer < .25f)
            {
                AnimateSpawnedIngredientOnTouchEnded(true);
            }
            else
            {
                AnimateSpawnedIngredientOnTouchEnded(false, velocityXScreen, velocityYScreen);
            }

            m_ingredientSpawnedTimer = 0;
        }
        #endregion
        
        /// <summary>
        /// Sound paths are played directly through the sound manager by path, so no preloading or
        /// unloading happens here.
        /// </summary>
        public void LoadSounds()
        {
        }

        public void UnloadSounds()
        {
        }

        public bool KeepSounds()
        {
            return false;
        }
    }
}
