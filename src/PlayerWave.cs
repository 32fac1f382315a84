/*
 * Registers itself as the player's top wave, then each frame follows the player's x position while
 * fading a child WaveAlphaController toward targetAlpha or back out, as set by ShowWave. Once the
 * wave is hidden, the child is deactivated, which stops all per-frame work until ShowWave is
 * called again.
 */
using DORVEVO.Manager;
using UnityEngine;

public class PlayerWave : MonoBehaviour {
    bool m_showWave;
    WaveAlphaController m_waveController;

    public float targetAlpha = 0.8f;
    public float fadeInSpeed = 0.5f;
    public float fadeOutSpeed = 1f;

    private void Start() {
        DORVEVO.Manager.PlayerController.Animation.TopWave = this;

        m_waveController = GetComponentInChildren<WaveAlphaController>();

        if (m_waveController == null) {
            // When no controller exists, one is added to the first child, so this object must have
            // at least one child.
            m_waveController = transform.GetChild(0).gameObject.AddComponent<WaveAlphaController>();
        }

        m_waveController.alpha = 0f;
        m_waveController.UpdateShader();


        // A ping-pong loop of -1 repeats forever, giving a constant gentle rocking motion.
        var rotation = LeanTween.rotateZ(this.gameObject, transform.rotation.z + 2f, 1.5f)
            .setEaseInOutSine()
            .setLoopPingPong(-1);
        ELLEDEX.Tween.Launch(rotation);

        m_waveController.gameObject.SetActive(false);
    }

    private void Update() {
        if (m_waveController == null || !m_waveController.gameObject.activeInHierarchy) return;

        var newPosition = transform.position;
        newPosition.x = DORVEVO.Manager.PlayerController.Transform.position.x;
        transform.position = newPosition;

        if (m_showWave && m_waveController.alpha < targetAlpha) {
            m_waveController.alpha += Time.deltaTime * fadeInSpeed;

            // The alpha snaps to the target once it comes within 0.1 of it: with a target of 0.8,
            // an alpha of 0.71 jumps straight to 0.8.
            if (m_waveController.alpha > targetAlpha - 0.1f) {
                m_waveController.alpha = targetAlpha;
            }
        }
        else if (!m_showWave){
            m_waveController.alpha -= Time.deltaTime * fadeOutSpeed;

            // The fade continues past zero down to -0.1 before the child is deactivated.
            if(m_waveController.alpha <= -0.1f) {
                m_waveController.gameObject.SetActive(false);
            }
        }

        m_waveController.UpdateShader(false);
    }

    public void ShowWave(bool show) {
        if(m_waveController != null) {
            // The child is activated even when hiding, so the fade-out can run from the current
            // alpha.
            m_waveController.gameObject.SetActive(true);
        }

        m_showWave = show;
    }
}
