/*
 * Runs a multiple-choice parent check. An Operation from the inspector list is shown ending in
 * "?", one random button carries the correct result and the others show decoy numbers.
 * AssignNewOperation places the answer and wires OnGoodAnswer; RedrawUI then fills and wires the
 * remaining buttons, so the two must run in that order. A right answer plays feedback, then fires
 * OnGoodAnswerCallback and closes when the animation completes. A wrong answer reveals the result
 * and fires OnBadAnwerCallback; after the shake it deals a new operation, or closes the panel on
 * the third miss.
 */
using System;
using DG.Tweening;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

public class CalculatorVerificationV2 : ParentsVerification
{
    [SerializeField] private Text m_currentOperationText;

    [SerializeField] private PopupMattAnimation mattAnimation;
    [SerializeField] private Button[] m_solutionButtons;
    
    [Header("Operations")]
    [SerializeField] private Operation[] m_operations;
    [SerializeField] private Operation m_currentOperation;
    
    [SerializeField] private Color goodFeedbackColor = Color.green;
    [SerializeField] private Color badFeedbackColor = Color.red;

    /// <summary>
    /// Blocks repeat clicks on the correct button while its feedback runs; AssignNewOperation and
    /// OnDisable clear it.
    /// </summary>
    private bool m_goodAnswerGiven;
    private int m_goodAnswerIndex = -1;
    /// <summary>
    /// Counts wrong answers since the panel was last disabled; OnBadFeedbackFinished closes the
    /// panel once it passes 2.
    /// </summary>
    private int m_numberOfBadAnswers;
    private string m_badAnswerResult;
    private Color m_defaultColor;
    private Text[] m_buttonsText;
    private Operation m_lastOperation;
    private bool m_init = false;

    /// <summary>
    /// Never assigned in this class, so the equation always ends in "?", which OnGoodAnswer and
    /// OnBadAnswer replace with the result.
    /// </summary>
    private string m_currentOutputString = string.Empty;

    private void OnEnable()
    {
        Init();
        AssignOperationAndDrawUI();
    }

    private void OnDisable()
    {
        m_goodAnswerGiven = false;
        m_numberOfBadAnswers = 0;
    }

    void Init()
    {
        // Setup runs once per component. If no UIManager instance exists yet, registration waits
        // for the singleton's initialization event.
        if(!m_init)
        {
            if (Singleton<UIManager>.Instance)
                OnUIManagerInit();
            else
                Singleton<UIManager>.OnInitializedSingleton += OnUIManagerInit;

            GetComponent<Canvas>().sortingOrder = 10;
            m_defaultColor = m_currentOperationText.color;
            m_buttonsText = new Text[m_solutionButtons.Length];
            for (int i = 0; i < m_buttonsText.Length; i++)
            {
                m_buttonsText[i] = m_solutionButtons[i].GetComponentInChildren<Text>();
            }

            m_init = true;
        }
        
    }
    void OnUIManagerInit()
    {
        Singleton<UIManager>.Instance.ParentsVerificator = this;
    }

    public void AssignOperationAndDrawUI()
    {
        AssignNewOperation();
        RedrawUI();
    }

    void AssignNewOperation()
    {
        m_goodAnswerGiven = false;
        if (m_currentOperation == null)
            m_currentOperation = m_operations[0];

        m_lastOperation = m_currentOperation;
        var tries = 0;
        // Operation does not override Equals, so this compares references. Up to ten random draws
        // look for an entry other than the previous one; with a single-entry list the same
        // operation stays.
        while (m_currentOperation.Equals(m_lastOperation) && tries < 10)
        {
            tries++;
            m_currentOperation = m_operations[DataManager.GetRandomRange(0, m_operations.Length)];
        }

        // Only the correct button's listeners are replaced here; RedrawUI rewires every other
        // button and skips this index.
        m_goodAnswerIndex = DataManager.GetRandomRange(0, m_solutionButtons.Length);
        m_buttonsText[m_goodAnswerIndex].text = m_currentOperation.Result.ToString();
        m_solutionButtons[m_goodAnswerIndex].onClick.RemoveAllListeners();
        m_solutionButtons[m_goodAnswerIndex].onClick.AddListener(OnGoodAnswer);
    }

    void RedrawUI()
    {
        var operationChar = (m_currentOperation.operationType == Operation.OperationType.Sum) ? '+' : '-';

        var resultString = string.IsNullOrEmpty(m_currentOutputString) ? "?" : m_currentOutputString;
        
        m_currentOperationText.text = string.Format("{0} {1} {2} = {3} ",
            m_currentOperation.firstValue.ToString(),
            operationChar,
            m_currentOperation.secondValue.ToString(),
            resultString);

        // Fades the text back from any good or bad feedback color.
        m_currentOperationText.DOColor(m_defaultColor, 0.25f).SetEase(Ease.InOutSine);
        
        for (int i = 0; i < m_buttonsText.Length; i++)
        {
            if (i != m_goodAnswerIndex)
            {
                // A decoy equal to the result is shifted by ten, so with result 42 a drawn 42
                // becomes 52; decoys are not checked against each other.
                string randomString = DataManager.GetRandomRange(1, 100).ToString();
                if (randomString == m_currentOperation.Result.ToString())
                {
                    randomString = (m_currentOperation.Result + 10).ToString();
                }
                    
                m_buttonsText[i].text = randomString;
                m_solutionButtons[i].onClick.RemoveAllListeners();
                m_solutionButtons[i].onClick.AddListener(OnBadAnswer);
            }
        }
        
    }

    void OnGoodAnswer()
    {
        if(m_goodAnswerGiven)
            return;
        m_goodAnswerGiven = true;
        GAManager.LogCalculatorEvent("goodanswer");
        
        // Swaps the placeholder for the result, so "13 + 7 = ?" becomes "13 + 7 = 20".
        m_currentOperationText.text = m_currentOperationText.text.Replace("?",m_currentOperation.Result.ToString());
        
        m_currentOperationText.transform.DOScale(1.25f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        m_currentOperationText.DOColor(goodFeedbackColor, 0.25f).SetEase(Ease.InOutSine);
        
        if(SoundManager.Settings)
            SoundManager.Settings.PlayCalculatorOnGoodAnswerSound();
        
        
        // OnGoodAnswerCallback and Close wait for the tween that PlayMattGoodAnswerAnimation
        // returns to complete.
        mattAnimation.PlayMattGoodAnswerAnimation().OnComplete(OnGoodAnswerFeedbackFinished);
    }

    void OnGoodAnswerFeedbackFinished()
    {
        Debug.Log("correct answer!");
        if(OnGoodAnswerCallback != null)
            OnGoodAnswerCallback.Invoke();

        Close();
    }

    void OnBadAnswer()
    {
        m_numberOfBadAnswers++;
        
        m_currentOperationText.text = m_currentOperationText.text.Replace("?",m_currentOperation.Result.ToString());
        
        GAManager.LogCalculatorEvent("badanswer");
        if (OnBadAnwerCallback != null)
        {
            OnBadAnwerCallback.Invoke();
        }

        if (SoundManager.Settings)
            SoundManager.Settings.PlayCalculatorErrorSound();

        // Buttons stay locked until the text scale tween (two yoyo loops of 0.25 s) completes and
        // calls OnBadFeedbackFinished.
        SetButtonsInteractable(false);

        m_currentOperationText.DOColor(badFeedbackColor, 0.25f).SetEase(Ease.InOutSine);
        m_currentOperationText.transform.DOScale(1.25f, 0.25f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo).OnComplete(OnBadFeedbackFinished);
        
        mainPanel.DORotate(Constants.Vectors.One * 3, 0.055f).SetEase(Ease.InOutBounce).SetLoops(4, LoopType.Yoyo);
        mainPanel.DOScale(Constants.Vectors.One * 0.9f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

        
    }

    void OnBadFeedbackFinished()
    {
        // With the counter above 2, the third wrong answer closes the panel, while earlier ones
        // get a fresh operation; the counter resets only in OnDisable.
        if (m_numberOfBadAnswers > 2)
        {
            SetButtonsInteractable(true);
            Close();
        }
        
        else
            
        {
            SetButtonsInteractable(true);
            AssignNewOperation();
            RedrawUI();
        }
    }
    
    
    void SetButtonsInteractable(bool interactable)
    {
        for (int i = 0; i < m_solutionButtons.Length; i++)
        {
            m_solutionButtons[i].interactable = interactable;
        }
    }

    public override bool IsGoodAnswer(int result)
    {
        // Returns false instead of throwing when no operation is assigned.
        if (m_currentOperation == null)
        {
            return false;
        }
        return m_currentOperation.Result.Equals(result);
    }
    
    [Serializable]
    public class Operation
    {
        public enum OperationType
        {
            Sum, Substract
        }

        public OperationType operationType;
        public int firstValue = 10, secondValue = 5;

        public Operation( int firstValue, int secondValue, OperationType operationType) 
        {
            this.firstValue = firstValue;
            this.secondValue = secondValue;
            this.operationType = operationType;
        }
        
        public int Result
        {
            get
            {
                switch (operationType)
                {
                    case OperationType.Sum:
                    default:
                        return firstValue + secondValue;
                    case OperationType.Substract:
                        return firstValue - secondValue;
                }
            }
        }
    }
}
