using System;

/// <summary>
/// Serializable record of one NPC of a level: who it is, where it spawns and its day's schedule.
/// </summary>
[Serializable]
public class NpcMeta {
    public string name;
    public string tag;
    public bool isMale;
    public int wear;
    public float x;
    public float y;
    public float z;
    public UsableObjectAndTimeMeta[] usableObjectAndTimeMeta;
}

/// <summary>
/// One entry of an NPC's schedule: the scene object it uses, from when (seconds since the day's
/// start) and for how long (seconds of use).
/// </summary>
[Serializable]
public class UsableObjectAndTimeMeta {
    public string usableObject;
    public float startTime;
    public float usingTime;
}
