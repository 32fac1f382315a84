/*
 * Runs a parent check where the player types the answer to a sum or subtraction. An Operation is
 * picked from the inspector list or generated, and the player's digits build currentOutputString,
 * where "?" means nothing has been entered. After every digit or undo, RedrawAndCheckResult
 * redraws the equation and checks the entry. A correct entry closes the panel and fires
 * OnGoodAnswerCallback. A wrong two-character entry fires OnBadAnwerCallback, shakes the panel and
 * resets the entry to "?".
 */
using System;
using System.Collections.Generic;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class CalculatorVerification : ParentsVerification
{
    [SerializeField] Text outputText;
    [SerializeField] RectTransform numbersParent;
    [SerializeField] Button undoButton;

    [Header("Operation")] 
    [SerializeField] bool autoGenerate;
    [SerializeField] Operation[] possibleOperations;
    
    Operation chosenOperation;
    /// <summary>
    /// Start fills this with every Button under mainPanel, so SetButtonsInteractable locks the
    /// whole panel, not only the digits under numbersParent.
    /// </summary>
    Button[] numberButtons;

    string currentOutputString = string.Empty;

    [Serializable]public class Operation{
        public enum OperationType
        {
            Sum, Substract
        }

        public OperationType operationType;
        public int firstValue = 13,secondValue = 7;

        public Operation()
        {
            
        }

        /// <summary>
        /// Any operationType other than Substract falls to the Sum branch; 13 and 7 give 20 for Sum
        /// and 6 for Substract.
        /// </summary>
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

        public void SetValues()
        {
            firstValue = DataManager.GetRandomRange(20, 41);
            // The upper bound firstValue - 9 keeps secondValue below firstValue, so a Substract
            // result stays positive; with firstValue 25 the draw runs from 5 toward 16.
            secondValue = DataManager.GetRandomRange(5, firstValue - 9);
            operationType = (OperationType) DataManager.GetRandomRange(0,2);
        }
    }

    public override bool IsGoodAnswer(int result)
    {
        return chosenOperation.Result.Equals(result);
    }

    void RedrawAndCheckResult()
    {
        var operationChar = (chosenOperation.operationType == Operation.OperationType.Sum) ? '+' : '-';

        outputText.text = string.Format("{0} {1} {2} = {3} ",
            chosenOperation.firstValue.ToString(),
            operationChar,
            chosenOperation.secondValue.ToString(),
            currentOutputString);
        
        // check result!
        if (currentOutputString.Length > 0 && !currentOutputString.Equals("?") && IsGoodAnswer(Int32.Parse(currentOutputString)))
        {
            // Reached only when the entry parses to the Result; "?" is excluded before
            // Int32.Parse, which would throw on it.
            if (SoundManager.Settings)
                SoundManager.Settings.PlayCalculatorOnGoodAnswerSound();
            Close();
            GAManager.LogCalculatorEvent("goodanswer");
            OnGoodAnswerCallback.Invoke();
        }
        else if(currentOutputString.Length >= 2)
        {
            // A wrong entry is judged only once it has two characters, so a single digit waits for
            // the next one. Every two-character entry either passes or is reset here, so entries
            // never reach the three-character cap in AddResultValue.
            GAManager.LogCalculatorEvent("badanswer");

            
            if (OnBadAnwerCallback != null)
            {
                OnBadAnwerCallback.Invoke();
            }

            // The wrong digits are drawn before currentOutputString becomes "?", so they stay
            // visible during the shake.
            outputText.text = string.Format("{0} {1} {2} = {3} ",
                chosenOperation.firstValue.ToString(),
                operationChar,
                chosenOperation.secondValue.ToString(),
                currentOutputString);
            SetButtonsInteractable(false);
            currentOutputString = "?";

            // The callback passed with the scale tween re-enables the buttons and redraws the
            // equation, now ending in "?", once the ping-pong ends.
            Tween.Launch(LeanTween.scale(mainPanel, mainPanel.localScale * 0.9f, 0.1f).setLoopPingPong(2)
                .setEaseInOutSine(), () =>
            {
                SetButtonsInteractable(true);
                outputText.text = string.Format("{0} {1} {2} = {3} ",
                    chosenOperation.firstValue.ToString(),
                    operationChar,
                    chosenOperation.secondValue.ToString(),
                    currentOutputString);
            });

            Tween.Launch(LeanTween.rotate(mainPanel, Constants.Vectors.One * 3, 0.05f).setLoopPingPong(3)
                .setEaseInOutBounce(), null);
            
            if (SoundManager.Settings)
                SoundManager.Settings.PlayCalculatorErrorSound();
        }
    }

    void Start()
    {
        numberButtons = mainPanel.GetComponentsInChildren<Button>();
        for (int i = 0; i < numbersParent.childCount; i++)
        {
            try
            {
                // Each child is labelled with its own index, so child 0 shows 0 and child 9 shows
                // 9; a child without a Text throws and is logged.
                numbersParent.GetChild(i).GetComponentInChildren<Text>().text = i.ToString();
            }
            catch
            {
                Debug.LogError("Make sure that numbersParent childs have all a Text component and a button component");
            }
           

            // Declared inside the loop so each listener captures its own child; the listener only
            // spins that button.
            var currentButtonIndex = numbersParent.GetChild(i);
            var comp = currentButtonIndex.GetComponent<Button>();
            
            if(comp != null)
                comp.onClick.AddListener(() =>
                {
                    Tween.Launch
                        (LeanTween.rotateAround(currentButtonIndex.GetComponent<RectTransform>(), Vector3.forward, 360, 0.5f)
                        .setEaseInOutSine(), null);
                });
        }
        undoButton.onClick.AddListener(UndoLastValue);
        
        // On first activation Unity runs OnEnable before Start, so the operation chosen here
        // replaces OnEnable's.
        ChooseNewOperation();
        currentOutputString = "?";
        RedrawAndCheckResult();
    }

    private void OnEnable()
    {
        ChooseNewOperation();
        currentOutputString = "?";
        RedrawAndCheckResult();
    }

    public void AddResultValue(int value)
    {
        if (currentOutputString.Length >= 3)
        {
            return;
        }

        if (SoundManager.Settings)
            SoundManager.Settings.PlayCalculatorNumberClickedSound().SetPitch(value == 0? .6f : .1f + value*0.05f);

        // A lone "0" or the "?" placeholder is replaced rather than appended to, so "?" then 3
        // gives "3".
        currentOutputString = currentOutputString.Equals("0") || currentOutputString.Equals("?") ? value.ToString() : currentOutputString + value.ToString();

        RedrawAndCheckResult();
    }
    public void UndoLastValue()
    {
        // Undoing a one-character entry falls back to "?" instead of an empty string.
        if (currentOutputString.Length <= 1)
        {
            currentOutputString = "?";
        }
        else
        {
            Debug.Log("before:" + currentOutputString);
            currentOutputString = currentOutputString.Remove(currentOutputString.Length-1, 1);
            Debug.Log("After:" + currentOutputString);
            
        }

        if (SoundManager.Settings)
            SoundManager.Settings.PlayCalculatorUndoSound();
        
        RedrawAndCheckResult();
    }
    
    void ChooseNewOperation()
    {
        // The inspector list is used only when autoGenerate is off and the list has entries;
        // otherwise SetValues fills a new Operation.
        if (!autoGenerate && possibleOperations.Length > 0)
            chosenOperation = possibleOperations[DataManager.GetRandomRange(0, possibleOperations.Length)];
        else
        {
            chosenOperation = new Operation();
            chosenOperation.SetValues();
        }
    }

    void SetButtonsInteractable(bool interactable)
    {
        for (int i = 0; i < numberButtons.Length; i++)
        {
            numberButtons[i].interactable = interactable;
        }
    }
}
