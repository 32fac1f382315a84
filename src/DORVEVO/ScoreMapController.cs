/*
 * Places a random number of pooled coins on the map, and makes one randomly chosen primary and one
 * secondary spine animation each release a burst of coins once. The Start coroutine uses this
 * object's children as candidate spots. It shuffles them, clamps the coin range to the child
 * count, waits for the pool to supply a coin, places coins, hooks the chosen animations' events
 * and then deactivates this GameObject. The handlers stay subscribed on the animation objects
 * after deactivation and are removed only in OnDestroy.
 */
using UnityEngine;
using ELLEDEX;

namespace DORVEVO
{
    public class ScoreMapController : MonoBehaviour
    {
        public SpineAnimationBase[] primaryAnimationsCoinSpawners;
        public SpineAnimationBase[] secondaryAnimationsCoinSpawners;
        /// <summary>
        /// Keys passed to the MapPoolableObjects pool.
        /// </summary>
        const string COIN = "coin";
        const string COIN_SPAWNER = "coin_spawner";

        [HeaderAttribute("Read Only")]
        [SerializeField]
        private bool m_primaryCoinsConsumed;
        [SerializeField]
        private SpineAnimationBase m_primaryRandomAnimation;
        [SerializeField]
        private bool m_secondaryCoinsConsumed;
        [SerializeField]
        private SpineAnimationBase m_secondaryRandomAnimation;

        /// <summary>
        /// Bounds for the number of coins placed at children. Start clamps them, and the upper
        /// bound is exclusive.
        /// </summary>
        public Vector2 randomMinMaxCoinsInMap = new Vector2(1, 10);
        public Vector2 randomMinMaxCoinsInPrimarySpawner = new Vector2(2, 3);
        public Vector2 randomMinMaxCoinsInSecondarySpawner = new Vector2(2, 3);

        private System.Collections.IEnumerator Start()
        {
            // Gives each child a random sibling index, so the first children used below as coin
            // spots are a random selection.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).SetSiblingIndex(Random.Range(0, transform.childCount));
            }

            // With 10 children and (1,10), x stays 1 (range 0–8) and y becomes 9 (range 1–9).
            // Convert.ToInt16 rounds, and Random.Range on ints excludes the maximum, so 1 to 8
            // coins. Keeping y at most childCount − 1 keeps the child index in the loop in range.
            randomMinMaxCoinsInMap.x = Mathf.Clamp(randomMinMaxCoinsInMap.x, 0, transform.childCount - 2);
            randomMinMaxCoinsInMap.y = Mathf.Clamp(randomMinMaxCoinsInMap.y, randomMinMaxCoinsInMap.x, transform.childCount - 1);

            int random = Random.Range(System.Convert.ToInt16(randomMinMaxCoinsInMap.x), System.Convert.ToInt16(randomMinMaxCoinsInMap.y));

            // Without the pool, nothing is placed or hooked and the object stays active.
            if (Singleton<MapPoolableObjects>.Instance == null)
            {
                yield break;
            }

            GameObject coinGO = Singleton<MapPoolableObjects>.Instance.Get(COIN);
            int count = 0;
            bool spawnCoins = true;
            // Retries the pool for up to about 300 frames. If it never returns a coin, no coins
            // are placed. The coin taken here goes back to the pool, and the loop below takes the
            // ones it places.
            while (coinGO == null && spawnCoins)
            {
                coinGO = Singleton<MapPoolableObjects>.Instance.Get(COIN); 
                count++;
                if (count > 300)
                {
                    spawnCoins = false;
                }
                yield return null;
            }
            Singleton<MapPoolableObjects>.Instance.Release(coinGO);

            if (spawnCoins == true)
            {
                ScoreAdder script = null;
                // Coin i goes to child i. A coin the pool can't supply, or one without ScoreAdder,
                // is skipped and not retried.
                for (int i = 0; i < random; i++)
                {
                    coinGO = Singleton<MapPoolableObjects>.Instance.Get(COIN);
                    if (coinGO)
                    {
                        script = coinGO.GetComponent<ScoreAdder>();
                        if (script != null)
                        {
                            script.transform.position = transform.GetChild(i).position;
                            script.Init(-1, null, true);
                        }
                    }
                    script = null;
                }
            }

            if (primaryAnimationsCoinSpawners != null && primaryAnimationsCoinSpawners.Length > 0)
            {
                // One primary spawner is picked at random; it fires when its primary animation
                // finishes.
                m_primaryRandomAnimation = primaryAnimationsCoinSpawners[Random.Range(0, primaryAnimationsCoinSpawners.Length)];
                if (m_primaryRandomAnimation)
                {
                    m_primaryRandomAnimation.onThisPrimaryAnimationFinished += SpawnPrimaryCoins;
                }
            }

            if (secondaryAnimationsCoinSpawners != null && secondaryAnimationsCoinSpawners.Length > 0)
            {
                // One secondary spawner is picked at random; it fires when its secondary animation
                // starts.
                m_secondaryRandomAnimation = secondaryAnimationsCoinSpawners[Random.Range(0, secondaryAnimationsCoinSpawners.Length)];
                if (m_secondaryRandomAnimation)
                {
                    m_secondaryRandomAnimation.onThisSecondaryAnimationStarted += SpawnSecondaryCoins;
                }
            }

            // Setup is done, so the object turns itself off. The subscribed handlers still run
            // when the animations raise their events.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (m_primaryRandomAnimation)
            {
                m_primaryRandomAnimation.onThisPrimaryAnimationFinished -= SpawnPrimaryCoins;
            }

            if (m_secondaryRandomAnimation)
            {
                m_secondaryRandomAnimation.onThisSecondaryAnimationStarted -= SpawnSecondaryCoins;
            }
        }

        /// <summary>
        /// Later events from the same animation are ignored once the flag is set.
        /// </summary>
        void SpawnPrimaryCoins(Vector3 position)
        {
            if (!m_primaryCoinsConsumed)
            {
                SpawnCoins(position);
                m_primaryCoinsConsumed = true;
            }
        }

        void SpawnSecondaryCoins(Vector3 position)
        {
            if (!m_secondaryCoinsConsumed)
            {
                SpawnCoins(position);
                m_secondaryCoinsConsumed = true;
            }
        }

        /// <summary>
        /// Takes a spawner from the pool, moves it to the event position and passes the
        /// randomMinMaxCoinsInPrimarySpawner bounds. If the pool returns nothing or the object
        /// lacks CoinSpawner, no coins appear.
        /// </summary>
        void SpawnCoins(Vector3 position)
        {
            GameObject coinSpawnerGO = Singleton<MapPoolableObjects>.Instance.Get(COIN_SPAWNER);
            CoinSpawner coinSpawner = coinSpawnerGO ? coinSpawnerGO.GetComponent<CoinSpawner>() : null;

            if (coinSpawner)
            {
                coinSpawner.transform.position = position;
                coinSpawner.SpawnCoins(randomMinMaxCoinsInPrimarySpawner.x, randomMinMaxCoinsInPrimarySpawner.y);
            }
        }
    }
}
