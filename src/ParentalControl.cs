/*
 * Gates an action behind a multiplication question: Init, run as a coroutine, fills the drill and
 * four answers, wires the callback only to the correct button, and shows the panel; Hide unhooks
 * it, hides the panel and plays a sound on a wrong choice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ParentalControl : MonoBehaviour {
    [SerializeField]
    Text drill;
    [SerializeField]
    Text[] answersTexts;
    [SerializeField]
    Button[] answersButtons;

    UnityAction rightAnswer;

    int correctAnswerIndex;
    const string drillFormat = "{0} x {1} =";



    public IEnumerator Init(UnityAction rightAnswer)
    {
        this.rightAnswer = rightAnswer;
        //get random index
        correctAnswerIndex = Random.Range(0, 4);

        yield return null;
        int firstNumber = Random.Range(1, 10);

        yield return null;
        int secondNumber = Random.Range(1, 10);

        //set drill
        drill.text = string.Format(drillFormat, firstNumber, secondNumber);

        //set correct answer
        answersButtons[correctAnswerIndex].onClick.AddListener(rightAnswer);
        // For 3 x 7 the drill reads "3 x 7 =" and this slot shows "21".
        answersTexts[correctAnswerIndex].text = (firstNumber * secondNumber).ToString();

        //set wrong answers
        for (int i = 0; i < answersTexts.Length; i++)
        {
            if (i == correctAnswerIndex)
                continue;

            int wrongAnswer;
            do
            {
                yield return null;
                // Rerolled while equal to the product so no wrong slot shows the right answer;
                // each draw waits a frame first.
                wrongAnswer = Random.Range(0, 100);
                answersTexts[i].text = wrongAnswer.ToString();

            } while (wrongAnswer == firstNumber * secondNumber);

        }

        //enable parental control window
        GetComponent<Image>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);

    }

    public void Hide(int buttonIndex)
    {
        answersButtons[correctAnswerIndex].onClick.RemoveListener(rightAnswer);

        GetComponent<Image>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);

        if (buttonIndex != correctAnswerIndex)
            WindowManager.instance.PlayHideSound();
    }

}
