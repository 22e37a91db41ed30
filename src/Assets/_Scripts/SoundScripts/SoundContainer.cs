namespace UnityClient.SoundScripts
{
    /// <summary>An object that owns the audio sources its sounds play from (a player, a tower, a tutorial bot).</summary>
    public interface SoundContainer
    {
        /// <summary>
        /// Returns the script that holds the audio sources this owner's sounds play from.
        /// </summary>
        PlayerSounds_Script SoundsSource();
        string Name();
    }
}
