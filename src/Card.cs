// Provisional: declared for the city files; the campaign issue fills it.
using System;

namespace TalnoNo
{
    [Serializable]
    public class Card
    {
        public float ZombieWaveAmountModifier = 1f;
        public float ZombieMoveSpeedModifier = 1f;
        public float HeliSpeedModifier = 1f;
        public bool SuperArty;
        public Weather weatherstate = Weather.clear;
    }
}
