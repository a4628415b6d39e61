using UnityEngine;

/// <summary>
/// Plays the player's fire animation and shows the lose panel.
/// </summary>
public class GameManager : MonoBehaviour {
    public static GameManager Instance;

    public Player player;

    public GameObject losePanel;

    public TweenShowBtn[] buttons;

    void Awake() {
        Instance = this;
    }

    public void AnimPlayer() {
        player.AnimFire();
    }

    /// <summary>
    /// Shows the lose panel; its buttons pop in one after another.
    /// </summary>
    public void Lose() {
        losePanel.SetActive(true);
        foreach (var x in buttons) {
            x.Show();
        }
    }
}
