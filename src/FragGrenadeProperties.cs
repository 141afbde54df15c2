/*
 * Sets how players and scavengers treat frag grenades: throwable and one-handed for players, a
 * fixed collect score of 4 for scavengers, a pickup score of 0 once lit, and a use score that
 * depends on the scavenger's violence type.
 */
using DevInterface;
using Fisobs.Core;
using Fisobs.Properties;

namespace HandGrenade
{
    sealed class FragGrenadeProperties : ItemProperties
    {
        AbstractFragGrenade abstr;
        public FragGrenadeProperties(AbstractFragGrenade abstr)
        {
            this.abstr = abstr;
        }
        public override void Throwable(Player player, ref bool throwable)
        {
            throwable = true;
        }
        public override void ScavCollectScore(Scavenger scavenger, ref int score)
        {
            score = 4;
        }

        public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
        {
            // Lit grenades score 0. An unlit grenade returns with the score left as it was passed
            // in.
            if (this.abstr.realizedObject is HandGrenade grenade && grenade.ignited) { 
                score = 0; 
                return;
            }
        }

        public override void ScavWeaponUseScore(Scavenger scav, ref int score)
        {
            // Lethal intent gives 3 and any other violence type gives 0, so a scavenger only
            // favours a frag grenade when it means to kill.
            if (scav.AI.currentViolenceType == ScavengerAI.ViolenceType.Lethal) { score = 3; }
            else { score = 0; }
        }

        public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
        {
            grabability = Player.ObjectGrabability.OneHand;
        }
    }
}
