/*
 * Tunable numbers for one round: starting stock, block pairs, round length, rocket targets and
 * enemy spawn data.
 */
using System;
using UnityEngine;

[Serializable]
public class Level : MonoBehaviour {
    public int startSteel = 100;
    public int startOil = 20;
    public int buildBlocks = 10;
    public int levelTime = 300; // in seconds
    public int targetSteel = 1000;
    public int targetOil = 1000;
    public int targetGas = 1000;
    public SpawnData[] spawnData;
}
