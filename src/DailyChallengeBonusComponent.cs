/*
 * UI-pool component carrying a daily challenge bonus level.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[Ui]
public class DailyChallengeBonusComponent : Entitas.IComponent
{
    public int level;
}
