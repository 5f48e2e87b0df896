using System;
using UnityEngine;

/// <summary>
/// One enemy wave of a level: which enemy, from which side, and every how many seconds.
/// </summary>
[Serializable]
public class SpawnData {
    public GameObject enemy;
    public BlockManager.Side side;
    public float interval = 10.0f; // in seconds
}
