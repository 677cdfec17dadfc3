// Entitas code generator output for DailyChallengeBonusComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public DailyChallengeBonusComponent dailyChallengeBonus { get { return (DailyChallengeBonusComponent)GetComponent(UiComponentIds.DailyChallengeBonus); } }

        public Entity AddDailyChallengeBonus(int newLevel)
        {
            var component = CreateComponent<DailyChallengeBonusComponent>(UiComponentIds.DailyChallengeBonus);
            component.level = newLevel;
            return AddComponent(UiComponentIds.DailyChallengeBonus, component);
        }
    }
}
