/*
 * Holds the one active challenge's data and whether it is the daily challenge.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[SingleEntity, Core]
public class ChallengeComponent : Entitas.IComponent
{
    public ChallengeData data;
    public bool isDaily;
}
