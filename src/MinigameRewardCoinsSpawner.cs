/*
 * Pulls a "coin_spawner" from the map pool, places it at m_poppingStarsPosition and has it spawn
 * coins that fly toward the score canvas's unlockCanvasGroup. The returned array is kept in a
 * field that the optional auto-consume coroutine then walks, collecting each coin that is still
 * live.
 */
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using System.Collections;
using UnityEngine;

public class MinigameRewardCoinsSpawner : MonoBehaviour {
    [SerializeField]
    Transform m_poppingStarsPosition;

    [SerializeField]
    private Vector2 m_numberOfStarsToGet = new Vector2(1f, 4f);
    [SerializeField]
    private bool m_autoConsumeCoins = true;

    [SerializeField]
    float m_timeToWaitToAutoGetCoins = 2.5f;

    [SerializeField]
    float m_delayBetweenGettingCoins = 0.33f;

    ScoreAdder[] coins;

    public void SpawnRewardCoins() {
        // The field is cleared so that a failed spawn cannot leave coins from an earlier call to
        // be consumed again.
        coins = null;

        if (Singleton<MapPoolableObjects>.Instance && Singleton<ScoreCanvasController>.Instance) {
            var coinSpawnerGO = Singleton<MapPoolableObjects>.Instance.Get("coin_spawner");
            var coinSpawner = coinSpawnerGO ? coinSpawnerGO.GetComponent<CoinSpawner>() : null;

            if (coinSpawner) {
                coinSpawner.transform.position = m_poppingStarsPosition.position;
                coins = coinSpawner.SpawnCoins(m_numberOfStarsToGet.x, m_numberOfStarsToGet.y, Singleton<ScoreCanvasController>.Instance.unlockCanvasGroup.transform);
            }

            // This can start even when no spawner was found, in which case coins is null and the
            // coroutine ends at once.
            if (m_autoConsumeCoins) {
                StartCoroutine(AutoConsumeCoinsAfterTime());
            }
        }
    }

    IEnumerator AutoConsumeCoinsAfterTime() {
        if(coins == null) {
            yield break;
        }

        yield return new WaitForSeconds(m_timeToWaitToAutoGetCoins);

        for (int i = 0; i < coins.Length; i++) {
            // Only coins that were actually consumed cause a wait, so null, already-taken or
            // released coins are skipped with no delay.
            if (coins[i] != null && !coins[i].IsConsumed && coins[i].gameObject.activeInHierarchy) {
                coins[i].ConsumeScore();
                yield return new WaitForSeconds(m_delayBetweenGettingCoins);
            }
        }
    }
}
