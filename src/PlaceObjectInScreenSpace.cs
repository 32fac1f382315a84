using ELLEDEX.Functions;
using UnityEngine;

// This component is used to place a gameobject depending on the screen size.
[ExecuteInEditMode]
public class PlaceObjectInScreenSpace : MonoBehaviour
{
    // Whether the values are going to be updated in game, useful to debug.
    public bool updateValuesInGame;

    // Whether to use an x and y proportion in small aspect ratio.
    public bool useCustomSmallRatio;

    // True if we are currently in small ratio, false if not.
    public bool currentlyInSmallRatio;

    // Whether to use a custom z position.
    public bool useCustomZ;

    // Used to store last x-y values and compare in the update.
    private Vector2 lastPosition;

    // Debug best way.
    [HideInInspector]
    public bool firstUpdateDone;

    // Flag to disable after the first update.
    public bool disableAfterFirstUpdate;

    // The position desired in the screen, in a ratio from 0 to 100, 50, 50 would be the center.
    public Vector2 startingPosition;

    // The x coordinate of the starting position.
    [Range(-50, 150)]
    public float xPosition = 50;

    // The y coordinate of the starting position.
    [Range(-50, 100)]
    public float yPosition = 50;

    // The x coordinate of the starting position in small ratio.
    [Range(0, 100)]
    public float xPositionSmallRatio = 50;

    // The y coordinate of the starting position in small ratio.
    [Range(0, 100)]
    public float yPositionSmallRatio = 50;

    // The Z position of the object.
    public float zPos = 5f;

    // At the beginning
    void Start()
    {
        firstUpdateDone = false;
        
        // Get whether we are in small ratio.
        currentlyInSmallRatio = useCustomSmallRatio && ScreenInfo.GetAspectRatio() < 1.55;

        // Initial positions.
        startingPosition = currentlyInSmallRatio ?
            new Vector2(xPositionSmallRatio, yPositionSmallRatio)
            : new Vector2(xPosition, yPosition);
    }

    // Activate.
    private void OnEnable()
    {
        firstUpdateDone = false;

        // Get whether we are in small ratio.
        currentlyInSmallRatio = useCustomSmallRatio && ScreenInfo.GetAspectRatio() < 1.55;

        // Initial positions.
        startingPosition = currentlyInSmallRatio ?
            new Vector2(xPositionSmallRatio, yPositionSmallRatio)
            : new Vector2(xPosition, yPosition);
    }

    // Called each frame.
    void Update()
    {
        if (!firstUpdateDone)
        {
            // Get whether we are in small ratio.
            currentlyInSmallRatio = useCustomSmallRatio && ScreenInfo.GetAspectRatio() < 1.55;
            // On the first frame lastPosition is seeded from the values for the active ratio, and
            // then the object is placed once.
            lastPosition.x = GetXPosition(false);
            lastPosition.y = GetYPosition(false);
            UpdatePosition();
            firstUpdateDone = true;
            // When disableAfterFirstUpdate is set the object is placed once; the change check just
            // below still runs on that same frame.
            if (disableAfterFirstUpdate)
                enabled = false;
        }
        // Changes are detected against xPosition and yPosition only, so edits to the small ratio
        // values alone do not trigger a re-placement unless updateValuesInGame is set.
        if(lastPosition.x != xPosition || lastPosition.y != yPosition || updateValuesInGame)
        {
            UpdatePosition();
            lastPosition.x = xPosition;
            lastPosition.y = yPosition;
        }
    }

    

    // This function is used to place the object in the screen depending on the proportions.
    public void UpdatePosition()
    {
        // Get whether we are in small ratio.
        currentlyInSmallRatio = useCustomSmallRatio && ScreenInfo.GetAspectRatio() < 1.55;

        float height = 2f * UnityEngine.Camera.main.orthographicSize;
        float width = height * UnityEngine.Screen.width / UnityEngine.Screen.height;

        float halfheight = Camera.main.orthographicSize;
        float halfwidth = halfheight * Screen.width / Screen.height;

        float left = Camera.main.transform.position.x - halfwidth;
        float bottom = Camera.main.transform.position.y - halfheight;

        float xPos = GetXPosition(Application.isEditor);
        float yPos = GetYPosition(Application.isEditor);

        // Change the position depending on the proportions.
        Vector3 finalPosition = new Vector3(left + (width * (xPos / 100)), bottom + height * (yPos / 100));
        // Without useCustomZ the z coordinate is zero, because the Vector3 is built from only two
        // values.
        if(useCustomZ)
            finalPosition.z = zPos;
        transform.position = finalPosition;
    }

    /// <summary>
    /// Both the normal value and the small ratio value are set, so the object goes to the same
    /// place whichever ratio is active.
    /// </summary>
    public void SetXPosition(float value)
    {
        xPosition = value;
        xPositionSmallRatio = value;
    }

    public void SetYPosition(float value)
    {
        yPosition = value;
        yPositionSmallRatio = value;
    }

    /// <summary>
    /// The argument is not used; the ratio check is repeated on every call, below 1.55 meaning
    /// small.
    /// </summary>
    public float GetXPosition(bool recalculateScreen)
    {
        // Get whether we are in small ratio.
        currentlyInSmallRatio = useCustomSmallRatio && ScreenInfo.GetAspectRatio() < 1.55;

        return currentlyInSmallRatio ? xPositionSmallRatio : xPosition;
    }

    public float GetYPosition(bool recalculateScreen)
    {
        // Get whether we are in small ratio.
        currentlyInSmallRatio = useCustomSmallRatio && ScreenInfo.GetAspectRatio() < 1.55;

        return currentlyInSmallRatio ? yPositionSmallRatio : yPosition;
    }
}
