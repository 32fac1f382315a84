/*
 * Spawns a burst of pooled coins around this object's position, grows each one in from zero scale
 * and returns their ScoreAdder components to the caller. The overload with parameters overwrites
 * the stored range and fly-to target before delegating to the parameterless overload, so those
 * values persist into later calls. Four seconds after each spawn, this spawner's own object is
 * handed back to the pool, whether or not the coins were collected.
 */
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;

public class CoinSpawner : MonoBehaviour {

    public ParticleSystem particles;
    Transform coinsGoToPosition;
    static string COIN = "coin";

    public Vector2 minMaxOfCoinsToSpawn = new Vector2(1f, 4f);
    public float distanceFromCenter = 2f;
    public string spawnCoinsSound = "Paintshop/sfx_anim_star_collect_1";

    void Start() {
        if (!particles) {
            particles = GetComponentInChildren<ParticleSystem>();
        }
    }

    public ScoreAdder[] SpawnCoins(float randomMin, float randomMax, Transform coinsPosition = null) {
        coinsGoToPosition = coinsPosition;
        minMaxOfCoinsToSpawn.x = randomMin;
        minMaxOfCoinsToSpawn.y = randomMax;

        return SpawnCoins();
    }


    public ScoreAdder[] SpawnCoins() {
        if(Singleton<MapPoolableObjects>.Instance == null) {
            return null;
        }


        if (particles != null) {
            particles.Play();
        }

        // The random float is rounded to the nearest whole number rather than truncated, with
        // halves going to the even value, so 2.5 gives 2 and 3.5 gives 4; a result of 0 yields an
        // empty array.
        int numberOfCoins = System.Convert.ToInt16(DataManager.GetRandomRange(minMaxOfCoinsToSpawn.x, minMaxOfCoinsToSpawn.y) );

        SoundManager.PlaySound(spawnCoinsSound, false);


        var angleRandomization = Random.Range(-45, 45f);
        // This uses integer division over one more slot than there are coins, leaving a gap in the
        // ring: 3 coins give 360 / 4 = 90, placing them at offset, offset + 90 and offset + 180.
        var radInterval = 360 / (numberOfCoins + 1);
        var spawnedScoreAdders = new ScoreAdder[numberOfCoins];

        for (int i = 0; i < numberOfCoins; i++) {
            var scoreAdderGO = Singleton<MapPoolableObjects>.Instance.Get(COIN);
            var scoreAdder = scoreAdderGO ? scoreAdderGO.GetComponent<ScoreAdder>() : null;
            // The slot stays null when the pool returns nothing or the object lacks a ScoreAdder,
            // so callers must null-check each entry.
            spawnedScoreAdders[i] = scoreAdder;
            if (!scoreAdder) continue;

            scoreAdder.Init(-1f, coinsGoToPosition, false);
            scoreAdder.transform.position = transform.position;

            // Init has just reset localScale to Constants.Vectors.One, so the tween below grows
            // the coin from zero to that scale.
            var startScale = scoreAdder.transform.localScale;
            scoreAdder.transform.localScale = ELLEDEX.Constants.Vectors.Zero;

            // The coin is rotated so that its right axis points along its slot angle, pushed
            // outward along that axis, and its rotation is then cleared; a single coin stays at
            // the centre.
            if (numberOfCoins > 1) {
                scoreAdder.transform.eulerAngles = new Vector3(0, 0, angleRandomization + radInterval * (i));
                scoreAdder.transform.position += scoreAdder.transform.right * distanceFromCenter;
                scoreAdder.transform.rotation = ELLEDEX.Constants.Quaternions.Identity;
            }

            ELLEDEX.Tween.LaunchScale(scoreAdder.gameObject, startScale, 0.25f).setEaseInOutSine();
        }

        StartCoroutine(ReleaseAfterTime(4f));

        return spawnedScoreAdders;
    }

    System.Collections.IEnumerator ReleaseAfterTime(float time) {
        yield return new WaitForSeconds(time);

        UnityPooler.GameObjectPool.Release(gameObject);
    }
}
