/*
 * A singleton touch listener that gathers the game elements under gamesParent into gamesList and
 * lays them out in a row along x, cellSpace apart. Start builds the list, fades the scene in and
 * registers with TouchManager, and OnDestroy unregisters. The three touch callbacks only write to
 * the log.
 */
using System.Collections.Generic;
using ELLEDEX;
using MM.Interfaces;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class GameSelectionCanvasJALRITO : Singleton<GameSelectionCanvasJALRITO>, ITouchLong
{
    public Transform gamesParent;

    public HorizontalScrollSnap horizontalScrollSnap;
    
    /// <summary>
    /// Running x offset for the next element. It starts at 0 and grows by cellSpace for each
    /// element placed.
    /// </summary>
    float m_margin;
    public float cellSpace = 15;
    
    [SerializeField] public List<JALRITOGamePlusUI> gamesList = new List<JALRITOGamePlusUI>();
    
    void Start()
    {
        // The first instance sets itself up, and a later duplicate destroys this component.
        if (Singleton<GameSelectionCanvasJALRITO>.Instance == null)
            Init();
        else if (Singleton<GameSelectionCanvasJALRITO>.Instance != this)
            Destroy(this);
        
        // The list is rebuilt from the hierarchy, so any entries set in the inspector are
        // replaced.
        gamesList = new List<JALRITOGamePlusUI>();
        for (int i = 0; i < gamesParent.childCount; i++)
        {
            EvraLioWorldGameElement jalritoGame = gamesParent.GetChild(i).GetComponent<EvraLioWorldGameElement>();
            if (jalritoGame != null)
            {
                // index is the child's position under gamesParent, not its place in gamesList.
                // Children without an EvraLioWorldGameElement still use up an index.
                gamesList.Add(new JALRITOGamePlusUI(jalritoGame.gameId, i, jalritoGame));
                // With cellSpace 15, three elements land at x = 0, 15 and 30.
                jalritoGame.transform.localPosition = new Vector3(m_margin, 0, 0);
                m_margin += cellSpace;
            }
        }

        ScenesManager.Instance.FadeOut();

        
        // Must stay paired with the removal in OnDestroy so TouchManager does not keep a destroyed
        // listener.
        TouchManager.AddTouchListener(this);
    }

    void OnDestroy()
    {
        TouchManager.RemoveTouchListener(this);
    }

    public void OnTouchBegan(Vector3 worldPos)
    {
        Debug.Log("touch began");
    }

    public void OnTouchUpdated(Vector3 worldPos)
    {
        Debug.Log("touch update");
    }

    public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
    {
        Debug.Log("touch finished");
    }

    /// <summary>
    /// Pairs a game id with its child index and element. The constructor does not set button.
    /// </summary>
    [System.Serializable]
    public class JALRITOGamePlusUI
    {
        public string gameId;
        public int index;
        public EvraLioWorldGameElement game;
        public UnityEngine.UI.Button button;

        public JALRITOGamePlusUI(string gameId, int index, EvraLioWorldGameElement game)
        {
            this.gameId = gameId;
            this.index = index;
            this.game = game;
        }
    }
}
