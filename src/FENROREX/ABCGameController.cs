/*
 * Runs a session of numberOfLettersToDo tracing rounds, each in an environment chosen at random.
 * Start draws the sequence of environments, destroys any environment already in the scene and
 * calls StartNewGame. Each round releases the previous environment and instantiates the next
 * environment prefab through AddressablesManager. When that prefab has loaded, the character's
 * onFinishedCallback is pointed back at StartNewGame and the selected letter or number shape is
 * loaded into the environment. When all rounds are done, StartNewGame loads the selection menu
 * scene instead.
 */
using DG.Tweening;
using ELLEDEX;
using MM.Constants;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace FENROREX {
    public class ABCGameController : MonoBehaviour {

        public Environments currentEnvironment = Environments.Road;

        public int currentNumberOfLettersDone;
        public int numberOfLettersToDo = 3;

        public ABCEnvironmentSettings environmentSettings;

        /// <summary>
        /// A path timing constant that this class only exposes.
        /// </summary>
        public const float kPathUnitTime = 0.005f;

        private ABCCharacter m_currentCharacter;
        private Environments[] randomEnvironments;

        private const string abcEnvironmentsPath = "ABC/Addressable_Resources/Prefabs/Environments/";
        private const string abcLettersPath      = "ABC/Addressable_Resources/Prefabs/Letters/";
        private const string abcNumbersPath      = "ABC/Addressable_Resources/Prefabs/Numbers/";

        private ABCShape m_abcShape;

        private void Start() {
            randomEnvironments = new Environments[numberOfLettersToDo];
            // The first environment is drawn between 0 and 12. Each later round redraws up to 10
            // times while its value equals the first. Later rounds are compared only with the
            // first one, so two later rounds can share an environment.
            int rnd = DataManager.GetRandomRange(0, 12);
            randomEnvironments[0] = (Environments) rnd;
            for (int i = 1; i < randomEnvironments.Length; i++) {
                int candidateIndex = rnd;
                for (int j = 0; candidateIndex == rnd && j < 10; j++) {
                    candidateIndex = DataManager.GetRandomRange(0, 12);
                }
                randomEnvironments[i] = (Environments)candidateIndex;
            }
            // Removes any environment instances placed in the scene, so that only the addressable
            // one loaded for each round is present.
            var settings = FindObjectsOfType<ABCEnvironmentSettings>();
            for (int i = 0; i < settings.Length; i++) {
                Destroy(settings[i].gameObject);
            }
            StartNewGame();
        }

        public void StartNewGame() {
            // The counter is used as an index before it is incremented. With 3 rounds, calls use
            // indices 0, 1 and 2, and the fourth call loads the menu.
            if (currentNumberOfLettersDone < numberOfLettersToDo) {
                currentEnvironment = randomEnvironments[currentNumberOfLettersDone];
                if (environmentSettings != null) {
                    AddressablesManager.ReleaseInstance(environmentSettings.gameObject);
                    Destroy(environmentSettings.gameObject);
                }
                // The enum name forms the asset key, so Environments.Road loads Road.prefab from
                // the environments folder.
                string fileName = abcEnvironmentsPath + currentEnvironment + ".prefab";
                AddressablesManager.Instantiate<GameObject>(fileName, OnEnvironmentLoaded);
            } else {
                Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("JALRITO_FENROREX_Selection_Menu");
            }
            // The increment runs in both branches, so the counter keeps rising even after the menu
            // load has been requested.
            currentNumberOfLettersDone++;
        }

        private void InstantiateABCShapeAsync(string code, bool isLetter) {
            string prefabPath = isLetter ? abcLettersPath : abcNumbersPath;
            AddressablesManager.Instantiate<GameObject>(prefabPath + code + ".prefab", OnLetterRetrievedCompleted);
        }

        private void OnEnvironmentLoaded(IAsyncOperation<GameObject> operation) {
            if (operation.Result != null) {
                // The loaded prefab must carry ABCEnvironmentSettings at its root; the next lines
                // use the result without a null check.
                environmentSettings = operation.Result.GetComponent<ABCEnvironmentSettings>();
                environmentSettings.gameObject.SetActive(true);
                environmentSettings.transform.position = Vectors.Zero;
                m_currentCharacter = environmentSettings.character;
                if (m_currentCharacter != null) {
                    // Finishing the character run is what starts the next round, which closes the
                    // loop back to StartNewGame.
                    m_currentCharacter.onFinishedCallback = StartNewGame;
                } else {
                    Debug.LogError("please assign a character to environment settings instance");
                }
                // The previous shape is released only after the new environment exists, and the
                // new shape is then initialized with the new settings.
                if (m_abcShape != null) {
                    AddressablesManager.ReleaseInstance(m_abcShape.gameObject);
                    Destroy(m_abcShape.gameObject);
                    m_abcShape = null;
                }
                Debug.Log("Instantiating letter: " + GameManagerAppABC.Instance.SelectedLetterOrNumber);
                InstantiateABCShapeAsync(GameManagerAppABC.Instance.SelectedLetterOrNumber, GameManagerAppABC.Instance.IsLetter);
            } else {
                Debug.LogError("Something wrong happened while retrieving ABC Environment");
            }
        }

        private void OnLetterRetrievedCompleted(IAsyncOperation<GameObject> op) {
            // A failed load or a missing result is only logged, which leaves that round without a
            // shape.
            if (op.Status == AsyncOperationStatus.Succeeded && op.Result != null) {
                m_abcShape = op.Result.GetComponent<ABCShape>();
                if (m_abcShape) {
                    m_abcShape.transform.localPosition = Vectors.Zero;
                    m_abcShape.gameObject.SetActive(true);
                    // Initialize receives the environment just loaded, so the shape uses that
                    // round's visual settings.
                    m_abcShape.Initialize(environmentSettings);
                } else {
                    Debug.LogError("abc shape is null");
                }
            } else {
                Debug.LogError("Could not retrieve letter or number");
            }
        }
    }
}
