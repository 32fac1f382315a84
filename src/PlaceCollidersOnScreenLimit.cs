using UnityEngine;

// This component is used to place top, bottom, right and left colliders on the edges of the screen,
// useful to make the movements be limited by the screen limits.
[ExecuteInEditMode]
public class PlaceCollidersOnScreenLimit : MonoBehaviour
{

    public BoxCollider top;
    public BoxCollider bottom;
    public BoxCollider right;
    public BoxCollider left;

    public bool useCollider2D;
    public BoxCollider2D twoDtop;
    public BoxCollider2D twoDbottom;
    public BoxCollider2D twoDright;
    public BoxCollider2D twoDleft;

    // The size the colliders are going to be in depth.
    public float thickness = 3f;
    
    // Update is called once per frame.
    void Update()
    {
        // If we are not playing.
        if(!Application.isPlaying)
        {
            // Exit until all sides have been assigned.
            if(!useCollider2D)
            {
                // In edit mode nothing is placed until all four colliders of the chosen kind are
                // assigned, which avoids null references while they are being set up.
                if (top == null || bottom == null || right == null || left == null)
                    return;
            }
            else if (twoDbottom == null || twoDright == null || twoDleft == null || twoDtop == null)
                return;
            
            // Place the colliders.
            PlaceColliders();
        }
        // If we are playing disable as everything will be static after this point.
        else
        {
            // In play mode the colliders are placed once and the component disables itself, so
            // later screen or camera changes are not followed.
            PlaceColliders();
            enabled = false;
        }
    }

    // This function places colliders in the corresponding sides.
    void PlaceColliders()
    {
        // Calculations of screen size. 
        float height = 2f * UnityEngine.Camera.main.orthographicSize;
        // World width follows from the screen aspect, for example an orthographic size of 5 on
        // 1920x1080 gives a height of 10 and a width of about 17.78.
        float width = height * UnityEngine.Screen.width / UnityEngine.Screen.height;

        float halfheight = Camera.main.orthographicSize;
        float halfwidth = halfheight * Screen.width / Screen.height;

        float leftLimit = Camera.main.transform.position.x - halfwidth;
        float bottomLimit = Camera.main.transform.position.y - halfheight;
        float rightLimit = Camera.main.transform.position.x + halfwidth;
        float topLimit = Camera.main.transform.position.y + halfheight;

        // Place the corresponding sides in the limits of the screen.
        if(useCollider2D)
        {
            // Each side collider sits on its screen edge at z 0 and is centred along that edge.
            twoDright.transform.position = new Vector3(rightLimit, bottomLimit + height / 2, 0);
            twoDleft.transform.position = new Vector3(leftLimit, bottomLimit + (height / 2), 0);
            twoDtop.transform.position = new Vector3(leftLimit + (width / 2), topLimit, 0);
            twoDbottom.transform.position = new Vector3(leftLimit + (width / 2), bottomLimit, 0);
        }
        else
        {
            right.transform.position = new Vector3(rightLimit, bottomLimit + height / 2, 0);
            left.transform.position = new Vector3(leftLimit, bottomLimit + (height / 2), 0);
            top.transform.position = new Vector3(leftLimit + (width / 2), topLimit, 0);
            bottom.transform.position = new Vector3(leftLimit + (width / 2), bottomLimit, 0);
        }

        // Size the width thickness in the corresponding sides.
        Vector3 sizeToChange = useCollider2D ? (Vector3)twoDright.size : right.size;
        // Only the axis across the edge is set to the thickness; the other axes keep the size
        // already set on the collider.
        sizeToChange.x = thickness;
        if(useCollider2D)
        {
            twoDright.size = sizeToChange;
            twoDleft.size = sizeToChange;
        }
        else
        {
            right.size = sizeToChange;
            left.size = sizeToChange;
        }

        // Size the height thickness in the corresponding sides.
        sizeToChange = useCollider2D ? (Vector3)twoDtop.size : top.size;
        // The top and bottom colliders take their size from top, just as the left and right ones
        // take theirs from right.
        sizeToChange.y = thickness;
        if (useCollider2D)
        {
            twoDtop.size = sizeToChange;
            twoDbottom.size = sizeToChange;
        }
        else
        {
            top.size = sizeToChange;
            bottom.size = sizeToChange;
        }

        // Correct the center position so the collider lies just inside the screen.
        Vector3 centerToChange = useCollider2D ? (Vector3)twoDright.offset : right.center;
        // Half the thickness is used as the offset and is negated for the opposite side, so each
        // pair is placed symmetrically about its edge.
        centerToChange.x = thickness / 2f;
        if (useCollider2D)
        {
            twoDright.offset = centerToChange;
            twoDleft.offset = -centerToChange;
        }
        else
        {
            right.center = centerToChange;
            left.center = -centerToChange;
        }

        // Correct the center position so the collider lies just inside the screen.
        centerToChange = useCollider2D ? (Vector3)twoDtop.offset : top.center;
        centerToChange.y = thickness / 2f;
        if (useCollider2D)
        {
            twoDtop.offset = centerToChange;
            twoDbottom.offset = -centerToChange;
        }
        else
        {
            top.center = centerToChange;
            bottom.center = -centerToChange;
        }
    }
}
