/*
 * Signal without a payload; listeners receive no arguments.
 */
using strange.extensions.signal.impl;

namespace Game
{
    public class GameUpdateAvatarImageSignal : Signal
    {
    }
}
