/*
 * Serializable per-level record holding a list of NPC metadata, empty by default.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class LevelMeta  {

    public List<NpcMeta> npcs = new List<NpcMeta>();

}
