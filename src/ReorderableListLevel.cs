/*
 * Serializable closed ReorderableList of RoadLevelDetails entries, adding no members.
 */
using System;
using UnityEngine;


[Serializable]
public class ReorderableListLevel : GarnoNo.ReorderableList<RoadLevelDetails>
{
}
