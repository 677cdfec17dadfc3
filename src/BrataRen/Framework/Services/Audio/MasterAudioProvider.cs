namespace BrataRen.Framework.Services.Audio
{
    /// <summary>
    /// Plays an effect through MasterAudio under the effect's name, only while SettingsType.SFX is on
    /// (read at play time, so a toggle applies at once).
    /// </summary>
    public class MasterAudioProvider : IAudioService<Effect>, IProvider
    {
        public void PlayTEffectType(Effect effect)
        {
            if (GameServices.GetDB().GetBool(SettingsType.SFX, true))
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(effect.ToString());
            }
        }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }
    }
}
