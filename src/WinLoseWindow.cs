/*
 * Shows a win or lose result: a result above zero turns on the win panel and zero or below the
 * lose panel, the coins go into the text, and ShowResults switches the window's GameObject on
 * while Hide switches it off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WinLoseWindow : MonoBehaviour
{
    public GameObject winPanel;
    public GameObject losePanel;
    public TMP_Text coinsText;
    public Button nextLvlBut;

    public int result;
    public int coins;

    public void ShowResults(int _coins, int _result)
    {
        coins = _coins;
        result = _result;
        winPanel.SetActive(result > 0);
        losePanel.SetActive(result <= 0);
        coinsText.text = coins.ToString();
        SetState(true);
        Debug.Log((result > 0 ? "Win" : "Lose") + ", coins: " + coins);
    }

    public void Hide()
    {
        SetState(false);
    }

    public void SetState(bool state)
    {
        gameObject.SetActive(state);
    }
}
