/*
 * Runs one puzzle session. Start registers for touch input, creates a parent transform and copies
 * mode and difficulty from GameManagerAppPuzzles. It also puts the selected texture on the
 * materials and instantiates a randomly chosen prefab for that mode and difficulty through
 * addressables. When the prefab arrives, StartNewGame gives each piece behaviour a
 * PuzzlePieceData. It then either shuffles the pieces (Swap) or lays them into deck slots, queuing
 * extras (all other modes). Touch callbacks drag the nearest jigsaw piece; pieces report placement
 * through PiecesPlacedCounterPlusOne, which ends the session.
 */
using UnityEngine;
using ELLEDEX;
using MM.Interfaces;
using ELLEDEX.Functions;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.ResourceManagement;
using System;

namespace CCPUZZLES.Managers
{
    public enum PuzzleGameState
    {
        Playing,
        Ending
    }

    /// <summary>
    /// Per-mode setup: the deck slot container, candidate prefab names for each difficulty and the
    /// piece scale in the deck for each difficulty.
    /// </summary>
    [System.Serializable]
    public class GameModeResources
    {
        public Transform containerParent;
        public string[] easyTexturePaths;
        [Space(9)]
        public string[] mediumTexturePaths;
        [Space(9)]
        public string[] hardTexturePaths;

        public float easyPiecesScaleInDeck = 0.5f;
        public float mediumPiecesScaleInDeck = .5f;
        public float hardPiecesScaleInDeck = .5f;
    }

    public class PuzzleGameController : Singleton<PuzzleGameController>, ITouchLong
    {
        [Header("Game")]
        public GameMode currentGameMode = GameMode.Swap;
        public GameDifficulty currentDifficultyLevel = GameDifficulty.Medium;

        [Header("Params")]
        public float minDistanceToTakePiece = 5;
        public float piecesScaleInContainer = 1; //initial

        [Header("References")]
        public Material[] textureMaterials;
        public Collider2D containerCollider;
        public GameObject containerBackground;
        public GameObject swapBackground;
        public ParticleSystem starParticles;

        [Header("Resources")]
        public GameModeResources jigsawResources;
        public GameModeResources shapesResources;
        public GameModeResources shatteredResources;
        public GameModeResources swapResources;

        [Header("Read Only")]
        public GameObject puzzleInstance;
        public Transform containerParent;
        /// <summary>
        /// Counted up by PiecesPlacedCounterPlusOne; numberOfPieces is set in StartNewGame.
        /// </summary>
        public int placedPieces;
        public int numberOfPieces;

        public PuzzlePieceData[] piecesData;

        PuzzlePieceBehaviourBase[] m_piecesBehaviour;

        [SerializeField]
        int m_numberOfShufflingIterations;
        Vector3 m_lastTakenPosition;

        /// <summary>
        /// Pieces that found no deck slot, in piece order; PlacePieceToDeckIfAvailable hands them
        /// out from the front.
        /// </summary>
        List<PuzzlePieceBehaviourBase> m_piecesOutsideDeck;

        Transform m_puzzleParent;
        /// <summary>
        /// The piece being dragged, or null between touches.
        /// </summary>
        JigsawPiece m_currentDraggingJigsawPiece;

        void Start()
        {
            TouchManager.AddTouchListener(this);

            m_puzzleParent = new GameObject("puzzle_parent").transform;
            m_puzzleParent.position = Constants.Vectors.Zero;
            m_puzzleParent.localScale = Constants.Vectors.One;
            m_puzzleParent.rotation = Constants.Quaternions.Identity;

            // GameManagerAppPuzzles.Instance must already exist when this Start runs.
            currentGameMode = GameManagerAppPuzzles.Instance.CurrentGameMode;
            currentDifficultyLevel = GameManagerAppPuzzles.Instance.CurrentDifficulty;

            if (GameManagerAppPuzzles.Instance != null && GameManagerAppPuzzles.Instance.SelectedPuzzleTexture != null)
            {
                // Sets the texture on the shared material assets, so every renderer using them
                // shows the selected picture.
                for (int i = 0; i < textureMaterials.Length; i++)
                {
                    textureMaterials[i].mainTexture = GameManagerAppPuzzles.Instance.SelectedPuzzleTexture;
                }
            }

            InstantiatePuzzleAndStartGameOnFinished();
        }

        void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
        }

        public void PiecesPlacedCounterPlusOne()
        {
            placedPieces++;
            // With 12 pieces, the twelfth call starts the ending.
            if (placedPieces >= numberOfPieces)
            {
                PlayEnding();
            }
        }

        void PlayEnding()
        {
            Debug.Log("playing ending. Add something later!");
            StartCoroutine(TempEnding());
        }

        /// <summary>
        /// Waits two seconds, then fades back to the selection menu.
        /// </summary>
        IEnumerator TempEnding()
        {
            yield return new WaitForSeconds(2f);
            ScenesManager.Instance.FadeAndLoadScene("JALRITO_CC_Puzzles_Selection_Menu", true, false, true);
        }

        void InstantiatePuzzleAndStartGameOnFinished()
        {
            GameModeResources resources = null;

            // Every mode in use must have a case here; the default leaves resources null and the
            // next line then throws.
            switch (currentGameMode)
            {
                case GameMode.Jigsaw:
                    resources = jigsawResources;
                    break;
                case GameMode.Swap:
                    resources = swapResources;
                    break;
                case GameMode.Shapes:
                    resources = shapesResources;
                    break;
                case GameMode.Shattered:
                    resources = shatteredResources;
                    break;
                default:
                    break;
            }

            containerParent = resources.containerParent;

            string path = @"Puzzles/Addressable_Resources/";

            if (currentDifficultyLevel == GameDifficulty.Easy) //make the puzzle easier with larger pieces
            {
                piecesScaleInContainer = resources.easyPiecesScaleInDeck;
                // For Easy with a chosen name "A" the path becomes
                // "Puzzles/Addressable_Resources/A.prefab". The name array for the current
                // difficulty must be non-empty, since indexing an empty array throws.
                path += resources.easyTexturePaths[DataManager.GetRandomRange(0, resources.easyTexturePaths.Length)] + ".prefab";
            }
            else if (currentDifficultyLevel == GameDifficulty.Medium)
            {
                piecesScaleInContainer = resources.mediumPiecesScaleInDeck;
                path += resources.mediumTexturePaths[DataManager.GetRandomRange(0, resources.mediumTexturePaths.Length)] + ".prefab";
            }
            else
            {
                piecesScaleInContainer = resources.hardPiecesScaleInDeck;
                path += resources.hardTexturePaths[DataManager.GetRandomRange(0, resources.hardTexturePaths.Length)] + ".prefab";
            }

            Debug.Log("Insitantiating addressable: " + path);

            AddressablesManager.Instantiate<GameObject>(path, OnPuzzleInstantiated);
        }

        /// <summary>
        /// On success, the prefab is activated, parented under puzzle_parent and the game starts.
        /// On failure, the game returns to the selection menu.
        /// </summary>
        void OnPuzzleInstantiated(IAsyncOperation<GameObject> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                puzzleInstance = op.Result;
                puzzleInstance.SetActive(true);
                puzzleInstance.transform.SetParent(m_puzzleParent);

                StartNewGame();
            }
            else
            {
                ScenesManager.Instance.FadeAndLoadSceneAddressable("JALRITO_CC_Puzzles_Selection_Menu");
                Debug.LogError("game could not be initialized because addressable was not found!");
            }
        }

        /// <summary>
        /// Keeps the particle system's own z, so only x and y follow the given point.
        /// </summary>
        public void PlayStartParticles(Vector3 position)
        {
            position.z = starParticles.transform.position.z;
            starParticles.transform.position = position;
            starParticles.Play();
        }

        public void StartNewGame()
        {
            if (containerCollider)
            {
                containerCollider.gameObject.layer = LayerMask.NameToLayer("TransparentFX");
            }

            // Passing true also finds pieces on inactive children.
            m_piecesBehaviour = puzzleInstance.GetComponentsInChildren<PuzzlePieceBehaviourBase>(true);

            piecesData = new PuzzlePieceData[m_piecesBehaviour.Length];

            for (int i = 0; i < piecesData.Length; i++)
            {
                // Pairs the i-th behaviour with the i-th direct child. This relies on the
                // behaviours being found in child order, with no more behaviours than children.
                piecesData[i] = new PuzzlePieceData(i, puzzleInstance.transform.GetChild(i));
                piecesData[i].startScale = piecesScaleInContainer;

                m_piecesBehaviour[i].piece = piecesData[i];
            }

            numberOfPieces = piecesData.Length;

            // Every mode except Swap uses the deck layout.
            if (currentGameMode == GameMode.Swap)
            {
                StartSwapGame();
            }
            else
            {
                StartJigsawGame();
            }
        }

        public void StartSwapGame()
        {
            ShufflePiecesForSwapPuzzle();
            if (containerParent)
            {
                containerParent.gameObject.SetActive(false);
            }

            containerBackground.gameObject.SetActive(false);
            swapBackground.gameObject.SetActive(true);
        }

        public void StartJigsawGame()
        {
             m_piecesOutsideDeck = new List<PuzzlePieceBehaviourBase>();

             // One world position per child of containerParent, in child order; these are the deck
             // slots.
             Vector3[] positions = GetPositions(ref piecesScaleInContainer);
             Vector3[] scales = GetScales();

             for (int i = 0; i < m_piecesBehaviour.Length; i++)
             {
                 //Place all pieces in deck until slots
                 if (i < positions.Length)
                 {
                     Vector3 pos = positions[i];
                     // Stored as deckPosition with z = -10, so pieces return to that depth later.
                     pos.z = -10;
                     m_piecesBehaviour[i].transform.position = pos;
                     m_piecesBehaviour[i].deckPosition = pos;
                     m_piecesBehaviour[i].gameObject.SetActive(true);
                     m_piecesBehaviour[i].transform.localScale = piecesScaleInContainer * Constants.Vectors.One;
                 }
                 else //has more pieces than deck slots, place the rest on the side
                 {
                     // With 20 pieces and 12 slots, pieces 12 to 19 are queued here.
                     m_piecesOutsideDeck.Add(m_piecesBehaviour[i]);
                 }

                 // Every piece, including the slotted ones, is moved to Constants.Vectors.Far
                 // right away; slotted pieces return after two frames.
                 m_piecesBehaviour[i].transform.position = Constants.Vectors.Far;
            }

            StartCoroutine(PlacePiecesAfterTwoFrames());
        }

        /// <summary>
        /// After two frames, moves pieces whose index is below the slot count back to their
        /// deckPosition; queued pieces stay far away.
        /// </summary>
        private IEnumerator PlacePiecesAfterTwoFrames()
        {
            yield return null;
            yield return null;

            for (int i = 0; i < m_piecesBehaviour.Length; i++)
            {
                //Place all pieces in deck until slots
                if (i < containerParent.childCount)
                {
                    m_piecesBehaviour[i].transform.position = m_piecesBehaviour[i].deckPosition;
                }
            }

        }

        public void SetLastPieceTakenStartPosition(Vector3 lastTakenPosition)
        {
            m_lastTakenPosition = lastTakenPosition;
        }

        /// <summary>
        /// Sets available piece previously taken from deck, back to its place.
        /// </summary>
        public void PlacePieceToDeckIfAvailable(Vector3 lastTakenPosition)
        {
            SetLastPieceTakenStartPosition(lastTakenPosition);

            if (m_piecesOutsideDeck != null && m_piecesOutsideDeck.Count >= 1)
            {
                m_piecesOutsideDeck[0].transform.position = lastTakenPosition;
                m_piecesOutsideDeck[0].deckPosition = lastTakenPosition;
                m_piecesOutsideDeck[0].gameObject.SetActive(true);
                m_piecesOutsideDeck[0].SetSmall();

                m_piecesOutsideDeck.RemoveAt(0);
            }
        }

        /// <summary>
        /// Snapshots the children, shuffles the snapshot, then gives each piece sibling index i in
        /// ascending order. Earlier placements are never shifted, so the final child order matches
        /// the shuffled array.
        /// </summary>
        void ShufflePiecesTransformOrder()
        {
            Transform[] pieces = new Transform[puzzleInstance.transform.childCount];

            for (int i = 0; i < pieces.Length; i++)
            {
                pieces[i] = puzzleInstance.transform.GetChild(i);
            }

            RandomExtensions.Shuffle(new System.Random(), pieces);

            for (int i = 0; i < pieces.Length; i++)
            {
                for (int j = 0; j < puzzleInstance.transform.childCount; j++)
                {
                    if (pieces[i] == puzzleInstance.transform.GetChild(j))
                    {
                        puzzleInstance.transform.GetChild(j).SetSiblingIndex(i);
                    }
                }
            }

            pieces = null;
        }

        /// <summary>
        /// Rejection shuffle: copies the pieces, shuffles them, gives the piece now at array slot i
        /// the original local position of piece i, and moves it there. It repeats until no piece
        /// keeps its own index. For three pieces, the order [1,0,2] is rejected because piece 2
        /// stays put, while [1,2,0] is accepted. With a single piece no order passes, so at least
        /// two are needed.
        /// </summary>
        void ShufflePiecesForSwapPuzzle()
        {
            m_numberOfShufflingIterations = 0;
            bool isOrdered = true;

            PuzzlePieceData[] shufflingPieces = new PuzzlePieceData[piecesData.Length];

            for (int i = 0; i < shufflingPieces.Length; i++)
            {
                shufflingPieces[i] = new PuzzlePieceData(i, piecesData[i].piece);
            }

            while (isOrdered)
            {
                RandomExtensions.Shuffle(new System.Random(), shufflingPieces);

                for (int i = 0; i < shufflingPieces.Length; i++)
                {
                    shufflingPieces[i].disorderedIndex = i;
                    shufflingPieces[i].disorderedPosition = piecesData[i].startLocalPosition;
                }

                // One piece whose startIndex equals its new index rejects the whole shuffle.
                bool foundIndexFixed = true;
                for (int i = 0; i < shufflingPieces.Length; i++)
                {
                    // Pieces are moved on every attempt, so the accepted attempt leaves the final
                    // layout.
                    shufflingPieces[i].piece.localPosition = shufflingPieces[i].disorderedPosition;

                    if (shufflingPieces[i].startIndex == shufflingPieces[i].disorderedIndex)
                    {
                        foundIndexFixed = false;
                    }
                }

                if (foundIndexFixed)
                {
                    isOrdered = false;
                    Debug.Log("ENDED DISORDERING PIECES");
                }

                // Counts attempts; the field is serialized, so the count shows in the inspector.
                m_numberOfShufflingIterations++;

            }
        }

        #region Utility and helpers

        /// <summary>
        /// The ref parameter is set to piecesScaleInContainer.
        /// </summary>
        public Vector3[] GetPositions(ref float scale)
        {
            scale = piecesScaleInContainer;

            Vector3[] positions = new Vector3[containerParent.childCount];

            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = containerParent.GetChild(i).transform.position;
            }

            return positions;
        }

        /// <summary>
        /// Same slot positions as GetPositions, but in a random order.
        /// </summary>
        public Vector3[] DisorderAndGetPositions(ref float scale)
        {
            Vector3[] positions = GetPositions(ref scale);
            RandomExtensions.Shuffle(new System.Random(), positions);

            return positions;
        }

        /// <summary>
        /// Multiplies each child's localScale by the container's localScale, component by
        /// component; scales of further parents are ignored. A child at (2,2,1) in a container at
        /// (0.5,0.5,1) gives (1,1,1).
        /// </summary>
        public Vector3[] GetScales()
        {
            Vector3[] scales = new Vector3[containerParent.childCount];

            for (int i = 0; i < scales.Length; i++)
            {
                scales[i] = containerParent.GetChild(i).transform.localScale;
                scales[i].x *= containerParent.transform.localScale.x;
                scales[i].y *= containerParent.transform.localScale.y;
                scales[i].z *= containerParent.transform.localScale.z;
            }

            return scales;
        }



        #endregion

        #region Input Methods

        public void OnTouchBegan(Vector3 worldPos)
        {
            // Swap touches are not handled here. The loop picks the closest piece that is not yet
            // placed and allows touch, measured in 2D and strictly closer than
            // minDistanceToTakePiece. On a tie, the earlier piece wins.
            if (currentGameMode != GameMode.Swap)
            {
                float distance = minDistanceToTakePiece;
                for (int i = 0; i < m_piecesBehaviour.Length; i++)
                {
                    if (!m_piecesBehaviour[i].inGoodPosition && m_piecesBehaviour[i].allowTouch)
                    {
                        float tmpDistance = Vector2.Distance(m_piecesBehaviour[i].transform.position, worldPos);

                        if (tmpDistance < distance)
                        {
                            m_currentDraggingJigsawPiece = m_piecesBehaviour[i].GetComponent<JigsawPiece>();
                            distance = tmpDistance;
                        }
                    }
                }

                if (m_currentDraggingJigsawPiece != null)
                {
                    m_currentDraggingJigsawPiece.SetTouchPosition(worldPos);
                    m_currentDraggingJigsawPiece.OnDragBegan();
                }
            }
        }

        /// <summary>
        /// Keeps the dragged piece following the finger.
        /// </summary>
        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (m_currentDraggingJigsawPiece != null)
            {
                m_currentDraggingJigsawPiece.SetTouchPosition(worldPos);
            }
        }

        /// <summary>
        /// Drops the piece and clears the reference so the next touch starts a new search.
        /// </summary>
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (m_currentDraggingJigsawPiece != null)
            {
                m_currentDraggingJigsawPiece.OnDragEnded();
                m_currentDraggingJigsawPiece = null;
            }
        }

        #endregion
    }
}
