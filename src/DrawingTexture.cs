/*
 * Lets the player paint onto this object's mesh by replacing its material's main texture with a
 * RenderTexture and running paintShader over it. Each frame Update casts a ray from the main
 * camera through brushPosition's position, which is used as a screen point. If the ray hits this
 * object's own collider, the hit's texture coordinate goes to PaintAt. PaintAt sets the UV on the
 * shader and redraws the target through it. Init lazily builds that target: either a copy of the
 * existing main texture, or a 1024x1024 texture filled with clearColour.
 */
using UnityEngine;

public class DrawingTexture : MonoBehaviour
{
    #region Inspector
    public Color clearColour;

    public Material paintShader;

    public bool eraserSelected = false;

    public bool allowPainting = true;

    public Transform brushPosition;
    #endregion

    #region Privates
    private RenderTexture m_paintTarget;

    private Vector2 uvTextureHit = Vector2.zero;

    private RenderTexture m_tempRenderTarget;

    private Material m_material;

    private RaycastHit hitInfo;

    private Ray ray;
    #endregion

    #region Methods
    private void Init()
    {
        if (m_material == null)
        {
            m_material = GetComponent<Renderer>().material;
        }

        // Returns early once the material already shows the paint target, so repeated calls during
        // a stroke don't re-copy the texture and wipe the drawing.
        if (m_paintTarget != null && m_material.mainTexture == m_paintTarget)
            return;
            
        if(m_material.mainTexture != null)
        {
            if(m_paintTarget == null)
            {
                // Sized to the source texture so the copy maps pixel for pixel and UVs stay
                // aligned.
                m_paintTarget = new RenderTexture(m_material.mainTexture.width, m_material.mainTexture.height, 0);
            }

            Graphics.Blit(m_material.mainTexture, m_paintTarget);
            m_material.mainTexture = m_paintTarget;
        }
        else
        {
            if (m_paintTarget == null)
            {
                m_paintTarget = new RenderTexture(1024, 1024, 0);
            }

            // A 1x1 texture blitted onto the target stretches to fill it entirely with
            // clearColour.
            Texture2D texW = new Texture2D(1,1);
            texW.SetPixel(0, 0, clearColour);
            texW.Apply();

            Graphics.Blit(texW, m_paintTarget);

            m_material.mainTexture = m_paintTarget;
        }
        
        hitInfo = new RaycastHit();
    }
    
    private void Update()
    {
        if (!allowPainting)
            return;

        ray = Camera.main.ScreenPointToRay(brushPosition.position);  // brush position to ray

        // Only hits on this object's own collider paint; hits on anything else in front are
        // ignored.
        if (Physics.Raycast(ray, out hitInfo) && hitInfo.collider.gameObject == gameObject)
            HandleClick(hitInfo); //if ray hit, get hit information
    }

    void OnDrawGizmos() // for debugging purpose, usually ignored
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(ray);
    }

    private void HandleClick(RaycastHit Hit)
    {
        uvTextureHit = Hit.textureCoord; //Set texture coord according to hit
        PaintAt(uvTextureHit);
    }

    public void ResetDrawing()
    {
        // Init guarantees m_paintTarget exists before it is cleared.
        Init();

        Texture2D tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, clearColour);
        tex.Apply();

        Graphics.Blit(tex, m_paintTarget);

        m_material.mainTexture = m_paintTarget;
    }

    public void SelectColor(Color color)
    {
        // These setters change the shared paintShader material, so every painter using it picks up
        // the change.
        paintShader.SetVector("_PaintBrushColour", color);
    }

    public void SelecBrush(float brush)
    {
        paintShader.SetFloat("_SelectedBrush", brush);
    }

    public void SelectSize(float size)
    {
        paintShader.SetFloat("_PaintBrushSize", size);
    }

    private void PaintAt(Vector2 Uv)
    {
        Init();

        if (m_tempRenderTarget == null)
        {
            m_tempRenderTarget = new RenderTexture(m_paintTarget.width, m_paintTarget.height, 0);
        }

        paintShader.SetVector("PaintUv", Uv);  //sent uv coord to shader, shader will take care of changing pixel colour

        // The target is copied to the temp texture first so the shader reads from a separate
        // source while writing the painted result back into m_paintTarget.
        Graphics.Blit(m_paintTarget, m_tempRenderTarget);
        Graphics.Blit(m_tempRenderTarget, m_paintTarget, paintShader);
    }
    #endregion
}
