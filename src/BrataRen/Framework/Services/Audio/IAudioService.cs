/*
 * Contract for playing one sound effect of the caller's effect type.
 */
namespace BrataRen.Framework.Services.Audio
{
    public interface IAudioService<TEffect>
    {
        void PlayTEffectType(TEffect effect);
    }
}
