using ELLEDEX.Functions;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// A physics prop the child can drag on the road; TouchManagerCR keeps the ones taken. Sent off
    /// the screen, it drops through the ground and is removed once out of view.
    /// </summary>
    public class Physicstouch : MonoBehaviour
    {
        public Renderer rend;

        bool disappearing;

        void Awake()
        {
            if (rend == null)
                rend = GetComponentInChildren<Renderer>();
        }

        void Update()
        {
            if (disappearing && !transform.IsInsideScreen(rend.bounds))
                Destroy(gameObject);
        }

        public void MakeDisappearFromScreen()
        {
            foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
                col.enabled = false;

            Rigidbody2D body = GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.isKinematic = false;
                body.gravityScale = Mathf.Max(body.gravityScale, 1f);
            }
            disappearing = true;
        }
    }
}
