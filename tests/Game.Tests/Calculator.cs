using System.Linq;
using ELLEDEX;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// Answers the parent gate as a parent does: reads the question, taps the right (or a wrong)
    /// button, and waits for the gate's feedback.
    /// </summary>
    static class Calculator
    {
        public static void Answer(bool right, float wait = 2.5f)
        {
            var gate = UIManager.Instance.ParentsVerificator;
            string question = ((Text)Engine.Get(gate, "m_currentOperationText")).text;
            string[] parts = question.Split(' ');
            int a = int.Parse(parts[0]), b = int.Parse(parts[2]);
            int result = parts[1] == "+" ? a + b : a - b;
            var buttons = (Button[])Engine.Get(gate, "m_solutionButtons");
            Button pick = buttons.First(button => (button.GetComponentInChildren<Text>().text == result.ToString()) == right);
            UIClick.Click(pick.gameObject);
            Engine.Run(wait);
        }
    }
}
