using UnityEngine;

/// <summary>
/// Pops from 0.1 to full scale over 0.7 s, delayed 0.15 s per index; disabling stops it.
/// </summary>
public class TweenShowBtn : MonoBehaviour
{
    public int index;

    public void Show() {
        transform.localScale = Vector3.one * 0.1f;
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.7f,
            "delay", 0.15f * index, "easetype", iTween.EaseType.easeInCirc));
    }

    void OnDisable() {
        iTween.Stop(gameObject);
    }
}
