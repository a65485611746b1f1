using UnityEngine;

/// <summary>
/// The lines an NPC says: in conversation, terrified, as a terrified Senpai, and at the sight of an
/// armed player.
/// </summary>
public class NpcChatResponseList : MonoBehaviour {
    public string[] responses;
    public string[] terrifiedResponses;
    public string[] terrifiedResponsesSenpai;
    public string[] strangeResponses;
}
