/*
 * Tags the first three clickable entities, in group order, as tutorial pieces for steps 1, 2 and
 * 3; if fewer exist, fewer are tagged.
 */
using UnityEngine;
using Entitas;

public class TutorialPieceSystem : IInitializeSystem {
    int i;
    public void Initialize()
    {
        var entities = Pools.core.GetGroup(CoreMatcher.Clickable).GetEntities();

        foreach (var entity in entities)
        {
            if (i < 3)
            {
                i++;
                entity.AddTutorialPiece(i);
            }
        }
    } 
}
