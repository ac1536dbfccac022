using Audio;

namespace BriroVia
{
    /// <summary>The game whose sounds the toss and jump animations play (Animations.ball_appear_toss_anim, toy_appear_toss_anim, jump_anim).</summary>
    internal class MyGame
    {
        public GameSoundPlayer SoundPlayer { get; } = new GameSoundPlayer();

        internal class GameSoundPlayer
        {
            /// <summary>Plays a sound effect, repeated repeatCount times (AudioPlayer.CreateRepeating).</summary>
            public void Play(string name, int repeatCount)
            {
                AudioPlayer.CreateRepeating(name, repeatCount).Play();
            }
        }
    }
}
