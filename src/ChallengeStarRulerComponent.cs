/*
 * Per-star ruler: depth to collect at, enabled flag, and star number.
 */
using UnityEngine;
using Entitas;

[Core]
public class ChallengeStarRulerComponent : IComponent
{
    public int depth;
    public bool isEnabled;
    public int count;
}
