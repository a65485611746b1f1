using UnityEngine;

/// <summary>
/// A line said by a character, shown on the HUD over the speaker in the colour of its mood.
/// </summary>
public class SpeechBubble : MonoBehaviour {
    public static Color white = Color.white;
    public static Color red = Color.red;
    public static Color yellow = Color.yellow;

    public UILabel label;

    private Transform speaker;

    public void Init(string text, GameObject target, Color color) {
        label.text = text;
        label.color = color;
        speaker = target.transform;
        LateUpdate();
    }

    void LateUpdate() {
        // The speaker may be destroyed while the bubble still shows.
        if (speaker != null) {
            transform.position = speaker.position + Vector3.up * 2f;
        }
    }
}
